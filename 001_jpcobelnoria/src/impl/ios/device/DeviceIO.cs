using System;
using System.IO;
using System.Security.Cryptography;

namespace jp.co.belnoria.impl.ios.device
{
  public class DeviceIO
  {
    /// <summary>
    /// The file's bytes as a stream that doesn't hold the file.
    /// </summary>
    public static Stream ReadFile(string path)
    {
      return new MemoryStream(File.ReadAllBytes(path));
    }

    /// <summary>
    /// Hex hash of the file's content.
    /// </summary>
    public static string FileHash(string path)
    {
      using (var sha1 = SHA1.Create())
      {
        return BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(path))).Replace("-", "");
      }
    }
  }
}
