/*
 * Drives the app through AppServer to check collation against the master. Devices are registered,
 * and a master is either saved from a device or written as conf/master.xml; the DeviceMaster and
 * DiffInfo pages are then read back by cell label. Most tests build their state first (devices,
 * master, an optional check list) and only then post CheckAllDevs or fetch a page, because the
 * counts shown depend on what exists at that moment. Rule tests write the master XML directly so
 * each rule attribute can be set without the save form.
 */
using System.IO;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class DiffTests
  {
    // Two devices, one that matches the master made from it, one that differs in its Full item.
    static void Collected(AppServer app)
    {
      app.Device("good.xml", "Good", "u-good", AppServer.OS("17.2"));
      app.Device("bad.xml", "Bad", "u-bad", AppServer.OS("16.0"));
      // Saving from u-good makes 17.2 the master value. Form fields are named path:field, here the
      // Full rule for General/OSVersion.
      app.Post("MasterSave", "SelectedDevice", "u-good", "General/OSVersion:full", "Full");
    }

    static string Differing(AppServer app, string uuid)
    {
      // Reads the differing-items count cell from one device's DiffInfo page as text, so callers
      // compare it with strings such as "0".
      return AppServer.Cell(app.Tag("DiffInfo", "?SelectedDevice=" + uuid), "差異がある項目数");
    }

    [Fact]
    public void DeviceMasterBeforeAnyMaster()
    {
      using (var app = new AppServer())
      {
        // With no master saved, the page must warn, show "-" as the last collation time and
        // disable its controls.
        var html = app.Tag("DeviceMaster");
        Assert.Contains("alert('マスター設定デバイスが登録されていません。", html);
        Assert.Equal("-", AppServer.Cell(html, "最終突合日時"));
        Assert.Contains("disabled", html);
      }
    }

    [Fact]
    public void CollationCountsUnmatchedDevices()
    {
      using (var app = new AppServer())
      {
        Collected(app);
        // Collation must run before the page shows counts. Of the two devices only Bad differs,
        // giving 2 devices and 1 unmatched.
        app.Post("CheckAllDevs");
        var html = app.Tag("DeviceMaster");
        Assert.Contains("checkDev(true)", html);
        Assert.NotEqual("-", AppServer.Cell(html, "最終突合日時"));
        Assert.Equal("2", AppServer.Cell(html, "デバイス数"));
        Assert.Equal("1台", AppServer.Cell(html, "マスター設定と異なるデバイス"));
      }
    }

    [Fact]
    public void CollationWithCheckList()
    {
      using (var app = new AppServer())
      {
        Collected(app);
        // One of the three check-list UUIDs matches no device, so only two can be collated and the
        // page shows 2/3.
        app.Write("conf/checklist.csv", "u-good\nu-bad\nu-missing\n");
        app.Post("CheckAllDevs", "enablelist", "true");
        var html = app.Tag("DeviceMaster");
        Assert.Equal("2/3", AppServer.Cell(html, "チェックリスト (突合済み/全体)"));
        Assert.Equal("1台", AppServer.Cell(html, "チェックリストの不一致"));
        // Collation rewrites the check list, marking each collated UUID OK or NG and leaving the
        // unknown one unmarked.
        Assert.Equal(new[] { "u-good,OK", "u-bad,NG", "u-missing" }, File.ReadAllLines(app.File("conf/checklist.csv")));
      }
    }

    [Fact]
    public void DiffInfoShowsDeviceAndMaster()
    {
      using (var app = new AppServer())
      {
        Collected(app);
        var html = app.Tag("DiffInfo", "?SelectedDevice=u-bad");
        // The device's column comes first, then the master's column, which is named after the
        // device the master was saved from.
        Assert.Contains("<td width=\"100px\">Bad / ", html);
        Assert.Contains("<td>Good / ", html);
        Assert.Equal("1", AppServer.Cell(html, "差異がある項目数"));
        Assert.Equal("0", Differing(app, "u-good"));
        // The page's link hands the selected device on as one query value.
        Assert.Equal("SelectedDevice=a%26b", app.Tag("SelectedDevice", "?SelectedDevice=a%26b"));
      }
    }

    [Fact]
    public void PartRulesDefaultsAndListRule()
    {
      using (var app = new AppServer())
      {
        // The expected counts hold when Front compares the start of the value with compare and
        // Rear compares its end. They also need Language to fall back to its default when missing,
        // and Keyboards to be compared as a set, since b,a matches a,b.
        app.Write("conf/master.xml", "<Root><DeviceName>M</DeviceName><UUID>m</UUID><General>"
          + "<Model rule=\"Front\" compare=\"iPad\">iPad13,1</Model><Serial rule=\"Rear\" compare=\"01\">X01</Serial>"
          + "<Language rule=\"Full\" default=\"ja\">ja</Language></General>"
          + "<Keyboards rule=\"ArrayCheck\"><K>a</K><K>b</K></Keyboards></Root>");
        app.Device("ok.xml", "Ok", "u-ok", "<General><Model>iPad8,1</Model><Serial>Y01</Serial></General><Keyboards><K>b</K><K>a</K></Keyboards>");
        app.Device("part.xml", "Part", "u-part", "<General><Model>Mac</Model><Serial>010</Serial><Language>ja</Language></General><Keyboards><K>a</K><K>b</K></Keyboards>");
        app.Device("lang.xml", "Lang", "u-lang", "<General><Model>iPad</Model><Serial>01</Serial><Language>en</Language></General><Keyboards><K>a</K><K>b</K></Keyboards>");
        app.Device("list.xml", "List", "u-list", "<General><Model>iPad</Model><Serial>01</Serial></General><Keyboards><K>a</K><K>c</K></Keyboards>");
        // For Ok, iPad8,1 begins with iPad and Y01 ends with 01. Language is absent and the
        // keyboards differ only in order, so nothing differs.
        Assert.Equal("0", Differing(app, "u-ok"));
        // For Part, Mac does not begin with iPad and 010 does not end with 01, while ja and the
        // keyboards match, giving 2.
        Assert.Equal("2", Differing(app, "u-part"));
        // For Lang, only en against ja differs, giving 1.
        Assert.Equal("1", Differing(app, "u-lang"));
        // c is extra, b is short.
        Assert.Equal("2", Differing(app, "u-list"));
      }
    }

    [Fact]
    public void SiblingRuleWithMissingOrPathSibling()
    {
      using (var app = new AppServer())
      {
        // The {0} slot takes the children of the Wifi entry, so each case changes only the sibling
        // setting of SSID.
        const string master = "<Root><DeviceName>M</DeviceName><UUID>m</UUID><Wifi rule=\"MatchWithSibling2\"><E>{0}</E></Wifi></Root>";
        app.Device("a.xml", "A", "u-a", "<Wifi><E><SSID>office</SSID><Name>n2</Name></E></Wifi>");
        // No element is named by the sibling: the entry is judged by its ruled child alone.
        app.Write("conf/master.xml", string.Format(master, "<SSID rule=\"Full\" sibling=\"Name2\">office</SSID>"));
        Assert.Equal("0", Differing(app, "u-a"));
        // The sibling is a path: the master entry of n1 is short.
        app.Write("conf/master.xml", string.Format(master, "<SSID rule=\"Full\" sibling=\"./Name\">office</SSID><Name>n1</Name>"));
        Assert.Equal("1", Differing(app, "u-a"));
      }
    }

    [Fact]
    public void UniqueValueSharedByAnotherDeviceDiffers()
    {
      using (var app = new AppServer())
      {
        // The master value x matches no device. Yet the expected counts show a unique item is
        // judged by whether another device shares its value: a and b share "same" and count 1
        // each, while c counts 0.
        app.Write("conf/master.xml", "<Root><DeviceName>M</DeviceName><UUID>m</UUID><Name unique=\"true\">x</Name></Root>");
        app.Device("a.xml", "A", "u-a", "<Name>same</Name>");
        app.Device("b.xml", "B", "u-b", "<Name>same</Name>");
        app.Device("c.xml", "C", "u-c", "<Name>other</Name>");
        // Collation runs only after all three devices exist, since sharing is judged across them.
        app.Post("CheckAllDevs");
        Assert.Equal("1", Differing(app, "u-a"));
        Assert.Equal("1", Differing(app, "u-b"));
        Assert.Equal("0", Differing(app, "u-c"));
      }
    }
  }
}
