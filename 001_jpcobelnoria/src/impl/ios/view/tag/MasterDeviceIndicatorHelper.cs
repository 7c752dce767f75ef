/*
 * Returns the output of MasterDeviceIndicator.xslt applied to either the current master's data or
 * the device named in "SelectedDevice". Unlike FullMatchSelectorHelper, it does not check that the
 * stylesheet exists before transforming.
 */
using System;
using System.IO;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ios.device;

using jp.co.belnoria.ios.master;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [Module(Name = "MasterDeviceIndicator")]
    public class MasterDeviceIndicatorHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        public object Process(Object obj)
        {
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
            
            var strResult = Util.XML.XslTransformToString(rIS, @".\xslt\MasterDeviceIndicator.xslt");
            // Closed only after the transform has consumed the stream.
            rIS.Close();
            return strResult;
        }
    }
}
