/*
 * Produces an evidence CSV of all PC devices. It reloads the device list and writes a header from
 * CSV_header.csv extended with the item names in the items file. It then appends one line per
 * device, made by applying CSV_Evidence.xslt to the device's XML stream. Devices are sorted by
 * UUID, so the row order is the same between runs. The CSV goes to evidencelist.csv in the temp
 * directory, exposed through IExportAction.FileName, and the body carries only the download name.
 */
using System;
using System.Net;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.device;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Util;

namespace jp.co.belnoria.impl.action
{
    [Module(Name = "ExportPCEvidence")]
    public class ExportPCEvidence : HttpAction, IExportAction
    {
        private string _path;

        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            var factory = DeviceManagerFactory.newFactory("PCDevice");
            var manager = factory.newManager();
            // UpdateAll rebuilds the device dictionary from the client data folder, and List below
            // reads that snapshot.
            manager.UpdateAll(false);

            string temp = FileUtil.GetTempPath();
            Directory.CreateDirectory(temp);

            response.ContentType = "application/x-iosinspector-filename";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            string header_file = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "CSV_header.csv");
            string[] header = System.IO.File.ReadAllLines(header_file);

            string fn = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "items");
            // If the items file is missing, one empty item stands in, so the header gains a single
            // full-width-space column.
            string[] targetitems = new string[] { "" };
            if (File.Exists(fn))
            {
                targetitems = System.IO.File.ReadAllLines(fn);
            }

            // The item names continue the first header line directly; no separator is added
            // between the two.
            sb.Append(header[0]);
            foreach (var item in targetitems)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    string title;
                    string name;
                    // Items use the same Title;Name format as in ExportNetwork, but only the name
                    // goes into the header.
                    if (item.Contains(";"))
                    {
                        var parse = item.Split(';');
                        title = parse[0];
                        name = parse[1];
                    }
                    else
                    {
                        title = item;
                        name = item;
                    }
                    sb.Append(name);
                }
                else
                {
                    // A blank item line becomes a full-width-space cell, so the columns after it
                    // keep their positions.
                    sb.Append("　");
                }
                // Every cell, the last included, is followed by a comma.
                sb.Append(",");
            }
            sb.AppendLine();
            // A second header line is copied only if present, and any further lines are ignored.
            if (header.Count() > 1)
            {
                sb.AppendLine(header[1]);
            }

            //dump chucked informations.
            string xslfn = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "CSV_Evidence.xslt");
            foreach (var d in manager.List().OrderBy(n => n.UUID))
            {
                var s = d.OpenStream();
                string line = Util.XML.XslTransformToString(s, xslfn, null);
                sb.AppendLine(line);
                s.Close();
            }

            _path = Path.Combine(temp, "evidencelist.csv");
            File.WriteAllText(_path, sb.ToString(), System.Text.Encoding.UTF8);

            response.ContentEncoding = System.Text.Encoding.UTF8;

            string output = "設定結果.csv";
            using (var ms = new System.IO.MemoryStream())
            {
                byte[] byte_stream = System.Text.Encoding.UTF8.GetBytes(output);
                ms.Write(byte_stream, 0, byte_stream.Length);
                ms.Position = 0;
                ms.CopyTo(response.OutputStream);
                ms.Close();
            }
        }

        string IExportAction.FileName
        {
            get { return _path; }
        }
    }
}
