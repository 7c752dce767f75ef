/*
 * Loads an XML catalogue of methods and their parameters and answers XPath queries against it. It
 * can tell whether a method, or a method's parameter, is listed. It returns the parameter names a
 * method declares, and checks whether an input string passes the validation rules listed for a
 * method or a parameter. Callers pass either a plain method name or the form name[param], and
 * Exists and the two-argument Validate split that form on the brackets. The query methods read the
 * loaded document, so callers such as ExportNetwork check Initialized before querying.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

namespace jp.co.belnoria.impl
{
    class MethodXml
    {
        XmlDocument _doc;
        /// <summary>
        /// True only once the file existed and XmlDocument.Load returned; a load failure throws out
        /// of the constructor instead.
        /// </summary>
        bool _init;

        public MethodXml(string file)
        {
            _init = false;
            // When the file is absent, _doc stays null and _init stays false.
            if (File.Exists(file))
            {
                _doc = new XmlDocument();
                _doc.Load(file);
                _init = true;
            }
        }

        public bool Initialized
        {
            get
            {
                return _init;
            }
        }

        public bool Exists(string methodname)
        {
            var doc = _doc.DocumentElement;

            // A name with no bracket is looked up as a Data element whose Name child equals it.
            if ((methodname.Contains('[') == false) && (methodname.Contains(']') == false))
            {
                string xpath = string.Format("/Datas/Data[./Name='{0}']", methodname);
                var node = doc.SelectSingleNode(xpath);
                if (node == null)
                {
                    return false;
                }
                return true;
            }else{
                // "Proxy[host]" splits into "Proxy", "host" and "", so items[0] is the method and
                // items[1] the parameter listed under Set/InParam.
                var items = methodname.Split(new char[] { '[', ']' });
                if (items.Count() > 1)
                {
                    string xpath = string.Format("/Datas/Data[./Name='{0}']/Set/InParam/Param[@name='{1}']", items[0], items[1]);
                    var node = doc.SelectSingleNode(xpath);
                    if (node == null)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return true;
        }

        public string[] GetValueNames(string name)
        {
            var doc = _doc.DocumentElement;

            // Collects the name attribute of every InParam Param of the method, in document order.
            string xpath = string.Format("/Datas/Data[./Name='{0}']/Set/InParam/Param/@name", name);
            var section = doc.SelectNodes(xpath);

            // Returns null, not an empty array, when the method has no parameters or is not
            // listed; ExportNetwork relies on null to mean no parameters.
            if (section.Count == 0)
            {
                return null;
            }

            return section.OfType<XmlAttribute>().Select(n => n.InnerText).ToArray();
        }

        public bool Validate(string methodparam, string input)
        {
            // Both brackets are needed; a name holding only one of them reaches the final return
            // true without any rule being checked.
            if ((methodparam.Contains('[')) && (methodparam.Contains(']')))
            {
                string[] items = methodparam.Split(new char[] { '[', ']' });
                if (items.Count() > 1)
                {
                    return Validate(items[0], items[1], input);
                }
            }
            else
            {
                // An empty parameter name makes the three-argument overload check every Validate
                // Param of the method.
                return Validate(methodparam, string.Empty, input);
            }
            return true;
        }
        
        public bool Validate(string methodname, string paramname, string input)
        {
            var doc = _doc.DocumentElement;
            string xpath;
            
            if (!string.IsNullOrEmpty(paramname))
            {
                xpath = string.Format("/Datas/Data[./Name='{0}']/Set/Validate/Param[./@name='{1}']", methodname, paramname);
            }
            else
            {
                xpath = string.Format("/Datas/Data[./Name='{0}']/Set/Validate/Param", methodname);
            }

            var section = doc.SelectNodes(xpath);

            // Every matching rule must pass, and the first failing rule returns false. Rules of an
            // unknown type and regex rules with an empty pattern are skipped, so a method with no
            // rules validates as true.
            foreach (XmlElement validatenode in section)
            {
                if (validatenode == null)
                {
                    return true;
                }
                
                var type = validatenode.GetAttribute("type");
                // The rule type is compared case-insensitively, so "Regex" and "REGEX" both count.
                if (string.Compare(type, "regex", true) == 0)
                {
                    var matchpattern = validatenode.GetAttribute("pattern");
                    if (string.IsNullOrEmpty(matchpattern))
                    {
                        continue;
                    }
                    var pattern = new Regex(matchpattern);
                    // IsMatch looks for a match anywhere in the input, so an unanchored pattern
                    // such as \d accepts "a1".
                    if (pattern.IsMatch(input))
                    {
                        continue;
                    }
                    return false;
                }
                else if (string.Compare(type, "FileExist", true) == 0)
                {
                    // The input itself is treated as a path, and the rule passes only if a file or
                    // directory exists there now.
                    if (File.Exists(input))
                    {
                        continue;
                    }
                    return false;
                }
                else if (string.Compare(type, "DirectoryExist", true) == 0)
                {
                    if (Directory.Exists(input))
                    {
                        continue;
                    }
                    return false;
                }
            }

            return true;
        }
    }
}
