/*
 * Builds and renders the adminvg.aspx page as a subclass of adminvg. The constructor loads a
 * string resource and a file-dependency list once per type into static fields. FrameworkInitialize
 * then points the page at that resource and calls __BuildControlTree, which adds the doctype
 * literal, head, body and closing tag in render order. The body holds one form with a
 * ScriptManager and an UpdatePanel. The panel's template, __BuildControl__control10, creates the
 * header image buttons, a 5-second Timer, hidden text boxes and a hidden CancelRef button, and
 * hooks their events to the page's handler methods. A custom render delegate writes the form and
 * then slices of the string resource, with CancelRef postback script spliced in, and every built
 * control is passed to optional tracing helpers.
 */
using System;
using System.Security.Cryptography;
using System.Reflection;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Sockets;
using System.Threading;
using System.Web.Configuration;
using System.Web.Security;
using System.Data.Common;

namespace ASP
{
    /// <summary>
    /// Page class for ~/adminvg.aspx. IRequiresSessionState gives its requests read/write session
    /// state, and IHttpHandler lets ASP.NET run it directly as the handler for the request.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScope]
    public class adminvg_aspx : global::adminvg, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler
    {
        /// <summary>
        /// Set once by the first constructor call so the string resource and dependencies are read
        /// only once per type, not once per request.
        /// </summary>
        private static bool __initialized;

        /// <summary>
        /// Resource text shared by all instances. FrameworkInitialize hands it to
        /// SetStringResourcePointer, and __Renderbodyid writes slices of it through
        /// WriteUTF8ResourceString.
        /// </summary>
        private static object __stringResource;

        /// <summary>
        /// Wrapped dependency list for ~/adminvg.aspx, built in the constructor and registered on
        /// each instance in FrameworkInitialize.
        /// </summary>
        private static object __fileDependencies;

        /// <summary>
        /// Typed access to the request's profile; the cast throws if Context.Profile is not a
        /// DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Shortcut to the HttpApplication instance serving the current request.
        /// </summary>
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// Opening markup literal: the doctype and the opening html tag, written before the head.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control2()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE html>\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");

#line 96 "adminvg.aspx"
            // Passes the control and its markup position data unchanged to the tracing helper;
            // nothing happens when the helper could not be loaded.
            __PageInspector_SetTraceData(__ctrl, null, 96, 68, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Looks up a static tracing method by name on a helper type in the BrowserLink tracing
        /// assembly. Type.GetType is called with throwOnError false, so it returns null rather than
        /// throwing when the type or assembly is not found, and this method then returns null too.
        /// GetMethod can also return null if no method has that name.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_LoadHelper(string helperName)
        {
            System.Type helperType = System.Type.GetType("Microsoft.WebTools.BrowserLink.Runtime.WebForms.TraceHelpers, Microsoft.WebTools.BrowserLink.Tracing, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", false, false);
            if (helperType != null) { return helperType.GetMethod(helperName); }
            return null;
        }
        
        /// <summary>
        /// Resolved once when the type is initialized. A null here turns every SetTraceData call
        /// into a no-op.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_SetTraceDataMethod = __PageInspector_LoadHelper("SetTraceData");
        private void __PageInspector_SetTraceData(params object[] parameters)
        {
            // Invoke with a null target calls the helper as a static method; the params array
            // becomes its argument list.
            if (__PageInspector_SetTraceDataMethod!=null) __PageInspector_SetTraceDataMethod.Invoke(null, parameters);
        }
        
        /// <summary>
        /// Same pattern for the helper that marks the start of a traced render region;
        /// __Renderbodyid pairs it with EndRenderTracing around each chunk it writes.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_BeginRenderTracingMethod = __PageInspector_LoadHelper("BeginRenderTracing");
        private void __PageInspector_BeginRenderTracing(params object[] parameters)
        {
            if (__PageInspector_BeginRenderTracingMethod!=null) __PageInspector_BeginRenderTracingMethod.Invoke(null, parameters);
        }
        
        /// <summary>
        /// Closes the region opened by the latest BeginRenderTracing call, with the same null
        /// guard.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_EndRenderTracingMethod = __PageInspector_LoadHelper("EndRenderTracing");
        private void __PageInspector_EndRenderTracing(params object[] parameters)
        {
            if (__PageInspector_EndRenderTracingMethod!=null) __PageInspector_EndRenderTracingMethod.Invoke(null, parameters);
        }
        
        /// <summary>
        /// Text content of the title element; it is added to the HtmlTitle in
        /// __BuildControl__control4.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control5()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("Velvodex VisualGroups");

#line 198 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 198, 17, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Builds the title element for the head and gives it the literal from
        /// __BuildControl__control5 as its only child.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control4()
        {
            System.Web.UI.HtmlControls.HtmlTitle __ctrl;
            // If the application registered a WebObjectActivator, the control comes from that
            // service provider; otherwise it is created with new. Every control builder below
            // follows the same pattern.
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.HtmlControls.HtmlTitle)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.HtmlControls.HtmlTitle));
            else __ctrl = new System.Web.UI.HtmlControls.HtmlTitle();

#line 191 "adminvg.aspx"
            // AddParsedSubObject adds the text as a child, so it renders between the title tags.
            System.Web.UI.LiteralControl __ctrl1 = __BuildControl__control5();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl1);

