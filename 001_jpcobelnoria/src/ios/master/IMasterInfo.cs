/*
 * One master, live or a backup: its project and naming details, its creation, change and backup
 * times, its raw content as a stream, and its deletion.
 */
using System;
using System.IO;

namespace jp.co.belnoria.ios.master
{
  public interface IMasterInfo
  {
    DateTime Backuped { get; }
    string ProjectName { get; }
    string Name { get; }
    DateTime Modified { get; }
    string Owner { get; }
    DateTime Created { get; }
    string Author { get; }
    Stream OpenStream();
    bool Delete();
    string UUID { get; }
    bool Exists { get; }
    string SourceName { get; }
  }
}
