/*
 * Returns a query-string fragment that carries the current "SelectedDevice" value, URL-encoded so
 * that characters such as the semicolon separating UUIDs survive. A missing parameter yields
 * "SelectedDevice=", because UrlEncode returns null and Format renders null as empty.
 */
using System;
using System.Web;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.io;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ios.device;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [Module(Name = "SelectedDevice")]
    public class SelectedDeviceHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        object ITagHelper.Process(Object obj)
        {
            RequestParser request = (RequestParser)obj;
            string strUUID = request.GetParameter("SelectedDevice");
            
            var strResult = string.Format("SelectedDevice={0}", HttpUtility.UrlEncode(strUUID));
            return strResult;
        }
    }
}
