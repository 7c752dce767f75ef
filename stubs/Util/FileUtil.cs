// Replacement for the Util library's FileUtil: temp folders, file lists and folder copies.
using System;
using System.Collections.Generic;
using System.IO;

namespace Util
{
  public static class FileUtil
  {
    // A new, unique folder under the system temp, not yet created.
    public static string GetTempPath()
    {
      return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    }

    // Empty when dir is missing.
    public static IEnumerable<FileInfo> GetFiles(string dir, string pattern, bool recursive)
    {
      var info = new DirectoryInfo(dir);
      if (!info.Exists) return new FileInfo[0];
      return info.GetFiles(pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
    }

    // Copies the contents of src into dst, recursively.
    public static void CopyDirectory(string src, string dst)
    {
      Directory.CreateDirectory(dst);
      foreach (var file in Directory.GetFiles(src))
      {
        File.Copy(file, Path.Combine(dst, Path.GetFileName(file)), true);
      }
      foreach (var dir in Directory.GetDirectories(src))
      {
        CopyDirectory(dir, Path.Combine(dst, Path.GetFileName(dir)));
      }
    }
  }
}
