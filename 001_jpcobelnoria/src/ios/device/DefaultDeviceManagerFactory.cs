/*
 * This factory is registered as Default, and every newManager call returns a fresh
 * DefaultDeviceManager.
 */
using jp.co.belnoria.ws.util;
using jp.co.belnoria.impl.ios.device;
using jp.co.belnoria.ws;
namespace jp.co.belnoria.ios.device
{
  [Module(Name="Default")]
  public class DefaultDeviceManagerFactory : DeviceManagerFactory
  {
    public override IDeviceManager newManager()
    {
      return new DefaultDeviceManager();
    }
  }
}
