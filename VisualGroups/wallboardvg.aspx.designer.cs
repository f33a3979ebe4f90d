public partial class wallboardvg
{
    protected global::System.Web.UI.HtmlControls.HtmlLink cssStyle1;

    protected global::System.Web.UI.HtmlControls.HtmlLink Link1;

    protected global::System.Web.UI.HtmlControls.HtmlLink Link2;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.ScriptManager ScriptManager1;

    protected global::System.Web.UI.UpdatePanel UpdatePanel1;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Wallboardcontent;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Wallboardcontent0;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Wallboardcontent1;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Wallboardcontent2;

    protected global::System.Web.UI.Timer Timer1;

    // the generated page sets ValidateRequestMode, which Mono's System.Web.UI.Control lacks (request validation is off in web.config)
    protected new global::System.Web.UI.ValidateRequestMode ValidateRequestMode { get; set; }
}
