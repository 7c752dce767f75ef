/*
 * StartInspector launches the inspector executable from the program directory with no window and
 * returns at once, without waiting for it. StopInspector runs taskkill twice, once for the
 * inspector and once for plutil, ending each together with its child processes.
 */
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;
using System.Net;
using System.Security.Principal;
using Util;
using System.IO;

namespace jp.co.belnoria.impl.ios
{
  [Module(Name="StartInspector")]
  public class StartInspector : HttpAction
  {
    void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
    {
      var directory = Application.GetProgramDirectory();
      var targetPath = Path.Combine(directory, "iOSInspector.exe");
      var startInfo = new System.Diagnostics.ProcessStartInfo();
      startInfo.FileName = targetPath;
      // Relative paths used by the started program resolve against the program directory.
      startInfo.WorkingDirectory = directory;
      startInfo.UseShellExecute = false;
      startInfo.CreateNoWindow = true;
      System.Diagnostics.Process.Start(startInfo);

    }
  }

  [Module(Name="StopInspector")]
  public class StopInspector : HttpAction
  {
    void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
    {
      var process = new System.Diagnostics.ProcessStartInfo();
      process.FileName = "taskkill.exe";
      process.CreateNoWindow = true;
      process.UseShellExecute = false;
      process.Arguments = "/IM iOSInspector.exe /T";
      // The same start info is reused, and only Arguments changes between the two starts.
      System.Diagnostics.Process.Start(process);
      process.Arguments = "/IM plutil.exe /T";
      System.Diagnostics.Process.Start(process);
    }
  }
}
