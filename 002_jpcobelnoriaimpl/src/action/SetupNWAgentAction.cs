/*
 * Writes a client setup folder for every stored network configuration. For each key in the loaded
 * NetworkConfList it creates dst/key, copies the pcdata/client folder into it and saves that key's
 * settings with Save(key, dst). Results are reported only as content types, and success also
 * clears the stored configuration list.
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
    [Module(Name = "SetupNWAgent")]
    public class SetupNWAgentAction : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            string dst = request.GetParameter("dst");
            // A destination is required; without one the action stops before loading any
            // configuration.
            if (string.IsNullOrEmpty(dst))
            {
                response.ContentType = "application/x-setup-null-error";
                return;
            }

            NetworkConfList networkconflist = NetworkConfList.Load();
            if (networkconflist == null)
            {
                response.ContentType = "application/x-setup-noconf-error";
                return;
            }

            // Any exception while reading items, copying or saving becomes io-error, and folders
            // already written stay in place.
            try
            {
                if (string.IsNullOrEmpty(dst) == false)
                {
                    networkconflist.ReadItemFile();

                    foreach (string key in networkconflist.Keys)
                    {
                        string dentpath = System.IO.Path.Combine(dst, key);

                        if (!Directory.Exists(dentpath))
                        {
                            Directory.CreateDirectory(dentpath);
                        }

                        //ファイルをコピーする。
                        FileUtil.CopyDirectory(Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "client"), dentpath);

                        networkconflist.Save(key, dst);
                    }
                }

                response.ContentType = "application/x-setup-success";
                // Clear runs only after every key has been written, so a failed setup keeps the
                // configuration for another try.
                NetworkConfList.Clear();
            }
            catch
            {
                response.ContentType = "application/x-setup-io-error";
            }
        }
    }
}
