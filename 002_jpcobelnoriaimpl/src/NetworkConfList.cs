/*
 * Loads a comma-separated network setting list from pcdata/tmpnetwork.csv, shows it as an HTML
 * table, and writes one row's settings to a per-key network.xml. Keys, Table and Save need a
 * successful Init (as Load does), and Save passes _methods, which ReadItemFile sets. Clear then
 * makes the imported file the set-up list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace jp.co.belnoria.impl
{
    /// <summary>
    /// A network setting list: the header of the item file (key column first), one row a key (a folder).
    /// </summary>
    public class NetworkConfList
    {
        string[] _header;
        List<string[]> _rows;
        MethodXml _methods;

        static string DataFile(string name)
        {
            return Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", name);
        }

        public bool Init(string fn)
        {
            // Blank lines are dropped and trailing commas trimmed before splitting, so "a,b,,"
            // gives ["a","b"] and a row can be shorter than the header.
            var lines = File.ReadAllLines(fn, Encoding.UTF8).Where(n => n != "").Select(n => n.TrimEnd(',').Split(',')).ToList();
            if (lines.Count == 0)
            {
                return false;
            }
            _header = lines[0];
            _rows = lines.Skip(1).ToList();
            return true;
        }

        /// <summary>
        /// The imported list, null if none.
        /// </summary>
        public static NetworkConfList Load()
        {
            var list = new NetworkConfList();
            var fn = DataFile("tmpnetwork.csv");
            // Init runs only when the file exists, so null means either a missing file or one with
            // no non-blank lines.
            return File.Exists(fn) && list.Init(fn) ? list : null;
        }

        public void ReadItemFile()
        {
            _methods = new MethodXml(Path.Combine(DataFile("client"), "methods.xml"));
        }

        public IEnumerable<string> Keys
        {
            get { return _rows.Select(n => n[0]); }
        }

        public string Table()
        {
            var sb = new StringBuilder("<table class=\"console\">");
            // The header is emitted as the first row, with the same td cells as the data rows.
            foreach (var line in new[] { _header }.Concat(_rows))
            {
                sb.Append("<tr>");
                foreach (var cell in line)
                {
                    sb.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(cell));
                }
                sb.Append("</tr>");
            }
            return sb.Append("</table>").ToString();
        }

        /// <summary>
        /// Writes the key's settings as dst/key/network.xml.
        /// </summary>
        public void Save(string key, string dst)
        {
            // First throws when no row has this key; with duplicate keys the first row wins.
            PCList.WritePC(Path.Combine(dst, key, "network.xml"), "", _header, _rows.First(n => n[0] == key), _methods, 1);
        }

        /// <summary>
        /// The imported list becomes the set-up list.
        /// </summary>
        public static void Clear()
        {
            // Deleting first is needed because File.Move throws when the destination exists;
            // File.Delete does not throw for a missing file.
            File.Delete(DataFile("network.csv"));
            File.Move(DataFile("tmpnetwork.csv"), DataFile("network.csv"));
        }
    }
}
