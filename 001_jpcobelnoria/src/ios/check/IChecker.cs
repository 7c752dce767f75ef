/*
 * A check list: its total, marked and NG counts, and a way to mark one device.
 */
using jp.co.belnoria.ios.device;

namespace jp.co.belnoria.ios.check
{
  public interface IChecker
  {
    int Count { get; }
    int CheckedCount { get; }
    int NGCount { get; }
    void Check(IDeviceInfo dev);
  }
}
