/*
 * Tag helper that reloads the PC device list and returns, as a string, how many devices report
 * IsChecked; with no device files it returns "0".
 */
using System;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios.device;
using System.Collections.Generic;
using System.Linq;

namespace jp.co.belnoria.impl.view.tag
{
    [jp.co.belnoria.ws.Module(Name = "CountDonePCList")]
    public class CountDonePCList : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        
        object jp.co.belnoria.ws.view.tag.ITagHelper.Process(object obj)
        {
            var factory = DeviceManagerFactory.newFactory("PCDevice");
            var manager = factory.newManager();
            // The reload is needed because List only returns what UpdateAll has loaded.
            manager.UpdateAll(false);
            return manager.List().Count(n => n.IsChecked).ToString();
        }
    }
}
