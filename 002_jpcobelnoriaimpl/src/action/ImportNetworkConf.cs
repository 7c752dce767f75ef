/*
 * Receives an uploaded network configuration file and moves it to pcdata/tmpnetwork.csv, replacing
 * any earlier upload. The file is only staged here: it is not parsed and no content type is set.
 */
using System.Net;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.server;
using System.Security.Cryptography;
using System.IO;
using System.Security.Principal;
using Util;

namespace jp.co.belnoria.impl.action
{
    [Module(Name = "ImportNetworkConf")]
    public class ImportNetworkConf : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            if (!string.IsNullOrEmpty(request.File))
            {
                if (File.Exists(request.File))
                {
                    string target = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "tmpnetwork.csv");

                    if (File.Exists(request.File))
                    {
                        // File.Move does not overwrite, so an existing staged file is deleted
                        // first.
                        if (File.Exists(target))
                        {
                            File.Delete(target);
                        }

                        File.Move(request.File, target);
                    }
                }
            }
        }
    }
}
