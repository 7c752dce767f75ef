/*
 * Tag helper that returns HTML for a link button to home_win when the license's "Windows" option
 * is enabled, and an empty string otherwise. It creates and initializes the license checker on
 * every call, so the output follows the current license.
 */
using jp.co.belnoria.ws.license;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [jp.co.belnoria.ws.ModuleAttribute(Name = "LinkWindows")]
    public class LinkWindowsHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        object jp.co.belnoria.ws.view.tag.ITagHelper.Process(object obj)
        {
            string html = "";
            
            LicenseCheckerFactory factory = LicenseCheckerFactory.newFactory("Default");
            LicenseChecker licensechecker = factory.CreateChecker("Option");
            licensechecker.Initialize();

            var iswindows = licensechecker.CheckOption("Windows");
            if (iswindows)
            {
                html = "<a class=\"button button2\" href=\"home_win\" role=\"button\">　Windows版　 &raquo;</a>";
            }

            return html;
        }
    }
}
