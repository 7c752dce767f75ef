/*
 * Picks a device manager factory by module name through Modules.Create; without a name it asks for
 * the one named Default.
 */
using jp.co.belnoria.ws;

namespace jp.co.belnoria.ios.device
{
  public abstract class DeviceManagerFactory
  {
    public static DeviceManagerFactory newFactory()
    {
      return newFactory("Default");
    }

    public static DeviceManagerFactory newFactory(string name)
    {
      return Modules.Create<DeviceManagerFactory>(name);
    }

    public abstract IDeviceManager newManager();
  }
}
