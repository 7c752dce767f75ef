// Replacement for the Util library's Application: the program directory is the output folder, where
// this library lies beside the program.
using System.IO;

namespace Util
{
  public static class Application
  {
    public static string GetProgramDirectory()
    {
      return Path.GetDirectoryName(typeof(Application).Assembly.Location);
    }
  }
}
