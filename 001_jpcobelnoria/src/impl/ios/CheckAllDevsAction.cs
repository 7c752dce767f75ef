/*
 * Runs the device manager's CheckAll on all devices, but only when a master is loaded. With
 * enablelist=true the checker is enabled, its Current list is passed in and the checker is saved
 * afterwards; otherwise the checker is disabled and null is passed.
 */
using System.Linq;
using jp.co.belnoria.ws;
using System.Net;
using System.Security.Principal;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ios.diff;
using jp.co.belnoria.ios.master;
using jp.co.belnoria.ios.check;

namespace jp.co.belnoria.impl.ios
{
  [Module(Name = "CheckAllDevs")]
  public class CheckAllDevsAction : HttpAction
  {
    void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
    {
      var msf = MasterManagerFactory.newFactory();
      var mm = msf.newManager();

      // Without a current master nothing is checked and the response stays empty.
      if (mm.Current == null)
      {
        return;
      }


      var enablelist = false;
      var param = request.Parameter;
      if (param.Any(n => n.Key == "enablelist"))
      {
        var value = param.First(n => n.Key == "enablelist").Value;
        // A value that does not parse leaves enablelist false.
        bool.TryParse(value, out enablelist);
      }


      DeviceManagerFactory factory = DeviceManagerFactory.newFactory();
      IDeviceManager manager = factory.newManager();
      var chkmf = CheckerManagerFactory.newFactory();
      var chkm = chkmf.newChecker();
      if (enablelist)
      {
        chkm.Enable();
        manager.CheckAll(chkm.Current);
        chkm.Save();
      }
      else
      {
        chkm.Disable();
        manager.CheckAll(null);

      }

    }
  }


}
