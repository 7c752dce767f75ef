/*
 * One collected device: its identity, registration time, match against the master and a stream of
 * its raw file.
 */
using System;
using System.IO;

namespace jp.co.belnoria.ios.device
{
  public interface IDeviceInfo
  {
    string Name { get; }
    string UUID { get; }
    DateTime Registered { get; }
    bool IsMatched { get; }
    int UnMatchCount { get; }
    bool IsChecked { get; }
    Stream OpenStream();
    void CheckUnique();
  }
}
