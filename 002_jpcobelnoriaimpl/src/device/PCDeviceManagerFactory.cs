/*
 * Registered as the PCDevice module, so DeviceManagerFactory.newFactory("PCDevice") yields it;
 * each newManager gives a PCDeviceManager.
 */
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ws;

namespace jp.co.belnoria.impl.device
{
    [Module(Name = "PCDevice")]
    public class PCDeviceManagerFactory : DeviceManagerFactory
    {
        public override IDeviceManager newManager()
        {
            return new PCDeviceManager();
        }
    }
}
