/*
 * Builds the control tree for the uservg.aspx page and serves it as an HTTP handler.
 * FrameworkInitialize drives one builder per element, assembling in render order a doctype
 * literal, a head with title and stylesheet links, and a body holding form1 followed by a large
 * inline script. The four update panels in form1 get their contents later, through template
 * delegates. Most inputs are hidden text boxes that the script fills and then posts back, mainly
 * through __doPostBack on the hidden Button1, so the base class handlers wired here see the new
 * values. The first constructor computes a static file dependency list that later instances reuse.
 */
namespace ASP {
    using System;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Caching;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.SessionState;
    
    /// <summary>
    /// Page type for ~/uservg.aspx. The uservg base class must declare every field assigned below
    /// (cssStyle, SM1, Timer1, the text boxes, labels, panels, buttons, divs, form1, body1) and
    /// every handler wired to an event (UpdateTimer_Tick, onvalchangwheel, onvalchang3,
    /// onvalchang4, onvalchang5, onvalchang100, Button1_Click). If any of those members is renamed,
    /// this class no longer compiles. IRequiresSessionState gives those handlers read-write session
    /// state during the request.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class uservg_aspx : uservg, IRequiresSessionState, IHttpHandler {
        
        /// <summary>
        /// Static, so it is shared by every instance of this page in the application domain. It
        /// stays false until the first constructor has stored the dependency list; after that,
        /// every constructor skips the setup block.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Opaque dependency object returned by GetWrappedFileDependencies for the page's own
        /// markup path. FrameworkInitialize hands it to AddWrappedFileDependencies on every
        /// instance, so all instances share the single object built by the first constructor.
        /// </summary>
        private static object @__fileDependencies;
        
        /// <summary>
        /// Runs once per request, because each request gets a new page instance. Only the first
        /// instance in the application domain builds the shared dependency list.
        /// </summary>
        [DebuggerNonUserCode()]
        public uservg_aspx() {
            string[] dependencies;
            // Set before the dependency lookup and before any control is built, because the page
            // resolves its dependencies and app-relative paths against this virtual path.
            this.AppRelativeVirtualPath = "~/uservg.aspx";
            // The flag is read and set without a lock. The block only stores a list computed from
            // a constant path, so every instance that runs it stores equivalent data.
            if ((ASP.uservg_aspx.@__initialized == false)) {
                // A single-entry array naming the page's own markup file, so the page depends only
                // on uservg.aspx itself.
                dependencies = new string[1];
                dependencies[0] = "~/uservg.aspx";
                // The wrapped result is stored in the static field before the flag is set. Any
                // instance that sees the flag as true therefore also finds the list in place.
                ASP.uservg_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                ASP.uservg_aspx.@__initialized = true;
            }
            this.Server.ScriptTimeout = 30000000;
        }
        
        /// <summary>
        /// Typed access to the request's profile. The cast assumes the application's profile is a
        /// DefaultProfile; any other profile type makes the cast throw InvalidCastException.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Shortcut to the HttpApplication instance handling the current request, read from the
        /// context each time the property is used.
        /// </summary>
        protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        /// <summary>
        /// Returns the markup that opens the document: the doctype and the opening html tag.
        /// BuildControlTree adds it first, so it renders before the head.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control2() {
            LiteralControl @__ctrl;
            // A LiteralControl writes its text out unchanged and takes no part in view state or
            // postback handling.
            @__ctrl = new LiteralControl(@"
<!DOCTYPE html>

<html xmlns=""http://www.w3.org/1999/xhtml"">
");
            // Passes the new control and a fixed set of values to the tracing helper. When the
            // helper isn't loaded, the call does nothing, so page output never depends on it.
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        94,
                        66,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Looks up the tracing helper type by its assembly-qualified name. Because throwOnError is
        /// false, a type that can't be found yields null, and so does a method name GetMethod can't
        /// find. Either null leaves tracing switched off for the whole application domain.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_LoadHelper(string helperName) {
            Type helper = Type.GetType("Microsoft.WebTools.BrowserLink.Runtime.WebForms.TraceHelpers, Microsoft.WebTools.BrowserLink.Tracing, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", false, false);
            // Without this check, GetMethod would be called on a null Type and throw during type
            // initialization, which would make every request for this page fail.
            if ((helper != null)) {
                return helper.GetMethod(helperName);
            }
            return null;
        }
        
        /// <summary>
        /// Every builder calls this with the same argument shape. The array is passed as the
        /// invoked method's argument list, so its length and element types must match the helper's
        /// parameters.
        /// </summary>
        private void __PageInspector_SetTraceData(object[] parameters) {
            if ((__PageInspector_SetTraceDataMethod != null)) {
                // The null target means the helper is a static method. Invoke wraps any exception
                // the helper throws in a TargetInvocationException, and that exception would reach
                // the builder that called it.
                __PageInspector_SetTraceDataMethod.Invoke(null, parameters);
            }
        }
        
