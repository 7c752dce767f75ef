/*
 * Runs a device document through xslt/diff.xslt under the program folder and returns the result as
 * a rewound memory stream. conf/master.xml is passed in as the master parameter only when the file
 * exists. Diff and UniqueChecker objects are bound to the urn:diff and urn:unique namespaces so
 * the stylesheet can call them.
 */
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using jp.co.belnoria.ios.device;
using Util;

namespace jp.co.belnoria.ios.diff
{
  public class DiffManager
  {
    /// <summary>
    /// Diffs a device against conf/master.xml through xslt/diff.xslt; the result document.
    /// </summary>
    public static MemoryStream test(Stream device)
    {
      var directory = Application.GetProgramDirectory();
      var master = Path.Combine(directory, "conf", "master.xml");
      var args = new XsltArgumentList();
      if (File.Exists(master))
      {
        args.AddParam("master", "", new XPathDocument(master).CreateNavigator());
      }
      args.AddExtensionObject("urn:diff", new Diff());
      args.AddExtensionObject("urn:unique", new UniqueChecker());

      var xslt = new XslCompiledTransform();
      xslt.Load(Path.Combine(directory, "xslt", "diff.xslt"));
      var ms = new MemoryStream();
      xslt.Transform(new XPathDocument(device), args, ms);
      ms.Position = 0;
      return ms;
    }
  }
}
