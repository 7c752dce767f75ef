/*
 * Backs up the current master under the name given in the request's "name" parameter. A missing or
 * empty name ends the request without touching the response. If no current master exists, the
 * response is marked with the no-master content type and no backup is made.
 */
using System.Linq;
using System.Net;
using System.Security.Principal;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;

using jp.co.belnoria.ios.master;

namespace jp.co.belnoria.impl.ios
{
    [Module(Name = "MasterBackup")]
    public class MasterBackupAction : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            var strName = "";
            var param = request.Parameter;
            strName = param.FirstOrDefault(n => n.Key == "name").Value;
            if (string.IsNullOrEmpty(strName)) { return; }

            var factory = MasterManagerFactory.newFactory();
            var manager = factory.newManager();
            if (!manager.Current.Exists) 
            {
                response.ContentType = "application/x-inspector-nomaster";
                return; 
            }
            manager.Backup(strName);
        }
    }
}