        /// <summary>
        /// Text node placed inside the title element by the title builder.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control5() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl("Swyx VisualGroups");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        198,
                        17,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the title element and gives it its text as a child literal. The head builder adds
        /// it as the head's first child.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlTitle @__BuildControl__control4() {
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            // When the application registers a service provider in HttpRuntime.WebObjectActivator,
            // controls are created through it, so the provider can supply a configured or derived
            // instance. Otherwise the control is created with new. The cast expects the provider
            // to return an instance of the requested type; a null result would make the first
            // property set below throw.
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlTitle)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlTitle))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
            }
            LiteralControl @__ctrl1;
            // Text is added as a parsed child, not assigned to a Text property, so it renders
            // between the title tags.
            @__ctrl1 = this.@__BuildControl__control5();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        191,
                        32,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Stylesheet link with a fixed ID and no href on the server side. The inline script's
        /// get_css picks a stylesheet from the window size or URL and writes its path into this
        /// element's href. The script also checks whether that href contains "Sw14" to choose
        /// colors.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlLink @__BuildControlcssStyle() {
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlLink)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlLink))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            }
            // Assigned to the base class field before any further setup, so server code reaches
            // the same instance the page renders.
            this.cssStyle = @__ctrl;
            // No naming container lies between this link and the page, so the rendered id is
            // exactly "cssStyle". The script's getElementById("cssStyle") relies on that.
            @__ctrl.ID = "cssStyle";
            // Without these attributes, setting href from script would not make the browser apply
            // the file as a stylesheet.
            @__ctrl.Attributes.Add("rel", "stylesheet");
            @__ctrl.Attributes.Add("type", "text/css");
            // 
            // cssStyle
            // 
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        229,
                        69,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Icon link added to the head after the stylesheet link.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlLink @__BuildControl__control6() {
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlLink)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlLink))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            }
            @__ctrl.Attributes.Add("rel", "icon");
            // Inline data URI, so the browser takes the icon from the page itself instead of
            // requesting a separate icon file.
            @__ctrl.Href = "data:;base64,iVBORw0KGgo=";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        304,
                        52,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the head element and adds, in this order, the title, the stylesheet link and the
        /// icon link, which is also their render order. The head is created directly with the
        /// "head" tag rather than through the activator.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlHead @__BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            // The HtmlHead instance is what the page exposes as its Header once it has been added
            // to the page tree.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control4();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl2;
            @__ctrl2 = this.@__BuildControlcssStyle();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control6();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        160,
                        205,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Line break between the closing head and the opening body.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control7() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        365,
                        2,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before the form inside the body.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control8() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
   
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        399,
                        11,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First child of form1, ahead of the script manager.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control9() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
         ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        442,
                        11,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// The page's single ScriptManager. It is form1's first server control, ahead of the Timer
        /// and the UpdatePanels, which need a ScriptManager on the page when they load.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.ScriptManager @__BuildControlSM1() {
            global::System.Web.UI.ScriptManager @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.ScriptManager)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.ScriptManager))));
            }
            else {
                @__ctrl = new global::System.Web.UI.ScriptManager();
            }
            this.SM1 = @__ctrl;
            // The ID is fixed; nothing in the inline script refers to it.
            @__ctrl.ID = "SM1";
            // Makes the ScriptManager emit the client-side PageMethods proxy. The inline script
            // uses it to call the page's static web methods, such as updatebusystatus,
            // insertcalldetails, environnotavail, userdatachanged, logout, insertcategory,
            // checkcategory, updateaftercalltime, update_css and log_to_file. With this set to
            // false, every one of those calls would fail on the client.
            @__ctrl.EnablePageMethods = true;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        453,
                        69,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between the script manager and UpdatePanel1.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control10() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
        ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        522,
                        10,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First literal inside UpdatePanel1's template. TemplateControl is set because the control
        /// is created by a template delegate and not directly under the page.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control12() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
            ");
            // Points the control at this page as its owning template, which the controls inside
            // UpdatePanel templates need in order to resolve relative paths and resources.
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        609,
                        14,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds Timer1 for UpdatePanel1's template. Because the timer sits inside that panel,
        /// each tick posts back asynchronously and refreshes UpdatePanel1 without reloading the
        /// page.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.Timer @__BuildControlTimer1() {
            global::System.Web.UI.Timer @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.Timer)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.Timer))));
            }
            else {
                @__ctrl = new global::System.Web.UI.Timer();
            }
            // Stored in the base class field so server code can read or change the interval and
            // enabled state.
            this.Timer1 = @__ctrl;
            @__ctrl.TemplateControl = this;
            
            // 
            // Timer1
            // 
            @__ctrl.ID = "Timer1";
            // In milliseconds: one tick every 5000 ms, that is every 5 seconds, for as long as the
            // timer stays enabled and the page stays open.
            @__ctrl.Interval = 5000;
            // Removing before adding makes sure UpdateTimer_Tick is attached exactly once, even if
            // this builder runs again on the same instance. Attaching it twice would run the
            // handler twice on each tick.
            @__ctrl.Tick -= new System.EventHandler<System.EventArgs>(this.UpdateTimer_Tick);
            @__ctrl.Tick += new System.EventHandler<System.EventArgs>(this.UpdateTimer_Tick);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        623,
                        82,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before the wheelenable box.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control13() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
             ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        705,
                        15,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds wheelenable, a hidden text box the script reads as a scroll permission. "1"
        /// allows wheel-up, "2" allows wheel-down, and "3" allows both. The script writes "0" after
        /// it acts on a wheel event. Changes reach onvalchangwheel on the next postback.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlwheelenable() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            // The script reaches this box as form1.wheelenable. That works only because its name
            // attribute is exactly its ID, with no naming container prefix.
            this.wheelenable = @__ctrl;
            @__ctrl.TemplateControl = this;
            // The skin from the page's StyleSheetTheme is applied before the properties below.
            // Values set explicitly here therefore override the skin's values.
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // wheelenable
            // 
            @__ctrl.ID = "wheelenable";
            // Hidden with CSS instead of Visible=false. The box must still render and be posted
            // back, so the script can write it and the server can read it.
            @__ctrl.Attributes.Add("Style", "display:none;");
            // AutoPostBack makes the page register the client __doPostBack function. The script
            // calls that function directly, with "Button1" as the target.
            @__ctrl.AutoPostBack = true;
            // On any postback, the server compares the posted text with the value kept in view
            // state. If they differ, TextChanged is raised, so a value the script changed before
            // calling __doPostBack("Button1") still reaches onvalchangwheel.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchangwheel);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchangwheel);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        720,
                        150,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before the wheel box.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control14() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
        ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        870,
                        10,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds wheel, a hidden box that the script's scrollfunc sets to "1" for a wheel-up step
        /// or "2" for a wheel-down step, just before it posts back.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlwheel() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            // The script addresses this box as form1.wheel, so its ID and its place outside any
            // naming container must stay as they are.
            this.wheel = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // wheel
            // 
            @__ctrl.ID = "wheel";
            // Same hidden-but-posted pattern as the other script-driven boxes.
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchangwheel with wheelenable, wheelsum, wheelsum1 and subfuncinfo. A
            // single postback in which several of these changed raises the handler once for each
            // changed box.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchangwheel);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchangwheel);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        880,
                        145,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before the wheelsum box.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control15() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"  
                   ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1025,
                        23,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds wheelsum, a hidden box. The script's func and subfunc clear it whenever they
        /// receive a code below 1000.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlwheelsum() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.wheelsum = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // wheelsum
            // 
            @__ctrl.ID = "wheelsum";
            // Hidden, but rendered and posted like the other script-driven boxes.
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Clearing the box from script counts as a change on the next postback, so
            // onvalchangwheel runs for it.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchangwheel);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchangwheel);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1048,
                        164,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before wheelsum1.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control16() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
            ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1212,
                        14,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds wheelsum1, another hidden box whose changes reach onvalchangwheel. The inline
        /// script on this page neither reads nor writes it.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlwheelsum1() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.wheelsum1 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // wheelsum1
            // 
            @__ctrl.ID = "wheelsum1";
            // Hidden with CSS so the value still takes part in postbacks.
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchangwheel);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchangwheel);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1226,
                        165,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before subfuncinfo.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control17() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
            ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1391,
                        14,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds subfuncinfo, a hidden box. The script's subfunc writes its campaignid argument
        /// here as a string, for example "42" for subfunc(3, 42, r), before setting
        /// HiddenFieldfunction.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlsubfuncinfo() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            // Referenced as form1.subfuncinfo by the script.
            this.subfuncinfo = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // subfuncinfo
            // 
            @__ctrl.ID = "subfuncinfo";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // A new campaign id raises onvalchangwheel on the next postback. Writing the same id
            // again does not, because the posted value matches view state.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchangwheel);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchangwheel);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1405,
                        167,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before Voorkeurchoice.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control18() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"   
   ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1572,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds Voorkeurchoice, a hidden box. The script's func clears it on every call; changes
        /// are handled by onvalchang100.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlVoorkeurchoice() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.Voorkeurchoice = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // Voorkeurchoice
            // 
            @__ctrl.ID = "Voorkeurchoice";
            // Hidden, but rendered and posted.
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang100 with HiddenField100, HiddenField101 and HiddenFieldAfterCall.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang100);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang100);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1580,
                        173,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before statuswarning.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control19() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"   
               ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1753,
                        20,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds statuswarning, a hidden box holding a status flag written by the script. An event
        /// starting with C, E or G sets it to "1". An H event sets it to "1" unless the event text
        /// has "0" at both index 3 and index 9, in which case it becomes empty. divcolor colors the
        /// pan0 element red for "1" and amber for "2".
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlstatuswarning() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.statuswarning = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // statuswarning
            // 
            @__ctrl.ID = "statuswarning";
            // Hidden but posted, so the server can also see and rewrite the flag.
            @__ctrl.Attributes.Add("Style", "display:none;");
            // AutoPostBack is off and no handler is attached, so a change here travels only with
            // another postback, such as the __doPostBack("Button1") that follows an H event.
            @__ctrl.AutoPostBack = false;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1773,
                        144,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before urlrows.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control20() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" \r\n                     ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1917,
                        24,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds urlrows, a hidden box. get_css stores the chosen screen row count here, for
        /// example "7" by default, "19" for a window of about 482 by 411. onSuccess reads it back
        /// to decide whether the category overlay needs its scrolling style.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlurlrows() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.urlrows = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // urlrows
            // 
            @__ctrl.ID = "urlrows";
            // Hidden, but kept in the form so the script can use it as storage across its own
            // functions.
            @__ctrl.Attributes.Add("Style", "display:none;");
            // Purely client-side storage, so it never triggers a postback.
            @__ctrl.AutoPostBack = false;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        1941,
                        120,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Last literal inside UpdatePanel1's template.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control21() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" \r\n            ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2061,
                        15,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Template delegate for UpdatePanel1. CompiledTemplateBuilder calls it when the panel
        /// instantiates its content, passing the container. Children are appended in the order of
        /// these calls, which is also their render order: the Timer, then alternating whitespace
        /// and hidden text boxes. Every child builder stores its control in a base class field, so
        /// those fields are set only after this delegate has run.
        /// </summary>
        [DebuggerNonUserCode()]
        private void @__BuildControl__control11(global::System.Web.UI.Control @__ctrl) {
            global::System.Web.UI.LiteralControl @__ctrl1;
            // The parameter is the template container created by the UpdatePanel, not the page
            // itself, so these controls render inside the panel's element.
            @__ctrl1 = this.@__BuildControl__control12();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.Timer @__ctrl2;
            // The timer is placed inside the panel it refreshes.
            @__ctrl2 = this.@__BuildControlTimer1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control13();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.WebControls.TextBox @__ctrl4;
            // The wheel-related boxes come right after the timer, so a timer refresh of
            // UpdatePanel1 re-renders them and the server can reset their values.
            @__ctrl4 = this.@__BuildControlwheelenable();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control14();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.WebControls.TextBox @__ctrl6;
            @__ctrl6 = this.@__BuildControlwheel();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.LiteralControl @__ctrl7;
            @__ctrl7 = this.@__BuildControl__control15();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl7);
            global::System.Web.UI.WebControls.TextBox @__ctrl8;
            @__ctrl8 = this.@__BuildControlwheelsum();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl8);
            global::System.Web.UI.LiteralControl @__ctrl9;
            @__ctrl9 = this.@__BuildControl__control16();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl9);
            global::System.Web.UI.WebControls.TextBox @__ctrl10;
            @__ctrl10 = this.@__BuildControlwheelsum1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl10);
            global::System.Web.UI.LiteralControl @__ctrl11;
            @__ctrl11 = this.@__BuildControl__control17();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl11);
            global::System.Web.UI.WebControls.TextBox @__ctrl12;
            @__ctrl12 = this.@__BuildControlsubfuncinfo();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl12);
            global::System.Web.UI.LiteralControl @__ctrl13;
            @__ctrl13 = this.@__BuildControl__control18();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl13);
            global::System.Web.UI.WebControls.TextBox @__ctrl14;
            // Voorkeurchoice sits in UpdatePanel1 even though its handler is onvalchang100, the
            // handler shared with boxes in UpdatePanel4.
            @__ctrl14 = this.@__BuildControlVoorkeurchoice();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl14);
            global::System.Web.UI.LiteralControl @__ctrl15;
            @__ctrl15 = this.@__BuildControl__control19();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl15);
            global::System.Web.UI.WebControls.TextBox @__ctrl16;
            @__ctrl16 = this.@__BuildControlstatuswarning();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl16);
            global::System.Web.UI.LiteralControl @__ctrl17;
            @__ctrl17 = this.@__BuildControl__control20();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl17);
            global::System.Web.UI.WebControls.TextBox @__ctrl18;
            // urlrows is part of this panel, so a refresh of UpdatePanel1 re-renders it. The next
            // get_css call (for example on window resize) writes it again.
            @__ctrl18 = this.@__BuildControlurlrows();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl18);
            global::System.Web.UI.LiteralControl @__ctrl19;
            @__ctrl19 = this.@__BuildControl__control21();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl19);
        }
        
        /// <summary>
        /// Builds UpdatePanel1, the panel holding the timer and the wheel and status boxes. Its
        /// content is built lazily by the control11 delegate.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.UpdatePanel @__BuildControlUpdatePanel1() {
            global::System.Web.UI.UpdatePanel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.UpdatePanel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.UpdatePanel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.UpdatePanel();
            }
            // Stored in the base class field so server code can call Update or check the panel's
            // state.
            this.UpdatePanel1 = @__ctrl;
            // The panel does not receive its children here. It keeps the delegate and calls it
            // when it instantiates its template, so the child controls exist only after that
            // point.
            @__ctrl.ContentTemplate = new System.Web.UI.CompiledTemplateBuilder(new System.Web.UI.BuildTemplateMethod(this.@__BuildControl__control11));
            
            // 
            // UpdatePanel1
            // 
            @__ctrl.ID = "UpdatePanel1";
            // Traced after the template is assigned but before any of its children exist.
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        532,
                        1594,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between UpdatePanel1 and UpdatePanel3.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control22() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"     
            
         ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2126,
                        30,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First literal in UpdatePanel3's template.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control24() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2227,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds Stati1, a hidden drop-down list with no items of its own. Nothing in the inline
        /// script refers to it; any items come from server code.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.DropDownList @__BuildControlStati1() {
            global::System.Web.UI.WebControls.DropDownList @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.DropDownList)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.DropDownList))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.DropDownList();
            }
            // Stored in the base class field for server-side filling and reading.
            this.Stati1 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // Stati1
            // 
            @__ctrl.ID = "Stati1";
            // Hidden with CSS, so the control and its selection are still rendered and posted.
            @__ctrl.Attributes.Add("Style", "display:none;");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2235,
                        86,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between Stati1 and the category overlay.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control25() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2321,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace inside catoverlay, before catoverlayclient.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control26() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
           ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2393,
                        13,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace inside catoverlayclient, before catoverlayinter.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control27() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
               ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2482,
                        17,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First literal inside catoverlayinter.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control28() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
          ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2573,
                        12,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds agrecid, a hidden label the script uses as client-side storage. An H record from
        /// the server puts its numeric id here. catclick and bdefcat read it back with parseInt as
        /// the first argument of insertcategory.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControlagrecid() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            // Its rendered id must stay "agrecid", because the script uses
            // getElementById("agrecid").
            this.agrecid = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // agrecid
            // 
            @__ctrl.ID = "agrecid";
            // Hidden but rendered, so the script can write its innerHTML.
            @__ctrl.Attributes.Add("Style", "display:none;");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2585,
                        75,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before agftext.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control29() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
                   ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2660,
                        21,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds agftext, a hidden label. onSuccess puts its innerText in front of the text of an
        /// H record to form the visible category header. With agftext "Call: " and record text
        /// "Sales", cattext shows "Call: Sales".
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControlagftext() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            // The label's text is set by server code; the script only reads it.
            this.agftext = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // agftext
            // 
            @__ctrl.ID = "agftext";
            // Hidden, so only its text is used, as a prefix for cattext.
            @__ctrl.Attributes.Add("Style", "display:none;");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2681,
                        75,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before wrcat.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control30() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
                   ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2756,
                        21,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds wrcat, a hidden label whose innerText is the prefix of the wrap-up line in
        /// cattext2. onSuccess builds "&lt;wrcat text&gt; M:SS m." from it, and shows only the
        /// prefix when the seconds value is 0.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControlwrcat() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            this.wrcat = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // wrcat
            // 
            @__ctrl.ID = "wrcat";
            // Hidden prefix source, never shown directly.
            @__ctrl.Attributes.Add("Style", "display:none;");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2777,
                        73,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before defcat.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control31() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
                     ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2850,
                        23,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds defcat, a hidden label. A T record stores the default category id here, and
        /// bdefcat later reads it with parseInt to book that category automatically.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControldefcat() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            this.defcat = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // defcat
            // 
            @__ctrl.ID = "defcat";
            // Hidden, so it serves only as storage between the T record and the timer that fires
            // bdefcat.
            @__ctrl.Attributes.Add("Style", "display:none;");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2873,
                        74,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before catheader.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control32() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
         ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2947,
                        11,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Leading space inside catheader, before the cattext label.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control33() {
            LiteralControl @__ctrl;
            // A single space rendered before the header label.
            @__ctrl = new LiteralControl(" ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3020,
                        1,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds cattext, the visible header label. onSuccess writes the agftext prefix plus the
        /// record text into it through innerHTML, so any markup in that text is parsed as HTML.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControlcattext() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            this.cattext = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // cattext
            // 
            @__ctrl.ID = "cattext";
            // CSS class "catheader", the same class as its parent panel.
            @__ctrl.CssClass = "catheader";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3021,
                        74,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the catheader panel, rendered as a div that holds a space and the cattext label.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Panel @__BuildControlcatheader() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Panel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Panel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Panel();
            }
            this.catheader = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catheader
            // 
            @__ctrl.ID = "catheader";
            // The class comes from whichever stylesheet get_css has linked.
            @__ctrl.CssClass = "catheader";
            LiteralControl @__ctrl1;
            // The space is added before the label so it renders first inside the div.
            @__ctrl1 = this.@__BuildControl__control33();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Label @__ctrl3;
            @__ctrl3 = this.@__BuildControlcattext();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2958,
                        149,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control34() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
          ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3107,
                        12,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First default item of categorylist. onSuccess deletes every row of the list's table
        /// before inserting rows from the server reply, so these items only show until a reply with
        /// an H record arrives.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.ListItem @__BuildControl__control36() {
            global::System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.ListItem();
            // Item values are strings. catclick reads the checked input's value and passes it
            // through parseInt.
            @__ctrl.Value = "0";
            @__ctrl.Text = "Item 1";
            return @__ctrl;
        }
        
        /// <summary>
        /// Second default item, value "1".
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.ListItem @__BuildControl__control37() {
            global::System.Web.UI.WebControls.ListItem @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.ListItem();
            @__ctrl.Value = "1";
            @__ctrl.Text = "Item 2";
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills the radio list's Items collection in order. Item 1 gets index 0 and Item 2 index
        /// 1, matching the categorylist_0 and categorylist_1 input ids.
        /// </summary>
        [DebuggerNonUserCode()]
        private void @__BuildControl__control35(global::System.Web.UI.WebControls.ListItemCollection @__ctrl) {
            global::System.Web.UI.WebControls.ListItem @__ctrl1;
            // Items are appended, so the order of these calls sets the order of the radio buttons.
            @__ctrl1 = this.@__BuildControl__control36();
            @__ctrl.Add(@__ctrl1);
            global::System.Web.UI.WebControls.ListItem @__ctrl2;
            @__ctrl2 = this.@__BuildControl__control37();
            @__ctrl.Add(@__ctrl2);
        }
        
        /// <summary>
        /// Builds categorylist, the radio list of categories. The script expects the default table
        /// layout: it reads the first tbody, deletes and inserts tr rows, and finds inputs as
        /// categorylist_&lt;row index&gt;. Changing RepeatLayout, the ID or ClientIDMode would
        /// break onSuccess and catclick.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.RadioButtonList @__BuildControlcategorylist() {
            global::System.Web.UI.WebControls.RadioButtonList @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.RadioButtonList)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.RadioButtonList))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.RadioButtonList();
            }
            // Stored in the base class field so server code can inspect the selection if a
            // postback carries it.
            this.categorylist = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // categorylist
            // 
            @__ctrl.ID = "categorylist";
            // Added as a plain attribute on the list's outer element. The rows that onSuccess
            // inserts carry their own onclick="radioclick();" on each input.
            @__ctrl.Attributes.Add("OnClientClick", "radioclick();");
            // The class comes from the stylesheet get_css selects.
            @__ctrl.CssClass = "catradio";
            // Items are added after the ID and styling are set, but before tracing.
            this.@__BuildControl__control35(@__ctrl.Items);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3119,
                        234,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between categorylist and catfooter.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control38() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
          ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3353,
                        12,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds catbut, the confirm button of the category overlay. It renders disabled.
        /// radioclick enables it and gives it a highlight color once a radio button is clicked, and
        /// catclick books the checked category through insertcategory.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Button @__BuildControlcatbut() {
            global::System.Web.UI.WebControls.Button @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Button)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Button))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Button();
            }
            // Stored in the base class field. This builder attaches no server Click handler.
            this.catbut = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catbut
            // 
            @__ctrl.ID = "catbut";
            // catclick() does not return false, so after it runs the button still submits. Because
            // the button sits inside UpdatePanel3, that submit is an asynchronous postback
            // refreshing UpdatePanel3.
            @__ctrl.OnClientClick = "catclick();";
            // Rendered disabled, so the button can't be pressed before a category is chosen. Each
            // re-render of UpdatePanel3 disables it again.
            @__ctrl.Attributes.Add("disabled", "true");
            // Button style class from the active stylesheet. Background colors are set directly by
            // the script.
            @__ctrl.CssClass = "catbutton";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3427,
                        106,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control39() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3533,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the catfooter panel, which holds catbut followed by a whitespace literal.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Panel @__BuildControlcatfooter() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Panel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Panel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Panel();
            }
            this.catfooter = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catfooter
            // 
            @__ctrl.ID = "catfooter";
            @__ctrl.CssClass = "catfooter";
            global::System.Web.UI.WebControls.Button @__ctrl1;
            // The button comes first, so it renders at the start of the footer div.
            @__ctrl1 = this.@__BuildControlcatbut();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            LiteralControl @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control39();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3365,
                        188,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between catfooter and catfooter2.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control40() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
                    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3553,
                        22,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// A single space at the start of catfooter2.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control41() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3641,
                        1,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds cattext2, the label showing the wrap-up countdown. onSuccess and wrapupadjust
        /// read and rewrite it in the form "&lt;prefix&gt; M:SS m.". wrapupadjust finds the time by
        /// the last ':' and the spaces around it, so the prefix must not end in a colon.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControlcattext2() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            this.cattext2 = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // cattext2
            // 
            @__ctrl.ID = "cattext2";
            // Shares the aftercallcolor class with the increment buttons.
            @__ctrl.CssClass = "aftercallcolor";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3642,
                        80,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds ReworkplusplusCat, the "++" button. Clicking it calls update_wraptime(12), which
        /// asks the server to change the after-call time in mode 2 and returns false, so no
        /// postback happens.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Button @__BuildControlReworkplusplusCat() {
            global::System.Web.UI.WebControls.Button @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Button)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Button))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Button();
            }
            // Stored in the base class field. No server Click handler is attached.
            this.ReworkplusplusCat = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // ReworkplusplusCat
            // 
            @__ctrl.ID = "ReworkplusplusCat";
            // Visible label of the button.
            @__ctrl.Text = "++";
            // Four classes in one attribute value, covering layout, width, color and cursor.
            @__ctrl.CssClass = "aftercallnormalblock , aftercallwidth , aftercallcolor , aftercallcursor";
            // Worked value: 12 is 10 or more, so update_wraptime calls updateaftercalltime(12 % 10
            // = 2, HiddenField0D, true) and returns false. The returned false cancels the button's
            // submit.
            @__ctrl.OnClientClick = "return update_wraptime(12);";
            // On hover, divcoloraftercall(id, 0, 0) stores this id in HiddenFieldAfterCall and
            // gives the button a blue background. It also resets the button previously stored
            // there to grey (#cecece).
            @__ctrl.Attributes.Add("onmouseover", "return divcoloraftercall(\'ReworkplusplusCat\', 0 , 0);");
            // On leave, divcoloraftercall(id, 1, 1) clears HiddenFieldAfterCall and restores the
            // green background. The shade depends on whether the linked stylesheet's href contains
            // "Sw14".
            @__ctrl.Attributes.Add("onmouseout", "return divcoloraftercall(\'ReworkplusplusCat\', 1 , 1);");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3817,
                        325,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds ReworkplusCat, the "+" button, which works like "++" but sends mode 1.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Button @__BuildControlReworkplusCat() {
            global::System.Web.UI.WebControls.Button @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Button)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Button))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Button();
            }
            this.ReworkplusCat = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // ReworkplusCat
            // 
            @__ctrl.ID = "ReworkplusCat";
            // Visible label of the button.
            @__ctrl.Text = "+";
            @__ctrl.CssClass = "aftercallnormalblock , aftercallwidth , aftercallcolor , aftercallcursor";
            // Worked value: 11 gives updateaftercalltime(11 % 10 = 1, HiddenField0D, true), and
            // update_wraptime returns false, so the button does not post back.
            @__ctrl.OnClientClick = "return update_wraptime(11);";
            // Same hover and leave coloring as the "++" button, keyed by this button's own id.
            @__ctrl.Attributes.Add("onmouseover", "return divcoloraftercall(\'ReworkplusCat\', 0 , 0);");
            @__ctrl.Attributes.Add("onmouseout", "return divcoloraftercall(\'ReworkplusCat\', 1 , 1);");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4169,
                        314,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds catincr, a label used as an inline container for the two increment buttons. An N
        /// record with after-time mode 2 shows it; modes 1 and 3 hide it.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Label @__BuildControlcatincr() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Label)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Label))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Label();
            }
            // Stored in the base class field; the script reaches the element by the id "catincr".
            this.catincr = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catincr
            // 
            @__ctrl.ID = "catincr";
            // Starts visible as inline-block. The script switches it between "inline-block" and
            // "none".
            @__ctrl.Attributes.Add("style", "display:inline-block;");
            global::System.Web.UI.WebControls.Button @__ctrl1;
            // "++" is added before "+", so it renders first.
            @__ctrl1 = this.@__BuildControlReworkplusplusCat();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Button @__ctrl3;
            @__ctrl3 = this.@__BuildControlReworkplusCat();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3722,
                        779,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds catfooter2, the lower footer holding a space, the countdown label cattext2 and
        /// the catincr buttons. An N record with mode 1, 2 or 3 shows it as inline-block; any other
        /// mode hides it.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Panel @__BuildControlcatfooter2() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Panel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Panel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Panel();
            }
            this.catfooter2 = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catfooter2
            // 
            @__ctrl.ID = "catfooter2";
            // Styled by the "catlowfooter" class; the script changes only its display.
            @__ctrl.CssClass = "catlowfooter";
            LiteralControl @__ctrl1;
            // A space first, then the label, then the button container.
            @__ctrl1 = this.@__BuildControl__control41();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Label @__ctrl3;
            @__ctrl3 = this.@__BuildControlcattext2();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.WebControls.Label @__ctrl4;
            @__ctrl4 = this.@__BuildControlcatincr();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        3575,
                        938,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Last whitespace inside catoverlayinter.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control42() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
               ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4513,
                        17,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds catoverlayinter, the inner body of the category overlay. It holds, in order: the
        /// hidden data labels agrecid, agftext, wrcat and defcat, the header, the radio list, the
        /// confirm footer and the wrap-up footer. When the number of rows exceeds urlrows + 4,
        /// onSuccess changes its class to catoverlayinterscroll, and back otherwise.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Panel @__BuildControlcatoverlayinter() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Panel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Panel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Panel();
            }
            this.catoverlayinter = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catoverlayinter
            // 
            @__ctrl.ID = "catoverlayinter";
            // The initial class; the script later switches between this and the scroll variant.
            @__ctrl.CssClass = "catoverlayinter";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control28();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Label @__ctrl3;
            // The hidden data labels come first, so they are in the page before any visible part
            // of the overlay.
            @__ctrl3 = this.@__BuildControlagrecid();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            LiteralControl @__ctrl4;
            @__ctrl4 = this.@__BuildControl__control29();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.WebControls.Label @__ctrl5;
            @__ctrl5 = this.@__BuildControlagftext();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            LiteralControl @__ctrl6;
            @__ctrl6 = this.@__BuildControl__control30();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.WebControls.Label @__ctrl7;
            @__ctrl7 = this.@__BuildControlwrcat();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl7);
            LiteralControl @__ctrl8;
            @__ctrl8 = this.@__BuildControl__control31();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl8);
            global::System.Web.UI.WebControls.Label @__ctrl9;
            @__ctrl9 = this.@__BuildControldefcat();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl9);
            LiteralControl @__ctrl10;
            @__ctrl10 = this.@__BuildControl__control32();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl10);
            global::System.Web.UI.WebControls.Panel @__ctrl11;
            // The header follows the data labels.
            @__ctrl11 = this.@__BuildControlcatheader();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl11);
            LiteralControl @__ctrl13;
            @__ctrl13 = this.@__BuildControl__control34();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl13);
            global::System.Web.UI.WebControls.RadioButtonList @__ctrl14;
            // The radio list sits between the header and the confirm button.
            @__ctrl14 = this.@__BuildControlcategorylist();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl14);
            LiteralControl @__ctrl15;
            @__ctrl15 = this.@__BuildControl__control38();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl15);
            global::System.Web.UI.WebControls.Panel @__ctrl16;
            // The confirm footer sits right below the list.
            @__ctrl16 = this.@__BuildControlcatfooter();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl16);
            LiteralControl @__ctrl17;
            @__ctrl17 = this.@__BuildControl__control40();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl17);
            global::System.Web.UI.WebControls.Panel @__ctrl18;
            // The wrap-up footer comes last, so the countdown shows at the bottom of the overlay.
            @__ctrl18 = this.@__BuildControlcatfooter2();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl18);
            LiteralControl @__ctrl20;
            @__ctrl20 = this.@__BuildControl__control42();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl20);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2499,
                        2043,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Trailing space inside catoverlayclient.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control43() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4542,
                        1,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds catoverlayclient, the wrapper between catoverlay and catoverlayinter. Its class
        /// switches to "catoverlayclientscroll" on the same row threshold as the other two overlay
        /// layers.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Panel @__BuildControlcatoverlayclient() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Panel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Panel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Panel();
            }
            this.catoverlayclient = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catoverlayclient
            // 
            @__ctrl.ID = "catoverlayclient";
            // Initial class; the scroll decision in onSuccess always sets this one and the two
            // other overlay classes together.
            @__ctrl.CssClass = "catoverlayclient";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control27();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Panel @__ctrl3;
            // Nested directly inside the client wrapper.
            @__ctrl3 = this.@__BuildControlcatoverlayinter();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            LiteralControl @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control43();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2406,
                        2149,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds catoverlay, the outer element of the category popup. The script shows it with
        /// display "block" after building the list from an H reply, and hides it with "none" when
        /// an insertcategory reply starts with "0". While it is visible, insertcalldetails replies
        /// do not rebuild the list.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Panel @__BuildControlcatoverlay() {
            global::System.Web.UI.WebControls.Panel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Panel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Panel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Panel();
            }
            this.catoverlay = @__ctrl;
            // Set because the panel is created inside UpdatePanel3's template.
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // catoverlay
            // 
            @__ctrl.ID = "catoverlay";
            // Initial class; onSuccess changes it to "catoverlayscroll" when rowcount > urlrows +
            // 4. Example: with urlrows "7", 12 rows switch to the scroll classes and 11 rows do
            // not.
            @__ctrl.CssClass = "catoverlay";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control26();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Panel @__ctrl3;
            // The only server control inside the outer overlay.
            @__ctrl3 = this.@__BuildControlcatoverlayclient();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2329,
                        2238,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Last literal of UpdatePanel3's template.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control44() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
 ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4567,
                        3,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Template delegate for UpdatePanel3. It appends Stati1 and the whole category overlay
        /// tree to the panel's container, so any async postback that refreshes UpdatePanel3
        /// re-renders the overlay in its server-side starting state.
        /// </summary>
        [DebuggerNonUserCode()]
        private void @__BuildControl__control23(global::System.Web.UI.Control @__ctrl) {
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control24();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.DropDownList @__ctrl2;
            // The hidden drop-down comes first in the panel.
            @__ctrl2 = this.@__BuildControlStati1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl4;
            @__ctrl4 = this.@__BuildControl__control25();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.WebControls.Panel @__ctrl5;
            // The full overlay tree is built here, through the nested builder calls.
            @__ctrl5 = this.@__BuildControlcatoverlay();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.LiteralControl @__ctrl6;
            @__ctrl6 = this.@__BuildControl__control44();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
        }
        
        /// <summary>
        /// Builds UpdatePanel3, the panel holding the category overlay. Its contents come from the
        /// control23 delegate.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.UpdatePanel @__BuildControlUpdatePanel3() {
            global::System.Web.UI.UpdatePanel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.UpdatePanel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.UpdatePanel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.UpdatePanel();
            }
            this.UpdatePanel3 = @__ctrl;
            // As with the other panels, the children are created only when the panel instantiates
            // the template.
            @__ctrl.ContentTemplate = new System.Web.UI.CompiledTemplateBuilder(new System.Web.UI.BuildTemplateMethod(this.@__BuildControl__control23));
            
            // 
            // UpdatePanel3
            // 
            @__ctrl.ID = "UpdatePanel3";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        2156,
                        2621,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between UpdatePanel3 and UpdatePanel2.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control45() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
   ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4777,
                        5,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First literal of UpdatePanel2's template.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control47() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
       ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4853,
                        9,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control48() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4917,
                        6,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Message div. It is created directly as a generic "div" element, not
        /// through the activator, and holds only whitespace here. Server code can fill it through
        /// the Message field.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlMessage() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // HtmlGenericControl renders whatever tag name it is given, so the tag is fixed as
            // "div" here.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Message = @__ctrl;
            @__ctrl.TemplateControl = this;
            // Hidden through an inline style attribute. The element still renders.
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Message
            // 
            @__ctrl.ID = "Message";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control48();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4862,
                        67,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Two spaces between Message and Div1.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control49() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl("  ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4929,
                        2,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control50() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4983,
                        6,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Div1, the same pattern as Message: a server-accessible div that holds
        /// only whitespace here.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDiv1() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div1 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Div1
            // 
            @__ctrl.ID = "Div1";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control50();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4931,
                        64,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control51() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl("   ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4995,
                        3,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control52() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
    
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5051,
                        12,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Div2, another div reachable through its base class field.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDiv2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div2 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Div2
            // 
            @__ctrl.ID = "Div2";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control52();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4998,
                        71,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control53() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" \r\n      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5069,
                        9,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control54() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
    
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5130,
                        12,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Div3; its content is only whitespace here.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDiv3() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div3 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Div3
            // 
            @__ctrl.ID = "Div3";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control54();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5078,
                        70,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control55() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" \r\n          ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5148,
                        13,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control56() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
   
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5213,
                        11,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Div4, following the same pattern.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDiv4() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div4 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Div4
            // 
            @__ctrl.ID = "Div4";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control56();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5161,
                        69,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control57() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(" \r\n        ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5230,
                        11,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control58() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
   
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5293,
                        11,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Div5, following the same pattern.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDiv5() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div5 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Div5
            // 
            @__ctrl.ID = "Div5";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control58();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5241,
                        69,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control59() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"   
     ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5310,
                        10,
                        true});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control60() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
    
    ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5373,
                        12,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the hidden Div6, the last of the divs in UpdatePanel2.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDiv6() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Div6 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.Attributes.Add("style", "display:none;");
            
            // 
            // Div6
            // 
            @__ctrl.ID = "Div6";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control60();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5320,
                        71,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control61() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"  
  ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5391,
                        6,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Template delegate for UpdatePanel2. It appends Message and Div1 to Div6, each hidden and
        /// separated by whitespace. The divs are then re-rendered whenever UpdatePanel2 refreshes.
        /// </summary>
        [DebuggerNonUserCode()]
        private void @__BuildControl__control46(global::System.Web.UI.Control @__ctrl) {
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control47();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.@__BuildControlMessage();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control49();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.@__BuildControlDiv1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control51();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.@__BuildControlDiv2();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.LiteralControl @__ctrl7;
            @__ctrl7 = this.@__BuildControl__control53();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl7);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.@__BuildControlDiv3();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl8);
            global::System.Web.UI.LiteralControl @__ctrl9;
            @__ctrl9 = this.@__BuildControl__control55();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl9);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.@__BuildControlDiv4();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl10);
            global::System.Web.UI.LiteralControl @__ctrl11;
            @__ctrl11 = this.@__BuildControl__control57();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl11);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl12;
            @__ctrl12 = this.@__BuildControlDiv5();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl12);
            global::System.Web.UI.LiteralControl @__ctrl13;
            @__ctrl13 = this.@__BuildControl__control59();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl13);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl14;
            @__ctrl14 = this.@__BuildControlDiv6();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl14);
            global::System.Web.UI.LiteralControl @__ctrl15;
            @__ctrl15 = this.@__BuildControl__control61();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl15);
        }
        
        /// <summary>
        /// Builds UpdatePanel2, which holds the hidden Message and Div1–Div6 elements.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.UpdatePanel @__BuildControlUpdatePanel2() {
            global::System.Web.UI.UpdatePanel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.UpdatePanel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.UpdatePanel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.UpdatePanel();
            }
            this.UpdatePanel2 = @__ctrl;
            // Children are created from the control46 delegate only when the panel instantiates
            // its template.
            @__ctrl.ContentTemplate = new System.Web.UI.CompiledTemplateBuilder(new System.Web.UI.BuildTemplateMethod(this.@__BuildControl__control46));
            
            // 
            // UpdatePanel2
            // 
            @__ctrl.ID = "UpdatePanel2";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        4782,
                        678,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace between UpdatePanel2 and UpdatePanel4.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control62() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
        
 ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5460,
                        13,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// First literal of UpdatePanel4's template.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control64() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5544,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds Button1, a hidden button used as the postback target of the script. Every
        /// __doPostBack("Button1", "") call in the script, after wheel steps, H events and
        /// successful insertcategory replies, raises Button1_Click on the server. Its UniqueID must
        /// stay exactly "Button1" for that to work.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.Button @__BuildControlButton1() {
            global::System.Web.UI.WebControls.Button @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.Button)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.Button))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.Button();
            }
            // Stored in the base class field. The ID below is also its postback name, because it
            // sits in no naming container.
            this.Button1 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // Button1
            // 
            @__ctrl.ID = "Button1";
            // Never seen, because the button is hidden.
            @__ctrl.Text = "Button";
            // Hidden with CSS instead of Visible=false. A button with Visible=false isn't rendered
            // or registered, so the postback event would not reach Click.
            @__ctrl.Attributes.Add("style", "display:none");
            // Remove-then-add keeps Button1_Click attached exactly once. During a
            // __doPostBack("Button1") postback, the server raises TextChanged for changed boxes
            // before the Click event.
            @__ctrl.Click -= new System.EventHandler(this.Button1_Click);
            @__ctrl.Click += new System.EventHandler(this.Button1_Click);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5552,
                        102,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control65() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
       
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5654,
                        17,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenFieldfunction, a hidden box holding the currently selected function code as
        /// a string. func and subfunc set it to "0"–"5" (func also "8"–"11"). A code of 1000 or
        /// more is added to the current number instead, so "3" with 1000 becomes "1003". divcolor
        /// reads it to keep the matching pan element highlighted.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenFieldfunction() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            // The script refers to it as form1.HiddenFieldfunction, so its ID must not change.
            this.HiddenFieldfunction = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenFieldfunction
            // 
            @__ctrl.ID = "HiddenFieldfunction";
            @__ctrl.Attributes.Add("Style", "display:none;");
            // Changes are handled by onvalchang4 on the next postback.
            @__ctrl.AutoPostBack = true;
            // This box alone uses onvalchang4.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang4);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang4);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5671,
                        175,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField0A.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control66() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5846,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField0A, which the startup script fills from the embedded object's user
        /// name. Events starting with C, E or G clear it before the page navigates with
        /// loggedout=1, unless the URL already contains that flag.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField0A() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            // Referenced by the script as form1.HiddenField0A.
            this.HiddenField0A = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField0A
            // 
            @__ctrl.ID = "HiddenField0A";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // 0A, 0B, 0C, 0D and 0F all use onvalchang3, so the handler runs once for each of
            // those boxes that changed in a postback.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang3);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5854,
                        168,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField0B.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control67() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6022,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField0B, filled at startup from the embedded object's server name and
        /// cleared together with 0A and 0C.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField0B() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField0B = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField0B
            // 
            @__ctrl.ID = "HiddenField0B";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang3.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang3);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6030,
                        169,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField0C.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control68() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6199,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField0C, filled at startup from the object's checksum property and cleared
        /// together with 0A and 0B.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField0C() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField0C = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField0C
            // 
            @__ctrl.ID = "HiddenField0C";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang3.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang3);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6207,
                        169,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField0D.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control69() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6376,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField0D. The script never writes it, but passes its value to almost every
        /// page method call (updatebusystatus, insertcalldetails, environnotavail, userdatachanged,
        /// logout, insertcategory, checkcategory, updateaftercalltime). The server must therefore
        /// fill it before those calls are made.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField0D() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField0D = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField0D
            // 
            @__ctrl.ID = "HiddenField0D";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang3.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang3);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6384,
                        170,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField0E.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control70() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6554,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField0E, a hidden box that the inline script doesn't touch. Its changes go
        /// to onvalchang5.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField0E() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField0E = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField0E
            // 
            @__ctrl.ID = "HiddenField0E";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // The only box wired to onvalchang5.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang5);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang5);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6562,
                        169,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField0F.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control71() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6731,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField0F, a hidden box that the inline script doesn't touch. It shares
        /// onvalchang3 with 0A–0D.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField0F() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField0F = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField0F
            // 
            @__ctrl.ID = "HiddenField0F";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang3.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang3);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang3);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6739,
                        169,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField100.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control72() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      
            ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6908,
                        22,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField100, which divcolor keeps equal to the id of the pan element under the
        /// pointer. It gets the id on hover (y 0) and is cleared on leave (y 1). Hovering "pan3"
        /// sets "pan3"; leaving sets "".
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField100() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField100 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField100
            // 
            @__ctrl.ID = "HiddenField100";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang100, so hover changes reach the server on the next postback.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang100);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang100);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        6930,
                        173,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenField101.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control73() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
                 ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7103,
                        19,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenField101. divcolor sets it to the hovered pan id, like HiddenField100, but
        /// never clears it on leave, so it keeps the last pan that was hovered.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenField101() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenField101 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenField101
            // 
            @__ctrl.ID = "HiddenField101";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang100.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang100);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang100);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7122,
                        173,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before ocxversion.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control74() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
       ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7295,
                        9,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds ocxversion, a hidden box. The startup script writes "1000" into it and then
        /// overwrites that with the embedded object's version converted to a string. If reading
        /// that property throws, "1000" stays and the lines of the script after it don't run.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlocxversion() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.ocxversion = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // ocxversion
            // 
            @__ctrl.ID = "ocxversion";
            // Hidden, but rendered so the value travels with later postbacks.
            @__ctrl.Attributes.Add("Style", "display:none;");
            // No AutoPostBack and no handler, so the server reads the version only when some other
            // postback carries it.
            @__ctrl.AutoPostBack = false;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7304,
                        141,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Whitespace before HiddenFieldAfterCall.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control75() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"  
      ");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7445,
                        10,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds HiddenFieldAfterCall, which divcoloraftercall uses to remember which after-call
        /// button is hovered. Hover stores the element id, and leave clears it. On the next hover,
        /// the stored id is read first so that the earlier button can be reset to grey.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.WebControls.TextBox @__BuildControlHiddenFieldAfterCall() {
            global::System.Web.UI.WebControls.TextBox @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.WebControls.TextBox)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.WebControls.TextBox))));
            }
            else {
                @__ctrl = new global::System.Web.UI.WebControls.TextBox();
            }
            this.HiddenFieldAfterCall = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ApplyStyleSheetSkin(((System.Web.UI.Page)(this)));
            
            // 
            // HiddenFieldAfterCall
            // 
            @__ctrl.ID = "HiddenFieldAfterCall";
            @__ctrl.Attributes.Add("Style", "display:none;");
            @__ctrl.AutoPostBack = true;
            // Shares onvalchang100 with HiddenField100, HiddenField101 and Voorkeurchoice.
            @__ctrl.TextChanged -= new System.EventHandler(this.onvalchang100);
            @__ctrl.TextChanged += new System.EventHandler(this.onvalchang100);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7455,
                        179,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control76() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
