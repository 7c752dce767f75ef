/*
 * Builds the item list for a network configuration export. It reads the initial_wired or
 * initial_wifi item lines and expands each one against the parameter names declared in the
 * client's methods.xml. The expanded names are written as one comma-separated line to
 * initiallist.csv in a temp directory, and the response body carries only the suggested download
 * name. The framework reads the written path through IExportAction.FileName, which holds a value
 * only after Proceed has set _path.
 */
using System;
using System.Net;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Util;

namespace jp.co.belnoria.impl.action
{
    [Module(Name = "ExportNetwork")]
    public class ExportNetwork : HttpAction, IExportAction
    {
        /// <summary>
        /// Set by each Proceed call and read back through FileName on the same instance.
        /// </summary>
        private string _path;

        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            string wired = request.GetParameter("wired");

            string temp = FileUtil.GetTempPath();
            Directory.CreateDirectory(temp);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            string fn = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "initial_wifi");
            // Only the exact value "1" selects the wired list; any other value, or none, uses the
            // wifi list.
            if (!string.IsNullOrEmpty(wired) && wired == "1")
            {
                fn = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "initial_wired");
            }
            string[] lines = File.ReadAllLines(fn);

            string methodsfile = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "client", "methods.xml");
            MethodXml methods = new MethodXml(methodsfile);
            // Without methods.xml the action answers with the error type, writes no file and
            // leaves _path unset.
            if (!methods.Initialized)
            {
                response.ContentType = "application/x-iosinspector-error";
                return;
            }

            response.ContentType = "application/x-iosinspector-filename";

            System.Collections.Generic.List<string> splist = new System.Collections.Generic.List<string>();

            foreach (var line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    string title;
                    string name;
                    // A line "Title;Name" gives a display title and a method name, and fields
                    // after the second are ignored. A line without a semicolon uses the same text
                    // for both.
                    if (line.Contains(";"))
                    {
                        var parse = line.Split(';');
                        title = parse[0];
                        name = parse[1];
                    }
                    else
                    {
                        title = line;
                        name = line;
                    }

                    var valuenames = methods.GetValueNames(name);
                    // No parameters writes the bare name. One parameter also writes the bare name.
                    // Several parameters write one name[param] entry each, so method Dns with
                    // primary and secondary gives "Dns[primary],Dns[secondary],".
                    if (valuenames == null)
                    {
                        // Every entry carries its own trailing comma, so the written line ends
                        // with a comma.
                        sb.AppendFormat("{0},", name);
                        splist.Add(title);
                    }
                    else if (valuenames.Count() == 1)
                    {
                        sb.AppendFormat("{0},", name);

                        splist.Add(string.Format("{0}[{1}]", title, valuenames[0]));
                    }
                    else
                    {
                        foreach (var valuename in valuenames)
                        {
                            sb.AppendFormat("{0}[{1}],", name, valuename);

                            splist.Add(string.Format("{0}[{1}]", title, valuename));
                        }
                    }
                }
            }

            _path = Path.Combine(temp, "initiallist.csv");
            File.WriteAllText(_path, sb.ToString(), System.Text.Encoding.UTF8);

            response.ContentEncoding = System.Text.Encoding.UTF8;

            // The body holds only this file name; the CSV itself is reached through the FileName
            // path.
            string output = "networkconf.csv";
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
