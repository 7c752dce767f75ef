/*
 * Renders an HTML table that compares the device chosen in "SelectedDevice" with the current
 * master: the device's name and registration time, the master's name and last modified time, and
 * the number of differing items. Names are HTML-encoded because they go straight into markup.
 * Dates use the culture's full "F" format.
 */
using System;
using System.Text;
using System.Web;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.io;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ios.device;


using jp.co.belnoria.ios.master;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [Module(Name = "DiffInfo")]
    public class DiffInfoHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        object jp.co.belnoria.ws.view.tag.ITagHelper.Process(Object obj)
        {
            var request = (jp.co.belnoria.ws.RequestParser)obj;
            var uuid = request.GetParameter("SelectedDevice");

            var devFac = jp.co.belnoria.ios.device.DeviceManagerFactory.newFactory();
            var devMgr = devFac.newManager();
            // The device list is refreshed before the lookup so that the UUID is resolved against
            // up-to-date entries.
            devMgr.UpdateAll(false);
            var device = devMgr.Get(uuid);

            var masFac = jp.co.belnoria.ios.master.MasterManagerFactory.newFactory();
            var masMgr = masFac.newManager();
            var masNow = masMgr.Current;

            var bld = new StringBuilder();
            // In the verbatim string, doubled quotes become single quotes, so the attributes keep
            // their quoting; {0} to {4} take the five values below in order.
            bld.AppendFormat(@"<table class=""console"">
<tr>
<th width=""100px"">デバイス名 / 取得日時</th><td width=""100px"">{0} / {1}</td>
</tr><tr>
<th>マスター設定デバイス名 / 最終更新日時</th><td>{2} / {3}</td>
</tr><tr>
<th>差異がある項目数</th><td>{4}</td>
</tr></table>"
                , HttpUtility.HtmlEncode(device.Name)
                , device.Registered.ToString("F")
                , HttpUtility.HtmlEncode(masNow.Name)
                , masNow.Modified.ToString("F")
                , device.UnMatchCount);
            return bld.ToString();
        }
    }
}
