/*
 * Lists master backups as HTML table rows and inserts them into MasterList.html at {0}. The rows
 * are filtered by the optional "datestart", "dateend" and "backupStr" parameters and sorted by
 * backup time, oldest first. Each row has restore and delete buttons that call restore or del with
 * the backup's file name. Any literal braces in the template must be doubled for string.Format.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using jp.co.belnoria.ws;
using jp.co.belnoria.ios.master;

namespace jp.co.belnoria.impl.ios.view.tag
{
    [Module(Name = "MasterList")]
    public class MasterListHelper : jp.co.belnoria.ws.view.tag.ITagHelper
    {
        object jp.co.belnoria.ws.view.tag.ITagHelper.Process(Object obj)
        {
            var request = (jp.co.belnoria.ws.RequestParser)obj;

            var _strStart = request.GetParameter("datestart");
            var _dtStart = System.DateTime.MinValue;
            var _bStart = false;
            if (!string.IsNullOrEmpty(_strStart))
            {
                // If the text does not parse, _bStart stays false and the start filter is ignored.
                _bStart = DateTime.TryParse(_strStart, out _dtStart);
            }

            var _strEnd = request.GetParameter("dateend");
            var _dtEnd = System.DateTime.MaxValue;
            var _bEnd = false;
            if (!string.IsNullOrEmpty(_strEnd))
            {
                // If parsing fails, _dtEnd is reset to MinValue, but _bEnd is false, so that value
                // is never used.
                _bEnd = DateTime.TryParse(_strEnd, out _dtEnd);
            }

            var name = request.GetParameter("backupStr");

            var factory = MasterManagerFactory.newFactory();
            var manager = factory.newManager();

            var strHtml = File.ReadAllText(@".\htdocs\helper\MasterList.html");

            var bld = new StringBuilder();
            foreach (var item in manager.BackupList().Where(n =>
            {
                // Compares the full backup timestamp, so a date-only start (parsed as midnight)
                // includes every backup from that day onward.
                if (_bStart && n.Backuped < _dtStart) { return false; }
                if (_bEnd)
                {
                    // Compares the end against the backup's date part, so backups taken at any
                    // time on the end day are kept.
                    if (_dtEnd < n.Backuped.Date) { return false; }
                }

                if (!string.IsNullOrEmpty(name))
                {
                    // Case-insensitive substring match; an empty search term skips this filter.
                    if (n.ProjectName.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) < 0) { return false; }
                }


                return true;
            }).OrderBy(n => n.Backuped))
            {
                var strFileName = System.IO.Path.GetFileName(item.SourceName);
                // The name is JavaScript-encoded first so it cannot break out of the quoted
                // argument in the call, then attribute-encoded because it sits inside the onclick
                // attribute. Only the file name part of SourceName is passed.
                var strFileNameArg = HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(strFileName));
                bld.Append("<tr>");
                bld.Append("<td class=\"t_line02 no_img\">");
                bld.AppendFormat("<input type=\"button\" value=\"復元\" onclick=\"restore('{0}')\">", strFileNameArg);
                bld.Append("</td>");

                bld.AppendFormat("<td class=\"t_line01 no_img\">{0}</td>", item.Backuped.ToString("F"));
                bld.AppendFormat("<td class=\"t_line01 no_img\">{0}</td>", HttpUtility.HtmlEncode(item.ProjectName));

                bld.Append("<td class=\"t_line02 no_img\">");
                bld.AppendFormat("<input type=\"button\" value=\"削除\" onclick=\"del('{0}')\">", strFileNameArg);
                bld.Append("</td>");

                bld.AppendLine("</tr>");
            }

            return string.Format(strHtml, bld.ToString());
        }
    }
}
