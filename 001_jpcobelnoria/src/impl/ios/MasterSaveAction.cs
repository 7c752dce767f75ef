/*
 * Saves the submitted rule form into the current master as two maps. SelectedDevice goes alone
 * into a flat map, and every other non-empty field named path:key goes into a nested map grouped
 * by path. The manager comes from the factory registered as Default, and its Current is cast to
 * DefaultMasterInfo to reach save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.controller;

using jp.co.belnoria.ios.master;
using jp.co.belnoria.impl.ios.master;

namespace jp.co.belnoria.impl.ios
{
    /// <summary>
    /// Saves the master from the rule form: each field "path:key" becomes keys2[path][key].
    /// </summary>
    [Module(Name = "MasterSave")]
    public class MasterSaveAction : HttpAction
    {
        void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
        {
            var keys = new Dictionary<string, string>();
            keys.Add("SelectedDevice", request.GetParameter("SelectedDevice") ?? "");
            var keys2 = new Dictionary<string, Dictionary<string, string>>();
            foreach (var param in request.Parameter.Where(n => n.Key.Contains(":") && !string.IsNullOrEmpty(n.Value)))
            {
                // The name is split at the last colon, so a path may hold colons itself: "a:b:c"
                // gives path "a:b" and key "c".
                var colon = param.Key.LastIndexOf(':');
                var path = param.Key.Substring(0, colon);
                if (!keys2.ContainsKey(path))
                {
                    keys2.Add(path, new Dictionary<string, string>());
                }
                keys2[path][param.Key.Substring(colon + 1)] = param.Value;
            }

            var factory = MasterManagerFactory.newFactory();
            var manager = factory.newManager();
            ((DefaultMasterInfo)manager.Current).save(keys, keys2);
        }
    }
}
