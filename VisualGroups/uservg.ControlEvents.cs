/*
 * Event handlers for the uservg page: clicks and timer ticks write a fixed or timestamped message
 * into Message, while text-changed handlers read the sending TextBox and, only when debug is set,
 * echo its HTML-encoded text into Div1 or Div2 and log it. Several handlers have empty bodies.
 * Each handler casts sender directly, so it must be wired only to the matching control type.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Timers;

public partial class uservg : System.Web.UI.Page
{
    protected void Page_UnLoad(Object sender, EventArgs e)
    {
    }

    protected void Page_PreRender(Object sender, EventArgs e)
    {
    }

    protected void UpdateTimer_Tick(Object sender, EventArgs e)
    {
    }

    private void HtmlAnchor_Click(object sender, System.EventArgs e)
    {
        // Modify the Label Control
        Message.InnerHtml =
            "Thank you for clicking the HtmlAnchor control.";
        return;
    }

    public void do_linkbuttonarr(object sender, System.EventArgs e)
    {
        // The cast throws if the handler is attached to anything other than a LinkButton; the ID
        // tells which button in a shared set was clicked.
        LinkButton s = (LinkButton)sender;
        Message.InnerHtml =
            "Thank you for clicking the linkbutton control (" + Convert.ToString(s.ID) + ").";
        return;
    }



    /// <summary>
    /// Each tick overwrites Message with the current server time, so only the latest status shows.
    /// </summary>
    protected void Timer1_Tick(object sender, EventArgs e)
    {
        // Modify the Label Control
        Message.InnerHtml =
                "<font color=\"blue\">Web2Agent Queue Status (" + Convert.ToString(DateTime.Now) + ")</font> ";

    }


    protected void Button1_Click(object sender, EventArgs e)
    {
    }

    protected virtual void onvalchang(object sender, EventArgs e)
    {
        TextBox s = (TextBox)sender;
        string ret1 = s.Text;
        if (debug)
        {
            // The text is HTML-encoded so user input is shown literally instead of being parsed as
            // markup.
            Div1.InnerHtml = Convert.ToString(DateTime.Now) + " onvalchang info: " + Server.HtmlEncode(ret1);
            // Asks UpdatePanel2 to re-render on this partial postback.
            UpdatePanel2.Update();
            VGglobal.global_log_to_file("user", ret1, 1003, 4L);
        }
    }

    protected virtual void onvalchang100(object sender, EventArgs e)
    {
        // Only casts, so the handler's sole effect is an exception on a wrong sender type.
        TextBox s = (TextBox)sender;
    }

    protected virtual void onvalchangwheel(object sender, EventArgs e)
    {
        TextBox s = (TextBox)sender;
    }

    protected virtual void onvalchang5(object sender, EventArgs e)
    {
        // Logged before the cast, so the call is recorded even if the cast fails.
        VGglobal.global_log_to_file("user", "onvalchang5, shutdown velvodex client", 1005, 4L);
        TextBox s = (TextBox)sender;
        string ret1 = s.Text;
        if (debug)
        {
            Div1.InnerHtml = Convert.ToString(DateTime.Now) + " onvalchang info: " + Server.HtmlEncode(ret1);
            UpdatePanel2.Update();
            VGglobal.global_log_to_file("user", ret1, 1007, 4L);
        }
        // Logged whatever debug is, so in debug mode the text is logged twice, under 1007 and
        // 1008.
        VGglobal.global_log_to_file("user", ret1, 1008, 4L);
    }
    
    protected virtual void onvalchang4(object sender, EventArgs e)
    {
        TextBox s = (TextBox)sender;
        string ret1 = s.Text;
        if (debug)
        {
            Div1.InnerHtml = Convert.ToString(DateTime.Now) + " onvalchang info4: " + Server.HtmlEncode(ret1);
            UpdatePanel2.Update();
            VGglobal.global_log_to_file("user", ret1, 1006, 4L);
        }
    }

    protected virtual void onvalchang3(object sender, EventArgs e)
    {
        TextBox s = (TextBox)sender;
        string ret1 = s.Text;
        if (debug)
        {
            // Unlike the other handlers, this one targets Div2 and neither calls Update nor logs.
            Div2.InnerHtml = Convert.ToString(DateTime.Now) + " onvalchang info3: " + Server.HtmlEncode(ret1);
        }
    }


}
