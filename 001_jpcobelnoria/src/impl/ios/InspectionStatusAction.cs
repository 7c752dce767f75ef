/*
 * Returns the contents of status.xml as the XML response body. If the file cannot be read for any
 * reason, the body is empty but the content type is the same.
 */
using System;
using jp.co.belnoria.ws;
using System.Net;
using System.Security.Principal;
using jp.co.belnoria.ws.controller;
using System.Text;
using System.IO;


namespace jp.co.belnoria.impl.ios
{
  [Module(Name = "InspectionStatus")]
  public class InspectionStatusAction : HttpAction
  {
    void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
    {
      
      string status="";
      try{
        // The path is relative to the working directory.
        status = File.ReadAllText("./status.xml");
      } catch{
      }
      response.ContentType = "application/xml";
      var messageStream = new MemoryStream();
      byte[] outb = Encoding.UTF8.GetBytes(status);
      messageStream.Write(outb, 0, outb.Length);
      messageStream.Position = 0;
      messageStream.CopyTo(response.OutputStream);
      messageStream.Close();

    }
  }
}
