/*
 * Serves on the port given as the first argument, or 8080, with the program folder as working
 * directory so relative paths resolve there.
 */
using System;
using System.IO;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.util;

namespace jp.co.belnoria.ios.server
{
  class Program
  {
    static void Main(string[] args)
    {
      int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
      Directory.SetCurrentDirectory(Util.Application.GetProgramDirectory());
      var server = new Server(port);
      server.Start();
      Console.WriteLine(Modules.Create<IStartPage>(null).StartPage(port));
      server.Run();
    }
  }
}