#line default
#line hidden

#line 191 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 191, 32, false);

            return __ctrl;
        }
        
        /// <summary>
        /// Icon link in the head with rel="icon". Its Href is set to an inline data URI, so the
        /// page names no separate icon file.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlLink __BuildControl__control6()
        {
            System.Web.UI.HtmlControls.HtmlLink __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.HtmlControls.HtmlLink)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.HtmlControls.HtmlLink));
            else __ctrl = new System.Web.UI.HtmlControls.HtmlLink();

#line 229 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("rel", "icon");

#line default
#line hidden

#line 229 "adminvg.aspx"
            // An inline data: URI used as the icon source.
            __ctrl.Href = "data:;base64,iVBORw0KGgo=";

#line default
#line hidden

#line 229 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 229, 52, false);

            return __ctrl;
        }
        
        /// <summary>
        /// Stylesheet link in the head. Only the ID, rel and type are set here, and it is stored in
        /// cssStyle so page code can reach it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlLink __BuildControlcssStyle()
        {
            System.Web.UI.HtmlControls.HtmlLink __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.HtmlControls.HtmlLink)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.HtmlControls.HtmlLink));
            else __ctrl = new System.Web.UI.HtmlControls.HtmlLink();

#line 287 "adminvg.aspx"
            // Assigned before the other properties so the cssStyle member refers to this instance
            // as soon as it exists.
            this.cssStyle = __ctrl;

#line default
#line hidden

#line 287 "adminvg.aspx"
            __ctrl.ID = "cssStyle";

#line default
#line hidden

#line 287 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("rel", "stylesheet");

#line default
#line hidden

#line 287 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text/css");

#line default
#line hidden

#line 287 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 287, 70, false);

            return __ctrl;
        }
        
        /// <summary>
        /// Builds the head and adds its children in the order they render: the title, the icon
        /// link, then the stylesheet link.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlHead __BuildControl__control3()
        {
            // The string argument is the tag name the HtmlHead renders.
            System.Web.UI.HtmlControls.HtmlHead __ctrl = new System.Web.UI.HtmlControls.HtmlHead("head");

#line 191 "adminvg.aspx"
            // The child order here decides the order of elements inside the rendered head.
            System.Web.UI.HtmlControls.HtmlTitle __ctrl1 = this.__BuildControl__control4();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl1);

#line default
#line hidden

#line 229 "adminvg.aspx"
            System.Web.UI.HtmlControls.HtmlLink __ctrl2 = this.__BuildControl__control6();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl2);

#line default
#line hidden

#line 287 "adminvg.aspx"
            System.Web.UI.HtmlControls.HtmlLink __ctrl3 = this.__BuildControlcssStyle();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl3);

#line default
#line hidden

#line 287 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 164, 202, false);

#line default
#line hidden

            return __ctrl;
        }
        
        /// <summary>
        /// Line break written between the closing head and the opening body.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control7()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n");

#line 366 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 366, 2, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Whitespace literal at the start of the form, before the ScriptManager.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control8()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n \r\n        ");

#line 439 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 439, 13, true);

            return __ctrl;
        }
        
        /// <summary>
        /// ScriptManager for the form. UpdatePanel and Timer need a ScriptManager on the page
        /// placed before them, which is why __BuildControlform1 adds this ahead of UpdatePanel1.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.ScriptManager __BuildControlScriptManager1()
        {
            System.Web.UI.ScriptManager __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.ScriptManager)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.ScriptManager));
            else __ctrl = new System.Web.UI.ScriptManager();

#line 452 "adminvg.aspx"
            this.ScriptManager1 = __ctrl;

#line default
#line hidden

#line 452 "adminvg.aspx"
            __ctrl.ID = "ScriptManager1";

#line default
#line hidden

#line 452 "adminvg.aspx"
            // With page methods on, static page methods marked as web methods can be called from
            // client script through the generated PageMethods proxy.
            __ctrl.EnablePageMethods = true;

#line default
#line hidden

#line 452 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 452, 100, false);

            return __ctrl;
        }
        
        /// <summary>
        /// Whitespace literal between the ScriptManager and the UpdatePanel.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control9()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n        ");

