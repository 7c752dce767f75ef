// Replacement for the web framework's request parser: the query and form pairs of a request, and the
// one file of a multipart upload saved to a temp file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace jp.co.belnoria.ws
{
  public class RequestParser
  {
    static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    readonly List<KeyValuePair<string, string>> _pairs = new List<KeyValuePair<string, string>>();

    public RequestParser(HttpListenerRequest request)
    {
      Add(request.Url.Query.TrimStart('?'));
      if (!request.HasEntityBody) return;
      var body = new MemoryStream();
      request.InputStream.CopyTo(body);
      var type = request.ContentType ?? "";
      var boundary = Regex.Match(type, "boundary=\"?([^\";]+)").Groups[1].Value;
      if (type.StartsWith("multipart/form-data"))
      {
        ReadMultipart(Latin1.GetString(body.ToArray()), "--" + boundary);
      }
      else
      {
        Add(Encoding.UTF8.GetString(body.ToArray()));
      }
    }

    public IEnumerable<KeyValuePair<string, string>> Parameter
    {
      get { return _pairs; }
    }

    public string File { get; private set; }

    // Repeated values are joined by ';'; null when absent.
    public string GetParameter(string name)
    {
      var values = _pairs.Where(n => n.Key == name).Select(n => n.Value).ToArray();
      return values.Length == 0 ? null : string.Join(";", values);
    }

    void Add(string query)
    {
      var pairs = HttpUtility.ParseQueryString(query, Encoding.UTF8);
      foreach (var key in pairs.AllKeys.Where(n => n != null))
      {
        foreach (var value in pairs.GetValues(key))
        {
          _pairs.Add(new KeyValuePair<string, string>(key, value));
        }
      }
    }

    // The body is read as Latin-1 so that each byte stays one char.
    void ReadMultipart(string body, string boundary)
    {
      foreach (var part in body.Split(new[] { boundary }, System.StringSplitOptions.None))
      {
        var head = part.IndexOf("\r\n\r\n");
        if (head < 0) continue;
        var headers = Encoding.UTF8.GetString(Latin1.GetBytes(part.Substring(0, head)));
        var data = part.Substring(head + 4);
        if (data.EndsWith("\r\n")) data = data.Substring(0, data.Length - 2);
        if (Regex.IsMatch(headers, "filename=\"?[^\";\r\n]"))
        {
          File = Path.GetTempFileName();
          System.IO.File.WriteAllBytes(File, Latin1.GetBytes(data));
        }
        else if (!headers.Contains("filename="))
        {
          var name = Regex.Match(headers, "\\bname=\"?([^\";\r\n]*)").Groups[1].Value;
          _pairs.Add(new KeyValuePair<string, string>(name, Encoding.UTF8.GetString(Latin1.GetBytes(data))));
        }
      }
    }
  }
}
