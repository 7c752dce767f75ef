/*
 * Drives the running application end to end through AppServer. One test starts and stops the
 * collector process, and the others render the DeviceCount and DeviceSelector tags from device
 * files the test places with app.Device.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class DeviceTests
  {
    static void Wait(Func<bool> condition)
    {
      // Polls up to 100 times at 100 ms, about ten seconds, then asserts once more so that a late
      // success still passes.
      for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
      Assert.True(condition());
    }

    static bool Alive(int pid)
    {
      var status = "/proc/" + pid + "/status";
      // This check works only where /proc exists: a process counts as alive while its status file
      // exists and its state is not Z, so a zombie left after exit counts as stopped.
      return File.Exists(status) && !File.ReadAllText(status).Contains("State:\tZ");
    }

    [Fact]
    public void CollectorStartsCollectsAndStops()
    {
      using (var app = new AppServer())
      {
        app.Post("StartInspector");
        Wait(() => File.Exists(app.File("data/ipad02.xml")) && AppServer.Body(app.Post("InspectionStatus")).Contains("Collected"));
        Assert.Equal("2", app.Tag("DeviceCount"));
        var pid = int.Parse(File.ReadAllText(app.File("iOSInspector.exe.pid")).Trim());
        Assert.True(Alive(pid));
        app.Post("StopInspector");
        Wait(() => !Alive(pid));
      }
    }

    [Fact]
    public void DeviceCountCountsSelectedDevices()
    {
      using (var app = new AppServer())
      {
        app.Device("a.xml", "A", "u1", "");
        app.Device("b.xml", "B", "u2", "");
        app.Device("c.xml", "C", "u3", "");
        Assert.Equal("3", app.Tag("DeviceCount"));
        // Two selected devices out of three renders as "2&nbsp;/&nbsp;3", while with no selection
        // only the total shows.
        Assert.Equal("2&nbsp;/&nbsp;3", app.Tag("DeviceCount", "?SelectedDevice=u1&SelectedDevice=u2"));
      }
    }

    [Fact]
    public void DeviceSelectorListsNewestFirstAndKeepRowOnlyWithMaster()
    {
      using (var app = new AppServer())
      {
        app.Device("old.xml", "Old", "u-old", "", DateTime.Now.AddHours(-1));
        app.Device("new.xml", "New", "u-new", "");
        var rows = app.Tag("DeviceSelector");
        Assert.Contains("value=\"u-new\"", rows);
        Assert.True(rows.IndexOf("u-new") < rows.IndexOf("u-old"));
        Assert.DoesNotContain("変更しない", rows);
        var withMaster = app.Tag("DeviceSelector", "?ExistMaster=true");
        Assert.True(withMaster.IndexOf("変更しない") < withMaster.IndexOf("u-new"));
        Assert.DoesNotContain("変更しない", app.Tag("DeviceSelector", "?ExistMaster=yes"));
      }
    }
  }
}
