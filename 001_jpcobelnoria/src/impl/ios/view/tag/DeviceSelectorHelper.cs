/*
 * Builds the HTML rows of a device-picker table from the refreshed device list, newest
 * registration first. Each row comes from transforming the device's XML with deviceselector.xslt.
 * When ExistMaster is true, a pre-checked first radio row with an empty SelectedDevice value is
 * added; save in DefaultMasterInfo reads that empty value as keeping the current master.
 * ExistMaster is then carried forward in a hidden input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ws;
using Util;


namespace jp.co.belnoria.impl.ios.view.tag
{
  [Module(Name="DeviceSelector")]
  public class DeviceSelectorHelper : ITagHelper
  {
    object ITagHelper.Process(object obj)
    {
      DeviceManagerFactory factory = DeviceManagerFactory.newFactory();
      IDeviceManager manager = factory.newManager();
      manager.UpdateAll();
      RequestParser hreq =(RequestParser)obj;
      string existMaster = hreq.GetParameter("ExistMaster");
      StringBuilder strbuild = new StringBuilder();
      bool enableMaster;
      if (!string.IsNullOrEmpty(existMaster) && bool.TryParse(existMaster, out enableMaster))
      {
        if (enableMaster)
        {
          strbuild.AppendFormat(@"
        <tr>
          <td class=""t_line07"">
            <input type=""radio"" name=""SelectedDevice"" value="""" checked />変更しない
          </td>
          <td class=""t_line01 no_img""></td>
          <td class=""t_line01 no_img""></td>
        </tr>");
          strbuild.AppendFormat("<input type=\"hidden\" name=\"ExistMaster\" value=\"{0}\" />", existMaster);
        }
      }
      foreach (IDeviceInfo dev in manager.List().OrderByDescending(n=>n.Registered))
      {
        strbuild.Append(XML.XslTransformToString(dev.OpenStream(), @".\xslt\deviceselector.xslt", null));
      }

      return strbuild.ToString();
      

    }
  }
}