#line 552 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 552, 10, true);

            return __ctrl;
        }
        
        /// <summary>
        /// First child of the UpdatePanel template. It opens the top bar div with a logo image and
        /// the flag div that the following buttons render into.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control11()
        {
            System.Web.UI.LiteralControl __ctrl;
            // The two divs opened here are closed by the literal from __BuildControl__control15;
            // buttons added between the two literals render inside them.
            __ctrl = new System.Web.UI.LiteralControl("\r\n            <div class=\"firstbar\">\r\n     <img src=\"images\\Velvodex VisualGroups  Schriftzug weiss1000x148.png\" class=\"imagelogo\"/>\r\n        <div class=\"flagdiv\">\r\n             ");

#line 647 "adminvg.aspx"
            // Literals inside the panel template record the page as their TemplateControl; the
            // literals that __BuildControlTree adds directly do not set it.
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 647 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 647, 174, true);

            return __ctrl;
        }

        /// <summary>
        /// Warning image button in the top bar, kept in warningsign and wired to Warning_Click.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ImageButton __BuildControlwarningsign()
        {
            System.Web.UI.WebControls.ImageButton __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.ImageButton)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.ImageButton));
            else __ctrl = new System.Web.UI.WebControls.ImageButton();

            this.warningsign = __ctrl;
            __ctrl.TemplateControl = this;
            // The page's stylesheet-theme skin is applied before the explicit properties below, so
            // those property values override any skin values.
            __ctrl.ApplyStyleSheetSkin(this);
            __ctrl.ID = "warningsign";
            __ctrl.AlternateText = "!";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "warningflag");
            __ctrl.ImageUrl = "images/warning.png";
            // Client script runs first on click; if warningclient() returns false the browser
            // cancels the postback and Warning_Click is not raised.
            __ctrl.OnClientClick = "return warningclient();";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("OnKeyPress", "IgnoreEnterKey();");
            // Removing the delegate before adding it leaves exactly one subscription even if this
            // builder runs again on the same instance.
            __ctrl.Click -= new System.Web.UI.ImageClickEventHandler(this.Warning_Click);
            __ctrl.Click += new System.Web.UI.ImageClickEventHandler(this.Warning_Click);
            __PageInspector_SetTraceData(__ctrl, null, 821, 270, false);

            return __ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control12()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n     ");

#line 1091 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 1091 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1091, 7, true);

            return __ctrl;
        }

        /// <summary>
        /// English flag button, kept in englishflag and wired to English_Click, built the same way
        /// as warningsign but without client-side click script.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ImageButton __BuildControlenglishflag()
        {
            System.Web.UI.WebControls.ImageButton __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.ImageButton)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.ImageButton));
            else __ctrl = new System.Web.UI.WebControls.ImageButton();

            this.englishflag = __ctrl;
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);
            __ctrl.ID = "englishflag";
            __ctrl.AlternateText = "English";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "englishflag");
            __ctrl.ImageUrl = "images/english_unselected.png";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("OnKeyPress", "IgnoreEnterKey();");
            __ctrl.Click -= new System.Web.UI.ImageClickEventHandler(this.English_Click);
            __ctrl.Click += new System.Web.UI.ImageClickEventHandler(this.English_Click);
            __PageInspector_SetTraceData(__ctrl, null, 1098, 239, false);

            return __ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control13()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n         ");

#line 1337 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 1337 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1337, 11, true);

            return __ctrl;
        }

        /// <summary>
        /// German flag button, kept in germanflag and wired to German_Click, with the same setup as
        /// the English flag.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ImageButton __BuildControlgermanflag()
        {
            System.Web.UI.WebControls.ImageButton __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.ImageButton)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.ImageButton));
            else __ctrl = new System.Web.UI.WebControls.ImageButton();

            this.germanflag = __ctrl;
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);
            __ctrl.ID = "germanflag";
            __ctrl.AlternateText = "German";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "germanflag");
            __ctrl.ImageUrl = "images/german_unselected.png";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("OnKeyPress", "IgnoreEnterKey();");
            __ctrl.Click -= new System.Web.UI.ImageClickEventHandler(this.German_Click);
            __ctrl.Click += new System.Web.UI.ImageClickEventHandler(this.German_Click);
            __PageInspector_SetTraceData(__ctrl, null, 1348, 235, false);

            return __ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control14()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n            ");

#line 1583 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 1583 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1583, 14, true);

            return __ctrl;
        }

        /// <summary>
        /// Logoff image button, kept in logoff and wired to Logoff_Click. A server-side click on it
        /// always posts back, because there is no OnClientClick guard.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.ImageButton __BuildControllogoff()
        {
            System.Web.UI.WebControls.ImageButton __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.ImageButton)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.ImageButton));
            else __ctrl = new System.Web.UI.WebControls.ImageButton();

            this.logoff = __ctrl;
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);
            __ctrl.ID = "logoff";
            __ctrl.AlternateText = "Logoff";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "logoff");
            __ctrl.ImageUrl = "images/sign-out.png";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("OnKeyPress", "IgnoreEnterKey();");
            __ctrl.Click -= new System.Web.UI.ImageClickEventHandler(this.Logoff_Click);
            __ctrl.Click += new System.Web.UI.ImageClickEventHandler(this.Logoff_Click);
            __PageInspector_SetTraceData(__ctrl, null, 1597, 218, false);

            return __ctrl;
        }

        /// <summary>
        /// Closes the flag div and the top bar div opened by __BuildControl__control11.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control15()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n             </div>\r\n    </div>\r\n\r\n            ");

