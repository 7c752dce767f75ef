/*
 * Second step of the PC list import. It takes the upload that ImportPCList left as tmplist.csv,
 * renames it to tmp2list.csv and parses it with PCList to report whether it can be applied.
 * Results travel only in the response: a content type naming the outcome or the error kind,
 * ErrorRow/ErrorColumn/ErrorSerial headers, and optional UTF-8 error text in the body. ApplyPCList
 * later consumes tmp2list.csv, so the calls run in the order ImportPCList, CheckPCList,
 * ApplyPCList.
 */
using System;
using System.Net;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using System.Security.Cryptography;
using System.IO;
using System.Security.Principal;
using Util;

namespace jp.co.belnoria.impl.action
{
    [Module(Name = "CheckPCList")]
    public class CheckPCList : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            string tmplist = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "tmplist.csv");

            // Without a client directory the upload is discarded, so a later check does not pick
            // up a stale list.
            if (string.IsNullOrEmpty(WinDevice.GetClientDirectory()))
            {
                if (File.Exists(tmplist))
                {
                    File.Delete(tmplist);
                }
                response.ContentType = "application/x-pclist-import-error-noclient";
                return;
            }

            if (File.Exists(tmplist))
            {
                string simplelist = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "tmp2list.csv");

                // File.Move throws if the destination exists, so any earlier staged list is
                // removed first.
                if (File.Exists(simplelist))
                {
                    File.Delete(simplelist);
                }

                // After the move tmplist.csv no longer exists, so a second call without a new
                // upload answers import-none.
                File.Move(tmplist, simplelist);

                PCList pclist = new PCList();
                if (pclist.Init(simplelist))
                {
                    response.ContentType = "application/x-pclist-import-ok";
                }
                else
                {
                    // These headers are added for every failed parse, including error kinds that
                    // fall to the default case below.
                    response.Headers.Add("ErrorRow", pclist.Row.ToString());
                    response.Headers.Add("ErrorColumn", pclist.Column.ToString());
                    response.Headers.Add("ErrorSerial", pclist.ErrorSerial);

                    // Each PCImportError value maps to its own content type suffix; any other
                    // value gets the generic import-error type.
                    switch (pclist.ImportError)
                    {
                        case PCImportError.NoHeader:
                            response.ContentType = "application/x-pclist-import-error-noheader";
                            break;

                        case PCImportError.DuplicateHeader:
                            response.ContentType = "application/x-pclist-import-error-duplicateheader";
                            break;

                        case PCImportError.Count:
                            response.ContentType = "application/x-pclist-import-error-count";
                            break;

                        case PCImportError.DuplicateKey:
                            response.ContentType = "application/x-pclist-import-error-duplicatekey";
                            break;

                        case PCImportError.InvalidFormat:
                            response.ContentType = "application/x-pclist-import-error-invalid";
                            break;

                        case PCImportError.Constraint:
                            response.ContentType = "application/x-pclist-import-error-constraint";
                            break;

                        case PCImportError.TooMany:
                            response.ContentType = "application/x-pclist-import-error-toomany";
                            break;

                        case PCImportError.NotFound:
                            response.ContentType = "application/x-pclist-import-error-notfound";
                            break;

                        default:
                            response.ContentType = "application/x-pclist-import-error";
                            break;
                    }

                    // A body is written only when PCList produced error text. The content encoding
                    // and type are set before the first byte, because headers are sent when output
                    // begins.
                    if (!string.IsNullOrEmpty(pclist.ErrorData))
                    {
                        response.ContentEncoding = System.Text.Encoding.UTF8;

                        using (var ms = new System.IO.MemoryStream())
                        {
                            byte[] byte_stream = System.Text.Encoding.UTF8.GetBytes(pclist.ErrorData);
                            ms.Write(byte_stream, 0, byte_stream.Length);
                            ms.Position = 0;
                            ms.CopyTo(response.OutputStream);
                            ms.Close();
                        }
                    }
                }
            }
            else
            {
                response.ContentType = "application/x-pclist-import-none";
            }
        }
    }
}
