/*
 * Loads, edits, backs up and restores the master-settings XML kept in conf beside the program. The
 * constructor reads the MasterInfo header fields in a fixed sibling order. save builds a new
 * master from the current master or from a chosen device's XML, strips every attribute, applies
 * per-path rules from the form data and writes the result to MasterPath. backup copies the file
 * into conf/backup, stamps it and renames it by hash. restore copies a named backup over
 * conf/master.xml.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Util;

using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text.RegularExpressions;
using jp.co.belnoria.impl.ios.device;
using jp.co.belnoria.ios.master;
using jp.co.belnoria.ios.device;

namespace jp.co.belnoria.impl.ios.master
{
  public class DefaultMasterInfo : IMasterInfo
  {
    DateTime _backuped;
    string _projectName;
    string _name;
    DateTime _modified;
    string _owner;
    DateTime _created;
    string _author;

    /// <summary>
    /// The full path conf/filename under the program directory. It is fixed for the life of the
    /// instance.
    /// </summary>
    readonly string MasterPath;
    /// <summary>
    /// True when the file existed at construction or has been saved, and cleared by Delete.
    /// OpenStream depends on it.
    /// </summary>
    bool _exists;
    const string confPath = "conf";
    const string MasterFileName = "master.xml";
    string _uuid;

    public DefaultMasterInfo()
      : this(MasterFileName)
    {
    }

    public DefaultMasterInfo(string filename)
    {
      // Both dates stay at now when the file is missing. A date that fails to parse below becomes
      // DateTime.MinValue.
      _modified = DateTime.Now;
      _created = DateTime.Now;
      var applicationPath = Application.GetProgramDirectory();
      MasterPath = Path.Combine(applicationPath, confPath, filename);
      _exists = false;
      if (!File.Exists(MasterPath)) return;
      _exists = true;
      using (Stream st = DeviceIO.ReadFile(MasterPath))
      {
        var doc = new XPathDocument(st);
        XPathNavigator nav = doc.CreateNavigator();
        nav.MoveToRoot();
        nav.MoveToChild("Root", "");
        nav.MoveToChild("MasterInfo", "");
        nav.MoveToChild("Name", "");
        _name = nav.Value;
        // MoveToNext searches only later siblings and stays in place when none matches, so the
        // header elements are read in this fixed order.
        nav.MoveToNext("UUID", "");
        _uuid = nav.Value;
        nav.MoveToNext("Created", "");
        DateTime.TryParse(nav.Value, out _created);
        nav.MoveToNext("Owner", "");
        _owner = nav.Value;
        nav.MoveToNext("Modified", "");
        DateTime.TryParse(nav.Value, out _modified);
        nav.MoveToNext("Author", "");
        _author = nav.Value;
        if (nav.MoveToNext("ProjectName", ""))
        {
          _projectName = nav.Value;
        }
        else
        {
          _projectName = "";
        }
        // A master that was never backed up reports DateTime.MinValue.
        if (nav.MoveToNext("BackupDate", ""))
        {
          DateTime.TryParse(nav.Value, out _backuped);
        }
        else
        {
          _backuped = DateTime.MinValue;
        }
      }
    }


    DateTime IMasterInfo.Backuped
    {
      get { return _backuped; }
    }
    string IMasterInfo.ProjectName
    {
      get { return _projectName; }
    }
    string IMasterInfo.Name
    {
      get { return _name; }
    }
    DateTime IMasterInfo.Modified
    {
      get { return _modified; }
    }
    string IMasterInfo.Owner
    {
      get { return _owner; }
    }
    DateTime IMasterInfo.Created
    {
      get { return _created; }
    }
    string IMasterInfo.Author
    {
      get { return _author; }
    }

    /// <summary>
    /// Each call opens a new stream, which the caller must close. Returns null when the master is
    /// missing or has been deleted.
    /// </summary>
    Stream IMasterInfo.OpenStream()
    {
      if (_exists)
        return DeviceIO.ReadFile(MasterPath);
      else
        return null;
    }

    /// <summary>
    /// keys must hold SelectedDevice; the indexer throws otherwise. An empty value copies the
    /// current master, and any other value copies the device with that key and adopts its UUID.
    /// keys2 maps each element path to its form options: create, full, part with match and text,
    /// option, and dupe.
    /// </summary>
    public void save(Dictionary<string, string> keys, Dictionary<string, Dictionary<string, string>> keys2)
    {
      _modified = DateTime.Now;
      _exists = true;
      _owner = "";
      _author = "";
      // Owner, Author and ProjectName are reset on every save, while Created keeps the value
      // loaded at construction.
      _projectName = "新しいマスター設定";

      string key;

      Stream masterfile;
      if (string.IsNullOrEmpty(key = keys["SelectedDevice"]))
      {
        var mms = MasterManagerFactory.newFactory();
        var mm = mms.newManager();
        masterfile = mm.Current.OpenStream();
      }
      else
      {
        var dms = DeviceManagerFactory.newFactory();
        var dm = dms.newManager();
        dm.UpdateAll();

        IDeviceInfo device = dm.Get(key);
        masterfile = device.OpenStream();
        _uuid = device.UUID;
      }

      XmlDocument defaultDoc = new XmlDocument();
      // default.xml supplies the default value for each path that is created or given a full rule.
      defaultDoc.Load(@"conf\default.xml");
      XPathNavigator defaultNav = defaultDoc.CreateNavigator();

      XmlDocument doc = new XmlDocument();
      doc.Load(masterfile);
      XPathNavigator nav = doc.CreateNavigator();

      // All attributes in the source are removed first, so the saved master keeps only the rules
      // set below.
      InitMasterSetting(nav);
      nav.MoveToRoot();
      nav.MoveToChild("Root", "");
      nav.MoveToChild("DeviceName", "");
      _name = nav.Value;

      foreach (string path in keys2.Keys)
      {
        // Both navigators are reset to Root for each path, because MoveToPath and Create leave
        // them deep in the tree.
        nav.MoveToRoot();
        nav.MoveToChild("Root", "");

        defaultNav.MoveToRoot();
        defaultNav.MoveToChild("Root", "");

        bool hasDefault = MoveToPath(defaultNav, path, false);

        if (keys2[path].ContainsKey("create"))
        {
          // A create request adds any missing elements along the path. A newly made leaf gets the
          // default value, or an empty string if there is none.
          Create(nav, path, hasDefault ? defaultNav.Value : "");
          nav.MoveToRoot();
          nav.MoveToChild("Root", "");
        }

        bool exist = MoveToPath(nav, path, false);

        if (exist)
        {
          string str;
          if (keys2[path].TryGetValue("full", out str))
          {
            // A full rule records the rule and the default value. A part rule instead sets rule
            // from match and compare from text.
            SetAttribute(nav, "rule", str);
            SetAttribute(nav, "default", hasDefault ? defaultNav.Value : "");
          }
          else if (keys2[path].ContainsKey("part"))
          {
            if (keys2[path].TryGetValue("match", out str))
            {
              SetAttribute(nav, "rule", str);
            }
            if (keys2[path].TryGetValue("text", out str))
            {
              SetAttribute(nav, "compare", str);
            }
          }
          if (keys2[path].TryGetValue("option", out str))
          {
            // option is a comma list of further keys. For example, "min,max" copies the min and
            // max entries, when present, into attributes of the same names.
            string[] options = str.Split(',');
            foreach (string option in options)
            {
              string value;
              if (keys2[path].TryGetValue(option, out value))
              {
                SetAttribute(nav, option, value);
              }
            }
          }
          if (keys2[path].TryGetValue("dupe", out str))
          {
            SetAttribute(nav, "unique", str);
          }
        }
        else
        {
          System.Console.Write(path);
        }

      }

      nav.MoveToRoot();
      nav.MoveToChild("Root", "");

      // An existing MasterInfo is updated in place; otherwise a new one is appended at the end of
      // Root.
      if (nav.MoveToChild("MasterInfo", ""))
      {
        SetValue(nav, "Name", _name);
        SetValue(nav, "UUID", _uuid);
        SetValue(nav, "Created", _created.ToString());
        SetValue(nav, "Owner", _owner);
        SetValue(nav, "Modified", _modified.ToString());
        SetValue(nav, "Author", _author);
        SetValue(nav, "ProjectName", _projectName);
      }
      else
      {
        XmlWriter writer = nav.AppendChild();
        writer.WriteStartElement("MasterInfo");
        writer.WriteElementString("Name", _name);
        writer.WriteElementString("UUID", _uuid);
        writer.WriteElementString("Created", _created.ToString());
        writer.WriteElementString("Owner", _owner);
        writer.WriteElementString("Modified", _modified.ToString());
        writer.WriteElementString("Author", _author);
        writer.WriteElementString("ProjectName", _projectName);
        writer.WriteEndElement();
        writer.Close();
      }
      // The document is already loaded in memory, so the source is closed before writing to
      // MasterPath, which can be the same file.
      masterfile.Close();
      doc.Save(MasterPath);
    }

    /// <summary>
    /// Sets or appends the named child of the current element. In both branches the navigator ends
    /// back on that element.
    /// </summary>
    void SetValue(XPathNavigator navi, string name, string value)
    {
      if (!navi.MoveToChild(name, ""))
      {
        navi.AppendChildElement("", name, "", value);
      }
      else
      {
        navi.SetValue(value);
        navi.MoveToParent();
      }
    }

    /// <summary>
    /// Selects every element under Root that has attributes and deletes those attributes one at a
    /// time. Deleting an attribute returns the clone to its element, so the inner loop repeats
    /// until none remain.
    /// </summary>
    void InitMasterSetting(XPathNavigator navi)
    {
      string attrexpr = "/Root/descendant::*[@*]";

      XPathNodeIterator iter_attr = (XPathNodeIterator)navi.Evaluate(attrexpr);
      while (iter_attr.MoveNext())
      {
        XPathNavigator anavi = iter_attr.Current.Clone();
        while (anavi.MoveToFirstAttribute())
        {
          anavi.DeleteSelf();
        }
      }
      navi.MoveToRoot();
    }

    /// <summary>
    /// Updates the attribute or adds it; in both branches the navigator stays on the element.
    /// </summary>
    void SetAttribute(XPathNavigator navi, string name, string value)
    {
      if (navi.MoveToAttribute(name, ""))
      {
        navi.SetValue(value);
        navi.MoveToParent();
      }
      else
      {
        navi.CreateAttribute("", name, "", value);
      }
    }

    /// <summary>
    /// Walks a slash-separated path from Root and adds missing elements. Item_=v means an Item
    /// whose text is v, and Item_Child=v means an Item whose child Child equals v; a plain segment
    /// is an element name. defvalue is set only when the final segment is plain and had to be
    /// created. Always returns true.
    /// </summary>
    static bool Create(XPathNavigator navi, string key, string defvalue)
    {
      string[] ss = key.Split('/');
      Regex re = new Regex(@"(?<Item>.+)_(?<RotorItem>.*)=(?<value>.+)");
      bool make = false;
      navi.MoveToRoot();
      navi.MoveToChild("Root", "");
      foreach (string str in ss)
      {
        string exp;
        if (re.IsMatch(str))
        {
          Match mat = re.Match(str);
          string item = mat.Groups["Item"].Value;
          string rotor = mat.Groups["RotorItem"].Value;
          string value = mat.Groups["value"].Value;
          if (string.IsNullOrEmpty(rotor))
          {
            exp = string.Format("{0}[text()='{1}']", item, value);
          }
          else
          {
            exp = string.Format("{0}[{1}='{2}']", item, rotor, value);
          }
          XPathNavigator tempnav = navi.SelectSingleNode(exp);
          if (tempnav == null)
          {
            if (string.IsNullOrEmpty(rotor))
            {
              navi.AppendChildElement("", item, "", value);
            }
            else
            {
              // Appending does not move the navigator, so it steps to the first Item and on to its
              // last sibling, the new element, before adding the child.
              navi.AppendChildElement("", item, "", null);
              navi.MoveToChild(item, "");
              do { } while (navi.MoveToNext());
              navi.AppendChildElement("", rotor, "", value);
            }
          }
          else
          {
            navi = navi.SelectSingleNode(exp);
          }
          make = false;
        }
        else
        {
          exp = str;
          XPathNavigator tempnavi = navi.SelectSingleNode(exp);
          if (tempnavi == null)
          {
            navi.AppendChildElement("", exp, "", null);
            navi.MoveToChild(exp, "");
            make = true;
          }
          else
          {
            navi = navi.SelectSingleNode(exp);
          }
        }
      }
      if (make)
      {
        navi.SetValue(defvalue);
      }
      return true;
    }

    /// <summary>
    /// Moves navi down a slash-separated path and reports whether each step matched. tag_3 moves to
    /// the third sibling named tag, unless getdefault is set, in which case it stays on the first.
    /// tag_Child=v scans siblings for one whose Child equals v, and tag_=v scans for one whose own
    /// text is v.
    /// </summary>
    static bool MoveToPath(XPathNavigator navi, string key, bool getdefault)
    {
      string[] ss = key.Split('/');
      bool find = true;
      foreach (string str in ss)
      {
        var tags = str.Split('_');
        var tag = tags[0];

        if (!navi.MoveToChild(tag, ""))
        {
          find = false;
          break;
        }
        if (tags.Count() > 1)
        {
          int cnt;
          if (int.TryParse(tags[1], out cnt))
          {
            if (!getdefault)
            {
              for (int i = 1; i < cnt; i++)
              {
                navi.MoveToNext(tag, "");
              }
            }
          }
          else
          {
            find = false;
            string[] propsarr = tags[1].Split('=');
            do
            {
              if (!string.IsNullOrEmpty(propsarr[0]))
              {
                // continue inside do-while jumps to the MoveToNext condition, so an element
                // without that child is skipped.
                if (!navi.MoveToChild(propsarr[0], "")) continue;
                try
                {
                  if (navi.Value == propsarr[1])
                  {
                    find = true;
                    navi.MoveToParent();
                    break;
                  }
                }
                catch (Exception ex)
                {
                  Console.Write(ex.Message);
                }
                navi.MoveToParent();
              }
              else if (navi.Value == propsarr[1])
              {
                find = true;
                break;
              }
            } while (navi.MoveToNext());
          }
        }
      }
      return find;
    }

    /// <summary>
    /// Requires an existing master. The file is copied to a random .tmp name in conf/backup and
    /// reopened through the constructor with a path relative to conf. It is then stamped with
    /// ProjectName and the current time as BackupDate, and renamed to its hash plus .xml.
    /// </summary>
    public bool backup(string projectName)
    {
      if (!_exists)
      {
        return false;
      }

      if (File.Exists(MasterPath))
      {


        var tempname = Path.GetRandomFileName();

        var directory = Application.GetProgramDirectory();

        var bupdir = Path.Combine(directory, confPath, "backup");

        if (!Directory.Exists(bupdir))
        {
          Directory.CreateDirectory(bupdir);
        }

        var tempfile = Path.Combine(bupdir, tempname + ".tmp");

        File.Copy(MasterPath, tempfile);

        var confpath = Path.Combine("backup", tempname + ".tmp");

        IMasterInfo mi = new DefaultMasterInfo(confpath);
        if (mi.Exists)
        {
          Stream stream = mi.OpenStream();
          XmlDocument doc = new XmlDocument();
          doc.Load(stream);
          XPathNavigator nav = doc.CreateNavigator();
          nav.MoveToRoot();
          nav.MoveToChild("Root", "");
          nav.MoveToChild("MasterInfo", "");
          SetValue(nav, "ProjectName", projectName);
          SetValue(nav, "BackupDate", DateTime.Now.ToString());
          stream.Close();
          doc.Save(tempfile);

          var hash = DeviceIO.FileHash(tempfile);
          var bupfile = Path.Combine(directory, confPath, "backup", hash + ".xml");
          // File.Move throws IOException if a backup with that hash name already exists.
          File.Move(tempfile, bupfile);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// backupName is a file name inside conf/backup, such as a hash.xml written by backup.
    /// Instances that were already constructed keep their cached values.
    /// </summary>
    public static bool restore(string backupName)
    {
      var directory = Application.GetProgramDirectory();
      var bupfile = Path.Combine(directory, confPath, "backup", backupName);

      if (File.Exists(bupfile))
      {
        var dstfile = Path.Combine(directory, confPath, MasterFileName);
        File.Copy(bupfile, dstfile, true);
        return true;
      }
      return false;
    }

    bool IMasterInfo.Delete()
    {
      _exists = false;
      // File.Delete does not throw for an absent file, so this also returns true when no master
      // existed.
      File.Delete(MasterPath);
      return true;
    }

    string IMasterInfo.UUID
    {
      get { return _uuid; }
    }

    bool IMasterInfo.Exists
    {
      get { return _exists; }
    }

    string IMasterInfo.SourceName
    {
      get { return MasterPath; }
    }
  }
}