#line 1815 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 1815 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1815, 49, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Timer kept in Timer1 that raises UpdateTimer_Tick. Because __BuildControl__control10
        /// places it inside UpdatePanel1's template, and the panel's child controls act as triggers
        /// by default, each tick causes an asynchronous postback that refreshes that panel.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.Timer __BuildControlTimer1()
        {
            System.Web.UI.Timer __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.Timer)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.Timer));
            else __ctrl = new System.Web.UI.Timer();

#line 1864 "adminvg.aspx"
            this.Timer1 = __ctrl;

#line default
#line hidden

#line 1864 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 1864 "adminvg.aspx"
            __ctrl.ID = "Timer1";

#line default
#line hidden

#line 1864 "adminvg.aspx"
            // Interval is in milliseconds, so a tick occurs every 5000 ms, that is every 5
            // seconds, while the timer is enabled.
            __ctrl.Interval = 5000;

#line default
#line hidden

#line 1864 "adminvg.aspx"
            // Same remove-then-add step as the buttons, so UpdateTimer_Tick runs once per tick.
            __ctrl.Tick -= new System.EventHandler<System.EventArgs>(this.UpdateTimer_Tick);
            __ctrl.Tick += new System.EventHandler<System.EventArgs>(this.UpdateTimer_Tick);

#line default
#line hidden

#line 1864 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1864, 82, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control16()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n            \r\n             ");

#line 1946 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 1946 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1946, 29, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Text box kept in HiddenFieldfunction. Setting style display:none hides it, but its value
        /// is still submitted with every form post, so client script can pass data to the server
        /// through it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenFieldfunction()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 1975 "adminvg.aspx"
            this.HiddenFieldfunction = __ctrl;

#line default
#line hidden

#line 1975 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 1975 "adminvg.aspx"
            __ctrl.ID = "HiddenFieldfunction";

#line default
#line hidden

#line 1975 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 1975 "adminvg.aspx"
            // With AutoPostBack off, a changed value only reaches the server with the next
            // postback caused by some other control.
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 1975 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 1975, 141, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control17()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n          \r\n              ");

#line 2116 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 2116 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2116, 28, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden text box kept in hiddenrecordid; it uses the same display:none setup and does not
        /// post back on its own.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlhiddenrecordid()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 2144 "adminvg.aspx"
            this.hiddenrecordid = __ctrl;

#line default
#line hidden

#line 2144 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 2144 "adminvg.aspx"
            __ctrl.ID = "hiddenrecordid";

#line default
#line hidden

#line 2144 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 2144 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 2144 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2144, 136, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control18()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n\r\n             ");

#line 2280 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 2280 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2280, 17, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden text box kept in hiddendeleterecordid, set up like hiddenrecordid; its value
        /// travels with the next postback.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlhiddendeleterecordid()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 2297 "adminvg.aspx"
            this.hiddendeleterecordid = __ctrl;

#line default
#line hidden

#line 2297 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 2297 "adminvg.aspx"
            __ctrl.ID = "hiddendeleterecordid";

#line default
#line hidden

#line 2297 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 2297 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 2297 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2297, 142, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control19()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n\r\n            ");

#line 2439 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 2439 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2439, 16, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden text box kept in hiddenrecordsubid, with the same hidden, non-posting setup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlhiddenrecordsubid()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 2455 "adminvg.aspx"
            this.hiddenrecordsubid = __ctrl;

#line default
#line hidden

#line 2455 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 2455 "adminvg.aspx"
            __ctrl.ID = "hiddenrecordsubid";

#line default
#line hidden

#line 2455 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 2455 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 2455 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2455, 139, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control20()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n\r\n            ");

#line 2594 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 2594 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2594, 16, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden text box kept in hiddendelete, with the same hidden, non-posting setup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlhiddendelete()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 2610 "adminvg.aspx"
            this.hiddendelete = __ctrl;

#line default
#line hidden

#line 2610 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 2610 "adminvg.aspx"
            __ctrl.ID = "hiddendelete";

#line default
#line hidden

#line 2610 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 2610 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 2610 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2610, 134, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control21()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n            \r\n             ");

#line 2744 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 2744 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2744, 29, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden text box kept in Hiddenblock. Unlike the boxes above, it posts back on its own
        /// when its value changes.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenblock()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 2773 "adminvg.aspx"
            this.Hiddenblock = __ctrl;

#line default
#line hidden

#line 2773 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 2773 "adminvg.aspx"
            __ctrl.ID = "Hiddenblock";

#line default
#line hidden

#line 2773 "adminvg.aspx"
            // AutoPostBack makes a change event on this input in the browser submit the form.
            // Inside the UpdatePanel that submission is asynchronous.
            __ctrl.AutoPostBack = true;

#line default
#line hidden

#line 2773 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 2773 "adminvg.aspx"
            // On that postback, TextChanged fires when the posted text differs from the previous
            // value, and it runs onblock.
            __ctrl.TextChanged -= new System.EventHandler(this.onblock);
            __ctrl.TextChanged += new System.EventHandler(this.onblock);

#line default
#line hidden

#line 2773 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2773, 140, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control22()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n            \r\n             ");

