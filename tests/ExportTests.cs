/*
 * Checks the CSV and zip files the app offers for download, reading each export's bytes and the
 * file name it reports. ExportAll gives a zip with a device list, the master and one diff file per
 * device. ExportInventory gives one CSV whose rows are the master and the chosen devices. The
 * tests cover CSV quoting, ordering by collection time, and behaviour before any master exists.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class ExportTests
  {
    static string[] Lines(byte[] file)
    {
      // Drops the UTF-8 byte order mark and empty entries, so a trailing newline adds no line and
      // indexes count only written lines.
      return Encoding.UTF8.GetString(file).TrimStart('\uFEFF').Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
    }

    // An exported zip, its names in Shift_JIS.
    static ZipArchive Zip(byte[] file)
    {
      // Entry names are decoded as Shift_JIS; with another encoding the Japanese names would not
      // match.
      return new ZipArchive(new MemoryStream(file), ZipArchiveMode.Read, false, Encoding.GetEncoding("Shift_JIS"));
    }

    [Fact]
    public void ExportAllZipsListMasterAndDiffs()
    {
      using (var app = new AppServer())
      {
        app.Device("a.xml", "Same", "u-a", AppServer.OS("17.2"));
        app.Device("b.xml", "Same", "u-b", AppServer.OS("16.0"));
        app.Post("MasterSave", "SelectedDevice", "u-a", "General/OSVersion:full", "Full");
        string shown;
        var zip = Zip(app.Export("ExportAll", out shown));
        Assert.Matches(@"^エクスポート_\d{8}_\d{6}\.zip$", shown);
        var names = zip.Entries.Select(n => n.FullName).ToArray();
        Assert.Equal(4, names.Length);
        // The stamp is the 16 characters after the prefix: an underscore, eight digits, an
        // underscore and six digits. Every entry name ends with this same stamp.
        var stamp = shown.Substring("エクスポート".Length, 16);
        Assert.Contains("Same" + stamp + ".csv", names);
        // Both devices are named Same, so the second diff file gets (1) to keep the names apart.
        Assert.Contains("Same(1)" + stamp + ".csv", names);
        Assert.Contains("マスター設定" + stamp + ".csv", names);

        var list = new StreamReader(zip.GetEntry("取得デバイス一覧" + stamp + ".csv").Open()).ReadToEnd();
        Assert.Contains("デバイス数,2", list);
        Assert.Contains("不一致デバイス数,1", list);
        Assert.Contains(",○", list);
        Assert.Contains(",×", list);
        var master = new StreamReader(zip.GetEntry("マスター設定" + stamp + ".csv").Open()).ReadToEnd();
        // A master row holds the path, the quoted value, the rule, two quoted empty fields and a
        // trailing comma.
        Assert.Contains("General/OSVersion,\"17.2\",Full,\"\",\"\",", master);
        var diffs = names.Where(n => n.StartsWith("Same")).Select(n => new StreamReader(zip.GetEntry(n).Open()).ReadToEnd()).ToArray();
        // A diff row holds the path, the device value, the master value and a mark: × for 16.0
        // against 17.2, ○ for the matching device.
        Assert.Contains(diffs, n => n.Contains("General/OSVersion,\"16.0\",\"17.2\",×"));
        Assert.Contains(diffs, n => n.Contains("General/OSVersion,\"17.2\",\"17.2\",○"));
      }
    }

    [Fact]
    public void ExportInventoryOfSelectedDevicesInTimeOrder()
    {
      using (var app = new AppServer())
      {
        // Old is collected an hour earlier, which decides the row order checked below.
        app.Device("old.xml", "Old", "u-old", AppServer.OS("16.0"), DateTime.Now.AddHours(-1));
        app.Device("new.xml", "New", "u-new", AppServer.OS("17.2"));
        app.Post("MasterSave", "SelectedDevice", "u-new", "General/OSVersion:full", "Full");
        string shown;
        // Several devices are passed as one value, separated by a semicolon.
        var both = Lines(app.Export("ExportInventory", out shown, "SelectedDevice", "u-new;u-old"));
        Assert.Matches(@"^インベントリ一覧_\d{8}_\d{6}\.csv$", shown);
        Assert.Equal("デバイス名,取得日時,差異がある項目数,General/OSVersion", both[1]);
        Assert.StartsWith("マスター設定 New,", both[2]);
        // One line precedes the header, followed by the master row and one row per device. Devices
        // run oldest first, even though u-new was listed first.
        Assert.Equal(5, both.Length);
        Assert.StartsWith("Old,", both[3]);
        // The Old row ends with one differing item, then its OSVersion value.
        Assert.EndsWith(",1,\"16.0\"", both[3]);
        Assert.StartsWith("New,", both[4]);

        // One device gives the two opening lines, the master and one row, 4 in all; no selection
        // leaves only the first three.
        Assert.Equal(4, Lines(app.Export("ExportInventory", out shown, "SelectedDevice", "u-old")).Length);
        Assert.Equal(3, Lines(app.Export("ExportInventory", out shown)).Length);
      }
    }

    [Fact]
    public void ValuesWithCommasAndQuotesStayOneCell()
    {
      using (var app = new AppServer())
      {
        app.Device("a.xml", "A", "u-a", "<General><Model>iPad13,1</Model></General>");
        app.Device("b.xml", "B", "u-b", "<General><Model>iPad13,2 \"Wi-Fi\"</Model></General>");
        app.Post("MasterSave", "SelectedDevice", "u-a", "General/Model:full", "Full");
        string shown;
        var zip = Zip(app.Export("ExportAll", out shown));
        var files = zip.Entries.Select(n => new StreamReader(n.Open()).ReadToEnd()).ToArray();
        // Commas stay inside quotes and inner quotes are doubled, so each value stays in one cell.
        Assert.Contains(files, n => n.Contains("\nGeneral/Model,\"iPad13,2 \"\"Wi-Fi\"\"\",\"iPad13,1\",×\n"));
        Assert.Contains(files, n => n.Contains("\nGeneral/Model,\"iPad13,1\",Full,\"\",\"\",\n"));
        var inventory = Lines(app.Export("ExportInventory", out shown, "SelectedDevice", "u-b"));
        Assert.EndsWith(",\"iPad13,1\"", inventory[2]);
        Assert.EndsWith(",1,\"iPad13,2 \"\"Wi-Fi\"\"\"", inventory[3]);
      }
    }

    [Fact]
    public void ExportsWorkBeforeAnyMaster()
    {
      using (var app = new AppServer())
      {
        app.Device("a.xml", "A", "u-a", AppServer.OS("17.2"));
        string shown;
        var zip = Zip(app.Export("ExportAll", out shown));
        // Without a master the zip holds only the device list and A's diff file, which ends right
        // after its header.
        Assert.Equal(2, zip.Entries.Count);
        var diff = new StreamReader(zip.Entries.Single(n => n.FullName.StartsWith("A_")).Open()).ReadToEnd();
        Assert.EndsWith("項目,デバイスの値,マスターの値,一致\n", diff);
        var inventory = Lines(app.Export("ExportInventory", out shown, "SelectedDevice", "u-a"));
        // Without a master the inventory has no opening or master lines, only the device row.
        Assert.StartsWith("A,", inventory.Single());
      }
    }
  }
}
