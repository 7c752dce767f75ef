/*
 * Gives the live master and its backups as DefaultMasterInfo objects. Current builds a fresh one
 * on each read, and each XML file in conf/backup yields one named by its relative path under
 * backup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using jp.co.belnoria.ios.master;
using Util;

namespace jp.co.belnoria.impl.ios.master
{
  public class DefaultMasterManager : IMasterManager
  {
    public IMasterInfo Current
    {
      get { return new DefaultMasterInfo(); }
    }

    public bool Backup(string name)
    {
      return new DefaultMasterInfo().backup(name);
    }

    public IEnumerable<IMasterInfo> BackupList()
    {
      var directory = Path.Combine(Application.GetProgramDirectory(), "conf", "backup");
      return FileUtil.GetFiles(directory, "*.xml", false).Select(n => (IMasterInfo)new DefaultMasterInfo(Path.Combine("backup", n.Name))).ToList();
    }
  }
}
