/*
 * Checks the PC list flow. A CSV is uploaded with ImportPCList and validated by CheckPCList.
 * ApplyPCList then writes it into the client data folder as one XML file per serial number, or as
 * common.xml when the list has no SerialNumber column. Client must run first, since checks fail
 * until pcdata/clientdir names a client root. Later tests count applied PCs, clear the folder and
 * read the exported inventory and evidence CSVs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class PCListTests
  {
    /// <summary>
    /// SN2 comes before SN1 so the export test can show rows are sorted by serial rather than by
    /// list order.
    /// </summary>
    const string TwoPCs = "SerialNumber,ComputerName,Wifi[SSID],Wifi[Security]\nSN2,PC-2,office,WPA3\nSN1,PC-1,office,WPA2\n";

    // Sets the client folder and gives its data folder.
    static string Client(AppServer app)
    {
      // The client root path is written on one line; the data folder lies in client/data below it.
      app.Write("pcdata/clientdir", app.File("clientroot") + "\n");
      return app.File("clientroot/client/data");
    }

    static string PCFile(string data, string serial)
    {
      // Each PC file is named by the upper-case hex SHA-1 of the UTF-8 serial. BitConverter
      // separates the bytes with dashes, which are removed, so every name is 40 characters plus
      // .xml.
      var hash = new SHA1Managed().ComputeHash(Encoding.UTF8.GetBytes(serial));
      return Path.Combine(data, BitConverter.ToString(hash).Replace("-", "") + ".xml");
    }

    static HttpResponseMessage Check(AppServer app, string csv)
    {
      app.Upload("ImportPCList", csv);
      return app.Post("CheckPCList");
    }

    static void Apply(AppServer app, string csv)
    {
      // Check must report ok before ApplyPCList is posted, so both steps run in that order.
      Assert.Equal("application/x-pclist-import-ok", AppServer.Type(Check(app, csv)));
      Assert.Equal("application/x-pclist-import-complete", AppServer.Type(app.Post("ApplyPCList")));
    }

    [Fact]
    public void ListIsCheckedAndAppliedPerPCOrCommon()
    {
      using (var app = new AppServer())
      {
        var data = Client(app);
        Apply(app, TwoPCs);
        var pc = XDocument.Load(PCFile(data, "SN1")).Root;
        Assert.Equal("SN1", pc.Element("SerialNumber").Value);
        // A newly applied PC starts with Done false.
        Assert.Equal("false", pc.Element("Done").Value);
        var wifi = pc.Elements("Data").Single(n => n.Element("Name").Value == "Wifi");
        Assert.Equal("office", wifi.Elements("Param").Single(n => (string)n.Attribute("name") == "SSID").Value);
        // ComputerName, a column without brackets, is stored as one Param, while Wifi gets one
        // named Param per bracketed column.
        Assert.Equal("PC-1", pc.Elements("Data").Single(n => n.Element("Name").Value == "ComputerName").Element("Param").Value);
        Assert.True(File.Exists(PCFile(data, "SN2")));

        // This list has no SerialNumber column, so its row goes into common.xml.
        Apply(app, "TimeZone,ComputerName\nTokyo,SHARED\n");
        Assert.Contains("<Name>TimeZone</Name>", File.ReadAllText(Path.Combine(data, "common.xml")));
      }
    }

    [Fact]
    public void CheckNeedsClientDirectoryAndUpload()
    {
      using (var app = new AppServer())
      {
        // Without a client directory the check fails even though a list was uploaded.
        Assert.Equal("application/x-pclist-import-error-noclient", AppServer.Type(Check(app, TwoPCs)));
        Client(app);
        // The list uploaded before the failed check is not used again: with no new upload the
        // answer is none.
        Assert.Equal("application/x-pclist-import-none", AppServer.Type(app.Post("CheckPCList")));
      }
    }

    [Fact]
    public void CheckReportsErrors()
    {
      using (var app = new AppServer())
      {
        Client(app);
        // Checks the error type and the row, column and serial headers. Rows and columns count
        // from 1, and a missing serial header reads as empty.
        Action<string, string, string, string, string> error = (csv, type, row, column, serial) =>
        {
          var response = Check(app, csv);
          Assert.Equal("application/x-pclist-import-error-" + type, AppServer.Type(response));
          Assert.Equal(row, response.Headers.GetValues("ErrorRow").Single());
          Assert.Equal(column, response.Headers.GetValues("ErrorColumn").Single());
          Assert.Equal(serial, response.Headers.GetValues("ErrorSerial").SingleOrDefault() ?? "");
        };
        error("\nSN1,PC-1\n", "noheader", "1", "1", "");
        error("SerialNumber,ComputerName,ComputerName\n", "duplicateheader", "1", "3", "");
        error("SerialNumber,Printer\n", "notfound", "1", "2", "");
        // The third cell has no header, and the serial of that row is reported.
        error("SerialNumber,ComputerName\nSN1,PC-1,extra\n", "count", "2", "3", "SN1");
        // The second SN1 row, row 3, repeats the key in column 1.
        error("SerialNumber,ComputerName\nSN1,PC-1\nSN1,PC-2\n", "duplicatekey", "3", "1", "SN1");
        error("SerialNumber,Wifi[Security]\nSN1,WEP\n", "constraint", "2", "2", "SN1");
        // For a constraint error the body holds the rejected value.
        Assert.Equal("WEP", AppServer.Body(Check(app, "SerialNumber,Wifi[Security]\nSN1,WEP\n")));
      }
    }

    [Fact]
    public void CountDoneAndClear()
    {
      using (var app = new AppServer())
      {
        var data = Client(app);
        Apply(app, TwoPCs);
        Apply(app, "TimeZone\nTokyo\n");
        // Two PCs are applied and none is done yet; the count reads the Done element of each PC
        // file.
        Assert.Equal("0", app.Tag("CountDonePCList"));
        var pc = XDocument.Load(PCFile(data, "SN2"));
        pc.Root.Element("Done").Value = "true";
        pc.Save(PCFile(data, "SN2"));
        Assert.Equal("1", app.Tag("CountDonePCList"));

        app.Post("ClearPCList");
        // Clearing removes every file in the data folder, common.xml included.
        Assert.Empty(Directory.GetFiles(data));
      }
    }

    [Fact]
    public void ExportsListPCsInSerialOrder()
    {
      using (var app = new AppServer())
      {
        Client(app);
        Apply(app, TwoPCs);
        string shown;
        var inventory = Encoding.UTF8.GetString(app.Export("ExportPCInventory", out shown)).TrimStart('\uFEFF').Split('\n');
        Assert.Equal("inventory.csv", shown);
        // The inventory header names the serial and applied columns. Settings follow in each row
        // as name=value.
        Assert.Equal("シリアル番号,適用済み,", inventory[0]);
        Assert.StartsWith("SN1,false,", inventory[1]);
        Assert.Contains("Wifi[SSID]=office", inventory.First(n => n.StartsWith("SN2")));

        var evidence = Encoding.UTF8.GetString(app.Export("ExportPCEvidence", out shown)).TrimStart('\uFEFF').Split('\n');
        Assert.Equal("設定結果.csv", shown);
        Assert.Equal("シリアル番号,適用済み,ComputerName,TimeZone,", evidence[0]);
        // Evidence rows are sorted by serial. 未 marks a PC not yet applied, and an empty cell is a
        // setting with no value for that PC.
        Assert.Equal("SN1,未,PC-1,,", evidence[1]);
        Assert.Equal("SN2,未,PC-2,,", evidence[2]);
      }
    }
  }
}
