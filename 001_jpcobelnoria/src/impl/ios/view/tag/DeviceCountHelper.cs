/*
 * Renders the device count for a page tag, refreshing the device list first. If SelectedDevice is
 * "a;b;" and there are 5 devices, it returns 2&nbsp;/&nbsp;5. Otherwise it returns only the total,
 * grouped like 1,234.
 */
using System;
using System.Linq;
using jp.co.belnoria.ios.device;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ws;

namespace jp.co.belnoria.impl.ios.view.tag
{
  [Module(Name = "DeviceCount")]
  public class DeviceCountHelper : ITagHelper
  {
    object ITagHelper.Process(object obj)
    {
      DeviceManagerFactory factory = DeviceManagerFactory.newFactory();
      IDeviceManager manager = factory.newManager();
      manager.UpdateAll();
      RequestParser hreq = (RequestParser)obj;
      string devices = hreq.GetParameter("SelectedDevice");
      var targets = string.IsNullOrEmpty(devices)?new string[]{}:devices.Split(';');
      int devs = targets.Count(n => !string.IsNullOrEmpty(n));
      if (devs > 0)
      {
        return string.Format("{0}&nbsp;/&nbsp;{1}",devs,manager.CountDevice().ToString("#,0"));
      }
      return manager.CountDevice().ToString("#,0");
    }
  }
}
