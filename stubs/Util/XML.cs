// Replacement for the Util library's XML: an XSLT transform to a string, each argument an xsl:param.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Util
{
  public static class XML
  {
    public static string XslTransformToString(string xmlPath, string xslPath, IDictionary<string, object> args = null)
    {
      using (var stream = File.OpenRead(xmlPath))
      {
        return XslTransformToString(stream, xslPath, args);
      }
    }

    public static string XslTransformToString(Stream xml, string xslPath, IDictionary<string, object> args = null)
    {
      var xslt = new XslCompiledTransform();
      xslt.Load(Path.GetFullPath(xslPath.Replace('\\', '/')), new XsltSettings(true, false), new XmlUrlResolver());
      var list = new XsltArgumentList();
      if (args != null)
      {
        foreach (var arg in args)
        {
          // A null argument is skipped: the xsl:param keeps its default.
          if (arg.Value != null) list.AddParam(arg.Key, "", arg.Value);
        }
      }
      using (var writer = new StringWriter())
      {
        xslt.Transform(new XPathDocument(xml), list, writer);
        return writer.ToString();
      }
    }
  }
}
