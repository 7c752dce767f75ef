// Replacement for the web framework's module interfaces: actions, exports, tags and the start page.
using System;
using System.Net;
using System.Security.Principal;

namespace jp.co.belnoria.ws.controller
{
  public interface HttpAction
  {
    void Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response);
  }

  public interface IExportAction
  {
    string FileName { get; }
  }
}

namespace jp.co.belnoria.ws.view.tag
{
  // Process is called with the page's RequestParser; its result replaces the tag.
  public interface ITagHelper
  {
    object Process(object obj);
  }
}

namespace jp.co.belnoria.ws.util
{
  public interface IStartPage
  {
    Uri StartPage(int port);
  }
}
