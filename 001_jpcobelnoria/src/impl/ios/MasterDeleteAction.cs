/*
 * Deletes one saved master backup chosen by the request's name parameter; nothing is written to
 * the response.
 */
using System.IO;
using System.Net;
using System.Security.Principal;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;

using jp.co.belnoria.ios.master;
using jp.co.belnoria.impl.ios.master;

namespace jp.co.belnoria.impl.ios
{
    [Module(Name = "MasterDelete")]
    public class MasterDeleteAction : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            // This is the same relative form, backup plus file name, that BackupList gives each
            // listed backup.
            IMasterInfo backup = new DefaultMasterInfo(Path.Combine("backup", request.GetParameter("name")));
            backup.Delete();
        }
    }
}