#line 2913 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 2913 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2913, 29, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden auto-posting text box kept in HiddenCheckfunction whose TextChanged event runs
        /// loginfunc, built the same way as Hiddenblock.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenCheckfunction()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 2942 "adminvg.aspx"
            this.HiddenCheckfunction = __ctrl;

#line default
#line hidden

#line 2942 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 2942 "adminvg.aspx"
            __ctrl.ID = "HiddenCheckfunction";

#line default
#line hidden

#line 2942 "adminvg.aspx"
            __ctrl.AutoPostBack = true;

#line default
#line hidden

#line 2942 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 2942 "adminvg.aspx"
            // loginfunc runs only when the posted value differs from the previous value; posting
            // the same text again raises no event.
            __ctrl.TextChanged -= new System.EventHandler(this.loginfunc);
            __ctrl.TextChanged += new System.EventHandler(this.loginfunc);

#line default
#line hidden

#line 2942 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 2942, 165, false);

            return __ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control23()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n  \r\n             ");

#line 3107 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 3107 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3107, 19, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden, non-posting text box kept in HiddenAdminSort0; its value goes to the server with
        /// the next postback.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenAdminSort0()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 3126 "adminvg.aspx"
            this.HiddenAdminSort0 = __ctrl;

#line default
#line hidden

#line 3126 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 3126 "adminvg.aspx"
            __ctrl.ID = "HiddenAdminSort0";

#line default
#line hidden

#line 3126 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 3126 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 3126 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3126, 138, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control24()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n   \r\n             ");

#line 3264 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 3264 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3264, 20, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden, non-posting text box kept in HiddenDoubleSort0.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenDoubleSort0()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 3284 "adminvg.aspx"
            this.HiddenDoubleSort0 = __ctrl;

#line default
#line hidden

#line 3284 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 3284 "adminvg.aspx"
            __ctrl.ID = "HiddenDoubleSort0";

#line default
#line hidden

#line 3284 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 3284 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 3284 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3284, 139, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control25()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n   \r\n             ");

#line 3423 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 3423 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3423, 20, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden, non-posting text box kept in HiddenDoubleSort1, set up like HiddenDoubleSort0.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenDoubleSort1()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 3443 "adminvg.aspx"
            this.HiddenDoubleSort1 = __ctrl;

#line default
#line hidden

#line 3443 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 3443 "adminvg.aspx"
            __ctrl.ID = "HiddenDoubleSort1";

#line default
#line hidden

#line 3443 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 3443 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 3443 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3443, 139, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control26()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n\r\n             ");

#line 3582 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 3582 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3582, 17, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden button kept in CancelRef. It is not meant to be clicked: __Renderbodyid writes
        /// its postback reference into page script, so that script can raise CancelRef_Click.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.Button __BuildControlCancelRef()
        {
            System.Web.UI.WebControls.Button __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.Button)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.Button));
            else __ctrl = new System.Web.UI.WebControls.Button();

#line 3599 "adminvg.aspx"
            this.CancelRef = __ctrl;

#line default
#line hidden

#line 3599 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 3599 "adminvg.aspx"
            __ctrl.ID = "CancelRef";

#line default
#line hidden

#line 3599 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 3599 "adminvg.aspx"
            // Same remove-then-add step, so each postback aimed at CancelRef runs CancelRef_Click
            // once.
            __ctrl.Click -= new System.EventHandler(this.CancelRef_Click);
            __ctrl.Click += new System.EventHandler(this.CancelRef_Click);

#line default
#line hidden

#line 3599 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3599, 133, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control27()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n\r\n            ");

#line 3732 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 3732 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3732, 16, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Hidden, non-posting text box kept in Hiddenexport.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.WebControls.TextBox __BuildControlHiddenexport()
        {
            System.Web.UI.WebControls.TextBox __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.WebControls.TextBox)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.WebControls.TextBox));
            else __ctrl = new System.Web.UI.WebControls.TextBox();

#line 3748 "adminvg.aspx"
            this.Hiddenexport = __ctrl;

#line default
#line hidden

#line 3748 "adminvg.aspx"
            __ctrl.TemplateControl = this;
            __ctrl.ApplyStyleSheetSkin(this);

#line default
#line hidden

#line 3748 "adminvg.aspx"
            __ctrl.ID = "Hiddenexport";

#line default
#line hidden

#line 3748 "adminvg.aspx"
            __ctrl.AutoPostBack = false;

#line default
#line hidden

#line 3748 "adminvg.aspx"
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("Style", "display:none;");

#line default
#line hidden

#line 3748 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3748, 108, false);

            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control28()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n            \r\n        ");

#line 3856 "adminvg.aspx"
            __ctrl.TemplateControl = this;

#line default
#line hidden

