/*
 * Endpoint, open without authentication, through which a client registers its serial number
 * against the license. Under a process-wide write lock it loads the license and puts a
 * one-character status in the body: "2" when CheckExpire fails, "1" when the serial is already
 * registered or was just consumed, and "3" when CheckNumberOfDevices2 refuses another device.
 * Serials are stored with the "W_" prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Util;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ios.server;
using jp.co.belnoria.impl.ios.license;


namespace jp.co.belnoria.impl.win.action
{
    [Module(Name = "LisenceConsume", requireAuth = false)]
    public class LisenceConsumeAction : HttpAction
    {
        /// <summary>
        /// Static, so every request shares one lock. Holding the write lock across the check and
        /// the Consume keeps two clients from both taking the last free slot.
        /// </summary>
        private static ReaderWriterLockSlim locker = new ReaderWriterLockSlim();

        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            string serial = request.GetParameter("SerialNumber");

            var resultstatus = "0";

            LicenseReader reader;

            try
            {
                locker.EnterWriteLock();

                reader = new LicenseReader();

                reader.Initialize();

                // A missing SerialNumber gives null, and concatenation with null yields just "W_".
                string serialkey = "W_" + serial;

                // Expiry is tested first, so an expired license answers "2" even for a serial that
                // is already registered.
                if (!reader.CheckExpire())
                {
                    resultstatus = "2";
                }
                else if (reader.IsRegistered(serialkey))
                {
                    resultstatus = "1";
                }
                else if (reader.CheckNumberOfDevices2())
                {
                    //ライセンスに登録する
                    reader.Consume(new Tuple<string, string, DateTime>(serialkey, "", DateTime.Now));

                    resultstatus = "1";
                }
                else
                {
                    resultstatus = "3";
                }
            }
            finally
            {
                locker.ExitWriteLock();
            }

            MemoryStream ms = new MemoryStream();
            byte[] result_stream = Encoding.UTF8.GetBytes(resultstatus);
            ms.Write(result_stream, 0, result_stream.Length);
            ms.Position = 0;
            // The length is set before the body is written, because headers go out when output
            // begins.
            response.ContentLength64 = result_stream.Length;
            ms.CopyTo(response.OutputStream);
            ms.Close();
        }
    }
}
