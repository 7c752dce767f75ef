/*
 * Checks the network settings flow. ExportNetwork gives a CSV header of setting columns and
 * ImportNetworkConf uploads filled rows. SetupNWAgent then writes one folder per Folder value
 * under the given destination, and CurrentNetworkConf shows the imported table. A last test covers
 * the licence endpoints.
 */
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class NetworkTests
  {
    [Fact]
    public void ExportNetworkGivesHeaderFromItemFile()
    {
      using (var app = new AppServer())
      {
        string shown;
        // The default export gives the Wifi columns and wired=1 gives the IPAddress columns. Each
        // header ends with a comma.
        Assert.Equal("Folder,Wifi[SSID],Wifi[Password],Wifi[Security],", Encoding.UTF8.GetString(app.Export("ExportNetwork", out shown)).TrimStart('\uFEFF'));
        Assert.Equal("networkconf.csv", shown);
        Assert.Equal("Folder,IPAddress[Address],IPAddress[Gateway],", Encoding.UTF8.GetString(app.Export("ExportNetwork", out shown, "wired", "1")).TrimStart('\uFEFF'));

        // Without methods.xml the export fails with an error content type.
        File.Delete(app.File("pcdata/client/methods.xml"));
        Assert.Equal("application/x-iosinspector-error", AppServer.Type(app.Post("ExportNetwork")));
      }
    }

    [Fact]
    public void ImportedSettingIsSetUpPerFolder()
    {
      using (var app = new AppServer())
      {
        // The password p<1 lets the table test below show that values are escaped.
        app.Upload("ImportNetworkConf", "Folder,Wifi[SSID],Wifi[Password],Wifi[Security],\nroom1,net1,p<1,WPA2\nroom2,net2,p2,WPA3\n");
        var dst = app.File("setup");
        Assert.Equal("application/x-setup-success", AppServer.Type(app.Post("SetupNWAgent", "dst", dst)));
        // Each folder gets both methods.xml and network.xml.
        Assert.True(File.Exists(Path.Combine(dst, "room2", "methods.xml")));
        var wifi = XDocument.Load(Path.Combine(dst, "room1", "network.xml")).Root.Element("Data");
        Assert.Equal("Wifi", wifi.Element("Name").Value);
        Assert.Equal("net1", wifi.Elements("Param").Single(n => (string)n.Attribute("name") == "SSID").Value);
        Assert.Contains("net2", File.ReadAllText(Path.Combine(dst, "room2", "network.xml")));

        var table = app.Tag("CurrentNetworkConf");
        Assert.StartsWith("<table", table);
        Assert.Contains("<td>room1</td><td>net1</td><td>p&lt;1</td>", table);
      }
    }

    [Fact]
    public void SetupNeedsDestinationAndImport()
    {
      using (var app = new AppServer())
      {
        // Without dst, setup fails first. With dst but nothing imported, it fails for the missing
        // configuration, and the table stays empty.
        Assert.Equal("application/x-setup-null-error", AppServer.Type(app.Post("SetupNWAgent")));
        Assert.Equal("application/x-setup-noconf-error", AppServer.Type(app.Post("SetupNWAgent", "dst", app.File("setup"))));
        Assert.Equal("", app.Tag("CurrentNetworkConf"));
      }
    }

    [Fact]
    public void LicenceIsRefused()
    {
      using (var app = new AppServer())
      {
        Assert.Equal("", app.Tag("LinkWindows"));
        // No link is offered, and a consume request for a serial number is answered with a body of
        // 2.
        Assert.Equal("2", AppServer.Body(app.Post("LisenceConsume", "SerialNumber", "SN1")));
      }
    }
  }
}
