/*
 * Removes all PC data. It loads the PC device list, deletes each device's XML file and common.xml
 * through DeleteAll, then clears the PC list with PCList.Clear.
 */
using System.Net;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.device;
using System.Security.Cryptography;
using System.Security.Principal;
using Util;

namespace jp.co.belnoria.impl.action
{
    [Module(Name = "ClearPCList")]
    public class ClearPCList : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            var factory = DeviceManagerFactory.newFactory("PCDevice");
            var manager = factory.newManager();
            // UpdateAll has to come first because DeleteAll walks the device dictionary that
            // UpdateAll creates.
            manager.UpdateAll(false);
            manager.DeleteAll(true);
            
            PCList.Clear();
        }

    }
}
