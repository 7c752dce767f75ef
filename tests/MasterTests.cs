/*
 * Checks how a master is built from a device through the MasterSave form, how the rule form is
 * filled, and how backups are made, listed, filtered, restored and deleted. Each test starts from
 * CreateMaster, which registers device u1 and saves conf/master.xml from it. The assertions then
 * read that XML or the pages AppServer renders. Backups are XML files in conf/backup named by the
 * app, so tests look their names up rather than build them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class MasterTests
  {
    // A master from device u1: a full-match rule, a part-match rule and an item created from default.xml.
    static void CreateMaster(AppServer app)
    {
      app.Device("a.xml", "Tablet", "u1", "<General><OSVersion>17.2</OSVersion><Model>iPad13,1</Model></General>");
      // OSVersion asks for the sibling option with an empty sibling, and Model uses a part match
      // at the rear against ",1". Language is marked for creation although u1 has no such element.
      app.Post("MasterSave", "SelectedDevice", "u1", "ExistMaster", "",
        "General/OSVersion:full", "Full", "General/OSVersion:option", "sibling", "General/OSVersion:sibling", "",
        "General/Model:part", "true", "General/Model:match", "Rear", "General/Model:text", ",1",
        "General/Language:create", "true", "General/Language:full", "Full");
    }

    static string[] Backups(AppServer app)
    {
      // Only file names are returned, as the MasterRestore and MasterDelete posts and the restore
      // link expect.
      return Directory.GetFiles(app.File("conf/backup"), "*.xml").Select(Path.GetFileName).ToArray();
    }

    [Fact]
    public void MasterIsCreatedFromDevice()
    {
      using (var app = new AppServer())
      {
        CreateMaster(app);
        var general = XDocument.Load(app.File("conf/master.xml")).Root.Element("General");
        Assert.Equal("Full", (string)general.Element("OSVersion").Attribute("rule"));
        // An empty sibling value leaves no sibling attribute on the saved element.
        Assert.Null(general.Element("OSVersion").Attribute("sibling"));
        Assert.Equal("Rear", (string)general.Element("Model").Attribute("rule"));
        Assert.Equal(",1", (string)general.Element("Model").Attribute("compare"));
        var language = general.Element("Language");
        // Language is absent on u1, yet it is saved with value ja and default ja.
        Assert.Equal("ja", language.Value);
        Assert.Equal("Full", (string)language.Attribute("rule"));
        Assert.Equal("ja", (string)language.Attribute("default"));
        // The name and UUID of the device the master came from are kept under MasterInfo.
        var info = XDocument.Load(app.File("conf/master.xml")).Root.Element("MasterInfo");
        Assert.Equal("Tablet", info.Element("Name").Value);
        Assert.Equal("u1", info.Element("UUID").Value);
      }
    }

    [Fact]
    public void RuleFormShowsDeviceOrCurrentMaster()
    {
      using (var app = new AppServer())
      {
        CreateMaster(app);
        app.Device("b.xml", "Other", "u2", "<General><OSVersion>16.0</OSVersion></General>");
        // With a device selected, the form lists that device's items: u2 has OSVersion but no
        // Model. Items it lacks, such as TimeZone, are offered for creation.
        var form = app.Tag("FullMatchSelector", "?SelectedDevice=u2");
        Assert.Contains("name=\"General/OSVersion:full\"", form);
        Assert.DoesNotContain("name=\"General/Model:full\"", form);
        Assert.Contains("name=\"General/TimeZone:create\"", form);
        Assert.Contains("Other", app.Tag("MasterDeviceIndicator", "?SelectedDevice=u2"));

        // Without a selection, the form shows the saved master's rules: the compare text, the
        // checked part box and Rear selected.
        var master = app.Tag("FullMatchSelector");
        Assert.Contains("name=\"General/Model:text\" value=\",1\"", master);
        Assert.Matches("name=\"General/Model:part\" value=\"true\" checked", master);
        Assert.Contains("<option value=\"Rear\" selected>", master);
        Assert.Contains("Tablet", app.Tag("MasterDeviceIndicator"));
      }
    }

    [Fact]
    public void BackupNeedsMasterThenRestoreAndDelete()
    {
      using (var app = new AppServer())
      {
        // Backing up before any master exists is refused with its own content type.
        Assert.Equal("application/x-inspector-nomaster", AppServer.Type(app.Post("MasterBackup", "name", "first")));
        CreateMaster(app);
        app.Post("MasterBackup", "name", "first");
        var backup = Backups(app).Single();
        Assert.Contains("restore('" + backup + "')", app.Tag("MasterList"));

        File.Delete(app.File("conf/master.xml"));
        app.Post("MasterRestore", "name", backup);
        // Restoring brings back the backup name as ProjectName.
        Assert.Equal("first", XDocument.Load(app.File("conf/master.xml")).Root.Element("MasterInfo").Element("ProjectName").Value);

        app.Post("MasterDelete", "name", backup);
        Assert.Empty(Backups(app));
      }
    }

    [Fact]
    public void MasterListFiltersByDateAndName()
    {
      using (var app = new AppServer())
      {
        CreateMaster(app);
        app.Post("MasterBackup", "name", "Spring Setup");
        var old = app.File("conf/backup/" + Backups(app).Single());
        var doc = XDocument.Load(old);
        // Backdates the first backup so the date filters can tell the two apart. BackupDate is
        // written in the current culture's format.
        doc.Root.Element("MasterInfo").Element("BackupDate").Value = new DateTime(2020, 1, 1).ToString();
        doc.Save(old);
        app.Post("MasterBackup", "name", "Autumn");

        Assert.Contains("Spring Setup", app.Tag("MasterList"));
        Assert.Contains("Autumn", app.Tag("MasterList"));
        var recent = app.Tag("MasterList", "?datestart=2021-01-01");
        Assert.DoesNotContain("Spring Setup", recent);
        Assert.Contains("Autumn", recent);
        var early = app.Tag("MasterList", "?dateend=2020-06-30");
        Assert.Contains("Spring Setup", early);
        Assert.DoesNotContain("Autumn", early);
        // The name filter ignores case, so SPRING finds Spring Setup.
        var named = app.Tag("MasterList", "?backupStr=SPRING");
        Assert.Contains("Spring Setup", named);
        Assert.DoesNotContain("Autumn", named);
      }
    }
  }
}
