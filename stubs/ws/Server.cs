// Replacement for the web framework's server: an HttpListener on localhost that serves the pages of
// htdocs/ (tags replaced), the actions and the last export's file. No sign-in: the principal is the
// local user.
using System;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ws.io;

namespace jp.co.belnoria.ws
{
  public class Server
  {
    readonly HttpListener _listener = new HttpListener();
    string _export;

    public Server(int port)
    {
      _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
    }

    public void Start()
    {
      _listener.Start();
    }

    public void Run()
    {
      while (true)
      {
        Handle(_listener.GetContext());
      }
    }

    void Handle(HttpListenerContext context)
    {
      var response = context.Response;
      try
      {
        var path = context.Request.Url.AbsolutePath;
        var request = new RequestParser(context.Request);
        if (path.StartsWith("/Default/html/"))
        {
          Page(path.Substring("/Default/html/".Length), request, response);
        }
        else if (path.StartsWith("/Default/action/"))
        {
          var action = Modules.Create<HttpAction>(path.Substring("/Default/action/".Length));
          if (action == null)
          {
            response.StatusCode = 404;
          }
          else
          {
            action.Proceed(request, new GenericPrincipal(new GenericIdentity(Environment.UserName), null), response);
            var export = action as IExportAction;
            if (export != null && export.FileName != null) _export = export.FileName;
          }
        }
        else if (path == "/Default/download" && _export != null)
        {
          response.ContentType = "application/octet-stream";
          response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(request.GetParameter("name") ?? Path.GetFileName(_export)));
          Write(response, File.ReadAllBytes(_export));
        }
        else
        {
          response.StatusCode = 404;
        }
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e);
        try
        {
          response.StatusCode = 500;
          Write(response, Encoding.UTF8.GetBytes(e.Message));
        }
        catch (Exception)
        {
        }
      }
      response.Close();
    }

    static void Page(string name, RequestParser request, HttpListenerResponse response)
    {
      var file = Path.Combine(Util.Application.GetProgramDirectory(), "htdocs", name);
      if (Path.GetExtension(name) == "")
      {
        response.ContentType = "text/html; charset=utf-8";
        Write(response, Encoding.UTF8.GetBytes(PageRenderer.Render(File.ReadAllText(file + ".html"), request)));
      }
      else
      {
        response.ContentType = name.EndsWith(".css") ? "text/css" : "application/javascript";
        Write(response, File.ReadAllBytes(file));
      }
    }

    static void Write(HttpListenerResponse response, byte[] body)
    {
      response.OutputStream.Write(body, 0, body.Length);
    }
  }
}