#line 3856 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3856, 24, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Template method for UpdatePanel1. The panel passes its content container as __ctrl, and
        /// the controls are added to it in render order: top bar literal, warning, English, German
        /// and logoff buttons, closing literal, Timer1, hidden text boxes, CancelRef and
        /// Hiddenexport. Members such as warningsign and Timer1 are set only when the panel
        /// instantiates this template.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControl__control10(System.Web.UI.Control __ctrl)
        {

            // Each markup literal is added right before the control that follows it in the markup,
            // so text and controls render interleaved in this order.
            System.Web.UI.LiteralControl __ctrl3 = this.__BuildControl__control11();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl3);

#line default
#line hidden

#line 798 "adminvg.aspx"
            System.Web.UI.WebControls.ImageButton __ctrl4 = this.__BuildControlwarningsign();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl4);

#line default
#line hidden

#line 1091 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl5 = this.__BuildControl__control12();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl5);

#line default
#line hidden

#line 1097 "adminvg.aspx"
            System.Web.UI.WebControls.ImageButton __ctrl6 = this.__BuildControlenglishflag();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl6);

#line default
#line hidden

#line 1337 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl7 = this.__BuildControl__control13();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl7);

#line default
#line hidden

#line 1347 "adminvg.aspx"
            System.Web.UI.WebControls.ImageButton __ctrl8 = this.__BuildControlgermanflag();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl8);

#line default
#line hidden

#line 1583 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl9 = this.__BuildControl__control14();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl9);

#line default
#line hidden

#line 1596 "adminvg.aspx"
            System.Web.UI.WebControls.ImageButton __ctrl10 = this.__BuildControllogoff();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl10);

#line default
#line hidden

#line 1815 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl11 = this.__BuildControl__control15();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl11);

#line default
#line hidden

#line 1863 "adminvg.aspx"
            // Adding Timer1 inside the panel, not directly to the form, is what makes its ticks
            // partial refreshes of this panel.
            System.Web.UI.Timer __ctrl12 = this.__BuildControlTimer1();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl12);

#line default
#line hidden

#line 1946 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl13 = this.__BuildControl__control16();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl13);

#line default
#line hidden

#line 1975 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl14 = this.__BuildControlHiddenFieldfunction();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl14);

#line default
#line hidden

#line 2116 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl15 = this.__BuildControl__control17();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl15);

#line default
#line hidden

#line 2144 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl16 = this.__BuildControlhiddenrecordid();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl16);

#line default
#line hidden

#line 2280 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl17 = this.__BuildControl__control18();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl17);

#line default
#line hidden

#line 2297 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl18 = this.__BuildControlhiddendeleterecordid();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl18);

#line default
#line hidden

#line 2439 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl19 = this.__BuildControl__control19();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl19);

#line default
#line hidden

#line 2455 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl20 = this.__BuildControlhiddenrecordsubid();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl20);

#line default
#line hidden

#line 2594 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl21 = this.__BuildControl__control20();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl21);

#line default
#line hidden

#line 2610 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl22 = this.__BuildControlhiddendelete();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl22);

#line default
#line hidden

#line 2744 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl23 = this.__BuildControl__control21();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl23);

#line default
#line hidden

#line 2772 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl24 = this.__BuildControlHiddenblock();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl24);

#line default
#line hidden

#line 2913 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl25 = this.__BuildControl__control22();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl25);

#line default
#line hidden

#line 2942 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl26 = this.__BuildControlHiddenCheckfunction();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl26);

#line default
#line hidden

#line 3107 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl27 = this.__BuildControl__control23();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl27);

#line default
#line hidden

#line 3126 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl28 = this.__BuildControlHiddenAdminSort0();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl28);

#line default
#line hidden

#line 3264 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl29 = this.__BuildControl__control24();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl29);

#line default
#line hidden

#line 3284 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl30 = this.__BuildControlHiddenDoubleSort0();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl30);

#line default
#line hidden

#line 3423 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl31 = this.__BuildControl__control25();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl31);

#line default
#line hidden

#line 3443 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl32 = this.__BuildControlHiddenDoubleSort1();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl32);

#line default
#line hidden

#line 3582 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl33 = this.__BuildControl__control26();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl33);

#line default
#line hidden

#line 3598 "adminvg.aspx"
            // CancelRef must be part of the control tree for the postback reference written in
            // __Renderbodyid to reach CancelRef_Click.
            System.Web.UI.WebControls.Button __ctrl34 = this.__BuildControlCancelRef();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl34);

#line default
#line hidden

#line 3732 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl35 = this.__BuildControl__control27();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl35);

#line default
#line hidden

#line 3748 "adminvg.aspx"
            System.Web.UI.WebControls.TextBox __ctrl36 = this.__BuildControlHiddenexport();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl36);

#line default
#line hidden

#line 3856 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl37 = this.__BuildControl__control28();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl37);

#line default
#line hidden

        }
        
        /// <summary>
        /// UpdatePanel kept in UpdatePanel1. Its content comes from the compiled template, so only
        /// this panel is redrawn on asynchronous postbacks from its children.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.UpdatePanel __BuildControlUpdatePanel1()
        {
            System.Web.UI.UpdatePanel __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.UpdatePanel)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.UpdatePanel));
            else __ctrl = new System.Web.UI.UpdatePanel();

