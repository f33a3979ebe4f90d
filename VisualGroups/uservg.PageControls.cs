/*
 * Gives the uservg page's code-behind typed access to the server controls declared in its markup,
 * keeping this part free of logic. When ASP.NET builds the page's control tree, it assigns a
 * control to the field whose name matches that control's ID. A field's type must match the
 * control's markup type, so changing a control's tag or ID means changing its field here.
 */
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class uservg : System.Web.UI.Page
{
	/// <summary>
	/// Assigned only if the matching markup element has runat="server" and this ID. Otherwise it
	/// stays null.
	/// </summary>
	protected System.Web.UI.HtmlControls.HtmlLink cssStyle;
	protected System.Web.UI.HtmlControls.HtmlGenericControl body1;
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	/// <summary>
	/// UpdatePanel and Timer controls need a ScriptManager on the page to do partial postbacks, so
	/// removing this control from the markup breaks the panels declared below.
	/// </summary>
	protected System.Web.UI.ScriptManager SM1;
	// the generated page sets ValidateRequestMode, which Mono's System.Web.UI.Control lacks (request validation is off in web.config)
	protected new System.Web.UI.ValidateRequestMode ValidateRequestMode { get; set; }
	protected System.Web.UI.UpdatePanel UpdatePanel1;
	/// <summary>
	/// A Timer raises its Tick postback on an interval. The panel it refreshes depends on where the
	/// markup places it or which triggers name it.
	/// </summary>
	protected System.Web.UI.Timer Timer1;
	/// <summary>
	/// These are TextBox controls, so their values return on postback through the form's posted
	/// data.
	/// </summary>
	protected System.Web.UI.WebControls.TextBox wheelenable;
	protected System.Web.UI.WebControls.TextBox wheel;
	protected System.Web.UI.WebControls.TextBox wheelsum;
	protected System.Web.UI.WebControls.TextBox wheelsum1;
	protected System.Web.UI.WebControls.TextBox subfuncinfo;
	protected System.Web.UI.WebControls.TextBox Voorkeurchoice;
	protected System.Web.UI.WebControls.TextBox statuswarning;
	protected System.Web.UI.WebControls.TextBox urlrows;
	protected System.Web.UI.UpdatePanel UpdatePanel3;
	protected System.Web.UI.WebControls.DropDownList Stati1;
	protected System.Web.UI.WebControls.Panel catoverlay;
	protected System.Web.UI.WebControls.Panel catoverlayclient;
	protected System.Web.UI.WebControls.Panel catoverlayinter;
	protected System.Web.UI.WebControls.Label agrecid;
	protected System.Web.UI.WebControls.Label agftext;
	protected System.Web.UI.WebControls.Label wrcat;
	protected System.Web.UI.WebControls.Label defcat;
	protected System.Web.UI.WebControls.Panel catheader;
	protected System.Web.UI.WebControls.Label cattext;
	protected System.Web.UI.WebControls.RadioButtonList categorylist;
	protected System.Web.UI.WebControls.Panel catfooter;
	protected System.Web.UI.WebControls.Button catbut;
	protected System.Web.UI.WebControls.Panel catfooter2;
	protected System.Web.UI.WebControls.Label cattext2;
	protected System.Web.UI.WebControls.Label catincr;
	protected System.Web.UI.WebControls.Button ReworkplusplusCat;
	protected System.Web.UI.WebControls.Button ReworkplusCat;
	protected System.Web.UI.UpdatePanel UpdatePanel2;
	/// <summary>
	/// Generic HTML elements expose InnerText, InnerHtml and Attributes instead of WebControl
	/// properties.
	/// </summary>
	protected System.Web.UI.HtmlControls.HtmlGenericControl Message;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Div2;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Div3;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Div4;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Div5;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Div6;
	protected System.Web.UI.UpdatePanel UpdatePanel4;
	protected System.Web.UI.WebControls.Button Button1;
	/// <summary>
	/// Despite their names, these fields are typed as TextBox, not HiddenField. The markup must
	/// declare them as asp:TextBox, or the page fails when it assigns the controls.
	/// </summary>
	protected System.Web.UI.WebControls.TextBox HiddenFieldfunction;
	protected System.Web.UI.WebControls.TextBox HiddenField0A;
	protected System.Web.UI.WebControls.TextBox HiddenField0B;
	protected System.Web.UI.WebControls.TextBox HiddenField0C;
	protected System.Web.UI.WebControls.TextBox HiddenField0D;
	protected System.Web.UI.WebControls.TextBox HiddenField0E;
	protected System.Web.UI.WebControls.TextBox HiddenField0F;
	protected System.Web.UI.WebControls.TextBox HiddenField100;
	protected System.Web.UI.WebControls.TextBox HiddenField101;
	protected System.Web.UI.WebControls.TextBox ocxversion;
	protected System.Web.UI.WebControls.TextBox HiddenFieldAfterCall;
}
