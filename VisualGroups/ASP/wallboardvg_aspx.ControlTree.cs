/*
 * Builds the server-side control tree for the wallboard page at ~/wallboardvg.aspx and hooks it
 * into the page life cycle. FrameworkInitialize calls __BuildControlTree, which attaches five
 * top-level children in markup order: the opening literal, the head, the body-opening literal, the
 * form and the closing literal. Each builder creates one control, fills in its children by calling
 * further builders, and returns it so the caller can attach it with AddParsedSubObject. The form
 * holds a ScriptManager and an UpdatePanel. That panel's template carries the wallboard markup and
 * a five-second Timer, and it is built only when the panel instantiates the template. Named
 * controls are stored into page fields as they are built, and each builder reports its control to
 * an optional tracing method resolved once into a static field.
 */
namespace ASP {
    
    
    /// <summary>
    /// _wallboardvg_aspx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class wallboardvg_aspx : global::wallboardvg, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        /// <summary>
        /// Starts false and is set to true by the first constructor call, so the dependency list is
        /// computed once per AppDomain and reused by every later instance of the page.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Handed to SetStringResourcePointer with offset 0 at the start of each
        /// FrameworkInitialize call.
        /// </summary>
        private static object @__stringResource;
        
        /// <summary>
        /// Wrapped dependency on the page's own .aspx file. The first constructor call fills it,
        /// and FrameworkInitialize adds it to each instance. It is shared through this static, so
        /// all instances carry the same dependency object.
        /// </summary>
        private static object @__fileDependencies;
        
