/*
 * Passes the request's name parameter to DefaultMasterInfo.restore; the action writes nothing to
 * the response.
 */
using System.Net;
using System.Security.Principal;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;

using jp.co.belnoria.impl.ios.master;

namespace jp.co.belnoria.impl.ios
{
    [Module(Name = "MasterRestore")]
    public class MasterRestoreAction : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            DefaultMasterInfo.restore(request.GetParameter("name"));
        }
    }
}
