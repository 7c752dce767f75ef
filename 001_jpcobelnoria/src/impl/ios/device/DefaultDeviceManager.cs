/*
 * Holds the devices read from the XML files in the data folder under the program folder and runs
 * the collation over them. UpdateAll rebuilds the list from disk each time. CheckAll calls
 * UpdateAll, clears the shared-value table, feeds every device to UniqueChecker before any checker
 * sees one, and then stamps the collation time. Lookups and counts read the last list built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using jp.co.belnoria.ios.check;
using jp.co.belnoria.ios.device;
using Util;

namespace jp.co.belnoria.impl.ios.device
{
  /// <summary>
  /// The devices that the collector wrote to data/*.xml.
  /// </summary>
  public class DefaultDeviceManager : IDeviceManager
  {
    /// <summary>
    /// This field is static, so the last collation time is shared by every manager instance; it
    /// stays MinValue until the first CheckAll.
    /// </summary>
    static DateTime _lastCollation = DateTime.MinValue;
    List<IDeviceInfo> _devices = new List<IDeviceInfo>();

    bool IDeviceManager.Save()
    {
      throw new NotImplementedException();
    }

    bool IDeviceManager.UpdateAll(bool force)
    {
      var directory = Path.Combine(Application.GetProgramDirectory(), "data");
      _devices = FileUtil.GetFiles(directory, "*.xml", false).Select(n => (IDeviceInfo)new DefaultDeviceInfo(n.FullName)).ToList();
      return true;
    }

    bool IDeviceManager.Update(string UUID, bool force)
    {
      throw new NotImplementedException();
    }

    bool IDeviceManager.Delete(string UUID, bool removeFile)
    {
      throw new NotImplementedException();
    }

    bool IDeviceManager.DeleteAll(bool removeFile)
    {
      throw new NotImplementedException();
    }

    bool IDeviceManager.CheckHash()
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Collation: diffs every device, hands each to the checker when one is given, and stores the time.
    /// </summary>
    void IDeviceManager.CheckAll(IChecker c)
    {
      ((IDeviceManager)this).UpdateAll(false);
      UniqueChecker.Init();
      // Every device must be in UniqueChecker's table before the checker runs, because c.Check
      // reads IsMatched, which diffs again and asks the table whether a value is shared.
      _devices.ForEach(n => n.CheckUnique());
      if (c != null)
      {
        _devices.ForEach(c.Check);
      }
      _lastCollation = DateTime.Now;
    }

    IDeviceInfo IDeviceManager.Get(string uuid)
    {
      return _devices.FirstOrDefault(n => n.UUID == uuid);
    }

    IEnumerable<IDeviceInfo> IDeviceManager.List()
    {
      return _devices;
    }

    int IDeviceManager.CountDevice()
    {
      return _devices.Count;
    }

    int IDeviceManager.CountUnmatchDevice()
    {
      // Each IsMatched reruns the diff for that device.
      return _devices.Count(n => !n.IsMatched);
    }

    DateTime IDeviceManager.LastUpdate
    {
      get { throw new NotImplementedException(); }
    }

    DateTime IDeviceManager.LastCollation
    {
      get { return _lastCollation; }
    }

    void IDeviceManager.Set(Object o, bool? watchermode)
    {
      throw new NotImplementedException();
    }
  }
}