        /// <summary>
        /// Runs for every request instance. It always sets the app-relative path, but it builds the
        /// static dependency list only while __initialized is still false.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public wallboardvg_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/wallboardvg.aspx";
            // The flag check is what keeps GetWrappedFileDependencies from running on each
            // construction. Once the flag is true, later instances skip straight past this block
            // and rely on the stored result.
            if ((ASP.wallboardvg_aspx.@__initialized == false)) {
                // One entry only: the page depends on its own markup file, so a change to
                // ~/wallboardvg.aspx is what the dependency tracks.
                dependencies = new string[1];
                dependencies[0] = "~/wallboardvg.aspx";
                ASP.wallboardvg_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                ASP.wallboardvg_aspx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Looks up a public method on a tracing helper type by assembly-qualified name.
        /// Type.GetType is called with throwOnError false and ignoreCase false, so if the assembly
        /// or type cannot be found it returns null instead of throwing. In that case this method
        /// also returns null. GetMethod likewise returns null when the type has no public method of
        /// that name.
        /// </summary>
        private static System.Reflection.MethodInfo __PageInspector_LoadHelper(string helperName) {
            System.Type helper = System.Type.GetType("Microsoft.WebTools.BrowserLink.Runtime.WebForms.TraceHelpers, Microsoft.WebTools.BrowserLink.Tracing, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", false, false);
            // A null helper type means tracing is unavailable, and the null result later turns
            // every SetTraceData call into a no-op.
            if ((helper != null)) {
                return helper.GetMethod(helperName);
            }
            return null;
        }
        
        /// <summary>
        /// Forwards one control's trace values to the resolved helper as a static call, which is
        /// why the invoke target is null. When the helper method was not found, nothing happens, so
        /// the builders behave the same with or without the tracing assembly present.
        /// </summary>
        private void __PageInspector_SetTraceData(object[] parameters) {
            if ((__PageInspector_SetTraceDataMethod != null)) {
                __PageInspector_SetTraceDataMethod.Invoke(null, parameters);
            }
        }
        
        /// <summary>
        /// __BuildControl__control2 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control2() {
            System.Web.UI.LiteralControl @__ctrl;
            // The doctype and the opening html tag are plain text; a LiteralControl renders its
            // string exactly as given, with the escaped quotes becoming ordinary quotes.
            @__ctrl = new System.Web.UI.LiteralControl("\r\n<!DOCTYPE html>\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n");
            // Each trace call passes the control, a null, two integers and a flag. Literal
            // controls pass true as the flag, server controls false. For the five top-level
            // siblings the integer pairs chain end to end. This one is 0 and 69, and 0 + 69 = 69
            // is the head's first integer. The head's 69 + 176698 = 176767 begins the body
            // literal, whose 176767 + 14 = 176781 begins the form.
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    0,
                    69,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control5 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control5() {
            System.Web.UI.LiteralControl @__ctrl;
            // Title text that __BuildControl__control4 attaches as the only child of the
            // HtmlTitle, so it renders between the title tags.
            @__ctrl = new System.Web.UI.LiteralControl("Swyx VisualGroups Wallboard");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    102,
                    27,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control4 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control4() {
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            // When the runtime has an object activator registered, the control is obtained from
            // it, which lets a dependency-injection container supply the instance; otherwise it is
            // created with new. The result is cast without a null check, so the activator must
            // return an instance of the requested type or the member accesses that follow will
            // throw. The same pattern recurs for the links, ScriptManager, Timer, UpdatePanel and
            // form.
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlTitle)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlTitle))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
            }
            global::System.Web.UI.LiteralControl @__ctrl1;
            // The literal is attached through IParserAccessor, the same route the page uses for
            // children read from markup, which makes it a child control of the title.
            @__ctrl1 = this.__BuildControl__control5();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(95)),
                    ((int)(42)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlcssStyle1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlLink __BuildControlcssStyle1() {
            // Same activator-or-new creation as the title; the HtmlLink ends up as a child of the
            // head.
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlLink)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlLink))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            }
            // Stored in the page field first, then given its ID; the ID is what FindControl
            // lookups and the rendered id attribute rely on.
            this.@cssStyle1 = @__ctrl;
            @__ctrl.ID = "cssStyle1";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("rel", "stylesheet");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text/css");
            // The C# escape yields one backslash in the href, so the link points at the relative
            // path css, backslash, StandardWallboardStyle.CSS.
            @__ctrl.Href = "css\\StandardWallboardStyle.CSS";
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(175)),
                    ((int)(118)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlLink1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlLink __BuildControlLink1() {
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlLink)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlLink))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            }
            // Built the same way as cssStyle1, with its own page field and ID but the same rel,
            // type and href, so the head renders another link tag to the same stylesheet.
            this.@Link1 = @__ctrl;
            @__ctrl.ID = "Link1";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("rel", "stylesheet");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text/css");
            @__ctrl.Href = "css\\StandardWallboardStyle.CSS";
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(303)),
                    ((int)(114)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlLink2 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlLink __BuildControlLink2() {
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlLink)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlLink))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            }
            // A third link control with the same href as the other two; each of the three has a
            // separate field, so code-behind can change one without touching the others.
            this.@Link2 = @__ctrl;
            @__ctrl.ID = "Link2";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("rel", "stylesheet");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text/css");
            @__ctrl.Href = "css\\StandardWallboardStyle.CSS";
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(427)),
                    ((int)(114)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control6 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control6() {
            System.Web.UI.LiteralControl @__ctrl;
            // Fixed meta tags for a UTF-8 charset and a device-width viewport. The head builder
            // adds them after the title and the three stylesheet links.
            @__ctrl = new System.Web.UI.LiteralControl("\r\n    <meta charset=\"utf-8\" />\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1\" />\r\n    ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    541,
                    113,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control3 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            // HtmlHead is constructed with its tag name and, unlike the title and links, is
            // created directly rather than through the object activator.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl1;
            // Children are appended in markup order: title, cssStyle1, Link1, Link2, the meta
            // literal and then the literal from __BuildControl__control7. Reordering these calls
            // reorders the tags inside the rendered head.
            @__ctrl1 = this.__BuildControl__control4();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl2;
            @__ctrl2 = this.__BuildControlcssStyle1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl3;
            @__ctrl3 = this.__BuildControlLink1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl4;
            @__ctrl4 = this.__BuildControlLink2();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.__BuildControl__control6();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.LiteralControl @__ctrl6;
            @__ctrl6 = this.__BuildControl__control7();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
            // Its integer pair 69 and 176698 ends at 176767, the first integer of the body-opening
            // literal, so the head's span covers every child span such as the title's 95 + 42 =
            // 137.
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(69)),
                    ((int)(176698)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control8 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control8() {
            System.Web.UI.LiteralControl @__ctrl;
            // Closes the head region and opens the body tag; the form is attached right after this
            // as the page's next child.
            @__ctrl = new System.Web.UI.LiteralControl("\r\n<body>\r\n    ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    176767,
                    14,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control9 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control9() {
            System.Web.UI.LiteralControl @__ctrl;
            // Line break and indentation from the markup, rendered as is before the ScriptManager.
            @__ctrl = new System.Web.UI.LiteralControl("\r\n        ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    176813,
                    10,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlScriptManager1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.ScriptManager __BuildControlScriptManager1() {
            // The ScriptManager is created like the other activator-resolved controls and stored
            // in ScriptManager1 before its ID and options are set.
            global::System.Web.UI.ScriptManager @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.ScriptManager)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.ScriptManager))));
            }
            else {
                @__ctrl = new global::System.Web.UI.ScriptManager();
            }
            this.@ScriptManager1 = @__ctrl;
            @__ctrl.ID = "ScriptManager1";
            // With EnablePageMethods on, the ScriptManager emits a client-side PageMethods proxy.
            // That proxy lets browser script call public static page methods marked with the
            // WebMethod attribute without a full postback.
            @__ctrl.EnablePageMethods = true;
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(176823)),
                    ((int)(86)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control10 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control10() {
            System.Web.UI.LiteralControl @__ctrl;
            // Whitespace literal between the ScriptManager and the UpdatePanel inside the form.
            @__ctrl = new System.Web.UI.LiteralControl("\r\n        ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    176909,
                    10,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control12 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control12() {
            System.Web.UI.LiteralControl @__ctrl;
            @__ctrl = new System.Web.UI.LiteralControl("\r\n            ");
            // This literal is created by the UpdatePanel's content template, so it is tied to the
            // page through TemplateControl. The other direct children of that template get the
            // same treatment.
            @__ctrl.TemplateControl = this;
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    177433,
                    14,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control13 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control13() {
            System.Web.UI.LiteralControl @__ctrl;
            // Header strip with title, date and time paragraphs that contain no text in this
            // markup and are told apart only by their ids and classes.
            @__ctrl = new System.Web.UI.LiteralControl(@"
            <div class=""PageHeader"" id=""PageHeader"">
                <p class=""WallboardTitle"" id=""WallboardTitle""></p>
                <p class=""floatright"" id=""dateValue""></p>
                <p class=""floatright"" id=""timeValue""></p>
            </div>
            ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    177493,
                    310,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control14 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control14() {
            System.Web.UI.LiteralControl @__ctrl;
            // Two rows of KPI boxes. Each box pairs a label paragraph with a value paragraph whose
            // id ends in Value, and some boxes carry an id ending in Color. The string is fixed,
            // so each build of the page renders the same starting values (0, 100% and zero minutes
            // and seconds).
            @__ctrl = new System.Web.UI.LiteralControl(@"
                <div class=""row"">
                    <div class=""box"">
                        <p><img class=""kpi_icon"" id=""imageclock"" src=""wallboardimages/clock_grey.svg""/></p>
                        <p id=""longestwaitingLabel"">longest waiting</p>
                        <p id=""longestwaitingValue"">00<sup>m</sup>00<sup>s</sup></p>
                    </div>
                    <div class=""box"" id=""servicelevelColor"">
                        <p><img class=""kpi_icon"" id=""imageservicelevel"" src=""wallboardimages/graph_grey.svg""/></p>
                        <p id=""servicelevelLabel"">service level</p>
                        <p id=""servicelevelValue"">100%</p>
                    </div>
                    <div class=""box"" id=""waitingtimeColor"">
                        <p><img class=""kpi_icon"" id=""imageaverage1"" src=""wallboardimages/clock_grey.svg""/></p>
                        <p id=""waitingtimeLabel"">waiting time</p>
                        <p id=""waitingtimeValue"">00<sup>m</sup>00<sup>s</sup></p>
                        <p id=""waitingtimepValue""></p>
                    </div>
                    <div class=""box"" id=""waitingColor"">
                        <p><img class=""kpi_icon"" id=""imagewaiting"" src=""wallboardimages/waiting_grey.svg""/></p>
                        <p id=""waitingLabel"">waiting</p>
                        <p id=""waitingValue"">0</p>
                    </div>
                </div>
                <div class=""row"">
                    <div class=""box"">
                        <p><img class=""kpi_icon"" id=""imagebusy"" src=""wallboardimages/phone_missed_grey.svg""/></p>
                        <p id=""busyLabel"">busy</p>
                        <p id=""busyValue"">0</p>
                    </div>
                    <div class=""box"">
                        <p><img class=""kpi_icon"" id=""imageaverage2"" src=""wallboardimages/clock_grey.svg""/></p>
                        <p id=""talktimeLabel"">speaking time</p>
                        <p id=""talktimeValue"">00<sup>m</sup>00<sup>s</sup></p>
                        <p id=""talktimepValue""></p>
                    </div>
                    <div class=""box"">
                        <p id=""missedLabel"">missed</p>
                        <p id=""missedValue"">0</p>
                    </div>
                    <div class=""box"">
                        <p id=""answeredLabel"">answered</p>
                        <p id=""answeredValue"">0</p>
                    </div>
                    <div class=""box"">
                        <p id=""totalcallLabel"">total calls</p>
                        <p id=""totalcallValue"">0</p>
                    </div>
                    <div class=""box"">
                        <p><img class=""kpi_icon"" id=""imagephone"" src=""wallboardimages/phone_green.svg""/></p>
                        <p id=""availableLabel"">available</p>
                        <p id=""availableValue"">0</p>
                    </div>
                </div>
            ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    177866,
                    3940,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlWallboardcontent0 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWallboardcontent0() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A server-side div rather than plain markup, so it is reachable through the
            // Wallboardcontent0 field. It is created with new and its only child is the KPI
            // literal.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.@Wallboardcontent0 = @__ctrl;
            // The ID is set after the field assignment; the inline height of 100% is written as a
            // raw attribute through IAttributeAccessor, so it renders unchanged.
            @__ctrl.ID = "Wallboardcontent0";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "height:100%;");
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.__BuildControl__control14();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            // Pair 177803 and 4010 ends at 181813, which is exactly where the whitespace literal
            // that follows this div in Wallboardcontent begins.
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(177803)),
                    ((int)(4010)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control15 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control15() {
            System.Web.UI.LiteralControl @__ctrl;
            @__ctrl = new System.Web.UI.LiteralControl("\r\n            ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    181813,
                    14,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control16 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control16() {
            System.Web.UI.LiteralControl @__ctrl;
            // Summary layout: a header row naming seven columns, then one summary row of seven
            // cells. Each cell is a div whose id ends in Color and wraps a value paragraph. Below
            // those rows is an empty animacontainer div inside whitefill. Column count and order
            // must match between the header row and the summary row for the values to line up
            // under their labels.
            @__ctrl = new System.Web.UI.LiteralControl(@"
                <div class=""row"" id=""SummaryHeaderBlock"">summary</div>
                <div class=""rowoverview"">
                    <div class=""boxoverview normalbox"" id=""HeaderBlockQueues"">queues</div>
                    <div class=""boxoverview normalbox"" id=""HeaderBlockServiceLevel"">service level</div>
                    <div class=""boxoverview normalbox"" id=""HeaderBlockWaiting"">waiting</div>
                    <div class=""boxoverview normalbox"" id=""HeaderBlockWaitingTime"">waiting time</div>
                    <div class=""boxoverview normalbox"" id=""HeaderBlockSpeakingTime"">speaking time</div>
                    <div class=""boxoverview normalbox"" id=""HeaderBlockAnswered"">answered</div>
                    <div class=""boxoverview normalbox"" id=""HeaderBlockMissed"">missed</div>
                </div>
                <div class=""rowoverview"" id=""SummaryRow"">
                    <div class=""boxoverview normalbox QueueNameBox"" id=""SummaryHeaderColor""><p class=""QueueName"" id=""q"">summary</p></div>
                    <div class=""boxoverview normalbox"" id=""SummaryServiceLevelColor""><p id=""SummaryServiceLevel"">100%</p></div>
                    <div class=""boxoverview normalbox"" id=""SummaryWaitingColor""><p id=""SummaryWaiting"">0</p></div>
                    <div class=""boxoverview normalbox"" id=""SummaryWaitingTimeColor""><p id=""SummaryWaitingTime"">00<sup>m</sup>00<sup>s</sup></p></div>
                    <div class=""boxoverview normalbox"" id=""SummarySpeakingTimeColor""><p id=""SummarySpeakingtime"">00<sup>m</sup>00<sup>s</sup></p></div>
                    <div class=""boxoverview normalbox"" id=""SummaryAnsweredColor""><p id=""SummaryAnswered"">0</p></div>
                    <div class=""boxoverview normalbox"" id=""SummaryMissedColor""><p id=""SummaryMissed"">0</p></div>
                </div>
                <div id=""whitefill"">
                    <div id=""animacontainer""></div>
                </div>
            ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    181890,
                    22800,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlWallboardcontent1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWallboardcontent1() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Second content div, built like Wallboardcontent0 with the same 100% height but
            // wrapping the summary literal instead of the KPI rows.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.@Wallboardcontent1 = @__ctrl;
            @__ctrl.ID = "Wallboardcontent1";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "height:100%;");
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.__BuildControl__control16();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(181827)),
                    ((int)(22870)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control17 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control17() {
            System.Web.UI.LiteralControl @__ctrl;
            @__ctrl = new System.Web.UI.LiteralControl("\r\n            ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    204697,
                    14,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control18 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control18() {
            System.Web.UI.LiteralControl @__ctrl;
            // Third layout: an empty favoriteBar and an empty QueueWidgets container inside
            // MainContent. After them comes a footer row lifted to z-index 5000, with paragraphs
            // for date, time, longest waiting, waiting, service level, available and busy. The
            // numbers in the footer are fixed text in this string, and the HTML comments inside it
            // are sent to the browser along with the markup.
            @__ctrl = new System.Web.UI.LiteralControl(@"
            <!-- insert from templae ZALRAVEX -->
                            <div id=""MainContent"">
                                 <!-- start favoritebar -->
                                <div id =""favoriteBarcontainer"">
                   <div class=""favoriteBar"" id=""favoriteBar"">
                        

                    </div>   
                                    </div>
                                  <!-- end favoritebar -->
                                 <!-- start queuewidgets -->
                     <div class=""QueueWidgets"" id=""QueueWidgets"">
                        
                       
                    </div>               
                </div>
            <!-- start queuewidgets -->
            <!-- insert from templae ZALRAVEX -->
                        <!-- Statistics Footer -->
                <div class=""row"" style=""position:relative; z-index: 5000;"">
                    <div class=""v-align"">
                        <div class=""row-background"">
                            <div class=""box outerbox2"">
                                <p class=""disp-sbs2 iconmargin""><img  class=""kpi_icon"" src=""wallboardimages/clock_grey.svg""/></p>
                                <table class=""verticalTable2 table_left"">
                                    <tr>
                                        <th id=""totalcallLabel2"">
                                            <p class=""disp-sbs2 floatleft"" id=""curdateValue"">22.07.2019</p>
                                            <b><p class=""disp-sbs2 floatright"" id=""curtimeValue"">14:05</p></b>
                                        </th>
                                    </tr>
                                    <tr>
                                        <td id=""totalcallValue2"">
                                            <p class=""disp-sbs2 floatleft"" id=""longest2desc"">Longest waiting</p>
                                            <b><p class=""disp-sbs2 floatright"" id=""longest2Value"">00<sup>m</sup>08<sup>s</sup></p></b>
                                        </td>
                                    </tr>
                                </table>
                            </div>
                            <div id=""servicelevelColor2"" class=""box centerbox2"">
                                <div class=""disp-sbs2 label"">
                                    <p class=""""><img  class=""kpi_icon"" id=""waiting2img"" src=""wallboardimages/waiting_grey.svg""/></p>
                                    <p class=""disp-sbs2 valuemargin"" id=""waiting2Value"">0</p>
                                    <p class=""disp-sbs2"" id=""waiting2desc"">waiting</p>
                                </div>
                                <div class=""disp-sbs2 value large"">
                                    <p class=""""><img  class=""kpi_icon"" id=""servicelevel2img"" src=""wallboardimages/graph_grey.svg""/></p>
                                    
                                    <p class=""disp-sbs2"" id=""servicelevel2desc"">service level</p>
                                    <p class=""disp-sbs2 valuemargin"" id=""servicelevel2Value"">90%</p>
                                </div>
                            </div>
                            <div class=""box outerbox2"">
                                <table class=""verticalTable2 table_left margin_left"">
                                    <tr>
                                        <th id=""totalavai2Label"">
                                            <p class=""disp-sbs2 iconmargin_text floatleft""><img  class=""kpi_icon_text"" id=""avai2img"" src=""wallboardimages/phone_green.svg""/></p>
                                            <p class=""disp-sbs2 floatleft"" id=""avai2desc"">Available</p>
                                            <b><p class=""disp-sbs2 floatright"" id=""avai2Value"">4</p></b>
                                        </th>
                                    </tr>
                                    <tr>
                                        <td id=""totalavai2Value"">
                                            <p class=""disp-sbs2 iconmargin_text floatleft""><img  class=""kpi_icon_text"" id=""busy2img"" src=""wallboardimages/phone_missed_grey.svg""/></p>
                                            <p class=""disp-sbs2 floatleft"" id=""busy2desc"">busy</p>
                                            <b><p class=""disp-sbs2 floatright"" id=""busy2Value"">4</p></b>
                                        </td>
                                    </tr>
                                </table>
                            </div>
                        </div>
                    </div>
                </div>

                <!-- Statistics Footer end -->
            <!-- insert from templae ZALRAVEX 2 -->
        ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(204775)),
                    ((int)(4835)),
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlWallboardcontent2 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWallboardcontent2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Third content div, same shape as the other two, wrapping the queue-widget and footer
            // literal.
            this.@Wallboardcontent2 = @__ctrl;
            @__ctrl.ID = "Wallboardcontent2";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "height:100%;");
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.__BuildControl__control18();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(204711)),
                    ((int)(4905)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control19 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control19() {
            System.Web.UI.LiteralControl @__ctrl;
            // Trailing whitespace and an HTML comment that Wallboardcontent renders after its
            // third content div.
            @__ctrl = new System.Web.UI.LiteralControl("  \r\n    <!-- insert pos2 -->\r\n ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    209616,
                    31,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlWallboardcontent builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWallboardcontent() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Outer div that holds the header and the three content divs. It is rendered with
            // class unseen, set as a raw attribute, and this builder never changes that class.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.@Wallboardcontent = @__ctrl;
            // As a direct child of the UpdatePanel template it is linked to the page through
            // TemplateControl. The nested content divs are not set that way here; they are reached
            // through their own page fields.
            @__ctrl.TemplateControl = this;
            @__ctrl.ID = "Wallboardcontent";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "unseen");
            global::System.Web.UI.LiteralControl @__ctrl1;
            // Children alternate between literals and server divs in markup order: header, content
            // 0, whitespace, content 1, whitespace, content 2 and the trailing literal. Changing
            // the call order changes the rendered order.
            @__ctrl1 = this.__BuildControl__control13();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlWallboardcontent0();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.__BuildControl__control15();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlWallboardcontent1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.__BuildControl__control17();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlWallboardcontent2();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.LiteralControl @__ctrl7;
            @__ctrl7 = this.__BuildControl__control19();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl7);
            // Pair 177447 and 32206 ends at 209653, the first integer of the whitespace literal
            // that follows this div in the template.
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(177447)),
                    ((int)(32206)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control20 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control20() {
            System.Web.UI.LiteralControl @__ctrl;
            // Whitespace literal between the wallboard div and the Timer, tied to the page like
            // the other template children.
            @__ctrl = new System.Web.UI.LiteralControl("            \r\n            ");
            @__ctrl.TemplateControl = this;
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    209653,
                    26,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlTimer1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.Timer __BuildControlTimer1() {
            global::System.Web.UI.Timer @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.Timer)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.Timer))));
            }
            else {
                @__ctrl = new global::System.Web.UI.Timer();
            }
            // Stored in Timer1 and linked to the page through TemplateControl because the Timer is
            // created by the UpdatePanel's template.
            this.@Timer1 = @__ctrl;
            @__ctrl.TemplateControl = this;
            @__ctrl.ID = "Timer1";
            // Interval is in milliseconds, so 5000 means one tick every 5 seconds. A Timer inside
            // an UpdatePanel posts back asynchronously on each tick, and the panel is refreshed
            // from the response.
            @__ctrl.Interval = 5000;
            // Removing the handler before adding it leaves exactly one subscription of
            // UpdateTimer_Tick on this Timer. Removing a handler that is not attached does
            // nothing, so the first call is harmless on a fresh control.
            @__ctrl.Tick -= new System.EventHandler<System.EventArgs>(this.UpdateTimer_Tick);
            @__ctrl.Tick += new System.EventHandler<System.EventArgs>(this.UpdateTimer_Tick);
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(209679)),
                    ((int)(82)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control21 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control21() {
            System.Web.UI.LiteralControl @__ctrl;
            @__ctrl = new System.Web.UI.LiteralControl("\r\n             ");
            // Last template child: whitespace rendered after the Timer, linked to the page like
            // the others.
            @__ctrl.TemplateControl = this;
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    209761,
                    15,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control11 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControl__control11(System.Web.UI.Control __ctrl) {
            // Template body for UpdatePanel1, invoked with the container control that the panel
            // supplies. It adds five children in order: a literal, the wallboard div, a literal,
            // Timer1 and a closing literal. It runs when the panel instantiates its template, not
            // during __BuildControlTree. So the assignments it makes to Wallboardcontent, the
            // three nested div fields and Timer1 happen only at that point.
            System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.__BuildControl__control12();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlWallboardcontent();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.__BuildControl__control20();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.Timer @__ctrl4;
            @__ctrl4 = this.__BuildControlTimer1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.__BuildControl__control21();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
        }
        
        /// <summary>
        /// __BuildControlUpdatePanel1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.UpdatePanel __BuildControlUpdatePanel1() {
            global::System.Web.UI.UpdatePanel @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.UpdatePanel)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.UpdatePanel))));
            }
            else {
                @__ctrl = new global::System.Web.UI.UpdatePanel();
            }
            // Stored in UpdatePanel1 before its template and ID are set.
            this.@UpdatePanel1 = @__ctrl;
            // ContentTemplate wraps __BuildControl__control11 in a CompiledTemplateBuilder, so the
            // panel's children are produced by a delegate call when the template is instantiated
            // rather than here.
            @__ctrl.ContentTemplate = new System.Web.UI.CompiledTemplateBuilder(new System.Web.UI.BuildTemplateMethod(this.__BuildControl__control11));
            @__ctrl.ID = "UpdatePanel1";
            (((object)(@__ctrl)) as System.Web.UI.IAttributeAccessor)?.SetAttribute("class", "updatepan");
            // Pair 176945 and 32879 ends at 209824, the first integer of the whitespace literal
            // added after the panel in the form.
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(176945)),
                    ((int)(32879)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control22 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control22() {
            System.Web.UI.LiteralControl @__ctrl;
            @__ctrl = new System.Web.UI.LiteralControl("\r\n        \r\n    ");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    209824,
                    16,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlform1 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlForm __BuildControlform1() {
            global::System.Web.UI.HtmlControls.HtmlForm @__ctrl;
            if ((global::System.Web.HttpRuntime.WebObjectActivator != null)) {
                @__ctrl = ((global::System.Web.UI.HtmlControls.HtmlForm)(global::System.Web.HttpRuntime.WebObjectActivator.GetService(typeof(global::System.Web.UI.HtmlControls.HtmlForm))));
            }
            else {
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlForm();
            }
            // Stored in form1 and given its ID before children are added; its five children are
            // whitespace, ScriptManager1, whitespace, UpdatePanel1 and a closing literal.
            this.@form1 = @__ctrl;
            @__ctrl.ID = "form1";
            global::System.Web.UI.LiteralControl @__ctrl1;
            @__ctrl1 = this.__BuildControl__control9();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.ScriptManager @__ctrl2;
            // ScriptManager1 is added before UpdatePanel1. Both the UpdatePanel and the Timer
            // require a ScriptManager on the page and look for it when they initialise, so it must
            // already be in the tree ahead of them.
            @__ctrl2 = this.__BuildControlScriptManager1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.__BuildControl__control10();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.UpdatePanel @__ctrl4;
            @__ctrl4 = this.__BuildControlUpdatePanel1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.__BuildControl__control22();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
            // 176781 + 33066 = 209847, the first integer of the closing literal, so the form's
            // span runs right up to the end markup.
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    ((int)(176781)),
                    ((int)(33066)),
                    false});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control23 builder method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control23() {
            System.Web.UI.LiteralControl @__ctrl;
            // Closes the body and html tags; it is the last child the page receives.
            @__ctrl = new System.Web.UI.LiteralControl("\r\n    \r\n</body>\r\n</html>\r\n");
            __PageInspector_SetTraceData(new object[] {
                    @__ctrl,
                    null,
                    209847,
                    26,
                    true});
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlTree method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(wallboardvg_aspx @__ctrl) {
            // InitializeCulture runs before the first control is created, so any culture it sets
            // is already in effect while the tree is being built.
            this.InitializeCulture();
            System.Web.UI.LiteralControl @__ctrl1;
            // Top-level children are attached to the page in markup order. The head must precede
            // the form, and the closing literal must come last for the tags to nest correctly in
            // the output.
            @__ctrl1 = this.__BuildControl__control2();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl1);
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl2;
            @__ctrl2 = this.__BuildControl__control3();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.LiteralControl @__ctrl3;
            @__ctrl3 = this.__BuildControl__control8();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlForm @__ctrl4;
            @__ctrl4 = this.__BuildControlform1();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.LiteralControl @__ctrl5;
            @__ctrl5 = this.__BuildControl__control23();
            ((System.Web.UI.IParserAccessor)(@__ctrl)).AddParsedSubObject(@__ctrl5);
        }
        
        /// <summary>
        /// FrameworkInitialize method.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Order matters here: base setup and the string resource pointer come first, then the
            // tree is built, then the shared file dependency is attached, and request validation
            // mode is set last.
            base.FrameworkInitialize();
            base.SetStringResourcePointer(@__stringResource, 0);
            // Passes the page itself as the root that the top-level controls are attached to.
            this.__BuildControlTree(this);
            // Adds the .aspx dependency captured by the first constructor call to this instance.
            this.AddWrappedFileDependencies(@__fileDependencies);
            // ValidateRequestMode Disabled turns off the framework's request validation for this
            // page, so posted values with markup-like content are not rejected by that check.
            this.ValidateRequestMode = System.Web.UI.ValidateRequestMode.Disabled;
        }
        
        /// <summary>
        /// Returns a fixed constant. The page framework uses this value in view-state validation,
        /// so changing it makes view state posted from pages rendered before the change fail to
        /// validate.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 1727361247;
        }
        
        /// <summary>
        /// Request entry point for the page handler; it only delegates to the base Page
        /// implementation, which runs the full page life cycle including FrameworkInitialize.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
        
        /// <summary>
        /// Resolved once per AppDomain by the static initializer. A static field is initialized
        /// before it is first read, so __PageInspector_SetTraceData always sees either the helper
        /// method or null.
        /// </summary>
        private static global::System.Reflection.MethodInfo __PageInspector_SetTraceDataMethod = __PageInspector_LoadHelper("SetTraceData");
    }
}
