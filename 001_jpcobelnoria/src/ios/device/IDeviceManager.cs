/*
 * Manages the collected devices: rebuilding and removing them, running a collation with an
 * optional checker, and reporting counts, lookups and the last update and collation times.
 */
using System;
using System.Collections.Generic;
using jp.co.belnoria.ios.check;

namespace jp.co.belnoria.ios.device
{
  public interface IDeviceManager
  {
    bool Save();
    bool UpdateAll(bool force = false);
    bool Update(string UUID, bool force);
    bool Delete(string UUID, bool removeFile);
    bool DeleteAll(bool removeFile);
    bool CheckHash();
    void CheckAll(IChecker c);
    IDeviceInfo Get(string uuid);
    IEnumerable<IDeviceInfo> List();
    int CountDevice();
    int CountUnmatchDevice();
    DateTime LastUpdate { get; }
    DateTime LastCollation { get; }
    void Set(Object o, bool? watchermode);
  }
}
