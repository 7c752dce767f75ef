/*
 * Tag helper for the current network configuration. When pcdata/network.csv exists and
 * NetworkConfList.Init accepts it, the helper returns Table() of that list; otherwise it returns
 * an empty string so the page shows nothing.
 */
using System.IO;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.view.tag;
using jp.co.belnoria.ws.controller;
using jp.co.belnoria.ios;
using Util;

namespace jp.co.belnoria.impl.view.tag
{
    [jp.co.belnoria.ws.Module(Name = "CurrentNetworkConf")]
    public class CurrentNetworkConf : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        
        object jp.co.belnoria.ws.view.tag.ITagHelper.Process(object obj)
        {
            string fn = Path.Combine(Util.Application.GetProgramDirectory(), "pcdata", "network.csv");
            
            if (File.Exists(fn))
            {
                NetworkConfList conflist = new NetworkConfList();
                if(conflist.Init(fn)){
                    return conflist.Table();
                }
            }
            return "";
        }
    }
}