");
            @__ctrl.TemplateControl = this;
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7634,
                        2,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Template delegate for UpdatePanel4. It appends Button1 and then the hidden function,
        /// identity and hover boxes. Because Button1 sits in this panel, __doPostBack("Button1")
        /// from the script causes an asynchronous postback whose target is inside UpdatePanel4.
        /// </summary>
        [DebuggerNonUserCode()]
        private void @__BuildControl__control63(global::System.Web.UI.Control @__ctrl) {
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control64();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.WebControls.Button @__ctrl2;
            // Button1 is placed first in the panel.
            @__ctrl2 = this.@__BuildControlButton1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.@__BuildControl__control65();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.WebControls.TextBox @__ctrl4;
            // The function code box follows the button.
            @__ctrl4 = this.@__BuildControlHiddenFieldfunction();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.@__BuildControl__control66();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.WebControls.TextBox @__ctrl6;
            // The four identity boxes 0A–0D come in order, so their values are posted with every
            // submit of form1.
            @__ctrl6 = this.@__BuildControlHiddenField0A();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.LiteralControl @__ctrl7;
            @__ctrl7 = this.@__BuildControl__control67();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl7);
            global::System.Web.UI.WebControls.TextBox @__ctrl8;
            @__ctrl8 = this.@__BuildControlHiddenField0B();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl8);
            global::System.Web.UI.LiteralControl @__ctrl9;
            @__ctrl9 = this.@__BuildControl__control68();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl9);
            global::System.Web.UI.WebControls.TextBox @__ctrl10;
            @__ctrl10 = this.@__BuildControlHiddenField0C();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl10);
            global::System.Web.UI.LiteralControl @__ctrl11;
            @__ctrl11 = this.@__BuildControl__control69();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl11);
            global::System.Web.UI.WebControls.TextBox @__ctrl12;
            // HiddenField0D stays in the panel, so a refresh of UpdatePanel4 can re-render it with
            // a value set by the server.
            @__ctrl12 = this.@__BuildControlHiddenField0D();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl12);
            global::System.Web.UI.LiteralControl @__ctrl13;
            @__ctrl13 = this.@__BuildControl__control70();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl13);
            global::System.Web.UI.WebControls.TextBox @__ctrl14;
            @__ctrl14 = this.@__BuildControlHiddenField0E();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl14);
            global::System.Web.UI.LiteralControl @__ctrl15;
            @__ctrl15 = this.@__BuildControl__control71();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl15);
            global::System.Web.UI.WebControls.TextBox @__ctrl16;
            @__ctrl16 = this.@__BuildControlHiddenField0F();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl16);
            global::System.Web.UI.LiteralControl @__ctrl17;
            @__ctrl17 = this.@__BuildControl__control72();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl17);
            global::System.Web.UI.WebControls.TextBox @__ctrl18;
            @__ctrl18 = this.@__BuildControlHiddenField100();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl18);
            global::System.Web.UI.LiteralControl @__ctrl19;
            @__ctrl19 = this.@__BuildControl__control73();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl19);
            global::System.Web.UI.WebControls.TextBox @__ctrl20;
            @__ctrl20 = this.@__BuildControlHiddenField101();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl20);
            global::System.Web.UI.LiteralControl @__ctrl21;
            @__ctrl21 = this.@__BuildControl__control74();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl21);
            global::System.Web.UI.WebControls.TextBox @__ctrl22;
            // The object's version box is placed after the hover boxes.
            @__ctrl22 = this.@__BuildControlocxversion();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl22);
            global::System.Web.UI.LiteralControl @__ctrl23;
            @__ctrl23 = this.@__BuildControl__control75();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl23);
            global::System.Web.UI.WebControls.TextBox @__ctrl24;
            // The after-call hover box is the last input in the panel.
            @__ctrl24 = this.@__BuildControlHiddenFieldAfterCall();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl24);
            global::System.Web.UI.LiteralControl @__ctrl25;
            @__ctrl25 = this.@__BuildControl__control76();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl25);
        }
        
        /// <summary>
        /// Builds UpdatePanel4, which holds Button1 and the hidden boxes the script uses most.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.UpdatePanel @__BuildControlUpdatePanel4() {
            global::System.Web.UI.UpdatePanel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.UpdatePanel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.UpdatePanel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.UpdatePanel();
            }
            this.UpdatePanel4 = @__ctrl;
            // The control63 delegate builds the children when the panel instantiates its template.
            @__ctrl.ContentTemplate = new System.Web.UI.CompiledTemplateBuilder(new System.Web.UI.BuildTemplateMethod(this.@__BuildControl__control63));
            
            // 
            // UpdatePanel4
            // 
            @__ctrl.ID = "UpdatePanel4";
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        5473,
                        2210,
                        false});
            return @__ctrl;
        }
        
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control77() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
      ");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7683,
                        8,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds form1, the page's single server form. The script addresses inputs as
        /// form1.&lt;ID&gt;, which needs both the form ID "form1" and inputs named by their bare
        /// IDs. Children are appended in order: the script manager first, then UpdatePanel1,
        /// UpdatePanel3, UpdatePanel2 and UpdatePanel4, with whitespace between them.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlForm @__BuildControlform1() {
            global::System.Web.UI.HtmlControls.HtmlForm @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlForm)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlForm))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlForm();
            }
            // Stored in the base class field so server code can reach the form.
            this.form1 = @__ctrl;
            // The id "form1" is what the script's form1.x lookups resolve against.
            @__ctrl.ID = "form1";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control9();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.ScriptManager @__ctrl3;
            // The ScriptManager must come before the UpdatePanels and the Timer, because they look
            // for it when they load.
            @__ctrl3 = this.@__BuildControlSM1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            LiteralControl @__ctrl4;
            @__ctrl4 = this.@__BuildControl__control10();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.UpdatePanel @__ctrl5;
            // UpdatePanel1 holds the timer and the wheel and status boxes.
            @__ctrl5 = this.@__BuildControlUpdatePanel1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            LiteralControl @__ctrl7;
            @__ctrl7 = this.@__BuildControl__control22();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl7);
            global::System.Web.UI.UpdatePanel @__ctrl8;
            // UpdatePanel3 holds the category overlay.
            @__ctrl8 = this.@__BuildControlUpdatePanel3();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl8);
            LiteralControl @__ctrl10;
            @__ctrl10 = this.@__BuildControl__control45();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl10);
            global::System.Web.UI.UpdatePanel @__ctrl11;
            // UpdatePanel2 holds the hidden message divs.
            @__ctrl11 = this.@__BuildControlUpdatePanel2();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl11);
            LiteralControl @__ctrl13;
            @__ctrl13 = this.@__BuildControl__control62();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl13);
            global::System.Web.UI.UpdatePanel @__ctrl14;
            // UpdatePanel4 holds Button1 and the identity and function boxes.
            @__ctrl14 = this.@__BuildControlUpdatePanel4();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl14);
            LiteralControl @__ctrl16;
            // Trailing whitespace before the closing form tag.
            @__ctrl16 = this.@__BuildControl__control77();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl16);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        410,
                        7288,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Returns everything that follows the form inside the body, as one literal: a hidden
        /// embedded object with id "client", two external script references (js/scale.fix.js and
        /// js/detect-zoom.min.js), and an inline script. Because the literal comes after form1 in
        /// the body, the form and its inputs already exist when the inline script runs its
        /// top-level statements.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control78() {
            // The literal's text is sent unchanged, so any change to the script is a change to
            // this string.
            LiteralControl @__ctrl;
            // The object with id "client" sits inside a div hidden with display:none, and the
            // script calls its methods. The detect-zoom script must load before the inline script,
            // because get_css calls window.detectZoom.zoom() right away. globtim and globtimcat
            // hold the pending countdown and default-category timeout handles, with -1 meaning
            // none; code checks for >= 0 before calling clearTimeout.
            @__ctrl = new LiteralControl(" <div  Style=\"display:none;\" >\r\n    <object ID=\"client\" WIDTH=\"1\" HEIGHT=\"1\" CLASSID=\"CLSID:" +
                    "6bc0aba9-ed4e-409f-876d-27df129f0178\">\r\n     \r\n</object> </div>\r\n" +
                    "<script src=\"js/scale.fix.js\"></script>\r\n<script src=\"js/detect-zoom.min.js\"><" +
                    "/script>\r\n<script>\r\n\r\n    var globtim;\r\n    globtim = -1;\r\n    var globtimcat;" +
                    "\r\n    globtimcat = -1;\r\n function myFunction(e)\r\n {   if (document.addEventList" +
                    "ener) {\r\n     /*  CLASSID=\"CLSID:6bc0aba9-ed4e-409f-876d-27df129f0178\"> */" +
                    "\r\n         if (e.deltaY < 0.0) {\r\n            \r\n             if (form1.wheele" +
                    "nable.value == \"1\" || form1.wheelenable.value == \"3\") {\r\n                 scro" +
                    "llfunc(1);\r\n                 form1.wheelenable.value = \"0\";\r\n                 " +
                    "__doPostBack(\"Button1\", \"\");\r\n             }\r\n         }\r\n         else {\r\n " +
                    "            \r\n             if (form1.wheelenable.value == \"2\" || form1.wheel" +
                    "enable.value == \"3\") {\r\n                 scrollfunc(2);\r\n                 form" +
                    "1.wheelenable.value = \"0\";\r\n                 __doPostBack(\"Button1\", \"\");\r\n " +
                    "            }\r\n         }\r\n     }\r\n     else {\r\n      \r\n         if (e.whee" +
                    "lDelta > 0.0) {\r\n            \r\n             if (form1.wheelenable.value == \"" +
                    "1\" || form1.wheelenable.value == \"3\") {\r\n                 scrollfunc(1);\r\n  " +
                    "               form1.wheelenable.value = \"0\";\r\n                 __doPostBack" +
                    "(\"Button1\", \"\");\r\n             }\r\n         }\r\n         else {\r\n             " +
                    " \r\n             if (form1.wheelenable.value == \"2\" || form1.wheelenable.valu" +
                    "e == \"3\") {\r\n                 scrollfunc(2);\r\n                 form1.wheelen" +
                    "able.value = \"0\";\r\n                 __doPostBack(\"Button1\", \"\");\r\n         " +
                    "    }\r\n\r\n         }\r\n     }\r\n }\r\n \r\n\r\n\r\n    function checkbusy(secdelay) {\r\n " +
                    "       client.checkbusy();\r\n \r\n        setTimeout(function () {\r\n            c" +
                    "heckbusy(secdelay);\r\n        }, secdelay * 1000);\r\n    }\r\n    function onfireswyxe" +
                    "vent(a,b)\r\n    {\r\n       \r\n        var fchara = b.substr(0, 1);\r\n        if (win" +
                    "dow.location.toString().indexOf(\"dashboard\") < 0) {\r\n            if (fchara == \"A" +
                    "\") {\r\n                PageMethods.updatebusystatus(b, form1.HiddenField0D.value);" +
                    "\r\n\r\n            }\r\n            if (fchara == \"B\") {\r\n               \r\n     " +
                    "           PageMethods.insertcalldetails(b, form1.HiddenField0D.value, onSuccess, on" +
                    "Failure);\r\n            }\r\n            if (fchara == \"C\" || fchara == \"E\" || fchara" +
                    " == \"G\") {\r\n                PageMethods.environnotavail(form1.HiddenField0D.value);\r\n   " +
                    "             form1.statuswarning.value = \"1\";\r\n                cururl = window.loc" +
                    "ation.href;\r\n                if (window.location.href.toString().indexOf(\"loggedou" +
                    "t=1\") < 0) {\r\n                    form1.HiddenField0A.value = \"\";\r\n                " +
                    "    form1.HiddenField0B.value = \"\";\r\n                    form1.HiddenField0C.value =" +
                    " \"\";\r\n                    if (window.location.href.toString().indexOf(\"?\") < 0) {\r\n" +
                    "                        cururl = cururl + \"?loggedout=1\";\r\n                    }\r\n  " +
                    "                  else {\r\n                        cururl = cururl + \"&loggedout=1\";\r\n" +
                    "                    }\r\n                }\r\n                window.navigate(cururl);\r\n" +
                    "            }\r\n            if (fchara == \"D\") {\r\n                cururl = window." +
                    "location.href;\r\n                if (cururl.indexOf(\"loggedout=1\") >= 0) {\r\n        " +
                    "            cururl = cururl.replace(\"&loggedout=1\", \"\");\r\n                    curu" +
                    "rl = cururl.replace(\"loggedout=1&\", \"\");\r\n                    cururl = cururl.replac" +
                    "e(\"?loggedout=1\", \"\");\r\n                }\r\n                window.navigate(cururl" +
                    ");\r\n            }\r\n            if (fchara == \"H\") {\r\n                \r\n          " +
                    "      PageMethods.userdatachanged(b, form1.HiddenField0D.value);\r\n                i" +
                    "f (b.length >= 3) {\r\n\r\n                    if (b.substr(3, 1) == \"0\" && b.substr(9, " +
                    "1) == \"0\") {\r\n                        \r\n                        form1.statuswarn" +
                    "ing.value = \"\";\r\n                    }\r\n                    else {\r\n           " +
                    "            \r\n                        form1.statuswarning.value = \"1\";\r\n       " +
                    "             }\r\n                }\r\n                __doPostBack(\"Button1\", \"\");\r\n            " +
                    "}\r\n        }\r\n        else\r\n        {\r\n            if (fchara == \"C\" || fchara" +
                    " == \"E\" || fchara == \"G\") {\r\n                cururl = window.location.href;\r\n        " +
                    "        if (window.location.href.toString().indexOf(\"loggedout=1\") < 0) {\r\n         " +
                    "           form1.HiddenField0A.value = \"\";\r\n                    form1.HiddenField0" +
                    "B.value = \"\";\r\n                    form1.HiddenField0C.value = \"\";\r\n               " +
                    "     if (window.location.href.toString().indexOf(\"?\") < 0) {\r\n                        " +
                    "cururl = cururl + \"?loggedout=1\";\r\n                    }\r\n                    else" +
                    " {\r\n                        cururl = cururl + \"&loggedout=1\";\r\n                    }\r\n  " +
                    "              }\r\n                window.navigate(cururl);\r\n            }\r\n         " +
                    "   if (fchara == \"D\") {\r\n                cururl = window.location.href;\r\n            " +
                    "    if (cururl.indexOf(\"loggedout=1\") >= 0) {\r\n                    cururl = cururl" +
                    ".replace(\"&loggedout=1\", \"\");\r\n                    cururl = cururl.replace(\"loggedou" +
                    "t=1&\", \"\");\r\n                    cururl = cururl.replace(\"?loggedout=1\", \"\");\r\n  " +
                    "              }\r\n                window.navigate(cururl);\r\n            }\r\n        }" +
                    "\r\n\r\n       \r\n    }\r\n\r\n    if (window.location.toString().indexOf(\"dashboard\") <" +
                    " 0) {\r\n        window.onunload = function () {\r\n\r\n            PageMethods.logout(" +
                    "form1.HiddenField0D.value);\r\n        }\r\n    }\r\n   \r\n\r\n      function  kri" +
                    "jgen(pp , qq)\r\n        {\r\n            \r\n            client.swyxcallidautoanswer " +
                    "= qq;\r\n            client.getcallfromcolleague(pp);\r\n            \r\n        }" +
                    "\r\n\r\n        function bellen(pp)\r\n        {\r\n          \r\n            client.swy" +
                    "xcall(pp);\r\n           \r\n            \r\n        }\r\n        function nothingte" +
                    "st(pp) {\r\n\r\n            client.swyxcall(pp);\r\n\r\n\r\n        }\r\n\r\n        function " +
                    "divcolor(p, y)\r\n        {\r\n           \r\n            //PageMethods.log_to_file(\"" +
                    "divcolor\" + p.toString() + \" y \" + y.toString(), 0);\r\n            \r\n            " +
                    "    /*    if (!(p == \"pan1\" && form1.statuswarning.value == \"1\")) */\r\n            if" +
                    " (!(p == \"pan0\" && (form1.statuswarning.value == \"1\" || form1.statuswarning.value" +
                    " == \"2\")))\r\n            {\r\n            if (y == 0)\r\n            {\r\n               " +
                    " \r\n                if (document.getElementById(\"cssStyle\").href.indexOf(\"Sw14\") <" +
                    " 0) {\r\n                    \r\n                    document.getElementById(p).style" +
                    ".backgroundColor = \"#0a526e\";\r\n                }\r\n                else {\r\n         " +
                    "           \r\n                    //onhover\r\n                    document.getE" +
                    "lementById(p).style.backgroundColor = \"#4bdd6b\";\r\n                }\r\n            }" +
                    "\r\n            else\r\n            {\r\n                if (!((p == \"pan0\" && (form1." +
                    "HiddenFieldfunction.value == \"0\" || form1.HiddenFieldfunction.value == \"5\" || form1" +
                    ".HiddenFieldfunction.value == \"\")) || (p == \"pan1\" && form1.HiddenFieldfunction.va" +
                    "lue == \"1\") || (p == \"pan3\" && form1.HiddenFieldfunction.value == \"3\") || (p == \"p" +
                    "an4\" && form1.HiddenFieldfunction.value == \"4\") || (p == \"pan8\" && (form1.HiddenFie" +
                    "ldfunction.value == \"8\" || form1.HiddenFieldfunction.value == \"9\" || form1.HiddenF" +
                    "ieldfunction.value == \"\")) || (p == \"pan10\" && (form1.HiddenFieldfunction.value " +
                    "== \"10\" || form1.HiddenFieldfunction.value == \"11\"))))\r\n                    docu" +

                    "ment.getElementById(p).style.backgroundColor = \"#ffffff\";\r\n            }\r\n      " +
                    "      if (y == 0)\r\n            {\r\n                form1.HiddenField100.value = p." +
                    "toString();\r\n                form1.HiddenField101.value = p.toString();\r\n           " +
                    " }\r\n            else\r\n            {\r\n                form1.HiddenField100.value =" +
                    " \"\";\r\n            }\r\n            }\r\n            else\r\n            {\r\n               " +
                    " /*if (y == 0) {\r\n                  //  document.getElementById(p).style.backgroun" +
                    "dColor = \"#ff0000\";\r\n                    document.getElementById(p).style.backgro" +
                    "undColor = \"#ee3e48\";\r\n                }\r\n                else {\r\n              " +
                    "      // document.getElementById(p).style.backgroundColor = \"#ff3736\";      #faad16" +
                    "\r\n                    document.getElementById(p).style.backgroundColor = \"#ee3e48\";" +
                    "\r\n                } */\r\n                if (form1.statuswarning.value == \"1\")\r\n      " +
                    "          {\r\n                   \r\n                    document.getElementById(p" +
                    ").style.backgroundColor = \"#ee3e48\";\r\n                }\r\n                else\r\n            " +
                    "    {\r\n                    \r\n                    document.getElementById(p).styl" +
                    "e.backgroundColor = \"#faad16\";\r\n                }\r\n                if (y == 0) {\r\n " +
                    "                   form1.HiddenField100.value = p.toString();\r\n                   " +
                    " form1.HiddenField101.value = p.toString();\r\n                }\r\n                else {" +
                    "\r\n                    form1.HiddenField100.value = \"\";\r\n                }\r\n            " +
                    "}\r\n           \r\n        }\r\n        function divcoloraftercall(p, y, z)\r\n        " +
                    "{\r\n            var ww;\r\n           \r\n            //PageMethods.log_to_file(\"divco" +
                    "loraftercall p\" + p.id.toString() + \" y \" + y.toString() + \" z \" + z.toString(), 0);\r\n   " +
                    "         \r\n            if (y == 1) \r\n            {\r\n                form1.HiddenFi" +
                    "eldAfterCall.value = \"\";\r\n                if (z == 1) {\r\n                    // do" +
                    "cument.getElementById(p).style.backgroundColor = \"#85c453\";\r\n                    i" +
                    "f (document.getElementById(\"cssStyle\").href.indexOf(\"Sw14\") < 0) {\r\n                  " +
                    "      \r\n                        document.getElementById(p).style.backgroundColor =" +
                    " \"#85c453\";\r\n                       \r\n                    }\r\n                    else {\r\n" +
                    "                        document.getElementById(p).style.backgroundColor = \"#4bdd6b\";" +
                    "\r\n                        \r\n                    }\r\n                }\r\n              " +
                    "  else {\r\n                    document.getElementById(p).style.backgroundColor = " +
                    "\"#cecece\";\r\n                }\r\n               \r\n            }\r\n            else\r\n     " +
                    "       {\r\n                \r\n                    ww = form1.HiddenFieldAfterCall.val" +
                    "ue;\r\n\r\n                    form1.HiddenFieldAfterCall.value = p.toString();\r\n         " +
                    "           if (p == \"Aftercallstop\") {\r\n                        document.getElemen" +
                    "tById(p).style.backgroundColor = \"#ee3e48\";\r\n                    }\r\n                " +
                    "    else {\r\n                        document.getElementById(p).style.backgroundColor " +
                    "= \"#5B96AD\";\r\n                    }\r\n                    if (ww.length > 0) {\r\n        " +
                    "                if (z == 1) {\r\n                           // document.getElementBy" +
                    "Id(ww).style.backgroundColor = \"#85c453\";\r\n                            if (docume" +
                    "nt.getElementById(\"cssStyle\").href.indexOf(\"Sw14\") < 0) {\r\n\r\n                      " +
                    "          document.getElementById(ww).style.backgroundColor = \"#85c453\";\r\n\r\n        " +
                    "                    }\r\n                            else {\r\n                            " +
                    "    document.getElementById(ww).style.backgroundColor = \"#4bdd6b\";\r\n\r\n               " +
                    "             }\r\n                        }\r\n                        else {\r\n           " +
                    "                 document.getElementById(ww).style.backgroundColor = \"#cecece\";\r\n     " +
                    "                   }\r\n\r\n                    }\r\n               \r\n                " +
                    "\r\n            }\r\n        }\r\n        function onFailure(errors, usercontext, metho" +
                    "dname) {\r\n\r\n            //alert(\"Error in \" + methodname);\r\n        }\r\n        fun" +
                    "ction onSuccess(ResultString, usercontext, methodname) {\r\n          //  alert(\"" +
                    "Succes in \" + methodname +  \" returnvalue \" + ResultString);\r\n            var len, " +
                    "totlen;\r\n            var id;\r\n            var textstring;\r\n            var pos1, pos" +
                    "2, pos3;\r\n            var teller;\r\n            var rowcount = 0;\r\n            \r\n   " +
                    "        \r\n            var charf;\r\n\r\n          \r\n            if (methodname == \"ins" +
                    "ertcalldetails\" || methodname == \"insertcategory\" || methodname == \"checkcategory\")" +
                    "\r\n            {\r\n               \r\n                if (ResultString.substr(0, 1) ==" +
                    " \"H\" && (document.getElementById(\"catoverlay\").style.display == \"none\" || document.get" +
                    "ElementById(\"catoverlay\").style.display == \"\" || methodname == \"insertcategory\" || me" +
                    "thodname == \"checkcategory\"))\r\n                {\r\n                   // alert(\"start" +
                    " building category: \" + ResultString);\r\n                    var tableRefdel = doc" +
                    "ument.getElementById(\"categorylist\").getElementsByTagName(\"tbody\")[0];\r\n               " +
                    "     var rows = tableRefdel.getElementsByTagName(\"tr\").length;\r\n                    i" +
                    "f (rows > 0)\r\n                    {   for (teller = rows - 1; teller >= 0; teller-" +
                    "-)\r\n                        {\r\n                        tableRefdel.deleteRow(te" +
                    "ller);\r\n                    }\r\n                    }\r\n                    totlen = Re" +
                    "sultString.length;\r\n                    pos1 = 0;\r\n                    for (; ;)\r" +
                    "\n                    {\r\n                        charf = ResultString.substr(pos1, 1);" +
                    "\r\n                        pos2 = -1;\r\n                        pos3 = -1;\r\n            " +
                    "            for (teller = pos1; teller < totlen; teller++) \r\n                       " +
                    " {\r\n                            if (ResultString.substr(teller, 1) == \" \") {\r\n         " +
                    "                       if (pos2 == -1) {\r\n                                    pos" +
                    "2 = teller;\r\n                                }\r\n                                else {\r\n" +
                    "                                    pos3 = teller;\r\n                                   " +
                    " break;\r\n                                }\r\n                            }\r\n             " +
                    "           }\r\n                       \r\n                        if (pos2 == -1 || p" +
                    "os3 == -1) {\r\n                            break;\r\n                        }\r\n      " +
                    "                  id = parseInt(ResultString.substr(pos1 + 1, pos2 - pos1 - 1));\r\n    " +
                    "                    len = parseInt(ResultString.substr(pos2 + 1, pos3 - pos2 - 1));\r" +
                    "\n                        textstring = ResultString.substr(pos3 + 1, len);\r\n         " +
                    "               \r\n                        if (charf == \"H\")\r\n                     " +
                    "   {\r\n                            document.getElementById(\"agrecid\").innerHTML = id" +
                    ".toString();\r\n                            document.getElementById(\"cattext\").inner" +
                    "HTML = document.getElementById(\"agftext\").innerText + textstring; \r\n                " +
                    "        }\r\n                        if (charf == \"T\")\r\n                        {" +
                    "   var pos1;\r\n                            var defaultcategory;\r\n                    " +
                    "        var categorytimeout;\r\n                           \r\n                         " +
                    "   \r\n                            pos1 = textstring.indexOf(\' \', 0);\r\n                         " +
                    "   if (pos1 >= 0) {\r\n                               \r\n                               " +
                    "     defaultcategory = parseInt(textstring.substr(0, pos1));\r\n                       " +
                    "             categorytimeout = parseInt(textstring.substr(pos1 + 1));\r\n             " +
                    "                       \r\n                                    document.getElementB" +
                    "yId(\"defcat\").innerHTML = defaultcategory.toString();\r\n                             " +
                    "       globtimcat = setTimeout(bdefcat, categorytimeout * 1000);\r\n                    " +
                    "               \r\n                               \r\n                            }\r\n  " +
                    "                      }\r\n                        if (charf == \"N\")\r\n              " +
                    "          {\r\n                            var pos1, pos2, pos3;\r\n                    " +
                    "        var wrapupseconds;\r\n                            var aftertimemode;\r\n          " +
                    "                  var hulpstr;\r\n                           // alert(\"before processing\")" +
                    ";\r\n                            pos1 = textstring.indexOf(\' \', 0);\r\n                    " +
                    "        if (pos1 >= 0) {\r\n                                aftertimemode = parseInt(tex" +
                    "tstring.substr(0, pos1));\r\n                                if (aftertimemode == 2 || a" +
                    "ftertimemode == 3)\r\n                                {\r\n                               " +
                    "     if (aftertimemode == 2) {\r\n                                        document.getElem" +
                    "entById(\"catincr\").style.display = \"inline-block\";\r\n                               " +
                    "     }\r\n                                    else {\r\n                               " +
                    "         document.getElementById(\"catincr\").style.display = \"none\";\r\n               " +
                    "                     }\r\n\r\n                                    document.getElementById(" +
                    "\"catfooter2\").style.display = \"inline-block\";\r\n                                }   " +
                    "    \r\n                                else\r\n                                {\r\n     " +
                    "                               if (aftertimemode == 1) {\r\n                            " +
                    "            document.getElementById(\"catincr\").style.display = \"none\";\r\n            " +
                    "                            document.getElementById(\"catfooter2\").style.display = \"inli" +
                    "ne-block\";\r\n                                    }\r\n                                  " +
                    "  else\r\n                                    {   document.getElementById(\"catfooter2" +
                    "\").style.display = \"none\"; }\r\n\r\n                                }\r\n                " +
                    "                pos2 = textstring.indexOf(\' \', pos1 + 1);\r\n                            " +
                    "    if (pos2 > pos1 + 1) {\r\n                                    wrapupseconds = parseI" +
                    "nt(textstring.substr(pos1 + 1, pos2 - pos1 - 1));\r\n                                  " +
                    "  if (wrapupseconds == 0) {\r\n                                        document.getElem" +
                    "entById(\"cattext2\").innerHTML = document.getElementById(\"wrcat\").innerText;//textstring." +
                    "substr(pos2 + 1);\r\n                                        globtim = -1;\r\n            " +
                    "                        }\r\n                                    else {\r\n              " +
                    "                          //  alert(\"before processing wrapuptime\");\r\n               " +
                    "                         //hulpstr = textstring.substr(pos2 + 1) + \' \' + Math.floor(w" +
                    "rapupseconds / 60).toString() + \':\';\r\n                                        hulpstr " +
                    "= document.getElementById(\"wrcat\").innerText + \' \' + Math.floor(wrapupseconds / 60)." +
                    "toString() + \':\';\r\n                                        if ((wrapupseconds % 60) <" +
                    " 10)\r\n                                        {\r\n                                       " +
                    "     hulpstr = hulpstr + \'0\';\r\n\r\n                                        }\r\n                 " +
                    "                       hulpstr = hulpstr + (wrapupseconds % 60).toString() + \' m.\';\r\n   " +
                    "                                     document.getElementById(\"cattext2\").innerHTML =" +
                    " hulpstr;\r\n                                        globtim = setTimeout(wrapupadjust" +
                    ", 3000);\r\n                                    }\r\n                                }\r\n\r\n   " +
                    "                         }\r\n                            else {\r\n                        " +
                    "        document.getElementById(\"cattext2\").innerHTML = textstring;\r\n                   " +
                    "         }\r\n                           // alert(\"after processing\");\r\n                   " +
                    "     }\r\n                        \r\n                        if (charf == \"I\") {\r\n     " +
                    "                       rowcount++;\r\n                            var tableRef = docum" +
                    "ent.getElementById(\"categorylist\").getElementsByTagName(\"tbody\")[0];\r\n                  " +
                    "          var rows = tableRef.getElementsByTagName(\"tr\").length;\r\n                     " +
                    "       var row = tableRef.insertRow(rows);\r\n                            if (rowcount %" +
                    " 2 == 1) {\r\n                                row.className = \"evencatrow\";\r\n             " +
                    "               } else {\r\n                                row.className = \"unevencatrow\";\r" +
                    "\n                            }\r\n\r\n                            var cell = row.insertCell(0);\r" +
                    "\n                            //  cell.className = \"evencatcell\";\r\n                            " +
                    "cell.innerHTML = \"<input name=\\\"categorylist\\\" id=\\\"categorylist_\" + rows.toString() + \"\\" +
                    "\" type=\\\"radio\\\" value=\\\"\" + id.toString() +  \"\\\" onclick=\\\"radioclick();\\\" /><label" +
                    " for=\\\"categorylist_\" + rows.toString() + \"\\\">\" + textstring + \"</label>\" ;\r\n\r\n  " +
                    "                      }\r\n                        if (charf == \"F\") {\r\n             " +
                    "               rowcount++;\r\n                            //document.getElementById(\"c" +
                    "atbut\").value = textstring;\r\n                            document.getElementById(\"ca" +
                    "tbut\").disabled = true;\r\n                            if (rowcount % 2 == 1) {\r\n    " +
                    "                            document.getElementById(\"catbut\").style.backgroundColor" +
                    " = \"#e6e6e6\";\r\n                            }\r\n                            else\r\n         " +
                    "                   {\r\n                                document.getElementById(\"catbu" +
                    "t\").style.backgroundColor = \"#f4f4f4\";\r\n                            }\r\n               " +
                    "         }\r\n                       \r\n                        pos1 = len  + pos3 +" +
                    " 1;\r\n                    }\r\n                   /*\r\n                    var zoom = ge" +
                    "tUrlParam(\"zoom\", \"2\");\r\n                   \r\n                    if (rowcount > 1" +
                    "1) {\r\n                        //alert(\"top is \" + document.getElementById(\"catoverlay\"" +
                    ").style.top);\r\n                        document.getElementById(\"catoverlay\").style" +
                    ".overflowY = \"auto\";\r\n                        if (zoom == \"100\") {\r\n               " +
                    "             document.getElementById(\"catoverlay\").style.width = \"521pt\";\r\n              " +
                    "          }\r\n                        else {\r\n                            document." +
                    "getElementById(\"catoverlay\").style.width = \"396pt\";\r\n                        }\r\n  " +
                    "                  \r\n                    }\r\n                    else {\r\n               " +
                    "         document.getElementById(\"catoverlay\").style.overflowY = \"none\";\r\n            " +
                    "            document.getElementById(\"catheader\").style.marginTop = \"0pt\";\r\n              " +
                    "          if (zoom == \"100\") {\r\n                            document.getElementById(\"" +
                    "catoverlay\").style.width = \"521pt\";\r\n                        }\r\n                     " +
                    "   else\r\n                        {\r\n                            document.getElemen" +
                    "tById(\"catoverlay\").style.width = \"396pt\";\r\n                        }\r\n                " +
                    "    }\r\n                    */\r\n                    // var screenrowcount = getUrlPara" +
                    "m(\"rows\", 7);\r\n                    var screenrowcount = parseInt(form1.urlrows.value" +
                    ");\r\n                  //  alert(\"screenrowcount from url parameter rows is \" + scree" +
                    "nrowcount);\r\n                    if (rowcount > screenrowcount + 4) {\r\n              " +
                    "          document.getElementById(\"catoverlayclient\").className = \"catoverlayclient" +
                    "scroll\";\r\n                        document.getElementById(\"catoverlayinter\").classN" +
                    "ame = \"catoverlayinterscroll\";\r\n                        document.getElementById(\"cato" +
                    "verlay\").className = \"catoverlayscroll\";\r\n                    \r\n                    }" +
                    "\r\n                    else\r\n                    {\r\n                        document.ge" +
                    "tElementById(\"catoverlayclient\").className = \"catoverlayclient\";\r\n                    " +
                    "    document.getElementById(\"catoverlayinter\").className = \"catoverlayinter\";\r\n         " +
                    "               document.getElementById(\"catoverlay\").className = \"catoverlay\";\r\n         " +
                    "            \r\n                    }\r\n                   \r\n                    docu" +
                    "ment.getElementById(\"catoverlay\").style.display = \"block\";\r\n                   \r\n    " +
                    "              \r\n            }\r\n            if (methodname == \"insertcategory\" && Resul" +
                    "tString.substr(0, 1) == \"0\" )\r\n            {\r\n               \r\n               \r\n " +
                    "               document.getElementById(\"catoverlay\").style.display = \"none\";\r\n      " +
                    "          __doPostBack(\"Button1\", \"\");\r\n            }\r\n            }\r\n            el" +
                    "se\r\n            {\r\n                if (methodname == \"updateaftercalltime\")\r\n  " +
                    "              {\r\n                    var wrapupseconds;\r\n                   // alert(" +
                    "\"returning info from updateaftercalltime\");\r\n                    if (ResultStrin" +
                    "g.substr(0, 1) == \"1\") {\r\n                        var hulpstr;\r\n                      " +
                    "  var hulpstr2;\r\n                        var pos1, pos2, pos3;\r\n                        " +
                    "var len;\r\n                        var wrapupseconds;\r\n                        \r\n     " +
                    "                   //alert(\"wrapadjust()\");\r\n                        hulpstr = documen" +
                    "t.getElementById(\"cattext2\").innerHTML;\r\n                        // alert (hulpstr);" +
                    "\r\n                        len = hulpstr.length;\r\n                        pos1 = hulps" +
                    "tr.lastIndexOf(\':\');\r\n                        if (pos1 >= 0) {\r\n                            " +
                    "pos2 = hulpstr.indexOf(\' \', pos1);\r\n                            pos3 = hulpstr.lastInd" +
                    "exOf(\' \', pos1);\r\n                        }\r\n                        else\r\n          " +
                    "              {\r\n                            pos2 = len;\r\n                           " +
                    " pos3 = len;\r\n\r\n                        }\r\n                           \r\n                    " +
                    "        wrapupseconds = parseInt(ResultString.substr(2));\r\n                        i" +
                    "f (globtim >= 0) {\r\n                            clearTimeout(globtim);\r\n               " +
                    "             globtim = -1;\r\n                        }\r\n                        if (wr" +
                    "apupseconds <= 0) {\r\n                            document.getElementById(\"cattext2\")" +
                    ".innerHTML = hulpstr.substr(0, pos3);\r\n                          \r\n            " +
                    "            }\r\n                            else {\r\n                               \r\n  " +
                    "                              hulpstr2 = hulpstr.substr(0, pos3) + \' \' + Math.floor(wr" +
                    "apupseconds / 60).toString() + \':\';\r\n                                if ((wrapupsec" +
                    "onds % 60) < 10) {\r\n                                    hulpstr2 = hulpstr2 + \'0\';" +
                    "\r\n\r\n                                }\r\n                                hulpstr2 = hul" +
                    "pstr2 + (wrapupseconds % 60).toString() + \' m.\';\r\n                                d" +
                    "ocument.getElementById(\"cattext2\").innerHTML = hulpstr2;\r\n                           " +
                    "     globtim = setTimeout(wrapupadjust, 3000);\r\n                                if " +
                    "(globtimcat >= 0) {\r\n                                    clearTimeout(globtimcat);\r\n  " +
                    "                                  globtimcat = setTimeout(bdefcat, wrapupseconds * 1" +
                    "000);\r\n                                }\r\n                            }\r\n               " +
                    "        \r\n                    }\r\n                    \r\n\r\n                }\r\n           " +
                    " } \r\n        }\r\n        function bdefcat()\r\n        {\r\n           // alert(\"Bo" +
                    "oking default category: \" + document.getElementById(\"defcat\").innerHTML);\r\n          " +
                    "  PageMethods.insertcategory(parseInt(document.getElementById(\"agrecid\").innerHTML), p" +
                    "arseInt(document.getElementById(\"defcat\").innerHTML), form1.HiddenField0D.value, onSuc" +
                    "cess, onFailure);\r\n            globtimcat = -1;\r\n        }\r\n        function wrapup" +
                    "adjust()\r\n        {\r\n            var hulpstr;\r\n            var hulpstr2;\r\n            " +
                    "var pos1, pos2, pos3;\r\n            var len;\r\n            var wrapupseconds;\r\n        " +
                    "    globtim = -1;\r\n            //alert(\"wrapadjust()\");\r\n            hulpstr = docum" +
                    "ent.getElementById(\"cattext2\").innerHTML;\r\n           // alert (hulpstr);\r\n          " +
                    "  len = hulpstr.length;\r\n            pos1 = hulpstr.lastIndexOf(\':\');\r\n            if " +
                    "(pos1 >= 0)\r\n            {\r\n                pos2 = hulpstr.indexOf(\' \', pos1);\r\n         " +
                    "       pos3 = hulpstr.lastIndexOf(\' \', pos1);\r\n               // alert(\"wrapadjust() 1" +
                    "\");\r\n                if (pos2 >= 0 && pos3 >= 0)\r\n                {\r\n               " +
                    "  //   alert(\"X\" + hulpstr.substr(pos3 + 1, pos1 - pos3 - 1) + \"X\");\r\n                 " +
                    "//   alert(\"Y\" + hulpstr.substr(pos1 + 1, pos2 - pos1 - 1) + \"Y\");\r\n                   " +
                    " wrapupseconds = parseInt(hulpstr.substr(pos3 + 1, pos1 - pos3 - 1)) * 60 + parseInt(hu" +
                    "lpstr.substr(pos1 + 1, pos2 - pos1 - 1));\r\n\r\n                }\r\n              //  aler" +
                    "t(\"wrapadjust()2\");\r\n\r\n                wrapupseconds -= 3;\r\n                if (wrapupsec" +
                    "onds <= 0)\r\n                {\r\n                    document.getElementById(\"cattext2" +
                    "\").innerHTML = hulpstr.substr(0, pos3) + \"   \";\r\n                   // alert(\"wrapadju" +
                    "st()3\");\r\n                }\r\n                else\r\n                   \r\n             " +
                    "   {\r\n                  //  alert(\"wrapadjust() 4\");\r\n                    hulpstr2 = h" +
                    "ulpstr.substr(0, pos3) + \' \' + Math.floor(wrapupseconds / 60).toString() + \':\';\r\n     " +
                    "               if ((wrapupseconds % 60) < 10) {\r\n                        hulpstr2 = h" +
                    "ulpstr2 + \'0\';\r\n\r\n                    }\r\n                    hulpstr2 = hulpstr2 + (wr" +
                    "apupseconds % 60).toString() + \' m.\';\r\n                    document.getElementById(\"c" +
                    "attext2\").innerHTML = hulpstr2;\r\n                    globtim = setTimeout(wrapupadjust," +
                    " 3000);\r\n                }\r\n            }\r\n           \r\n\r\n        }\r\n        funct" +
                    "ion getUrlParam(parameter, defaultvalue) {\r\n            var urlparameter = defaultv" +
                    "alue;\r\n            if (window.location.href.indexOf(parameter) > -1) {\r\n              " +
                    " \r\n                urlparameter = getUrlVars()[parameter];\r\n               \r\n       " +
                    "     }\r\n            \r\n            return urlparameter;\r\n        }\r\n        function " +
                    "getUrlVars() {\r\n            var vars = {};\r\n            var parts = window.location" +
                    ".href.replace(/[?&]+([^=&]+)=([^&]*)/gi, function (m, key, value) {\r\n                " +
                    "vars[key] = value;\r\n            });\r\n            return vars;\r\n        }\r\n\r\n        f" +
                    "unction checkcatstartup()\r\n        {\r\n            //alert(\"checkcatstartup\");\r\n    " +
                    "        PageMethods.checkcategory(form1.HiddenField0D.value, onSuccess, onFailure);\r\n  " +
                    "      }\r\n" +
                    "        // the categories question of the server's startup script (checkcategory's answer)\r\n        function createcatpopup(ResultString) {\r\n            onSuccess(ResultString, null, \"checkcategory\");\r\n        }\r\n" +
                    "        function radioclick() {\r\n            document.getElementById(\"cat" +
                    "but\").disabled = false;\r\n            //document.getElementById(\"catbut\").style.bac" +
                    "kgroundColor = \"#85c453\";\r\n            if (document.getElementById(\"cssStyle\").href" +
                    ".indexOf(\"Sw14\") < 0) {\r\n\r\n                document.getElementById(\"catbut\").style.b" +
                    "ackgroundColor = \"#85c453\";\r\n\r\n            }\r\n            else {\r\n                do" +
                    "cument.getElementById(\"catbut\").style.backgroundColor = \"#4bdd6b\";\r\n\r\n            }\r\n  " +
                    "      }\r\n        function catclick()\r\n        {\r\n            //alert(\"calclick :\"" +
                    " + document.getElementById(\"agrecid\").innerHTML);\r\n            var selectedvalue = -" +
                    "1;\r\n            var tableRefdel = document.getElementById(\"categorylist\").getElementsB" +
                    "yTagName(\"tbody\")[0];\r\n            var rows = tableRefdel.getElementsByTagName(\"tr" +
                    "\").length;\r\n            var teller;\r\n            \r\n            if (rows > 0) {\r\n    " +
                    "            for (teller = rows - 1; teller >= 0; teller--) {\r\n                    if (" +
                    "document.getElementById(\"categorylist_\" + teller).checked == true)\r\n                  " +
                    "  {\r\n                        selectedvalue = document.getElementById(\"categorylist_\" +" +
                    " teller).value;\r\n                        break;\r\n                    }\r\n            " +
                    "    }\r\n            }\r\n            if (selectedvalue == -1)\r\n            {\r\n           " +
                    "     alert(\"Please choose a category\");\r\n\r\n            }\r\n            else\r\n            " +
                    "{\r\n                if (globtimcat >= 0)\r\n                {\r\n                    clear" +
                    "Timeout(globtimcat);\r\n                    globtimcat = -1;\r\n                }\r\n        " +
                    "        \r\n                PageMethods.insertcategory(parseInt(document.getElementById" +
                    "(\"agrecid\").innerHTML), parseInt(selectedvalue),form1.HiddenField0D.value, onSuccess, onFa" +
                    "ilure);\r\n                if (globtim >= 0)\r\n                {\r\n                    cl" +
                    "earTimeout(globtim);\r\n                    globtim = -1;\r\n                }\r\n           " +
                    " }\r\n            \r\n         //   alert(\"ending calclick :\" + document.getElementById(\"" +
                    "agrecid\").innerHTML);\r\n\r\n        }\r\n    \r\n        function autoa(pp) {\r\n\r\n         " +
                    " \r\n            client.swyxcallidautoanswer = pp;\r\n        }\r\n        function updat" +
                    "e_wraptime(wrapmode) {\r\n\r\n            \r\n          \r\n           \r\n            if (wr" +
                    "apmode < 10) {\r\n                PageMethods.updateaftercalltime(wrapmode, form1.Hidd" +
                    "enField0D.value, false, onSuccess, onFailure);\r\n                return true;\r\n       " +
                    "     }\r\n            else {\r\n                PageMethods.updateaftercalltime(wrapmode" +
                    " % 10, form1.HiddenField0D.value, true, onSuccess, onFailure);\r\n                retu" +
                    "rn false;\r\n            }\r\n\r\n        }\r\n\r\n        function func(wanfun) {\r\n\r\n     " +
                    "       if (wanfun == 1)\r\n            {\r\n                form1.HiddenFieldfunction.v" +
                    "alue = \"1\";\r\n            }\r\n            if (wanfun == 2) {\r\n                form1.Hid" +
                    "denFieldfunction.value = \"2\";\r\n            }\r\n \r\n            if (wanfun == 3) {\r" +
                    "\n                form1.HiddenFieldfunction.value = \"3\";\r\n            }\r\n            " +
                    "if (wanfun == 4) {\r\n                form1.HiddenFieldfunction.value = \"4\";\r\n        " +
                    "    }\r\n            if (wanfun == 5) {\r\n                form1.HiddenFieldfunction.value" +
                    " = \"5\";\r\n            }\r\n            if (wanfun == 8) {\r\n                form1.HiddenFi" +
                    "eldfunction.value = \"8\";\r\n            }\r\n            if (wanfun == 9) {\r\n         " +
                    "       form1.HiddenFieldfunction.value = \"9\";\r\n            }\r\n            if (wanfun " +
                    "== 10) {\r\n                form1.HiddenFieldfunction.value = \"10\";\r\n            }\r\n     " +
                    "       if (wanfun == 11) {\r\n                form1.HiddenFieldfunction.value = \"11\";\r\n  " +
                    "      }\r\n            if (wanfun == 0) {\r\n                form1.HiddenFieldfunction.valu" +
                    "e = \"0\";\r\n            }\r\n            if (wanfun < 1000) {\r\n                form1.whee" +
                    "lsum.value = \"\";\r\n            }\r\n            else\r\n            {\r\n                " +
                    "\r\n                form1.HiddenFieldfunction.value = String(Number(form1.HiddenField" +
                    "function.value) + Number(wanfun));\r\n            }\r\n            \r\n            form1.Vo" +
                    "orkeurchoice.value = \"\";\r\n        }\r\n\r\n        function scrollfunc(wanfun) {\r\n\r\n    " +
                    "        if (wanfun == 1)\r\n            {\r\n                form1.wheel.value = \"1\";\r\n" +
                    "            }\r\n            if (wanfun == 2) {\r\n                form1.wheel.value = \"2" +
                    "\";\r\n            }\r\n \r\n            if (wanfun == 0) {\r\n                form1.wheel." +
                    "value = \"0\";\r\n            }\r\n            \r\n        }\r\n\r\n        function subfunc(wa" +
                    "nfun,campaignid,curresult) {\r\n            form1.subfuncinfo.value = String(campaignid" +
                    ");\r\n            if (wanfun == 1)\r\n            {\r\n                form1.HiddenFieldfunct" +
                    "ion.value = \"1\";\r\n            }\r\n            if (wanfun == 2) {\r\n                form1.H" +
                    "iddenFieldfunction.value = \"2\";\r\n            }\r\n \r\n            if (wanfun == 3) {\r" +
                    "\n                form1.HiddenFieldfunction.value = \"3\";\r\n            }\r\n            " +
                    "if (wanfun == 4) {\r\n                form1.HiddenFieldfunction.value = \"4\";\r\n        " +
                    "    }\r\n            if (wanfun == 5) {\r\n                form1.HiddenFieldfunction.value" +
                    " = \"5\";\r\n            }\r\n            if (wanfun == 0) {\r\n                form1.HiddenFi" +
                    "eldfunction.value = \"0\";\r\n            }\r\n            if (wanfun < 1000) {\r\n        " +
                    "        form1.wheelsum.value = \"\";\r\n            }\r\n            else\r\n            {" +
                    "\r\n              \r\n                form1.HiddenFieldfunction.value = String(Number(fo" +
                    "rm1.HiddenFieldfunction.value) + Number(wanfun));\r\n            }\r\n         \r\n        " +
                    "}\r\n    /*\r\n        form1.HiddenField0A.value = client.swyxusername;\r\n        for" +
                    "m1.HiddenField0B.value = client.swyxservername;\r\n        form1.HiddenField0C.value =" +
                    " client.checksum;\r\n        if (window.location.toString().indexOf(\"dashboard\") < 0) {" +
                    "\r\n            client.catch_swyx_events();\r\n        }\r\n     */\r\n  \r\n        if (docu" +
                    "ment.addEventListener) {\r\n            document.addEventListener(\"wheel\", myFunction);" +
                    "\r\n        }\r\n        else {\r\n            document.attachEvent(\"onmousewheel\", myFunc" +
                    "tion);\r\n    }\r\n    function get_css() {\r\n       // PageMethods.log_to_file(\"Start si" +
                    "ze and cssfile determination\", 4);\r\n        var w_width;\r\n        var w_height;" +
                    "\r\n        w_width = 0.0;\r\n        w_height = 0.0;\r\n      \r\n\r\n       \r\n        if (windo" +
                    "w.innerHeight != undefined) {\r\n            PageMethods.log_to_file(\"Windowsize: width" +
                    ": \" + window.innerWidth.toString() + \" height: \" + window.innerHeight.toString(), 4);\r\n   " +
                    "         w_width = window.innerWidth;\r\n            w_height = window.innerHeight" +
                    ";\r\n        }\r\n        else {\r\n            \r\n            var docBody = document.bod" +
                    "y;\r\n           \r\n\r\n            if (document.documentElement.clientWidth != unde" +
                    "fined) {\r\n               \r\n                PageMethods.log_to_file(\"Windowsize: d" +
                    "ocele  : width: \" + String(document.documentElement.clientWidth) + \" heigth: \" + String" +
                    "(document.documentElement.clientHeight), 4);\r\n                w_width = document.d" +
                    "ocumentElement.clientWidth;\r\n                w_height = document.documentElement.cl" +
                    "ientHeight;\r\n            }\r\n            else {\r\n               \r\n               " +
                    " PageMethods.log_to_file(\"Windowsize: docbody  : width: \" + docBody.clientWidth.toS" +
                    "tring() + \" height: \" + docBody.clientHeigth.toString(), 4);\r\n                w_widt" +
                    "h = docBody.clientWidth;\r\n                w_height = docBody.clientHeight;\r\n\r\n      " +
                    "      }\r\n            if (docBody != undefined) {\r\n                if (docBody.clie" +
                    "ntWidth != undefined && docBody.clientHeigth != undefined) {\r\n                    Pa" +
                    "geMethods.log_to_file(\"Important:  docbody  : width: \" + docBody.clientWidth.toString()" +
                    " + \" height: \" + docBody.clientHeigth.toString(), 4);\r\n                }\r\n            " +
                    "    else {\r\n                    PageMethods.log_to_file(\"Important: docBody.clientW" +
                    "idth or  docBody.clientHeigth is undefined \", 4);\r\n                }\r\n            }" +
                    "\r\n            else {\r\n                PageMethods.log_to_file(\"Important: docBody is" +
                    " undefined \", 4);\r\n            }\r\n           \r\n        }\r\n        // PageMethods.l" +
                    "og_to_file(\"Ending size\", 4);\r\n       \r\n\r\n        var pos1;\r\n        var pos2;\r\n     " +
                    "   var cssfile;\r\n        var zoom;\r\n        \r\n        var rows;\r\n        var fact" +
                    "or;\r\n        \r\n        if (window.detectZoom.zoom().toFixed(2) != \"1.00\") {\r\n            " +
                    "var orgwidth;\r\n            var orgheight;\r\n            orgwidth = w_width;\r\n          " +
                    "  orgheight = w_height;\r\n            factor = parseFloat(window.detectZoom.zoom().to" +
                    "Fixed(2));\r\n            w_width = Math.round(orgwidth * factor);\r\n            w_heig" +
                    "ht = Math.round(orgheight * factor);\r\n            //alert(\"zoom = \" + window.detectZo" +
                    "om.zoom().toFixed(2) + \" orgwidth \" + orgwidth.toString() + \" orgheight \" + orgheight.toStrin" +
                    "g());\r\n        }\r\n        rows = getUrlParam(\"rows\", 7);\r\n       // PageMethods.l" +
                    "og_to_file(\"Rows from url: \" + rows.toString(), 4);\r\n        cssfile = \"unknown\";\r\n     " +
                    "   if ((pos1 = window.location.href.toString().indexOf(\"cssfile=\")) >= 0) {\r\n\r\n        " +
                    "    if ((pos2 = window.location.href.toString().indexOf(\"&\", pos1)) >= pos1) {\r\n      " +
                    "          cssfile = \"css\\\\\" + window.location.href.substr(pos1 + 8, pos2 - pos1 - 8);\r\n    " +
                    "        }\r\n            else {\r\n                pos2 = window.location.href.length;\r" +
                    "\n\r\n                cssfile = \"css\\\\\" + window.location.href.substr(pos1 + 8, pos2 - po" +
                    "s1 - 8);\r\n            }\r\n            document.getElementById(\"cssStyle\").href =  cssfil" +
                    "e;\r\n        }\r\n        else {\r\n            if ((a_eq(w_width, 606) && a_eq(w_height," +
                    " 372)) || (a_eq(w_width, 606) && a_eq(w_height, 237)) || (a_eq(w_width, 606) && (a_eq(w_" +
                    "height, 612) || a_eq(w_height, 610))) || (a_eq(w_width, 738) && a_eq(w_height, 373)) ||" +
                    " (a_eq(w_width, 738) && a_eq(w_height, 245)) || (a_eq(w_width, 734) && a_eq(w_height, 61" +
                    "4))\r\n                || (a_eq(w_width, 482) && a_eq(w_height, 411)) || (a_eq(w_width, 48" +
                    "0) && a_eq(w_height, 225)) || (a_eq(w_width, 480) && a_eq(w_height, 187)) || (a_eq(w_width" +
                    ", 396) && a_eq(w_height, 225)) || (a_eq(w_width, 396) && a_eq(w_height, 186))\r\n            " +
                    ") {\r\n                cssfile = \"css\\\\uservg100Sw14.css\";\r\n                    if((a_eq" +
                    "(w_width, 396) && a_eq(w_height, 225)) || (a_eq(w_width, 396) && a_eq(w_height, 186)))" +
                    "\r\n                {\r\n                    cssfile = \"css\\\\uservg100Sw14_3xwide.css\";" +
                    "\r\n                    if(a_eq(w_height, 225)) {\r\n                        rows = 8;" +
                    "\r\n                    }\r\n                    if (a_eq(w_height, 186)) {\r\n               " +
                    "         rows = 6;\r\n                    }\r\n                }\r\n               \r\n       " +
                    " if ((a_eq(w_width, 734) && a_eq(w_height, 614)) || (a_eq(w_width, 738) && a_eq(w_height," +
                    " 245)) || (a_eq(w_width, 738) && a_eq(w_height, 373))) {\r\n                    cssfile " +
                    "= \"css\\\\uservg100Sw14_Standard.css\";\r\n            if(a_eq(w_width, 738) && a_eq(w_he" +
                    "ight, 245)) {\r\n                        rows = 6;\r\n                    }\r\n              " +
                    "  }\r\n    if (a_eq(w_width, 738) && a_eq(w_height, 245)) { \r\n                    cssfi" +
                    "le = \"css\\\\uservg100Sw14_StandardDB.css\";\r\n                }\r\n                if ((a" +
                    "_eq(w_width, 606) && a_eq(w_height, 372)) || (a_eq(w_width, 606) && a_eq(w_height, 237" +
                    ")) || (a_eq(w_width, 606) && (a_eq(w_height, 612) || a_eq(w_height, 610)))) {\r\n            " +
                    "        cssfile = \"css\\\\uservg100Sw14_StandardVC.css\";\r\n                    if(a_eq(w_" +
                    "height, 372)) {\r\n                        rows = 11;\r\n                    }\r\n           " +
                    "         if (a_eq(w_height, 237)) {\r\n                        rows = 6;\r\n               " +
                    "     }\r\n                }\r\n    if (a_eq(w_width, 606) && a_eq(w_height, 237)) {\r\n              " +
                    "      cssfile = \"css\\\\uservg100Sw14_StandardVCDB.css\";\r\n                }\r\n            " +
                    "    if ((a_eq(w_width, 482) && a_eq(w_height, 411)) || (a_eq(w_width, 480) && a_eq(w_heig" +
                    "ht, 225)) || (a_eq(w_width, 480) && a_eq(w_height, 187)))\r\n                {\r\n             " +
                    "       cssfile = \"css\\\\uservg100Sw14_SD.css\";\r\n                    if(a_eq(w_width, 48" +
                    "2) && a_eq(w_height, 411)) {\r\n                        rows = 19;\r\n                    " +
                    "}\r\n\r\n                }\r\n               // var d = new Date();\r\n               // var" +
                    " dtext = d.toString();\r\n               // cssfile = cssfile + \"?v=\" + dtext;\r\n         " +
                    "       PageMethods.log_to_file(\"cssfile selected: \" + cssfile, 4);\r\n                doc" +
                    "ument.getElementById(\"cssStyle\").href = cssfile;\r\n    if (a_eq(w_width, 606) && a_eq(w" +
                    "_height, 610)) {\r\n                    document.body.style.top = \"-8px\";\r\n               " +
                    " }\r\n                \r\n            }\r\n            else {\r\n                if ((pos1 = w" +
                    "indow.location.href.toString().indexOf(\"zoom=\")) >= 0) {\r\n\r\n                    if ((pos2 " +
                    "= window.location.href.toString().indexOf(\"&\", pos1)) >= pos1) {\r\n\r\n\r\n                  " +
                    "      zoom = Number(window.location.href.substr(pos1 + 5, pos2 - pos1 - 5));\r\n       " +
                    "             }\r\n                    else {\r\n                        pos2 = window.lo" +
                    "cation.href.length;\r\n\r\n                        zoom = Number(window.location.href.subs" +
                    "tr(pos1 + 5, pos2 - pos1 - 5));\r\n                    }\r\n                }\r\n            " +
                    "    else {\r\n                    zoom = 75;\r\n                }\r\n                if (zoom == " +
                    "100) {\r\n                    cssfile = \"css\\\\uservg100.css\";\r\n                    docum" +
                    "ent.getElementById(\"cssStyle\").href = cssfile;\r\n                }\r\n                else" +
                    " {\r\n                    cssfile = \"css\\\\uservg.css\";\r\n                    document.get" +
                    "ElementById(\"cssStyle\").href = cssfile;\r\n                }\r\n\r\n\r\n            }\r\n\r\n        }" +
                    "\r\n        form1.urlrows.value = rows.toString();\r\n\r\n        if (window.location.toSt" +
                    "ring().indexOf(\"dashboard\") < 0) {\r\n            PageMethods.update_css(0, cssfile);\r\n   " +
                    "     }\r\n        else {\r\n            PageMethods.update_css(1, cssfile);\r\n        }\r\n" +
                    "       // alert(\"w_width = \" + w_width.toString() + \" w_height = \" + w_height.toString(" +
                    ") + \" detected zoom = \" + window.detectZoom.zoom().toFixed(2).toString() + \" cssfile = " +
                    "\" + cssfile);\r\n        var cururl = window.location.href;\r\n        var zoom;\r\n        " +
                    "var zoomnew;\r\n        var pos1;\r\n        var pos2;\r\n        if (cururl.toString().in" +
                    "dexOf(\"noautomaticzoom\") < 0) {\r\n\r\n            if ((pos1 = cururl.toString().indexOf(" +
                    "\"zoom=\")) >= 0) {\r\n\r\n                if ((pos2 = cururl.toString().indexOf(\"&\", pos1)) >= pos1)" +
                    " {\r\n\r\n\r\n                    zoom = Number(cururl.substr(pos1 + 5, pos2 - pos1 - 5));\r\n     " +
                    "           }\r\n                else {\r\n                    pos2 = cururl.length;\r\n\r\n   " +
                    "                 zoom = Number(cururl.substr(pos1 + 5, pos2 - pos1 - 5));\r\n            " +
                    "    }\r\n            }\r\n            else {\r\n\r\n                zoom = 75;\r\n            }\r\n  " +
                    "          if (zoom == 78) {\r\n                zoom = 76;\r\n            }\r\n            if (z" +
                    "oom == 70 && document.getElementById(\"cssStyle\").href.substr(0, 28) == \"css\\\\uservg100Sw1" +
                    "4_3xwide.css\") {\r\n                zoom = 69;\r\n            }\r\n            if (zoom == 75 && d" +
                    "ocument.getElementById(\"cssStyle\").href.substr(0, 24) == \"css\\\\uservg100Sw14_SD.css\") {" +
                    "\r\n                zoom = 70;\r\n            }\r\n            \r\n            zoomnew = zoom / win" +
                    "dow.detectZoom.zoom().toFixed(2);\r\n            if (document.getElementById(\"cssStyle\").h" +
                    "ref.substr(0, 34) == \"css\\\\uservg100Sw14_StandardVCDB.css\") {\r\n                if (zoomnew" +
                    " == 45) {\r\n                    zoomnew = 44;\r\n                }\r\n                if (zoomne" +
                    "w == 36) {\r\n                    zoomnew = 35;\r\n                }\r\n                if (zoomne" +
                    "w == 30) {\r\n                    zoomnew = 29;\r\n                }\r\n                if (zoomne" +
                    "w == 24) {\r\n                    zoomnew = 23;\r\n                }\r\n                if (zoomne" +
                    "w == 20) {\r\n                    zoomnew = 19;\r\n                }\r\n                if (zoomne" +
                    "w == 18) {\r\n                    zoomnew = 17;\r\n                }\r\n                if (zoomne" +
                    "w == 15) {\r\n                    zoomnew = 14;\r\n                }\r\n                if (zoomne" +
                    "w == 12) {\r\n                    zoomnew = 11;\r\n                }\r\n                if (zoomne" +
                    "w == 10) {\r\n                    zoomnew = 9;\r\n                }\r\n            }\r\n        " +
                    "    if (window.detectZoom.zoom().toFixed(2) == \"8.50\" && document.getElementById(\"cssStyle\"" +
                    ").href.substr(0, 28) == \"css\\\\uservg100Sw14_3xwide.css\") {\r\n                if (window.l" +
                    "ocation.toString().indexOf(\"dashboard\") < 0) {\r\n                    zoomnew = 7;\r\n    " +
                    "            }\r\n                else {\r\n                    zoomnew = 6;\r\n              " +
                    "  }\r\n\r\n            }\r\n            if (window.detectZoom.zoom().toFixed(2) == \"9.75\" && d" +
                    "ocument.getElementById(\"cssStyle\").href.substr(0, 28) == \"css\\\\uservg100Sw14_3xwide.css\")" +
                    " {\r\n                zoomnew = 6;\r\n            }\r\n            if (document.getElementById(\"c" +
                    "ssStyle\").href.substr(0, 24) == \"css\\\\uservg100Sw14_SD.css\") {\r\n\r\n                if (win" +
                    "dow.detectZoom.zoom().toFixed(2) == \"8.75\" ) {\r\n                    zoomnew = 7;\r\n      " +
                    "          }\r\n                if (window.detectZoom.zoom().toFixed(2) == \"7.00\") {\r\n    " +
                    "                zoomnew = 9;\r\n                }\r\n                if (window.detectZoom." +
                    "zoom().toFixed(2) == \"7.75\") {\r\n                    zoomnew = 8;\r\n                }\r\n   " +
                    "         }\r\n\r\n            if (document.getElementById(\"cssStyle\").href.substr(0, 32) =" +
                    "= \"css\\\\uservg100Sw14_StandardVC.css\") {\r\n\r\n                if (window.detectZoom.zoom()." +
                    "toFixed(2) == \"8.25\") {\r\n                    zoomnew = 11;\r\n                }\r\n            " +
                    "   \r\n            }\r\n\r\n            body1.style.zoom = zoomnew + \"%\";\r\n            if ("+
                    "parseFloat(window.detectZoom.zoom().toFixed(2)) >= 9) { \r\n                if (window.det" +
                    "ectZoom.zoom().toFixed(2) == \"10.00\") {\r\n                    body1.style.marginLeft" +
                    " = (1.0 + 8.0 / window.detectZoom.zoom().toFixed(2)) + \"pt\";\r\n                    body1." +
                    "style.marginTop = (1.0 + 8.0 / window.detectZoom.zoom().toFixed(2)) + \"pt\";\r\n          " +
                    "       }\r\n                else {\r\n                    body1.style.marginLeft = (1.1" +
                    " + 8.0 / window.detectZoom.zoom().toFixed(2)) + \"pt\";\r\n                    body1.style.ma" +
                    "rginTop = (1.1 + 8.0 / window.detectZoom.zoom().toFixed(2)) + \"pt\";\r\n                }\r\n " +
                    "           } \r\n            else {\r\n                body1.style.marginLeft = (1.0 + 8.0" +
                    " / window.detectZoom.zoom().toFixed(2)) + \"pt\";\r\n                body1.style.marginT" +
                    "op = (1.0 + 8.0 / window.detectZoom.zoom().toFixed(2)) + \"pt\";\r\n            }\r\n\r\n       " +
                    "    //alert(\"Zoom = \" + zoomnew.toString() + \" cssfile = \" + document.getElementById(" +
                    "\"cssStyle\").href + \" tofixed = \" + window.detectZoom.zoom().toFixed(2).toString());\r\n    " +
                    "        //alert(\"Marginleft = \" + (1.0 + 8.0 / window.detectZoom.zoom().toFixed(2)).to" +
                    "String() + \"pt\");\r\n            PageMethods.log_to_file(\"Zoom = \" + zoomnew.toString() +" +
                    " \" cssfile = \" + document.getElementById(\"cssStyle\").href + \" tofixed = \" + window.detec" +
                    "tZoom.zoom().toFixed(2).toString(), 4);\r\n            PageMethods.log_to_file(\"Marginleft" +
                    " = \" + (1.0 + 8.0 / window.detectZoom.zoom().toFixed(2)).toString() + \"pt\", 4);\r\n\r\n        " +
                    "}\r\n    }\r\n    get_css();\r\n\r\n    function a_eq(val1, val2)\r\n    {\r\n        if (val1" +
                    " >= val2 - 5 && val1 <= val2 + 5) {\r\n            return true;\r\n        }\r\n        els" +
                    "e {\r\n            return false;\r\n        }\r\n    }\r\n\r\n       /* function calculate_z" +
                    "oom() {\r\n        \r\n            var cururl = window.location.href;\r\n            var" +
                    " zoom;\r\n            var zoomnew;\r\n            var pos1;\r\n            var pos2;\r\n  " +
                    "          if (cururl.toString().indexOf(\"noautomaticzoom\") < 0)\r\n            {\r\n       " +
                    "        \r\n            if ((pos1 = cururl.toString().indexOf(\"zoom=\")) >= 0)\r\n            {" +
                    "\r\n              \r\n                if ((pos2 = cururl.toString().indexOf(\"&\", pos1))" +
                    " >= pos1)\r\n                {\r\n                   \r\n                    \r\n          " +
                    "          zoom = Number(cururl.substr(pos1 + 5, pos2 - pos1 - 5));\r\n                }" +
                    "\r\n                else\r\n                {\r\n                    pos2 = cururl.length;" +
                    "\r\n                   \r\n                    zoom = Number(cururl.substr(pos1 + 5, pos" +
                    "2 - pos1 - 5));\r\n                }\r\n            }\r\n            else\r\n            {\r\n  " +
                    "             \r\n                zoom = 75;\r\n            }\r\n            if (zoom == 7" +
                    "8)\r\n            {\r\n                zoom = 76;\r\n                }\r\n             if (zoom" +
                    " == 70 && document.getElementById(\"cssStyle\").href.substr(0, 28) == \"css\\\\uservg100Sw14_3x" +
                    "wide.css\") {\r\n                    zoom = 69;\r\n                }\r\n            if (zoom ==" +
                    " 75 && document.getElementById(\"cssStyle\").href.substr(0, 24) == \"css\\\\uservg100Sw14_SD.cs" +
                    "s\")\r\n            {\r\n                zoom = 70;\r\n            }\r\n            zoomnew = zoo" +
                    "m / window.detectZoom.zoom().toFixed(2);\r\n          \r\n                body1.style.zoom =" +
                    " zoomnew + \"%\";\r\n               // alert(\"Zoom = \" + zoomnew.toString() + \" cssfile = \" + d" +
                    "ocument.getElementById(\"cssStyle\").href + \" tofixed = \" + window.detectZoom.zoom().toFixed(" +
                    "2).toString());\r\n            }\r\n           \r\n        }*/\r\n    window.onresize = fu" +
                    "nction () {\r\n        get_css();\r\n          //  calculate_zoom();\r\n        }\r\n    //c" +
                    "alculate_zoom();\r\n   \r\n\r\n\r\n   \r\n\r\n\r\n        var secdelay = 15;\r\n        var secstrin" +
                    "g;\r\n        if (window.location.toString().indexOf(\"dashboard\") < 0) {\r\n          \r\n   " +
                    "         var elem = document.getElementById(\"client\");\r\n            \r\n            if " +
                    "(elem.addEventListener) {\r\n                elem.addEventListener(\"fireswyxevent\", onf" +
                    "ireswyxevent);\r\n                \r\n            }\r\n            else {\r\n                elem" +
                    ".attachEvent(\"fireswyxevent\", onfireswyxevent);\r\n            }\r\n            if (window." +
                    "location.toString().indexOf(\"ctimode\") >= 0) {\r\n                secstring = window.lo" +
                    "cation.search.split(\'ctimode=\')[1] ? location.search.split(\'ctimode=\')[1].split(\'&\')[0] : \'15\';\r\n      " +
                    "          secdelay = Number(secstring);\r\n               \r\n              \r\n        " +
                    "        setTimeout(function () {\r\n                    checkbusy(secdelay);\r\n           " +
                    "     }, secdelay * 1000);\r\n               \r\n            }\r\n           \r\n        }" +
                    "\r\n       \r\n        form1.HiddenField0A.value = client.swyxusername;\r\n        form1.Hi" +
                    "ddenField0B.value = client.swyxservername;\r\n        form1.HiddenField0C.value = clie" +
                    "nt.checksum;\r\n        if (window.location.toString().indexOf(\"dashboard\") < 0) {\r\n    " +
                    "        client.catch_swyx_events();\r\n        }\r\n        form1.ocxversion.value = \"100" +
                    "0\";\r\n        form1.ocxversion.value = client.ocxversion.toString();\r\n        setTimeo" +
                    "ut(\"client.checkrichpresence()\", 1500);\r\n        setTimeout(\"client.checkrichpresence(" +
                    ")\", 5000);\r\n</script>\r\n\r\n  \r\n");
            // Traced like the other literals; the script text itself is not affected.
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        7698,
                        51564,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the body element with ID "body1". get_css sets its style.zoom and margins through
        /// that id. Its children, in order, are whitespace, form1 and the script literal. The
        /// script must stay after the form, because its top-level code reads and writes form1
        /// inputs while the page is still loading.
        /// </summary>
        [DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlbody1() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A generic control with the "body" tag, so server code can change the body's
            // attributes through the body1 field.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("body");
            // Stored before its children are built.
            this.body1 = @__ctrl;
            @__ctrl.ID = "body1";
            LiteralControl @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control8();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlForm @__ctrl3;
            // The form is built with all four update panels before the script literal is appended.
            @__ctrl3 = this.@__BuildControlform1();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            LiteralControl @__ctrl5;
            // Appended last, so the script renders after the closing form tag.
            @__ctrl5 = this.@__BuildControl__control78();
            ((IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        367,
                        58902,
                        false});
            return @__ctrl;
        }
        
        /// <summary>
        /// Closing html tag, rendered last.
        /// </summary>
        [DebuggerNonUserCode()]
        private LiteralControl @__BuildControl__control79() {
            LiteralControl @__ctrl;
            @__ctrl = new LiteralControl(@"
</html>

");
            this.__PageInspector_SetTraceData(new object[] {
                        @__ctrl,
                        null,
                        59269,
                        13,
                        true});
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the page's top-level children in render order: doctype, head, line break, body
        /// and closing html. InitializeCulture runs first, so culture settings are in place before
        /// any control is created.
        /// </summary>
        [DebuggerNonUserCode()]
        private void @__BuildControlTree(uservg_aspx @__ctrl) {
            // Runs before any builder, so anything created below already sees the request's
            // culture.
            this.InitializeCulture();
            LiteralControl @__ctrl1;
            // Each AddParsedSubObject appends to the page's child list, so the call order is the
            // render order.
            @__ctrl1 = this.@__BuildControl__control2();
            @__ctrl.AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl2;
            // Building the head also builds the title and both links.
            @__ctrl2 = this.@__BuildControl__control3();
            @__ctrl.AddParsedSubObject(@__ctrl2);
            LiteralControl @__ctrl4;
            @__ctrl4 = this.@__BuildControl__control7();
            @__ctrl.AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            // Building the body builds form1, all four update panel objects and the script
            // literal. The panels' template contents are created later.
            @__ctrl5 = this.@__BuildControlbody1();
            @__ctrl.AddParsedSubObject(@__ctrl5);
            LiteralControl @__ctrl7;
            // Closing literal added last.
            @__ctrl7 = this.@__BuildControl__control79();
            @__ctrl.AddParsedSubObject(@__ctrl7);
        }
        
        /// <summary>
        /// The framework calls this before the page lifecycle starts. The base initialization runs
        /// first, then the whole tree is built, then the shared dependency list is registered on
        /// this instance, then the request validation mode is set.
        /// </summary>
        [DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Must run before the tree is built, so the base page is set up before controls are
            // added to it.
            base.FrameworkInitialize();
            // The page passes itself as the root that the top-level children are added to.
            this.@__BuildControlTree(this);
            // Uses the static list prepared by the first constructor, so every instance registers
            // the same dependency on uservg.aspx.
            base.AddWrappedFileDependencies(ASP.uservg_aspx.@__fileDependencies);
            this.ValidateRequestMode = System.Web.UI.ValidateRequestMode.Disabled;
        }
        
        /// <summary>
        /// Returns a fixed constant, so every instance of this page type reports the same value.
        /// </summary>
        [DebuggerNonUserCode()]
        public override int GetTypeHashCode() {
            return 1771628196;
        }
        
        /// <summary>
        /// Adds no behavior: the request goes straight to the base page's processing. That
        /// processing runs FrameworkInitialize and the lifecycle.
        /// </summary>
        [DebuggerNonUserCode()]
        public override void ProcessRequest(HttpContext context) {
            base.ProcessRequest(context);
        }
        
        /// <summary>
        /// Resolved once, when the type is initialized, before the first constructor or builder
        /// runs. It is null when the helper type or its method can't be found, which turns every
        /// __PageInspector_SetTraceData call into a no-op.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_SetTraceDataMethod = __PageInspector_LoadHelper("SetTraceData");
    }
}
