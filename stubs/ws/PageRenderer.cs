// Replacement for the web framework's page renderer: each <!--#TagName--> in a page is replaced by that
// tag helper's result for the page's request.
using System;
using System.Text.RegularExpressions;
using jp.co.belnoria.ws.view.tag;

namespace jp.co.belnoria.ws.io
{
  public static class PageRenderer
  {
    public static string Render(string html, RequestParser request)
    {
      return Regex.Replace(html, @"<!--#(\w+)-->", m =>
      {
        var tag = Modules.Create<ITagHelper>(m.Groups[1].Value);
        return tag == null ? m.Value : Convert.ToString(tag.Process(request));
      });
    }
  }
}
