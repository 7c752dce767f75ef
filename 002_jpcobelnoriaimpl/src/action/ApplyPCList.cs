/*
 * Commits a PC list that CheckPCList has already checked and staged as tmp2list.csv. It parses the
 * file again, saves it as common settings or as per-PC settings according to PCList.Common, then
 * deletes the staged file. The response content type reports the result.
 */
using System.Net;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using System.Security.Cryptography;
using System.IO;
using System.Security.Principal;
using Util;

namespace jp.co.belnoria.impl.action
{
    [Module(Name = "ApplyPCList")]
    public class ApplyPCList : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            string simplelist = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "tmp2list.csv");

            // The error type is set first, so a missing file or a failed parse both leave the
            // response reporting failure.
            response.ContentType = "application/x-pclist-import-error";

            if (File.Exists(simplelist))
            {
                PCList pclist = new PCList();
                if (pclist.Init(simplelist))
                {
                    if (pclist.Common)
                    {
                        pclist.SaveCommon();
                    }
                    else
                    {
                        pclist.SavePCs();
                    }
                    // The staged file is deleted only after a successful save, so a failed attempt
                    // leaves it in place for another try.
                    File.Delete(simplelist);
                    response.ContentType = "application/x-pclist-import-complete";
                }
            }
        }
    }
}
