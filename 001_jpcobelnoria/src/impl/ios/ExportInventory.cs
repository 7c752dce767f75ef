/*
 * Builds an inventory CSV for the devices named in the request, writes it to a temporary file, and
 * sends the client only the download file name. The header and master sections come from XSLT
 * transforms of the master XML. Each selected device's data stream is then transformed in
 * parallel, and the rows are appended in order of device registration time. The written path is
 * kept in _path and exposed through FileName, so FileName is only meaningful after Proceed has
 * reached the write step. The response body is just the UTF-8 bytes of the file name, marked by a
 * custom content type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.IO;
using System.Xml.Xsl;
using Ionic.Zip;
using Microsoft.Win32;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.device;
using Util;

using jp.co.belnoria.ios.check;
using jp.co.belnoria.ios.master;

using System.Security.Principal;
using System.Net;

using System.Threading.Tasks;
namespace jp.co.belnoria.impl.ios
{
	[Module(Name = "ExportInventory")]
	public class ExportInventory : HttpAction, IExportAction
	{
        /// <summary>
        /// Path of the CSV last written by Proceed; it stays null until Proceed reaches the file
        /// write.
        /// </summary>
        private string _path = null;

        public string FileName { get { return this._path; } }

		void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
		{
            // One timestamp is taken up front so the file name suffix and every "outputdate"
            // parameter agree, even though devices are transformed at different moments.
            var dtNow = DateTime.Now;
            // Produces an underscore, eight date digits, another underscore and six time digits,
            // which is later placed between the file name prefix and ".csv".
            var strCsvDate = dtNow.ToString("_yyyyMMdd_HHmmss");
            var tempPath = Util.FileUtil.GetTempPath();
            Directory.CreateDirectory(tempPath);
            response.ContentType = "application/x-iosinspector-filename";

            // 対象デバイス一覧
            var devices = request.GetParameter("SelectedDevice");
            // UUIDs are separated by semicolons. A missing or empty parameter gives an empty
            // array, so no device rows are exported, but the header and master sections still are.
            var targets = string.IsNullOrEmpty(devices) ? new string[] { } : devices.Split(';');

            var masterFac = jp.co.belnoria.ios.master.MasterManagerFactory.newFactory();
            var masterMgr = masterFac.newManager();
            var masterNow = masterMgr.Current;

            var devFac = jp.co.belnoria.ios.device.DeviceManagerFactory.newFactory();
            var devMgr = devFac.newManager();
            devMgr.UpdateAll(false);

            var strBldCsv = new StringBuilder();
            var strXmlPath = @".\conf\master.xml";

            // ヘッダー情報を付与
            var strXslPath = @".\xslt\CSV_InventoryHeader.xslt";
            // Each section is optional: if either the master XML or its stylesheet is absent, the
            // section is silently left out.
            if (File.Exists(strXmlPath) && File.Exists(strXslPath))
            {
                var dicHeader = new Dictionary<string, object> { };
                dicHeader.Add("outputdate", dtNow.ToString("F"));
                string strHeader = Util.XML.XslTransformToString(strXmlPath, strXslPath, dicHeader);
                // Appended without a trailing newline, so the master section follows directly
                // after whatever the header stylesheet ends with.
                strBldCsv.Append(strHeader);
            }

            // マスター情報を付与
            strXslPath = @".\xslt\CSV_InventoryMaster.xslt";
            if (File.Exists(strXmlPath) && File.Exists(strXslPath))
            {
                var dicMaster = new Dictionary<string, object> { };
                dicMaster.Add("outputdate", dtNow.ToString("F"));
                string strMaster = Util.XML.XslTransformToString(strXmlPath, strXslPath, dicMaster);
                strBldCsv.AppendLine(strMaster);
            }

            // Parallel iterations finish in arbitrary order, so each result is stored with its
            // device's registration time and sorted afterwards.
            var csvResults = new List<Tuple<DateTime, string>>();

            // synchronization
            var syncObject = new Object();
            // The filter runs over the device list, so a UUID that matches no device is ignored,
            // and a UUID listed twice still yields one row for that device.
            Parallel.ForEach(devMgr.List().Where(n => targets.Contains(n.UUID)), dev =>
            {
                var rIS = dev.OpenStream();
                var dicDevice = new Dictionary<string, object> { };
                dicDevice.Add("outputdate", dtNow.ToString("F"));
                dicDevice.Add("mastername", masterNow.Name);
                dicDevice.Add("devicename", dev.Name);
                dicDevice.Add("modified", masterNow.Modified.ToString("F"));
                dicDevice.Add("created", dev.Registered.ToString("F"));
                // Gives the stylesheet the device's unmatched item count.
                dicDevice.Add("count", dev.UnMatchCount);

                var strCsv = Util.XML.XslTransformToString(rIS, @".\xslt\CSV_Inventory.xslt", dicDevice);
                var csvTuple = new Tuple<DateTime, string>(dev.Registered, strCsv);
                // List<T> is not thread-safe, so the lock serialises adds from the parallel
                // workers.
                lock (syncObject)
                {
                    csvResults.Add(csvTuple);
                }
                rIS.Close();
            });

            // csv順をTIME昇順に変換
            foreach (var csvTuple in csvResults.OrderBy(n => n.Item1))
            {
                // OrderBy is stable, but devices with equal registration times enter the list in
                // completion order, so their relative order can differ between runs.
                strBldCsv.AppendLine(csvTuple.Item2);
            }

            // CSVを出力
            this._path = System.IO.Path.Combine(tempPath, "exportlist.csv");
            // The file on disk always has the fixed name exportlist.csv and is overwritten by each
            // export; only the client sees the dated name. Encoding.UTF8 makes WriteAllText emit a
            // byte order mark.
            System.IO.File.WriteAllText(this._path, strBldCsv.ToString(), Encoding.UTF8);

            // ファイル名を生成
            response.ContentEncoding = Encoding.UTF8;
            var strFileName = "インベントリ一覧" + strCsvDate + ".csv";

            // カスタムヘッダーを生成
            using (var msProtocol = new MemoryStream())
            {
                // ファイル名を設定
                byte[] baProtocolFileName = Encoding.UTF8.GetBytes(strFileName);

                // カスタムヘッダーを設定
                msProtocol.Write(baProtocolFileName, 0, baProtocolFileName.Length);
                // The write leaves the position at the end, and CopyTo copies from the current
                // position, so without this rewind nothing would be sent.
                msProtocol.Position = 0;
                msProtocol.CopyTo(response.OutputStream);
                msProtocol.Close();
            }
		}
	}
}
