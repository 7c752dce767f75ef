using System.IO;
using System.Linq;

namespace jp.co.belnoria.impl
{
    public class WinDevice
    {
        /// <summary>
        /// The client folder held in pcdata/clientdir (one line); "" when unset.
        /// </summary>
        public static string GetClientDirectory()
        {
            string fn = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "clientdir");
            if (!File.Exists(fn))
            {
                return "";
            }
            return (File.ReadLines(fn).FirstOrDefault() ?? "").Trim();
        }
    }
}
