/*
 * Gives the current master, makes named backups and lists the saved ones.
 */
using System.Collections.Generic;

namespace jp.co.belnoria.ios.master
{
  public interface IMasterManager
  {
    IMasterInfo Current { get; }
    bool Backup(string name);
    IEnumerable<IMasterInfo> BackupList();
  }
}
