/*
 * Builds an export zip. It refreshes the devices, then writes a device-list CSV, a master-settings
 * CSV and one CSV per device into a temp directory, and zips that directory. The response carries
 * only a suggested download name, while FileName holds the zip path. One timestamp taken at the
 * start marks every file name and every output date.
 */
using System;
using System.Collections.Generic;
using System.Text;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ws;
using System.Net;
using System.IO;
using System.Security.Principal;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.impl.ios.device;
using jp.co.belnoria.impl.ios.master;
using jp.co.belnoria.ws.util;
using Util;
using jp.co.belnoria.ios.diff;
using System.Threading.Tasks;
using jp.co.belnoria.ios.master;
using Ionic.Zip;

namespace jp.co.belnoria.impl.ios
{
  [Module(Name = "ExportAll")]
  public class ExportAllAction : HttpAction,IExportAction
  {
    /// <summary>
    /// Null until Proceed has finished an export.
    /// </summary>
    private string _path;
    public string FileName { 
      get {
        return _path;
      } 
    }
    void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
    {
      var now = DateTime.Now;

      // This suffix goes before each .csv extension and into the download name.
      var filedate = now.ToString("_yyyyMMdd_HHmmss");
      var tempdir = FileUtil.GetTempPath();
      Directory.CreateDirectory(tempdir);
      response.ContentType = "application/x-iosinspector-filename";

      MasterManagerFactory mmf = MasterManagerFactory.newFactory();
      IMasterManager mm = mmf.newManager();
      IMasterInfo master = mm.Current;
      DeviceManagerFactory factory = DeviceManagerFactory.newFactory();
      IDeviceManager manager = factory.newManager();

      manager.UpdateAll();

      // The template's placeholders 0 to 8 take, in order: output time, master name, master
      // modified and created times, total unmatched items, last collation time, device count,
      // unmatched device count and the device rows.
      var listFormat = File.ReadAllText(@"csv\devicelist.csv", Encoding.UTF8);
      int diffItems = 0;
      var devs = new StringBuilder();
      foreach (var dev in manager.List())
      {
        // Names are quoted with inner quotes doubled, so a"b becomes "a""b". The name is followed
        // by the full registration time and a matched or unmatched mark.
        devs.AppendFormat("\"{0}\",{1},{2}",dev.Name.Replace("\"","\"\""),dev.Registered.ToString("F"),dev.IsMatched?"○":"×");
        devs.AppendLine();
        diffItems += dev.UnMatchCount;
      }
      string lists = string.Format(listFormat,now.ToString("F"), master.Name, master.Modified.ToString("F"), master.Created.ToString("F"), diffItems, manager.LastCollation.ToString("F"), manager.CountDevice(), manager.CountUnmatchDevice(),devs.ToString());


      File.WriteAllText(tempdir+@"\取得デバイス一覧" + filedate + ".csv", lists, Encoding.UTF8);

      var xmlpath = @".\conf\master.xml";

      var xslpath = @".\xslt\masterCSV.xslt";

      // The master-settings CSV is skipped without error if either file is missing.
      if (File.Exists(xmlpath) && File.Exists(xslpath))
      {

        var args = new Dictionary<string, object>();
        args.Add("outputdate", now.ToString("F"));
        args.Add("mastername", master.Name);
        args.Add("modified", master.Modified.ToString("F"));
        args.Add("created", master.Created.ToString("F"));
        var csv = XML.XslTransformToString(xmlpath, xslpath, args);
        File.WriteAllText(tempdir + @"\マスター設定" + filedate + ".csv", csv, Encoding.UTF8);
      }

      UniqueChecker.Init();
      // Every device's uniqueness check finishes before any per-device CSV is built.
      Parallel.ForEach(manager.List(), dev => dev.CheckUnique());

      var syncObject = new Object();
      Parallel.ForEach(manager.List(), dev =>
      {
        Stream strm = dev.OpenStream();
        MemoryStream ms = DiffManager.test(strm);
        ms.Position = 0;
        
        var args = new Dictionary<string, object>();
        args.Add("outputdate", now.ToString("F"));
        args.Add("mastername", master.Name);
        args.Add("devicename", dev.Name);
        args.Add("modified", master.Modified.ToString("F"));
        args.Add("created", dev.Registered.ToString("F"));
        args.Add("count", dev.UnMatchCount);
        var csv = XML.XslTransformToString(ms, @".\xslt\deviceCSV.xslt", args);

        strm.Close();
        ms.Close();
        var path = tempdir + @"\" + dev.Name + filedate + ".csv";
        int cnt = 1; 
        
        // File naming is serialized here so that devices with the same name each get their own
        // file: Name+suffix.csv, then Name(1)+suffix.csv, then Name(2) and so on.
        lock(syncObject)
        {
          while (File.Exists(path))
          {
            path = tempdir + @"\" + dev.Name + "(" + cnt + ")" + filedate + ".csv";
            cnt++;
          }
          File.WriteAllText(path, csv, Encoding.UTF8);
        }
      });

      _path = Path.Combine(tempdir, @"export.zip");

      // Entry names are stored in Shift_JIS.
      using (var zip = new ZipFile(Encoding.GetEncoding("Shift_JIS")))
      {
        zip.AddDirectory(tempdir);
        zip.Save(_path);
      }

      response.ContentEncoding = Encoding.UTF8;
      string filename = "エクスポート" + filedate + ".zip";
      // The body is just the UTF-8 file name, which matches the custom content type.
      using (var messageStream = new MemoryStream())
      {
        byte[] outb = Encoding.UTF8.GetBytes(filename);
        messageStream.Write(outb, 0, outb.Length);
        messageStream.Position = 0;
        messageStream.CopyTo(response.OutputStream);
        messageStream.Close();
      }
    }
  }
}
