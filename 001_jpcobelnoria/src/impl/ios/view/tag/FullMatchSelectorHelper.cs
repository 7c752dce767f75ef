/*
 * Applies FullMatchSelector.xslt to one of two sources: the current master's data, or the device
 * named in "SelectedDevice" when that parameter is given. The transformed text is returned. If the
 * stylesheet file is absent, the result is an empty string, but the chosen stream is still opened
 * and closed.
 */
using System;
using System.Web;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.io;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ios.device;
using System.IO;

using jp.co.belnoria.ios.master;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [Module(Name = "FullMatchSelector")]
    public class FullMatchSelectorHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        public object Process(Object obj)
        {
            var strResult = "";
            RequestParser request = (RequestParser)obj;
            string strUUID = request.GetParameter("SelectedDevice");
            
            Stream rIS;
            // A missing or empty UUID selects the master instead of a device.
            if (string.IsNullOrEmpty(strUUID))
            {
                var Factory = MasterManagerFactory.newFactory();
                var Manager = Factory.newManager();
                rIS = Manager.Current.OpenStream();
            }
            else
            {
                var Factory = jp.co.belnoria.ios.device.DeviceManagerFactory.newFactory();
                var Manager = Factory.newManager();
                Manager.UpdateAll(false);
                var Device = Manager.Get(strUUID);
                rIS = Device.OpenStream();
            }
            
            var strXslPath = @".\xslt\FullMatchSelector.xslt";
            if (File.Exists(strXslPath))
            {
                strResult = Util.XML.XslTransformToString(rIS, strXslPath);
            }
            // Closed whether or not the transform ran, because the stream is opened before the
            // stylesheet check.
            rIS.Close();

            return strResult;
        }
    }
}
