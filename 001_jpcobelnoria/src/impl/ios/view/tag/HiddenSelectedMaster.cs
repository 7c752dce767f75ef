/*
 * Carries the SelectedDevice and ExistMaster request values into the next form as hidden inputs.
 * Each value is HTML-encoded so that a quote in it stays inside the value attribute.
 */
using jp.co.belnoria.ws;
using jp.co.belnoria.ws.util;
using jp.co.belnoria.ws.view.tag;
using System.Text;
using System.Net;


namespace jp.co.belnoria.impl.ios.view.tag
{
  [Module(Name="HiddenSelectedMaster")]
  public class HiddenSelectedMaster : ITagHelper
  {
    object ITagHelper.Process(object obj)
    {
      RequestParser req =(RequestParser)obj;
      string device = req.GetParameter("SelectedDevice");
      string enableMaster = req.GetParameter("ExistMaster");
      var sb = new StringBuilder();
      sb.AppendFormat("<input type=\"hidden\" name=\"SelectedDevice\" value=\"{0}\" />",WebUtility.HtmlEncode(device));
      sb.AppendFormat("<input type=\"hidden\" name=\"ExistMaster\" value=\"{0}\" />",WebUtility.HtmlEncode(enableMaster));
      return sb.ToString();
    
    }
  }
}