#line 1946 "adminvg.aspx"
            this.UpdatePanel1 = __ctrl;

#line default
#line hidden

#line 1946 "adminvg.aspx"
            // Wraps __BuildControl__control10 as an ITemplate; the panel calls it to fill its
            // content container.
            __ctrl.ContentTemplate = new System.Web.UI.CompiledTemplateBuilder(new System.Web.UI.BuildTemplateMethod(this.__BuildControl__control10));

#line default
#line hidden

#line 1946 "adminvg.aspx"
            __ctrl.ID = "UpdatePanel1";

#line default
#line hidden

#line 1946 "adminvg.aspx"
            (((object)(__ctrl)) as System.Web.UI.IAttributeAccessor)?.SetAttribute("class", "updatepan");

#line default
#line hidden

#line 1946 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 562, 3354, false);

            return __ctrl;
        }
        
        /// <summary>
        /// Whitespace literal after the UpdatePanel and before the form closes.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control29()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n        \r\n    \r\n    ");

#line 3916 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 3916, 22, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Server form kept in form1, holding a leading literal, ScriptManager1, a literal,
        /// UpdatePanel1 and a trailing literal, in that order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlForm __BuildControlform1()
        {
            System.Web.UI.HtmlControls.HtmlForm __ctrl;
            if (System.Web.HttpRuntime.WebObjectActivator != null) __ctrl = (System.Web.UI.HtmlControls.HtmlForm)System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(System.Web.UI.HtmlControls.HtmlForm));
            else __ctrl = new System.Web.UI.HtmlControls.HtmlForm();

#line 399 "adminvg.aspx"
            this.form1 = __ctrl;

#line default
#line hidden

#line 399 "adminvg.aspx"
            __ctrl.ID = "form1";

#line default
#line hidden

#line 401 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl3 = this.__BuildControl__control8();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl3);

#line default
#line hidden

#line 439 "adminvg.aspx"
            // The ScriptManager has to come before UpdatePanel1, which depends on it.
            System.Web.UI.ScriptManager __ctrl4 = this.__BuildControlScriptManager1();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl4);

#line default
#line hidden

#line 551 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl5 = this.__BuildControl__control9();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl5);

#line default
#line hidden

#line 562 "adminvg.aspx"
            // The panel is built here, but its inner controls are not created until it
            // instantiates its template.
            System.Web.UI.UpdatePanel __ctrl6 = this.__BuildControlUpdatePanel1();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl6);

#line default
#line hidden

#line 3916 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl7 = this.__BuildControl__control29();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl7);

#line default
#line hidden

#line 407 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 407, 3538, false);

            return __ctrl;
        }
        
        /// <summary>
        /// Body element kept in bodyid with the form as its only parsed child. Its default child
        /// rendering is replaced by __Renderbodyid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlbodyid()
        {
            // The constructor argument sets the rendered tag name to body.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("body");

#line 386 "adminvg.aspx"
            this.bodyid = __ctrl;

#line default
#line hidden

#line 386 "adminvg.aspx"
            __ctrl.ID = "bodyid";

#line default
#line hidden

#line 399 "adminvg.aspx"
            System.Web.UI.HtmlControls.HtmlForm __ctrl3 = this.__BuildControlform1();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl3);

#line default
#line hidden
            // From here on the body renders its content through __Renderbodyid instead of
            // rendering its child controls one by one.
            __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Renderbodyid));

#line 386 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 368, 33, false);

            return __ctrl;
        }

        /// <summary>
        /// Renders the body's content. It writes a short whitespace string, renders the form, then
        /// writes three consecutive slices of the page's string resource. Two postback references
        /// to CancelRef are spliced in between the slices, and each chunk is wrapped in tracing
        /// begin/end calls.
        /// </summary>
        private void __Renderbodyid(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer)
        {

#line 399 "adminvg.aspx"
// Closes the tracing region that was open before this content starts.
__PageInspector_EndRenderTracing(new object[] {__w});
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 401, 6, true});
__w.Write("\r\n    ");

#line default
#line hidden
__PageInspector_EndRenderTracing(new object[] {__w});
// Controls[0] is the form, the only child added in __BuildControlbodyid; adding a child ahead of
// it would make this render a different control.
parameterContainer.Controls[0].RenderControl(__w);
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 3945, 208604, true});
// Writes 208604 characters of the string resource starting at offset 0; this text follows the form
// inside the body.
WriteUTF8ResourceString(__w,0,208604,true);

#line 3930 "adminvg.aspx"
__PageInspector_EndRenderTracing(new object[] {__w});
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 212549, 70, false});
// GetPostBackEventReference returns a __doPostBack script expression naming CancelRef's unique ID
// with an empty argument. Running it posts the page back as a CancelRef event.
__w.Write(

#line 3930 "adminvg.aspx"
                                                                           base.ClientScript.GetPostBackEventReference(this.CancelRef,string.Empty)

#line default
#line hidden
);

