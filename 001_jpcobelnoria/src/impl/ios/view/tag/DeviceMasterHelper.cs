/*
 * Fills the DeviceMaster.html template with the page's status values, after refreshing the devices
 * and loading the checker. Seven positional values are supplied: a script to run (checkDev when a
 * master exists, otherwise an alert that no master device is registered), the last collation time,
 * the device count, the checked/total counts, the unmatched device count, the NG count, and a
 * checkbox attribute. The template must use placeholders {0} to {6}, and any literal braces in it
 * must be doubled for AppendFormat.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.io;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ios.device;

using System.IO;
using jp.co.belnoria.ios.master;

using jp.co.belnoria.ios.check;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [Module(Name = "DeviceMaster")]
    public class DeviceMasterHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        object ITagHelper.Process(Object obj)
        {
            var devFac = jp.co.belnoria.ios.device.DeviceManagerFactory.newFactory();
            var devMgr = devFac.newManager();
            devMgr.UpdateAll(false);

            var masFac = jp.co.belnoria.ios.master.MasterManagerFactory.newFactory();
            var masMgr = masFac.newManager();

            var chkFac = jp.co.belnoria.ios.check.CheckerManagerFactory.newFactory();
            var chkMgr = chkFac.newChecker();
            chkMgr.Load();

            var strBuilder = new StringBuilder();
            string strFormat = File.ReadAllText(@".\htdocs\helper\DeviceMaster.html");
            strBuilder.AppendFormat(strFormat
                , masMgr.Current.Exists ? "checkDev(true)" : "alert('マスター設定デバイスが登録されていません。\\r\\n登録後、突合を実行して下さい。');"
                , devMgr.LastCollation == DateTime.MinValue ? "-" : devMgr.LastCollation.ToString("F")
                , devMgr.CountDevice()
                , chkMgr.Exists ? string.Format("{0}/{1}", chkMgr.Current.CheckedCount, chkMgr.Current.Count) : "-"
                , devMgr.LastCollation == DateTime.MinValue ? "" : devMgr.CountUnmatchDevice() + "台"
                , chkMgr.Exists ? chkMgr.Current.NGCount + "台" : ""
                , chkMgr.Exists ? "checked" : "disabled");
            return strBuilder.ToString();
        }
    }
}
