/*
 * Reads one collected device file once for its name and UUID, and takes Registered from the file's
 * last write time. Matching is worked out anew on every call: UnMatchCount runs the file through
 * DiffManager.test and counts the flagged results, and IsMatched needs that count to be zero.
 * CheckUnique passes the device to UniqueChecker.
 */
using System;
using System.IO;
using System.Xml.XPath;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ios.diff;

namespace jp.co.belnoria.impl.ios.device
{
  /// <summary>
  /// One collected device file: Root/DeviceName, Root/UUID, then its settings.
  /// </summary>
  public class DefaultDeviceInfo : IDeviceInfo
  {
    readonly string _path;

    public DefaultDeviceInfo(string path)
    {
      _path = path;
      var nav = new XPathDocument(DeviceIO.ReadFile(path)).CreateNavigator();
      Name = nav.SelectSingleNode("/Root/DeviceName")?.Value;
      UUID = nav.SelectSingleNode("/Root/UUID")?.Value;
      Registered = File.GetLastWriteTime(path);
    }

    public string Name { get; private set; }

    public string UUID { get; private set; }

    public DateTime Registered { get; private set; }

    public bool IsMatched
    {
      get { return UnMatchCount == 0; }
    }

    // The diff results whose match is false, short or extra.
    public int UnMatchCount
    {
      get
      {
        var result = new XPathDocument(DiffManager.test(OpenStream())).CreateNavigator();
        // Nothing is cached, so each IsMatched or UnMatchCount read reruns the whole transform on
        // a fresh stream of the file.
        return result.Select("//*[@match='false' or @match='short' or @match='extra']").Count;
      }
    }

    public bool IsChecked
    {
      get { throw new NotImplementedException(); }
    }

    public Stream OpenStream()
    {
      return DeviceIO.ReadFile(_path);
    }

    public void CheckUnique()
    {
      UniqueChecker.Check(this);
    }
  }
}
