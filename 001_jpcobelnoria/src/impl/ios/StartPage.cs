/*
 * Builds the home-page Uri on localhost for the given listening port. For example, port 8080 gives
 * the Default/html/home path on localhost:8080.
 */
using System;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.util;
using System.Security.Principal;

namespace jp.co.belnoria.impl.ios
{
  [Module(Name = "devTANC")]
  public class StartPage :IStartPage
  {
    Uri IStartPage.StartPage(int port)
    {

      string path = String.Format("http://localhost:{0}/Default/html/home", port);

      return new Uri(path);
    }
  }
}
