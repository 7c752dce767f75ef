using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace jp.co.belnoria.tests
{
  /// <summary>
  /// The program as its users run it: a copy of its output folder, started with mono on a free port
  /// of localhost; requests go through its own web server.
  /// </summary>
  public sealed class AppServer : IDisposable
  {
    public readonly string Dir;
    public readonly string StartUrl;
    public readonly int Port;
    readonly Process _process;
    readonly HttpClient _client = new HttpClient();

    public AppServer()
    {
      var bin = Path.GetDirectoryName(typeof(AppServer).Assembly.Location);
      Dir = Path.Combine(Path.GetTempPath(), "jpcobelnoria-" + Guid.NewGuid().ToString("N"));
      Copy(bin, Dir);
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      Port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      var info = new ProcessStartInfo("mono", "jpcobelnoria.exe " + Port)
      {
        WorkingDirectory = Dir,
        UseShellExecute = false,
        RedirectStandardOutput = true,
      };
      info.EnvironmentVariables["MONO_IOMAP"] = "all";
      _process = Process.Start(info);
      StartUrl = _process.StandardOutput.ReadLine();
    }

    static void Copy(string src, string dst)
    {
      Directory.CreateDirectory(dst);
      foreach (var file in Directory.GetFiles(src)) System.IO.File.Copy(file, Path.Combine(dst, Path.GetFileName(file)));
      foreach (var dir in Directory.GetDirectories(src)) Copy(dir, Path.Combine(dst, Path.GetFileName(dir)));
    }

    public string Url(string path)
    {
      return string.Format("http://localhost:{0}/Default/{1}", Port, path);
    }

    public string File(string path)
    {
      return Path.Combine(Dir, path);
    }

    // Writes a file of the program directory, making its folder.
    public void Write(string path, string text)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(File(path)));
      System.IO.File.WriteAllText(File(path), text);
    }

    public string Page(string name)
    {
      return _client.GetStringAsync(Url("html/" + name)).Result;
    }

    // A page of the test's own that holds just the tag.
    public string Tag(string tag, string query = "")
    {
      Write("htdocs/tag_" + tag + ".html", "<!--#" + tag + "-->");
      return Page("tag_" + tag + query);
    }

    // Posts an action with name/value pairs.
    public HttpResponseMessage Post(string action, params string[] pairs)
    {
      var form = new List<KeyValuePair<string, string>>();
      for (int i = 0; i < pairs.Length; i += 2) form.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
      return _client.PostAsync(Url("action/" + action), new FormUrlEncodedContent(form)).Result;
    }

    public HttpResponseMessage Upload(string action, string text)
    {
      var content = new MultipartFormDataContent();
      content.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), "file", "list.csv");
      return _client.PostAsync(Url("action/" + action), content).Result;
    }

    // Runs an export action and downloads its file by the name in its body.
    public byte[] Export(string action, out string shown, params string[] pairs)
    {
      shown = Body(Post(action, pairs));
      return _client.GetByteArrayAsync(Url("download?name=" + Uri.EscapeDataString(shown))).Result;
    }

    public static string Body(HttpResponseMessage response)
    {
      return response.Content.ReadAsStringAsync().Result;
    }

    public static string Type(HttpResponseMessage response)
    {
      return response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.MediaType;
    }

    // A device file as the collector writes it.
    public void Device(string file, string name, string uuid, string settings, DateTime? time = null)
    {
      Write("data/" + file, string.Format("<Root><DeviceName>{0}</DeviceName><UUID>{1}</UUID>{2}</Root>", name, uuid, settings));
      System.IO.File.SetLastWriteTime(File("data/" + file), time ?? DateTime.Now);
    }

    // A device's settings with just its OS version.
    public static string OS(string version)
    {
      return "<General><OSVersion>" + version + "</OSVersion></General>";
    }

    public static string Cell(string html, string header)
    {
      return Regex.Match(html, Regex.Escape(header) + "</th><td>([^<]*)</td>").Groups[1].Value;
    }

    public void Dispose()
    {
      Post("StopInspector");
      _process.Kill();
      _process.WaitForExit();
      try
      {
        Directory.Delete(Dir, true);
      }
      catch (IOException)
      {
      }
    }
  }
}