#line 3930 "adminvg.aspx"
__PageInspector_EndRenderTracing(new object[] {__w});
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 212619, 6257, true});
// The second slice starts where the first ended, at 0 + 208604 = 208604, and runs for 6257
// characters.
WriteUTF8ResourceString(__w,208604,6257,true);

#line 3930 "adminvg.aspx"
__PageInspector_EndRenderTracing(new object[] {__w});
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 218876, 70, false});
// The same postback expression for CancelRef again, placed between the second and third resource
// slices.
__w.Write(

#line 3930 "adminvg.aspx"
                                                                           base.ClientScript.GetPostBackEventReference(this.CancelRef,string.Empty)

#line default
#line hidden
);

#line 3930 "adminvg.aspx"
__PageInspector_EndRenderTracing(new object[] {__w});
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 218946, 172706, true});
// The third slice begins at 208604 + 6257 = 214861 and runs for 172707 characters. Its last
// argument is false, unlike the two earlier slices.
WriteUTF8ResourceString(__w,214861,172707,false);

#line 3948 "adminvg.aspx"
__PageInspector_EndRenderTracing(new object[] {__w});
__PageInspector_BeginRenderTracing(new object[] {__w, "/adminvg.aspx", 391652, 7, false});

#line default
#line hidden

        }
        
        /// <summary>
        /// Final literal that closes the html element; __BuildControlTree adds it after the body.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.LiteralControl __BuildControl__control30()
        {
            System.Web.UI.LiteralControl __ctrl;
            __ctrl = new System.Web.UI.LiteralControl("\r\n</html>");

#line 391659 "adminvg.aspx"
            __PageInspector_SetTraceData(__ctrl, null, 391659, 9, true);

            return __ctrl;
        }
        
        /// <summary>
        /// Builds the top level of the page in render order: doctype literal, head, a line break,
        /// body, and the closing html literal. Each part is attached to the page with
        /// AddParsedSubObject.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(adminvg_aspx __ctrl)
        {

#line 1 "adminvg.aspx"
            // Runs before any control is created, so culture settings it applies are already in
            // effect while the tree is built.
            this.InitializeCulture();

#line default
#line hidden

#line 96 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl3 = this.__BuildControl__control2();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl3);

#line default
#line hidden

#line 163 "adminvg.aspx"
            System.Web.UI.HtmlControls.HtmlHead __ctrl4 = this.__BuildControl__control3();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl4);

#line default
#line hidden

#line 366 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl5 = this.__BuildControl__control7();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl5);

#line default
#line hidden

#line 386 "adminvg.aspx"
            // Building the body also builds the form, the ScriptManager and the UpdatePanel
            // beneath it.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlbodyid();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl6);

#line default
#line hidden

#line 3916 "adminvg.aspx"
            System.Web.UI.LiteralControl __ctrl7 = this.__BuildControl__control30();
            ((System.Web.UI.IParserAccessor)(__ctrl)).AddParsedSubObject(__ctrl7);

#line default
#line hidden

        }
        
        /// <summary>
        /// Runs during page setup, before the request lifecycle. The string resource has to be
        /// registered before the tree is built, because rendering reads slices of it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            // Points WriteUTF8ResourceString at the shared resource loaded in the constructor,
            // starting at offset 0.
            base.SetStringResourcePointer(__stringResource, 0);
            // Passes the page itself as the root that receives the top-level controls.
            this.__BuildControlTree(this);
            // Registers ~/adminvg.aspx as a dependency of the compiled page.
            this.AddWrappedFileDependencies(__fileDependencies);
            // Sets this page's ValidateRequestMode to Disabled.
            this.ValidateRequestMode = System.Web.UI.ValidateRequestMode.Disabled;
        }
        
        /// <summary>
        /// Returns a fixed identifier for this page type. ASP.NET uses it to check that posted view
        /// state belongs to this page, so changing the value makes previously issued view state
        /// invalid.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode()
        {
            return 753845869;
        }
        
        /// <summary>
        /// Hands the request to the standard Page pipeline, which runs the control tree built
        /// above.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context)
        {
            base.ProcessRequest(context);
        }

#pragma warning disable 1591

        /// <summary>
        /// Sets the page's virtual path, fills the shared statics on the first construction only,
        /// and then sets the script timeout for each instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminvg_aspx()
        {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/adminvg.aspx";
            // Only the first instance reads the resource and builds the dependency list; later
            // instances reuse the static values.
            if ((adminvg_aspx.__initialized == false))
            {
                // ReadStringResource loads the page's string resource, which later slices are
                // written from.
                adminvg_aspx.__stringResource = ((object)(this.ReadStringResource()));
                dependencies = new string[1];
                dependencies[0] = "~/adminvg.aspx";
                // A one-element array holding ~/adminvg.aspx, wrapped into the form that
                // AddWrappedFileDependencies expects.
                adminvg_aspx.__fileDependencies = ((object)(this.GetWrappedFileDependencies(dependencies)));
                adminvg_aspx.__initialized = true;
            }
            // ScriptTimeout is measured in seconds and is set on every construction.
            this.Server.ScriptTimeout = 30000000;
        }

#pragma warning restore 1591
    }
}
