/*
 * Keeps a process-wide table from each unique master item's path and value to the UUIDs of the
 * devices that report it. A collation clears the table with Init and then fills it with Check, one
 * device at a time. Shared is true only when two or more devices hold the value. Every access
 * locks the table.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using jp.co.belnoria.ios.diff;

namespace jp.co.belnoria.ios.device
{
  /// <summary>
  /// Holds the values of the master's unique items by device; diff.xslt asks it whether another
  /// device shares a value.
  /// </summary>
  public class UniqueChecker
  {
    static readonly Dictionary<string, HashSet<string>> _devices = new Dictionary<string, HashSet<string>>();

    public static void Init()
    {
      lock (_devices)
      {
        _devices.Clear();
      }
    }

    public static void Check(IDeviceInfo dev)
    {
      var result = new XPathDocument(DiffManager.test(dev.OpenStream())).CreateNavigator();
      foreach (XPathNavigator item in result.Select("/Result/Item[@unique='true']"))
      {
        // The path and the value joined by a newline form the key: "a/b" with "x" gives "a/b\nx".
        var key = item.GetAttribute("path", "") + "\n" + item.GetAttribute("value", "");
        lock (_devices)
        {
          if (!_devices.ContainsKey(key)) _devices[key] = new HashSet<string>();
          _devices[key].Add(dev.UUID);
        }
      }
    }

    public static bool Shared(string path, string value)
    {
      HashSet<string> devices;
      lock (_devices)
      {
        return _devices.TryGetValue(path + "\n" + value, out devices) && devices.Count > 1;
      }
    }
  }
}
