/*
 * Checks AppServer's basic responses: the start URL and home page, the inspection status endpoint,
 * and tags that echo or embed request parameters.
 */
using System;
using System.Net.Http;
using Xunit;

namespace jp.co.belnoria.tests
{
  public class ServerTests
  {
    [Fact]
    public void StartPageGivesHomeAndItIsServed()
    {
      using (var app = new AppServer())
      {
        // The start URL is the Default home page on localhost at the server's port.
        Assert.Equal(string.Format("http://localhost:{0}/Default/html/home", app.Port), app.StartUrl);
        Assert.Contains("<h1>デバイス検査</h1>", new HttpClient().GetStringAsync(app.StartUrl).Result);
      }
    }

    [Fact]
    public void InspectionStatusReturnsStatusXmlOrNothing()
    {
      using (var app = new AppServer())
      {
        var none = app.Post("InspectionStatus");
        // Without status.xml the answer is still application/xml, with an empty body.
        Assert.Equal("application/xml", AppServer.Type(none));
        Assert.Equal("", AppServer.Body(none));
        app.Write("status.xml", "<Status>Running</Status>");
        // The file's content is returned as written.
        Assert.Equal("<Status>Running</Status>", AppServer.Body(app.Post("InspectionStatus")));
      }
    }

    [Fact]
    public void SelectedDeviceTagGivesTheParameter()
    {
      using (var app = new AppServer())
      {
        Assert.Equal("SelectedDevice=abc-1", app.Tag("SelectedDevice", "?SelectedDevice=abc-1"));
      }
    }

    [Fact]
    public void HiddenSelectedMasterEncodesValues()
    {
      using (var app = new AppServer())
      {
        // The device id holds a quote and <, escaped for the query so it arrives intact.
        var html = app.Tag("HiddenSelectedMaster", "?SelectedDevice=" + Uri.EscapeDataString("a\"<b") + "&ExistMaster=true");
        // Each parameter becomes one hidden input, in query order, with its value HTML-encoded.
        Assert.Equal("<input type=\"hidden\" name=\"SelectedDevice\" value=\"a&quot;&lt;b\" />"
          + "<input type=\"hidden\" name=\"ExistMaster\" value=\"true\" />", html);
      }
    }
  }
}
