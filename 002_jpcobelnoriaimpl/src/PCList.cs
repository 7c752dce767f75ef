/*
 * Reads a CSV PC list, checks it against the setting definitions in pcdata/client/methods.xml, and
 * writes it out as XML for the client. Init checks the header and then every row, and stops at the
 * first fault. At that point it leaves the fault's kind, its one-based row and column, the serial
 * and the offending text in the error properties. SavePCs writes one file per accepted row, and
 * SaveCommon writes the single common row; both go through WritePC into the client's data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace jp.co.belnoria.impl
{
    /// <summary>
    /// The PC list: header "SerialNumber," then setting columns ("Name" or "Name[Param]"), one row a PC.
    /// A list whose first header cell is not SerialNumber is common to every PC (one row).
    /// </summary>
    public class PCList
    {
        const string SerialHeader = "SerialNumber";

        string[] _header;
        List<string[]> _rows = new List<string[]>();
        MethodXml _methods;

        public bool Common { get; private set; }
        public int Row { get; private set; }
        public int Column { get; private set; }
        public string ErrorSerial { get; private set; }
        public string ErrorData { get; private set; }
        public PCImportError ImportError { get; private set; }

        static string DataFile(string name)
        {
            return Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", name);
        }

        public bool Init(string fn)
        {
            // methods.xml is read before the list, so NotFound covers both a method list that did
            // not initialize and an unknown column.
            _methods = new MethodXml(Path.Combine(DataFile("client"), "methods.xml"));
            var lines = File.ReadAllLines(fn, Encoding.UTF8);
            if (lines.Length == 0 || string.IsNullOrEmpty(lines[0]))
            {
                return Fail(PCImportError.NoHeader, 1, 1, "", "");
            }

            _header = lines[0].Split(',');
            // Only an exact, case-sensitive "SerialNumber" first cell makes a per-PC list; any
            // other first cell makes the list common, with column 0 as a setting.
            Common = _header[0] != SerialHeader;
            int first = Common ? 0 : 1;
            for (int c = first; c < _header.Length; c++)
            {
                // IndexOf finds the first equal cell, so a name seen earlier gives a smaller
                // index: header SerialNumber,A,B,A fails at column 4.
                if (Array.IndexOf(_header, _header[c]) < c)
                {
                    return Fail(PCImportError.DuplicateHeader, 1, c + 1, "", _header[c]);
                }
                if (!_methods.Initialized || !_methods.Exists(_header[c]))
                {
                    return Fail(PCImportError.NotFound, 1, c + 1, "", _header[c]);
                }
            }

            for (int r = 1; r < lines.Length; r++)
            {
                if (string.IsNullOrEmpty(lines[r]))
                {
                    continue;
                }
                var cells = lines[r].Split(',');
                string serial = Common ? "" : cells[0];
                if (cells.Length != _header.Length)
                {
                    // The reported column is one past the shorter count: a 3-cell header with a
                    // 2-cell row gives column 3.
                    return Fail(PCImportError.Count, r + 1, Math.Min(cells.Length, _header.Length) + 1, serial, lines[r]);
                }
                // A common list keeps at most one data row; blank lines before or after it are
                // skipped and do not count.
                if (Common && _rows.Count > 0)
                {
                    return Fail(PCImportError.TooMany, r + 1, 1, serial, lines[r]);
                }
                if (!Common && string.IsNullOrEmpty(serial))
                {
                    return Fail(PCImportError.InvalidFormat, r + 1, 1, serial, lines[r]);
                }
                // Serials are compared only with rows already accepted, so the second of two equal
                // serials is the one reported.
                if (_rows.Any(n => !Common && n[0] == serial))
                {
                    return Fail(PCImportError.DuplicateKey, r + 1, 1, serial, serial);
                }
                for (int c = first; c < cells.Length; c++)
                {
                    if (!_methods.Validate(_header[c], cells[c]))
                    {
                        return Fail(PCImportError.Constraint, r + 1, c + 1, serial, cells[c]);
                    }
                }
                _rows.Add(cells);
            }
            return true;
        }

        bool Fail(PCImportError error, int row, int column, string serial, string data)
        {
            ImportError = error;
            Row = row;
            Column = column;
            ErrorSerial = serial;
            ErrorData = data;
            return false;
        }

        /// <summary>
        /// One file per PC, named by the SHA1 of its serial, in the client's data folder.
        /// </summary>
        public void SavePCs()
        {
            var sha1 = SHA1.Create();
            foreach (var row in _rows)
            {
                // The file name is the uppercase hex SHA1 of the serial's UTF-8 bytes with the
                // dashes removed, 40 characters. It holds no characters from the serial and stays
                // the same on every import.
                var name = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(row[0]))).Replace("-", "");
                WritePC(Path.Combine(ClientData(), name + ".xml"), row[0], _header, row, _methods, 1);
            }
        }

        /// <summary>
        /// The common list as common.xml in the client's data folder.
        /// </summary>
        public void SaveCommon()
        {
            // With no data row the common file is still written, with no Data elements, because
            // the empty array gives an empty column range.
            WritePC(Path.Combine(ClientData(), "common.xml"), "", _header, _rows.FirstOrDefault() ?? new string[0], _methods, 0);
        }

        public static void Clear()
        {
            File.Delete(DataFile("tmplist.csv"));
            File.Delete(DataFile("tmp2list.csv"));
        }

        static string ClientData()
        {
            return Path.Combine(WinDevice.GetClientDirectory(), "client", "data");
        }

        /// <summary>
        /// Writes the settings of one row, from column first on, as the client reads them:
        /// &lt;PC&gt;&lt;SerialNumber/&gt;&lt;Done/&gt;&lt;Data&gt;&lt;Name/&gt;&lt;Param name=""/&gt;&lt;/Data&gt;...&lt;/PC&gt;
        /// </summary>
        internal static void WritePC(string file, string serial, string[] header, string[] row, MethodXml methods, int first)
        {
            // The range covers columns first up to the shorter of header and row: a header of 3, a
            // row of 3 and first 1 give columns 1 and 2.
            var cells = Enumerable.Range(first, Math.Max(0, Math.Min(header.Length, row.Length) - first)).Select(c =>
            {
                // "Name[Param]" splits into "Name", "Param" and "", while a plain "Name" takes the
                // first value name that methods.xml gives it, or "" when it gives none.
                var items = header[c].Split('[', ']');
                var param = items.Length > 1 ? items[1] : (methods.GetValueNames(items[0]) ?? new[] { "" })[0];
                return new { Name = items[0], Param = param, Value = row[c] };
            });
            // Columns with the same name share one Data element, with one Param per column, so
            // A[x] and A[y] give one Data with two Params. Done is written as lowercase "false",
            // the form XElement uses for a bool.
            var pc = new XElement("PC",
                new XElement("SerialNumber", serial),
                new XElement("Done", false),
                cells.GroupBy(n => n.Name).Select(g => new XElement("Data",
                    new XElement("Name", g.Key),
                    g.Select(n => new XElement("Param", new XAttribute("name", n.Param), n.Value)))));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            pc.Save(file);
        }
    }
}
