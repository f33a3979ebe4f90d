/*
 * Builds a LiteralControl holding the browser script of a wallboard page that keeps polling a
 * server page method and redraws the board from the JSON it returns. getdata calls
 * PageMethods.getwallboarddata. onSuccess renders the answer and schedules the next poll, while
 * onFailure or an exception thrown inside onSuccess schedules a retry, so every round ends by
 * queuing another getdata. The wallboardtype field picks one of three layouts. Types 1 and 2 build
 * their repeated blocks as HTML strings and rebuild them only when a signature in the answer
 * changes; otherwise they patch the elements already on the page. Top-level script variables carry
 * state from one answer to the next.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Xml.XPath;
using System.Web.Services;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web.Security;
using System.Runtime.Serialization.Json;



namespace ASP
{
    public partial class wallboardvg_aspx : wallboardvg, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler
    {
        /// <summary>
        /// Creates the literal control whose text is the whole client script block.
        /// DebuggerNonUserCodeAttribute makes debuggers step over this method and keep it out of
        /// the call stack shown to the user.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.LiteralControl __BuildControl__control7() {
    global::System.Web.UI.LiteralControl __ctrl;
    // Polling cycle: getdata reads wallboardid from the URL once, defaulting to '0', and calls the
    // page method at most once per second. oldgetdate starts 10 s in the past, so the very first
    // call goes through. Every real call arms a 30 s watchdog, checkPM, which runs getdata again
    // if no answer arrives. A call that lands inside the one-second window only re-arms the
    // watchdog and sends nothing. onSuccess clears the watchdog and waits refreshinseconds × 1000
    // ms before the next poll; a value of "15" gives setTimeout(getdata, 15000).
    __ctrl = new global::System.Web.UI.LiteralControl(@"
   <script contextmenu=""rr"">
        var wallboardid = -1;
        var wallboardtypeorg = -1;
        var checktimout = -1;
        var oldsignature;
        var oldusersignature;
        var oldnode;
        var oldgetdate;
        oldgetdate = Date.now() - 10000;
        oldsignature = 'start';
        oldusersignature = 'start';
        function buttonclick(objBtnID) {
            if (window.event.keyCode == 13) {
                window.event.returnValue = false;
                window.event.preventDefault;
                document.getElementById(objBtnID).focus();
                document.getElementById(objBtnID).click();

            }

        }
        
        function getdata()
        {
            if (wallboardid == -1)
            {
                wallboardid = parseInt(getUrlParam('wallboardid', '0'));
            }
            // alert(""wallboardid = "" + wallboardid);
            // PageMethods.getwallboarddata(parseInt(getUrlParam('wallboardid', '0')), onSuccess, onFailure);
           
            if (Date.now() - oldgetdate >= 1000)
            {   oldgetdate = Date.now();
                checktimout = setTimeout(checkPM, 30000);
                PageMethods.getwallboarddata(wallboardid, onSuccess, onFailure);
            }
            else
            {
                if (checktimout >= 0) {
                    clearTimeout(checktimout);
                    checktimout = -1;
                }
                checktimout = setTimeout(checkPM, 30000);
            }
            return false;
        }
        function checkPM()
        {
            checktimout = -1;
            getdata();
        }
        function changeCSS(cssFile, cssLinkIndex) {
          //  alert(""startchanging css"");
            var oldlink = document.getElementsByTagName(""link"").item(cssLinkIndex);

            var newlink = document.createElement(""link"");
            newlink.setAttribute(""rel"", ""stylesheet"");
            newlink.setAttribute(""type"", ""text/css"");
            newlink.setAttribute(""href"", cssFile);

            document.getElementsByTagName(""head"").item(0).replaceChild(newlink, oldlink);
         //   alert(""end changing css"");
        }
        function onSuccess(ResultString, usercontext, methodname) {
             // alert(ResultString);
            

            try
            {

                PageMethods.log_to_file(""Resultstring in client: "" + ResultString , 4);
                
                var jsonobj = JSON.parse(ResultString);
               
                var calcvar;
                var wallboardtype;
               
                var startanimation;
                var d = new Date();
                if (checktimout >= 0) {
                    clearTimeout(checktimout);
                    checktimout = -1;
                }
               
                startanimation = false;
               
                wallboardtype = parseInt(jsonobj.wallboardtype);
                if (wallboardtypeorg == -1)
                {
                    //wallboardtypeorg = wallboardtype;
                    if (wallboardtype == 1) {
                        startanimation = true;
                    }
                   // alert(""wallboardtype = "" + wallboardtype);
                    if (wallboardtype >= 0) {
                        document.getElementById(""Wallboardcontent"").style.display = ""block"";
                    }
                    else {
                        document.getElementById(""Wallboardcontent"").style.display = ""none"";
                    }

                }
                if (wallboardtype != wallboardtypeorg)
                {
                    if (wallboardtype == 0) {
                        document.getElementById(""Wallboardcontent0"").style.display = ""block"";
                        document.getElementById(""Wallboardcontent1"").style.display = ""none"";
                        changeCSS(""css\\StandardWallboardStyle.CSS"", 1);
                        changeCSS(""css\\StandardWallboardStyle.CSS"", 2);
                        document.getElementById(""Wallboardcontent2"").style.display = ""none"";
                    }
                    if (wallboardtype == 1) {
                        
                        document.getElementById(""Wallboardcontent0"").style.display = ""none"";
                        document.getElementById(""Wallboardcontent1"").style.display = ""block"";
                        changeCSS(""css\\StandardWallboardStyle.CSS"", 1);
                        changeCSS(""css\\StandardWallboardStyle.CSS"", 2);
                        document.getElementById(""Wallboardcontent2"").style.display = ""none"";
                        startanimation = true;
                    }
                    if (wallboardtype == 2) {
                        document.getElementById(""Wallboardcontent0"").style.display = ""none"";
                        document.getElementById(""Wallboardcontent1"").style.display = ""none"";
                        document.getElementById(""Wallboardcontent2"").style.display = ""block"";
                        changeCSS(""css\\AgentWallboards.CSS"", 1);
                        if (jsonobj.design == ""0"")
                        {
                            changeCSS(""css\\AgentWallboards.CSS"", 2);
                        }
                        else
                        {
                            changeCSS(""css\\AgentWallboards_dark.CSS"", 2);
                        }
                    }
                    wallboardtypeorg = wallboardtype;
                }
                
              //  alert(""after setting contents"");
                document.getElementById(""WallboardTitle"").innerText = jsonobj.displayname;
                var waiting_war = parseInt(jsonobj.waiting_war);
              
                var agentsbusy_war = parseInt(jsonobj.agentsbusy_war);
                
                var agav_war = parseInt(jsonobj.agav_war);
              //  alert(""agav_war = "" + agav_war);
               
                var avwati_war = parseInt(jsonobj.avwati_war);
                
                var sele_war = parseInt(jsonobj.sele_war);
                if (jsonobj.design == ""0"") {
                    document.getElementById(""PageHeader"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                    document.getElementById(""PageHeader"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                }
                else {
                    document.getElementById(""PageHeader"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                    document.getElementById(""PageHeader"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                }

                var missed_war = parseInt(jsonobj.missed_war);
               
                

                if (wallboardtype == 0) {
                    //document.getElementById(""Wallboardcontent0"").style.display = ""block"";
                    //document.getElementById(""Wallboardcontent1"").style.display = ""none"";
                   // document.getElementById(""Wallboardcontent2"").style.display = ""none"";
                    document.getElementById(""longestwaitingLabel"").innerText = jsonobj.blocktext1;
                    document.getElementById(""servicelevelLabel"").innerText = jsonobj.blocktext2;
                    document.getElementById(""waitingtimeLabel"").innerText = jsonobj.blocktext3;
                    document.getElementById(""waitingLabel"").innerText = jsonobj.blocktext4;
                    document.getElementById(""busyLabel"").innerText = jsonobj.blocktext5;
                    document.getElementById(""talktimeLabel"").innerText = jsonobj.blocktext6;
                    document.getElementById(""missedLabel"").innerText = jsonobj.blocktext7;
                    document.getElementById(""answeredLabel"").innerText = jsonobj.blocktext8;
                    document.getElementById(""totalcallLabel"").innerText = jsonobj.blocktext9;
                    document.getElementById(""availableLabel"").innerText = jsonobj.blocktext10;

                    document.getElementById(""dateValue"").innerText = d.getDate().toString() + ""/"" + (d.getMonth() + 1).toString() + ""/"" + d.getFullYear().toString();
                    document.getElementById(""timeValue"").innerText = d.getHours().toString() + "":"" + (d.getMinutes() < 10 ? ""0"" + d.getMinutes().toString() : d.getMinutes().toString());
                    document.getElementById(""availableValue"").innerText = jsonobj.available;
                    document.getElementById(""waitingValue"").innerText = jsonobj.waiting;
                    document.getElementById(""busyValue"").innerText = jsonobj.busy;
                    document.getElementById(""totalcallValue"").innerText = parseInt(jsonobj.missed) + parseInt(jsonobj.answered);
                    document.getElementById(""servicelevelValue"").innerText = jsonobj.servicelevel + ""%"";
                    document.getElementById(""missedValue"").innerText = jsonobj.missed;
                    document.getElementById(""answeredValue"").innerText = jsonobj.answered;
                    calcvar = parseInt(jsonobj.avspeakingtime);
                    //document.getElementById(""talktimeValue"").innerText = Math.floor(calcvar / 60) + ((calcvar % 60) < 10 ? "":0"" : "":"") + calcvar % 60;
                    //document.getElementById(""talktimeValue"").innerHTML = ""<img class=\""texticon\"" id=\""imageaverage1\""  src=\""wallboardimages/average_light_grey.svg\""/><p>&nbsp;</p><p>"" + Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup></p>"";
                    document.getElementById(""talktimepValue"").innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                    calcvar = parseInt(jsonobj.avwaitingtime);
                    //document.getElementById(""waitingtimeValue"").innerHTML = ""<img class=\""texticon\"" src=\""wallboardimages/average_light_grey.svg\""/><p>&nbsp;</p><p>"" + Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup></p>"";
                    document.getElementById(""waitingtimepValue"").innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                    calcvar = parseInt(jsonobj.longestwaiting);
                    document.getElementById(""longestwaitingValue"").innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                    
               
                    switch (agav_war) {
                        case 0: document.getElementById(""availableLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""availableValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""imagephone"").src = ""wallboardimages/phone_green.svg""; break;
                        case 1: document.getElementById(""availableLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""availableValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""imagephone"").src = ""wallboardimages/phone_orange.svg""; break;
                        case 2: document.getElementById(""availableLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""availableValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""imagephone"").src = ""wallboardimages/phone_red.svg""; break;
                        default: if (jsonobj.design == ""0"") {
                            document.getElementById(""imagephone"").src = ""wallboardimages/phone_grey.svg"";
                            document.getElementById(""availableLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""availableValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            document.getElementById(""imagephone"").src = ""wallboardimages/phone_light_grey.svg"";
                            document.getElementById(""availableLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""availableValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        }

                    }
                    switch (agentsbusy_war) {
                        case 0: document.getElementById(""busyLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""busyValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_green.svg""; break;
                        case 1: document.getElementById(""busyLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""busyValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_orange.svg""; break;
                        case 2: document.getElementById(""busyLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""busyValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_red.svg""; break;
                        default: if (jsonobj.design == ""0"") {
                            document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_grey.svg"";
                            document.getElementById(""busyLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""busyValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_light_grey.svg"";
                            document.getElementById(""busyLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""busyValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        }

                    }
                    switch (missed_war) {
                        case 0: document.getElementById(""missedLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""missedValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            //  document.getElementById(""missedLabel"").style.borderRightColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""answeredLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""answeredValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            //  document.getElementById(""answeredLabel"").style.borderRightColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            break;
                        case 1: document.getElementById(""missedLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""missedValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            //   document.getElementById(""missedLabel"").style.borderRightColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""answeredLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""answeredValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            //   document.getElementById(""answeredLabel"").style.borderRightColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            break;
                        case 2: document.getElementById(""missedLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""missedValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            //    document.getElementById(""missedLabel"").style.borderRightColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""answeredLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""answeredValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            //    document.getElementById(""answeredLabel"").style.borderRightColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            break;

                        default: if (jsonobj.design == ""0"") {
                            document.getElementById(""missedLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""missedValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""answeredLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""answeredValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            document.getElementById(""missedLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""missedValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""answeredLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""answeredValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        }
                            // alert(""after default in answered/missed"");
                    }


                    if (jsonobj.design == ""0"") {
                        // alert(""light"");
                        document.body.bgColor = ""#ffffff"";//getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        document.body.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");

                        var y = document.getElementsByClassName(""row-background"");
                        var i;
                        for (i = 0; i < y.length; i++) {
                            y[i].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        }



                        y = document.getElementsByClassName(""centerbox"");

                        for (i = 0; i < y.length; i++) {
                            y[i].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            y[i].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            y[i].style.boxShadow = ""0 0.4vh calc(0.5vh + 0.5vw) calc(0.1vh + 0.1vw) #b4b4b4,0 0 0 calc(1.5vh + 0.6vw) "" + getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        }

                        document.getElementById(""PageHeader"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");

                        document.getElementById(""PageHeader"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        y = document.getElementsByClassName(""horizontalTable"");
                        for (i = 0; i < y.length; i++) {
                            switch (missed_war) {
                                case 0: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    break;
                                case 1: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    break;
                                case 2: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    break;
                                default: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                    break;
                            }
                        }

                        y = document.getElementsByClassName(""verticalTable"");

                        for (i = 0; i < y.length; i++) {
                            switch (i) {
                                case 0: switch (agav_war) {
                                    case 0: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey""); break;
                                } break;
                                case 1: switch (agentsbusy_war) {
                                    case 0: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey""); break;
                                } break;
                                default: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey""); break;
                            }
                        }

                        switch (waiting_war) {
                            case 0: document.getElementById(""waitingColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""waitingColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""waitingColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                break;
                            case 1: document.getElementById(""waitingColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""waitingColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""waitingColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                break;
                            case 2: document.getElementById(""waitingColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""waitingColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""waitingColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                break;
                        }
                        switch (sele_war) {
                            case 0: document.getElementById(""servicelevelColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""servicelevelColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""servicelevelColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                break;
                            case 1: document.getElementById(""servicelevelColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""servicelevelColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""servicelevelColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                break;
                            case 2: document.getElementById(""servicelevelColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""servicelevelColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""servicelevelColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                break;
                        }
                        switch (avwati_war) {
                            case 0: document.getElementById(""waitingtimeColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""waitingtimeColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""waitingtimeColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                break;
                            case 1: document.getElementById(""waitingtimeColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""waitingtimeColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""waitingtimeColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                break;
                            case 2: document.getElementById(""waitingtimeColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""waitingtimeColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                document.getElementById(""waitingtimeColor"").style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                break;
                        }
                        y = document.getElementsByClassName(""mainpill"");
                        for (i = 0; i < y.length; i++) {
                            y[i].getElementsByTagName(""th"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        }

                        document.getElementById(""imagewaiting"").src = ""wallboardimages/waiting_light_grey.svg"";
                        document.getElementById(""imageservicelevel"").src = ""wallboardimages/graph_light_grey.svg"";
                        document.getElementById(""imageclock"").src = ""wallboardimages/clock_light_grey.svg"";
                        //  document.getElementById(""imagephone"").src = ""wallboardimages/phone_grey.svg"";
                        // document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_grey.svg"";
                        document.getElementById(""imageaverage1"").src = ""wallboardimages/average_grey.svg"";
                        document.getElementById(""imageaverage2"").src = ""wallboardimages/average_light_grey.svg"";
                    }
                    else {  // document.body.bgColor = ""var(--darkbackground)"";
                        //alert(""dark"");
                        document.body.bgColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        document.body.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        var y = document.getElementsByClassName(""row-background"");
                        var i;
                        for (i = 0; i < y.length; i++) {
                            y[i].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                        }
                        y = document.getElementsByClassName(""centerbox"");

                        for (i = 0; i < y.length; i++) {
                            y[i].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                            switch (i) {
                                case 0: switch (waiting_war) {
                                    case 0: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                                } break;
                                case 1: switch (sele_war) {
                                    case 0: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                                } break;
                                case 2: switch (avwati_war) {
                                    case 0: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                                } break;
                                default: y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                            }

                            // y[i].style.border = ""calc(0.3vw + 0.3vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            y[i].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            y[i].style.boxShadow = ""0 0.4vh calc(0.5vh + 0.5vw) calc(0.1vh + 0.1vw) #1b1b1b,0 0 0 calc(1.5vh + 0.6vw) "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        }

                        document.getElementById(""PageHeader"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                        document.getElementById(""PageHeader"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");

                        y = document.getElementsByClassName(""horizontalTable"");
                        for (i = 0; i < y.length; i++) {
                            switch (missed_war) {
                                case 0: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    break;
                                case 1: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    break;
                                case 2: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    break;
                                default: y[i].getElementsByTagName(""td"")[0].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    y[i].getElementsByTagName(""td"")[2].style.borderRight = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    break;
                            }
                        }
                        // alert(""after horizontal table"");
                        y = document.getElementsByClassName(""verticalTable"");
                        //alert(""vertical table "" + y.length);
                        for (i = 0; i < y.length; i++) {
                            switch (i) {
                                case 0: switch (agav_war) {
                                    case 0: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                                } break;
                                case 1: switch (agentsbusy_war) {
                                    case 0: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                    case 1: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                    case 2: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                    default: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                                } break;

                                default: y[i].getElementsByTagName(""tr"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                            }
                        }
                        y = document.getElementsByClassName(""mainpill"");
                        for (i = 0; i < y.length; i++) {
                            switch (avwati_war) {
                                case 0: y[i].getElementsByTagName(""th"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--green""); break;
                                case 1: y[i].getElementsByTagName(""th"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange""); break;
                                case 2: y[i].getElementsByTagName(""th"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--red""); break;
                                default: y[i].getElementsByTagName(""th"")[0].style.borderBottom = ""2px solid  "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey""); break;
                            }
                        }



                        switch (waiting_war) {
                            case 0: //document.getElementById(""waitingLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                //document.getElementById(""waitingValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""waitingColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""imagewaiting"").src = ""wallboardimages/waiting_green.svg""; break;
                            case 1: //document.getElementById(""waitingLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                //document.getElementById(""waitingValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""waitingColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""imagewaiting"").src = ""wallboardimages/waiting_orange.svg""; break;
                            case 2: //document.getElementById(""waitingLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                //document.getElementById(""waitingValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""waitingColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""imagewaiting"").src = ""wallboardimages/waiting_red.svg""; break;
                            default: //document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_grey.svg"";
                                document.getElementById(""imagewaiting"").src = ""wallboardimages/waiting_light_grey.svg""; break;
                        }
                        switch (sele_war) {
                            case 0: //document.getElementById(""servicelevelLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                //document.getElementById(""servicelevelValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""servicelevelColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""imageservicelevel"").src = ""wallboardimages/graph_green.svg""; break;
                            case 1: //document.getElementById(""servicelevelLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                //document.getElementById(""servicelevelValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""servicelevelColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""imageservicelevel"").src = ""wallboardimages/graph_orange.svg""; break;
                            case 2: //document.getElementById(""servicelevelLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                //document.getElementById(""waitingValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""servicelevelColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""imageservicelevel"").src = ""wallboardimages/graph_red.svg""; break;
                            default: //document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_grey.svg"";
                                document.getElementById(""imageservicelevel"").src = ""wallboardimages/graph_light_grey.svg""; break;
                        }
                        switch (avwati_war) {
                            case 0: //document.getElementById(""servicelevelLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                //document.getElementById(""servicelevelValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""waitingtimeColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                document.getElementById(""imageclock"").src = ""wallboardimages/clock_green.svg"";
                                document.getElementById(""imageaverage2"").src = ""wallboardimages/average_green.svg""; break;
                            case 1: //document.getElementById(""servicelevelLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                //document.getElementById(""servicelevelValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""waitingtimeColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                document.getElementById(""imageclock"").src = ""wallboardimages/clock_orange.svg"";
                                document.getElementById(""imageaverage2"").src = ""wallboardimages/average_orange.svg""; break;
                            case 2: //document.getElementById(""servicelevelLabel"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                //document.getElementById(""waitingValue"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""waitingtimeColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                document.getElementById(""imageclock"").src = ""wallboardimages/clock_red.svg"";
                                document.getElementById(""imageaverage2"").src = ""wallboardimages/average_red.svg""; break;
                            default: document.getElementById(""imageaverage2"").src = ""wallboardimages/average_light_grey.svg"";
                                document.getElementById(""imageclock"").src = ""wallboardimages/clock_light_grey.svg"";
                                //document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_grey.svg"";
                        }
                        //document.getElementById(""imagephone"").src = ""wallboardimages/phone_light_grey.svg"";
                        //document.getElementById(""imagebusy"").src = ""wallboardimages/phone_missed_light_grey.svg"";
                        //document.getElementById(""imageaverage1"").src = ""wallboardimages/average_light_grey.svg"";
                        document.getElementById(""imageaverage1"").src = ""wallboardimages/average_light_grey.svg"";
                    }
                    
                }
                if (wallboardtype == 1)
                {
                    //document.getElementById(""Wallboardcontent0"").style.display = ""none"";
                  //  document.getElementById(""Wallboardcontent1"").style.display = ""block"";
                  //  document.getElementById(""Wallboardcontent2"").style.display = ""none"";
                    if (jsonobj.design == ""0"") {
                        document.body.bgColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                       // document.getElementById(""HeaderBlockQueues"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                       // document.getElementById(""HeaderBlockQueues"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        x = document.getElementsByClassName(""QueueHeaderBox"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            x[ia].style.boxShadow = ""0px -10px 20px 0.1px #f0f0f0, 0px 10px 12px -12px #858585"";
                        }
                        x = document.getElementsByClassName(""normalBoxSummary"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].style.boxShadow = ""2.5px 10px 20px 1px #d6d6d6, 0px -10px 12px -12px #858585"";
                        }
                        document.getElementById(""SummaryHeaderColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        document.getElementById(""SummaryHeaderColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        document.getElementById(""whitefill"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        document.getElementById(""SummaryRow"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        
                    }
                    else {
                        document.body.bgColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                       // document.getElementById(""HeaderBlockQueues"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                       // document.getElementById(""HeaderBlockQueues"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        x = document.getElementsByClassName(""QueueHeaderBox"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            x[ia].style.boxShadow = ""0px -10px 20px 0.1px #333333, 0px 10px 12px -12px #181818"";
                        }
                        x = document.getElementsByClassName(""normalBoxSummary"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].style.boxShadow = ""2.5px 10px 20px 1px #2b2b2b, 0px -10px 12px -12px #181818"";
                        }
                        
                        document.getElementById(""SummaryHeaderColor"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        document.getElementById(""SummaryHeaderColor"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        document.getElementById(""whitefill"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        document.getElementById(""SummaryRow"").style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                    }

                    document.getElementById(""HeaderBlockQueues"").innerText = jsonobj.blocktext11;
                    document.getElementById(""HeaderBlockServiceLevel"").innerText = jsonobj.blocktext2;
                    document.getElementById(""HeaderBlockWaitingTime"").innerText = jsonobj.blocktext3;
                    document.getElementById(""HeaderBlockWaiting"").innerText = jsonobj.blocktext4;
                    document.getElementById(""HeaderBlockSpeakingTime"").innerText = jsonobj.blocktext6;
                    document.getElementById(""HeaderBlockMissed"").innerText = jsonobj.blocktext7;
                    document.getElementById(""HeaderBlockAnswered"").innerText = jsonobj.blocktext8;
                    document.getElementById(""SummaryHeaderBlock"").innerText = jsonobj.blocktext12;
                   
                  //  alert(""startanimation = "" + startanimation + "" signature = "" + jsonobj.subqueuesignature + "" old signature "" + oldsignature);
                    if (startanimation == true || oldsignature != jsonobj.subqueuesignature) {
                        var suphtml = "" "";
                        //alert(""signature = "" + jsonobj.subqueuesignature);
                        suphtml =   ""<div id=\""QueueList\"" class=\""tech-slideshow\""> <div id=\""ListAnimation\"">"";
                        oldsignature = jsonobj.subqueuesignature;
                        startanimation = false;
                        for (i in jsonobj.subqueueinfo) {
                            
                            suphtml += create_overview_element(jsonobj.subqueueinfo[i].queueid, jsonobj.subqueueinfo[i].queuename);
                        }
                        
                       
                        suphtml += ""</div></div>"";
                       
                        document.getElementById(""animacontainer"").innerHTML = suphtml;
                        
                        //if (jsonobj.design == ""0"") {
                        //basic color
                        move_wallboard1();
                        
                    }
                    //color the queuenameboxes

                    for (i in jsonobj.subqueueinfo) {
                        queueid = parseInt(jsonobj.subqueueinfo[i].queueid);
                        x = document.getElementsByClassName(""q"" + queueid + ""-QueueNameColor"");
                        if (jsonobj.design == ""0"") {
                            for (ia = 0; ia < x.length; ia++) {
                                x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");

                            }
                        }
                        else {
                            for (ia = 0; ia < x.length; ia++) {
                                x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");


                            }
                        }
                    }


                    //color the queuenameboxes
                    //fill the values
                    var queueid;
                    for (i in jsonobj.subqueueinfo) {
                        queueid = jsonobj.subqueueinfo[i].queueid;
                        x = document.getElementsByClassName(""q"" + queueid + ""-servicelevelValue"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].innerText = jsonobj.subqueueinfo[i].servicelevel + ""%"";
                        }
                       // document.getElementById(""q"" + queueid + ""-servicelevelValue"").innerText = jsonobj.subqueueinfo[i].servicelevel + "" %"";
                        x = document.getElementsByClassName(""q"" + queueid + ""-waitingValue"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].innerText = jsonobj.subqueueinfo[i].waiting;
                        }
                        x = document.getElementsByClassName(""q"" + queueid + ""-answeredValue"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].innerText = jsonobj.subqueueinfo[i].answered;
                        }
                        calcvar = parseInt(jsonobj.subqueueinfo[i].avwaitingtime);
                        x = document.getElementsByClassName(""q"" + queueid + ""-waitingtimeValue"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                        }
                        x = document.getElementsByClassName(""q"" + queueid + ""-missedValue"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].innerText = jsonobj.subqueueinfo[i].missed;
                        }
                        calcvar = parseInt(jsonobj.subqueueinfo[i].avspeakingtime);
                        x = document.getElementsByClassName(""q"" + queueid + ""-speakingtimeValue"");
                        for (ia = 0; ia < x.length; ia++) {
                            x[ia].innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                        }
                        //end of value

                        //colours

                        x = document.getElementsByClassName(""q"" + queueid + ""-servicelevelColor"");
                        calcvar = parseInt(jsonobj.subqueueinfo[i].servicelevelwarning);
                        for (ia = 0; ia < x.length; ia++) {
                            if (calcvar < 0) {
                                if (jsonobj.design == ""0"") {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"") ;
                                }
                                else {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"") ;
                                }

                            }
                            else
                            {
                                if (calcvar == 0) {
                                    if (jsonobj.design == ""0"") {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"") ;
                                    }
                                    else {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.border =  ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                }
                                else
                                {
                                    if (calcvar == 1) {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"") ;
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"") ;
                                        }
                                    }
                                    else {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"") ;
                                        }
                                    }
                                }

                            }
                        }

                        x = document.getElementsByClassName(""q"" + queueid + ""-waitingColor"");
                        calcvar = parseInt(jsonobj.subqueueinfo[i].waitingwarning);
                        for (ia = 0; ia < x.length; ia++) {
                            if (calcvar < 0) {
                                if (jsonobj.design == ""0"") {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                }
                                else {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                }

                            }
                            else {
                                if (calcvar == 0) {
                                    if (jsonobj.design == ""0"") {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                    else {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                }
                                else {
                                    if (calcvar == 1) {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                        }
                                    }
                                    else {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                    }
                                }

                            }
                        }

                        x = document.getElementsByClassName(""q"" + queueid + ""-waitingtimeColor"");
                        
                        calcvar = parseInt(jsonobj.subqueueinfo[i].avwaitingtimewarning);
                        for (ia = 0; ia < x.length; ia++) {
                           
                            if (calcvar < 0) {
                                if (jsonobj.design == ""0"") {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                }
                                else {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                }

                            }
                            else {
                                if (calcvar == 0) {
                                    if (jsonobj.design == ""0"") {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                    else {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                }
                                else {
                                    if (calcvar == 1) {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                        }
                                    }
                                    else {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                    }
                                }

                            }
                        }

                        x = document.getElementsByClassName(""q"" + queueid + ""-missedColor"");
                        calcvar = parseInt(jsonobj.subqueueinfo[i].missedwarning);
                        for (ia = 0; ia < x.length; ia++) {
                            if (calcvar < 0) {
                                if (jsonobj.design == ""0"") {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                }
                                else {
                                    x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                    x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                    x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                }

                            }
                            else {
                                if (calcvar == 0) {
                                    if (jsonobj.design == ""0"") {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                    else {
                                        x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                        x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                        x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }
                                }
                                else {
                                    if (calcvar == 1) {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                        }
                                    }
                                    else {
                                        if (jsonobj.design == ""0"") {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                        else {
                                            x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                            x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                            x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                        }
                                    }
                                }

                            }
                        }
                        x = document.getElementsByClassName(""q"" + queueid + ""-answeredColor"");
                        for (ia = 0; ia < x.length; ia++) {
                            if (jsonobj.design == ""0"") {
                                x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            }
                            else {
                                x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                            }
                        }
                        x = document.getElementsByClassName(""q"" + queueid + ""-speakingtimeColor"");
                        for (ia = 0; ia < x.length; ia++) {
                            if (jsonobj.design == ""0"") {
                                x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                                x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            }
                            else {
                                x[ia].style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                                x[ia].style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                                x[ia].style.border = ""calc(0.2vw + 0.2vh) solid "" + getComputedStyle(document.documentElement).getPropertyValue(""--darkboxes"");
                            }
                        }
                        

                    }
                    //fill the values
                    //fill the totals
                    document.getElementById(""SummaryServiceLevel"").innerText = jsonobj.servicelevel + ""%"";
                    document.getElementById(""SummaryWaiting"").innerText = jsonobj.waiting;
                    document.getElementById(""SummaryAnswered"").innerText = jsonobj.answered;
                    calcvar = parseInt(jsonobj.avwaitingtime);
                    document.getElementById(""SummaryWaitingTime"").innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                    document.getElementById(""SummaryMissed"").innerText = jsonobj.missed;
                    calcvar = parseInt(jsonobj.avspeakingtime);//bug solved in 1.3.1
                    document.getElementById(""SummarySpeakingtime"").innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                    //fill the totals
                    //color the totals
                  
                    /*x = document.getElementById(""SummaryServiceLevelColor"");
                    if (sele_war < 0)
                    {   if (jsonobj.design == ""0"")
                        {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else
                        {
                        x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                        }
                    }
                    else
                    {
                        if (sele_war = 0) {

                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        }
                        else {
                            if (sele_war = 1) {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }
                            else {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }

                        }
                    }*/

                    //color the totals

                }
                if (wallboardtype == 0 || wallboardtype == 1) {
                    x = document.getElementById(""SummaryServiceLevelColor"");
                    if (sele_war < 0) {
                        if (jsonobj.design == ""0"") {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                        }
                    }
                    else {
                        if (sele_war == 0) {

                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        }
                        else {
                            if (sele_war == 1) {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }
                            else {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }

                        }
                    }
                    x = document.getElementById(""SummaryWaitingColor"");
                    if (waiting_war < 0) {
                        if (jsonobj.design == ""0"") {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                        }
                    }
                    else {
                        if (waiting_war == 0) {

                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        }
                        else {
                            if (waiting_war == 1) {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }
                            else {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }

                        }
                    }
                    x = document.getElementById(""SummaryWaitingTimeColor"");
                    if (avwati_war < 0) {
                        if (jsonobj.design == ""0"") {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                        }
                    }
                    else {
                        if (avwati_war == 0) {

                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        }
                        else {
                            if (avwati_war == 1) {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }
                            else {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }

                        }
                    }
                    x = document.getElementById(""SummaryMissedColor"");
                    if (missed_war < 0) {
                        if (jsonobj.design == ""0"") {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                        }
                    }
                    else {
                        if (missed_war == 0) {

                            x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        }
                        else {
                            if (missed_war == 1) {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }
                            else {

                                x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                            }

                        }
                    }
                    x = document.getElementById(""SummaryAnsweredColor"");
                    if (jsonobj.design == ""0"") {
                        x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                    }
                    else {
                        x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                    }
                    x = document.getElementById(""SummarySpeakingTimeColor"");
                    if (jsonobj.design == ""0"") {
                        x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--white"");
                        x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                    }
                    else {
                        x.style.backgroundColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkbackground"");
                        x.style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");

                    }
                }
                // alert(""before ending"");
                if (wallboardtype == 2)
                {
                    var teller;
                    var teller1;
                    var favorites;
                    var queuewidgets;
                    var favouritecount = 0;
                    var queuewidgetcount = 0;
                    /*
                    alert(""jsonobj.design "" + jsonobj.design);
                    alert(""jsonobj.subqueueinfo.length "" + jsonobj.subqueueinfo.length);
                    for (teller = 0; teller < jsonobj.subqueueinfo.length; teller++)
                    {
                        alert(""name"" + teller + "":  "" + jsonobj.subqueueinfo[teller].queuename + "" aantal users : "" + jsonobj.subqueueinfo[teller].userinqueue.length);
                        for (teller1 = 0; teller1 < jsonobj.subqueueinfo[teller].userinqueue.length; teller1++)
                        {
                            alert(""username "" + jsonobj.subqueueinfo[teller].userinqueue[teller1].username);
                        }

                    }
                    */
                   // alert(""before setting time"");
                    document.getElementById(""curdateValue"").innerText = d.getDate().toString() + ""/"" + (d.getMonth() + 1 < 10 ? ""0"" + (d.getMonth() + 1).toString() : (d.getMonth() + 1).toString()) + ""/"" + d.getFullYear().toString();
                    document.getElementById(""curtimeValue"").innerText = d.getHours().toString() + "":"" + (d.getMinutes() < 10 ? ""0"" + d.getMinutes().toString() : d.getMinutes().toString());
                    document.getElementById(""longest2desc"").innerText = jsonobj.blocktext1;
                    document.getElementById(""waiting2desc"").innerText = jsonobj.blocktext4;
                    document.getElementById(""servicelevel2desc"").innerText = jsonobj.blocktext2;
                    document.getElementById(""avai2desc"").innerText = jsonobj.blocktext10;
                    document.getElementById(""busy2desc"").innerText = jsonobj.blocktext5;
                    var calcvar = parseInt(jsonobj.longestwaiting);
                    document.getElementById(""longest2Value"").innerHTML = Math.floor(calcvar / 60) + ""<sup>m</sup>"" + ((calcvar % 60) < 10 ? "" 0"" : "" "") + calcvar % 60 + ""<sup>s</sup>"";
                    document.getElementById(""waiting2Value"").innerText = jsonobj.waiting;
                    document.getElementById(""servicelevel2Value"").innerText = jsonobj.servicelevel + "" %"";
                    document.getElementById(""avai2Value"").innerText = jsonobj.available;
                    document.getElementById(""busy2Value"").innerText = jsonobj.busy;
                   
                    switch (waiting_war) {
                        case 0: document.getElementById(""waiting2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""waiting2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""waiting2img"").src = ""wallboardimages/waiting_green.svg"";
                           break;
                        case 1: document.getElementById(""waiting2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""waiting2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""waiting2img"").src = ""wallboardimages/waiting_orange.svg"";
                            break;
                        case 2: document.getElementById(""waiting2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""waiting2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""waiting2img"").src = ""wallboardimages/waiting_red.svg"";
                            break;
                        case -1:  if (jsonobj.design == ""0"") { document.getElementById(""waiting2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""waiting2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""waiting2img"").src = ""wallboardimages/waiting_grey.svg"";
                        }
                        else
                        {   document.getElementById(""waiting2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""waiting2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""waiting2img"").src = ""wallboardimages/waiting_light_grey.svg"";
                        }
                            break;

                    }
                  
                    
                    switch (sele_war) {
                        case 0: document.getElementById(""servicelevel2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""servicelevel2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""servicelevel2img"").src = ""wallboardimages/graph_green.svg"";
                            break;
                        case 1: document.getElementById(""servicelevel2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""servicelevel2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""servicelevel2img"").src = ""wallboardimages/graph_orange.svg"";
                            break;
                        case 2: document.getElementById(""servicelevel2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""servicelevel2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""servicelevel2img"").src = ""wallboardimages/graph_red.svg"";
                            break;
                        case -1: if (jsonobj.design == ""0"") {
                            document.getElementById(""servicelevel2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""servicelevel2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""servicelevel2img"").src = ""wallboardimages/graph_grey.svg"";
                        }
                        else {
                            document.getElementById(""servicelevel2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""servicelevel2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""servicelevel2img"").src = ""wallboardimages/graph_light_grey.svg"";
                        }
                            break;
                            
                    }
                    switch (agav_war) {
                        case 0: document.getElementById(""avai2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""avai2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""avai2img"").src = ""wallboardimages/phone_green.svg"";
                            break;
                        case 1: document.getElementById(""avai2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""avai2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""avai2img"").src = ""wallboardimages/phone_orange.svg"";
                            break;
                        case 2: document.getElementById(""avai2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""avai2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""avai2img"").src = ""wallboardimages/phone_red.svg"";
                            break;
                        case -1: if (jsonobj.design == ""0"") {
                            document.getElementById(""avai2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""avai2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""avai2img"").src = ""wallboardimages/phone_grey.svg"";
                        }
                        else {
                            document.getElementById(""avai2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""avai2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""avai2img"").src = ""wallboardimages/phone_light_grey.svg"";
                        }
                            break;

                    }
                    switch (agentsbusy_war) {
                        case 0: document.getElementById(""busy2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""busy2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                            document.getElementById(""busy2img"").src = ""wallboardimages/phone_missed_green.svg"";
                            break;
                        case 1: document.getElementById(""busy2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""busy2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            document.getElementById(""busy2img"").src = ""wallboardimages/phone_missed_orange.svg"";
                            break;
                        case 2: document.getElementById(""busy2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""busy2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                            document.getElementById(""busy2img"").src = ""wallboardimages/phone_missed_red.svg"";
                            break;
                        case -1: if (jsonobj.design == ""0"") {
                            document.getElementById(""busy2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""busy2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            document.getElementById(""busy2img"").src = ""wallboardimages/phone_missed_grey.svg"";
                        }
                        else {
                            document.getElementById(""busy2desc"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""busy2Value"").style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            document.getElementById(""busy2img"").src = ""wallboardimages/phone_missed_light_grey.svg"";
                        }
                            break;

                    }
                    

                    //   alert(""after setting everything"");
                   
                    var something_done = 0;
                    if (oldusersignature != jsonobj.subusersignature) {
                        favorites = "" "";
                        //alert(""jsonobj.favoriteusers.length "" + jsonobj.favoriteusers.length);
                        document.getElementById(""favoriteBarcontainer"").innerHTML = ""<div class=\""favoriteBar\"" id=\""favoriteBar\""></div>"";
                        for (teller = 0; teller < jsonobj.favoriteusers.length; teller++) { 
                            
                            favorites += create_user_favoritebar(jsonobj, teller);
                            
                        }
                        document.getElementById(""favoriteBar"").innerHTML = favorites;
                        something_done++;
                        oldusersignature = jsonobj.subusersignature;
                        if (jsonobj.favoriteusers.length == 0)
                        {
                           // alert(""destroying favoritebarcontainer"");
                            document.getElementById(""favoriteBarcontainer"").innerHTML = """";
                            //document.getElementById(""favoriteBar"").style.display = ""none"";
                        }
                        else
                        {
                            //document.getElementById(""favoriteBar"").style.display = ""block"";
                        }
                    }
                    else {
                        for (teller = 0 ; teller < jsonobj.favoriteusers.length; teller++) {
                           
                                update_user_favoritebar(jsonobj, teller);
                           

                        }
                    }

                   
                    if (oldsignature != jsonobj.subqueuesignature) {
                        queuewidgets = "" "";
                        for (teller = 0 ; teller < jsonobj.subqueueinfo.length; teller++) {
                           
                            if (teller > 0) {
                                queuewidgets += "" <div class=\""spacer\""></div> "";
                            }
                            queuewidgets += create_queuewidget(jsonobj, teller);
                            queuewidgetcount++;
                        }
                        document.getElementById(""QueueWidgets"").innerHTML = queuewidgets;
                        something_done++;
                        oldsignature = jsonobj.subqueuesignature;
                    }
                    else {
                        for (teller = 0 ; teller < jsonobj.subqueueinfo.length; teller++) {

                            update_queuewidget(jsonobj, teller);
                        }

                       
                    }
                    if (something_done > 0) {
                        move_wallboard2();
                    }
                    
                    

                  
                }
                calc = parseInt(jsonobj.refreshinseconds);
                setTimeout(getdata, calc * 1000);

                return;
               
            }
            catch(e)
            {
                if (e instanceof SyntaxError){
                    alert(""error in catch syntax:"" + e.name);
                }
                else {
                    alert(""error in catch other:"" + e.message);
                }
                if (checktimout >= 0) {
                    clearTimeout(checktimout);
                    checktimout = -1;
                }
                setTimeout(getdata, 5000);


            }
        }
        
        function onFailure(errors, usercontext, methodname) {
            if (checktimout >= 0) {
                clearTimeout(checktimout);
                checktimout = -1;
            }
            setTimeout(getdata, 5000);
        }
        function getUrlParam(parameter, defaultvalue) {
            var urlparameter = defaultvalue;
            if (window.location.href.indexOf(parameter) > -1) {
                urlparameter = getUrlVars()[parameter];
            }
            return urlparameter;
        }
        function getUrlVars() {
            var vars = {};
            var parts = window.location.href.replace(/[?&]+([^=&]+)=([^&]*)/gi, function (m, key, value) {
                vars[key] = value;
            });
            return vars;
        }
        function create_overview_element(queueid, queuename)
        {
            var htmlstring;
            htmlstring = ""<div class=\""rowoverview\"">"";
            htmlstring = htmlstring + ""<div class=\""v-alignoverview\"">"";
            htmlstring = htmlstring + ""<div  class=\""boxoverview normalbox QueueNameBox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-QueueNameColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + ""<p class=\""QueueName\"" id=\""q"" + queueid + ""-queuenameValue\"">"" + htmlencode(queuename) + ""</p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>    "";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + "" <div class=\""boxoverview normalbox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-servicelevelColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + ""<p class=\""q"" + queueid + ""-servicelevelValue\"">100%</p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>""; 
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""<div class=\""boxoverview normalbox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-waitingColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + ""<p class=\""q"" + queueid + ""-waitingValue\"">0</p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""<div  class=\""boxoverview normalbox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-answeredColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + ""<p class=\""q"" + queueid + ""-answeredValue\"">0</p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""<div class=\""boxoverview normalbox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-waitingtimeColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + ""<p class=\""q"" + queueid + ""-waitingtimeValue\"">00<sup>m</sup> 00<sup>s</sup></p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + "" </div>"";
            htmlstring = htmlstring + ""<div class=\""boxoverview normalbox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-missedColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + "" <p class=\""q"" + queueid + ""-missedValue\"">0</p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + "" </div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""<div class=\""boxoverview normalbox\"">"";
            htmlstring = htmlstring + ""<div class=\""q"" + queueid + ""-speakingtimeColor content\"">"";
            htmlstring = htmlstring + ""<div class=\""boxvalue\"">"";
            htmlstring = htmlstring + ""<p class=\""q"" + queueid + ""-speakingtimeValue\"">00<sup>m</sup> 00<sup>s</sup></p>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            htmlstring = htmlstring + ""</div>"";
            return htmlstring;
        }
        function move_wallboard1()
        {
           
            var QueueList = document.getElementById(""QueueList"")
            var ListAnimation = document.getElementById(""ListAnimation"");
            var originalCount = ListAnimation.childElementCount;

            if (QueueList.childNodes.length > 3)
            {
               // alert(""removeing child length: "" + QueueList.childNodes.length);
                // QueueList.removeChild(oldnode);
                ;
            }

            if (originalCount > 4) {
                ListAnimation.className = ""mover-1"";
                var toprow = document.getElementById(""QueueList"").children[0];
                var toprowDuplicate = toprow.cloneNode(true);
                QueueList.appendChild(toprowDuplicate);
                //oldnode = toprowDuplicate;
               
            }
            else
            {
                ListAnimation.classList.remove = ""mover-1"";
                ListAnimation.className = ""nomover"";
            }
        }
        function move_wallboard2() {
          //  alert(""start move_wallboard2"");
            var favoritesbar = document.getElementsByClassName('favoriteBar');

            var QueueWidgets = document.getElementsByClassName(""tech-slideshow2"");
          //  alert(""tech-slideshow2 count ="" + QueueWidgets.length);
            for (i = 0; i < QueueWidgets.length; i++) {

                var ListAnimation = QueueWidgets[i].children[1];
                var originalCount = ListAnimation.childElementCount;
               // alert(""Original count ="" + originalCount);
                if (QueueWidgets[i].childElementCount < 3 && ((favoritesbar.length > 0 && originalCount > 2) || (favoritesbar.length == 0 && originalCount > 4))) {
                    //alert(""putting animation on"");
                    ListAnimation.className += "" mover-1"";
                    ListAnimation.setAttribute(""style"", ""height: unset"");
                    var ListAnimationDuplicate = ListAnimation.cloneNode(true);
                    QueueWidgets[i].appendChild(ListAnimationDuplicate);
                }
            }


            var QueueWidgets = document.getElementsByClassName(""tech-slideshowQueues"")
            for (i = 0; i < QueueWidgets.length; i++) {

                var ListAnimation = QueueWidgets[i].children[0];
                var originalCount = ListAnimation.childElementCount;
                
                if (QueueWidgets[i].childElementCount < 2 && originalCount > 3) {
                    ListAnimation.className += "" mover-1"";
                    ListAnimation.setAttribute(""style"", ""height: unset"");
                    var ListAnimationDuplicate = ListAnimation.cloneNode(true);
                    QueueWidgets[i].appendChild(ListAnimationDuplicate);
                }
            }
           // alert(""end move_wallboard2"");
        }
        function check_min_one_available(jsonobj, teller) {
            var returnval = ""0"";
            var teller2;
            //alert(""check_min_one_available"");
            for (teller2 = 0; teller2 < jsonobj.favoriteusers[teller].queueinuser.length; teller2++) {
               // alert(""checking "" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuename + "" with priority "" + jsonobj.favoriteusers[teller].queueinuser[teller2].priority);
                if (jsonobj.favoriteusers[teller].queueinuser[teller2].priority != ""0"")
                {   returnval = ""1"";
                    break;
                }
            }
            return returnval;
        }
        function queuecallactive(jsonobj, swyxuserid, checkqueue)
        {   var checkresult = 0;
           // var swyxuserid = jsonobj.favoriteusers[teller].swyxuserid;
            var teller2;
          //  alert(""checking queuecallactive swyxuser "" + swyxuserid + "" queuenameid "" + checkqueue);
            for (teller2 = 0; teller2 < jsonobj.activecalls.length; teller2++) {
             //   alert(""checking call swyxuser "" + jsonobj.activecalls[teller2].swyxuserid + "" queuenameid "" + jsonobj.activecalls[teller2].queuenameid);
                if (swyxuserid == jsonobj.activecalls[teller2].swyxuserid && checkqueue == jsonobj.activecalls[teller2].queuenameid)
                {
                    checkresult = 1;
                    break;
                }
            }
            return checkresult;
       }
       function anyqueuecallactive(jsonobj, swyxuserid) {
           var checkresult = 0;
           // var swyxuserid = jsonobj.favoriteusers[teller].swyxuserid;
           var teller2;
           //  alert(""checking queuecallactive swyxuser "" + swyxuserid + "" queuenameid "" + checkqueue);
           for (teller2 = 0; teller2 < jsonobj.activecalls.length; teller2++) {
               //   alert(""checking call swyxuser "" + jsonobj.activecalls[teller2].swyxuserid + "" queuenameid "" + jsonobj.activecalls[teller2].queuenameid);
               if (swyxuserid == jsonobj.activecalls[teller2].swyxuserid) {
                   checkresult = 1;
                   break;
               }
           }
           return checkresult;
       }
        function update_user_favoritebar(jsonobj, teller) {
            //alert(""update_user_favoritebar"");
            idstring = ""#userWidget_"" + jsonobj.favoriteusers[teller].userid;
            const conta1 = document.querySelectorAll(idstring);
            if (conta1.length == 0) {
                PageMethods.log_to_file(""Error idstring not found in (1) update_user_favoritebar: "" + idstring, 0);
            }
            conta1.forEach((userItem) => {
                if (!(jsonobj.favoriteusers[teller].swyxlogin == ""0"" || jsonobj.favoriteusers[teller].state == ""0"" || jsonobj.favoriteusers[teller].state == ""3"")) {
                    if (jsonobj.favoriteusers[teller].priority == ""0"") {
                        if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""5"" || jsonobj.favoriteusers[teller].state == ""2"") {
                            userItem.className = ""userWidget offline"";
                            userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                        }
                        else {
                            if (jsonobj.favoriteusers[teller].state == ""4"") {
                                userItem.className = ""userWidget offline"";
                                userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            }
                            else {
                                userItem.className = ""userWidget offline"";
                                
                                    userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                
                            }

                        }
                    }
                    else {
                        if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""5"" || jsonobj.favoriteusers[teller].state == ""2"") {
                            userItem.className = ""userWidget"";
                            userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                        }
                        else {
                            if (jsonobj.favoriteusers[teller].state == ""4"") {
                                userItem.className = ""userWidget"";
                                userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                            }
                            else {
                                userItem.className = ""userWidget"";
                               
                                    userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                               

                            }

                        }
                    }
                } else {
                    if (jsonobj.design == ""0"") {
                        userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                    }
                    else {
                        userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                    }
                }
            });

           /* var idstring = ""userWidget_"" + jsonobj.favoriteusers[teller].userid;
            var teller2;
            if (document.getElementById(idstring) != null) {
                if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""5"") {
                    document.getElementById(idstring).className = ""userWidget"";
                    document.getElementById(idstring).style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                }
                else {
                    if (jsonobj.favoriteusers[teller].state == ""4"") {
                        document.getElementById(idstring).className = ""userWidget"";
                        document.getElementById(idstring).style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                    }
                    else {
                        if (jsonobj.favoriteusers[teller].state == ""3"" && check_min_one_available(jsonobj, teller) == ""1"") {
                            document.getElementById(idstring).className = ""userWidget"";
                            document.getElementById(idstring).style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                        }
                        else {
                            document.getElementById(idstring).className = ""userWidget offline"";

                        }
                    }
                }
            }
            else
            {
                PageMethods.log_to_file(""Error idstring not found in (1) update_user_favoritebar: "" + idstring, 0);
            }*/
            for (teller2 = 0; teller2 < jsonobj.favoriteusers[teller].queueinuser.length; teller2++) {
                idstring = ""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid;
                if (jsonobj.favoriteusers[teller] != null) {
                    if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""2"") {
                        if (queuecallactive(jsonobj, jsonobj.favoriteusers[teller].swyxuserid, jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid) == 0) {
                            if (jsonobj.design == ""0"") {
                                document.getElementById(idstring).style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            }
                            else {
                                document.getElementById(idstring).style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            }
                        }
                        else {
                            document.getElementById(idstring).style.color = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                        }
                    }
                    else {
                        if (jsonobj.design == ""0"") {
                            document.getElementById(idstring).style.color = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                        }
                        else {
                            document.getElementById(idstring).style.color = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                        }
                    }
                }
                else {
                    PageMethods.log_to_file(""Error idstring not found in (2) update_user_favoritebar: "" + idstring, 0);
                }

                idstring = ""#UPhon_"" + jsonobj.favoriteusers[teller].swyxuserid;
                const conta2 = document.querySelectorAll(idstring);
                if (conta2.length == 0) {
                    PageMethods.log_to_file(""Error idstring not found in (4) update_user_favoritebar: "" + idstring, 0);
                }
                conta2.forEach((userItem) => {
                    if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""2"") {
                        if (anyqueuecallactive(jsonobj, jsonobj.favoriteusers[teller].swyxuserid) == 1) {

                            if (jsonobj.design == ""0"") {
                                userItem.innerHTML = ""<img src=\""wallboardimages\\agent_dark.png\"" class=\""imcallvis\""> </img>"";
                            }
                            else {

                                userItem.innerHTML = ""<img src=\""wallboardimages\\agent_light.png\"" class=\""imcallvis\""></img>"";
                            }
                        }
                        else {

                            if (jsonobj.design == ""0"") {

                                userItem.innerHTML = ""<img src=\""wallboardimages\\phone-solid_dark.png\"" class=\""imcallvis\""></img>"";
                            }
                            else {
                                userItem.innerHTML = ""<img src=\""wallboardimages\\phone-solid_light.png\"" class=\""imcallvis\""></img>"";
                            }
                        }
                        userItem.className = ""callvis"";
                    }
                    else {
                        userItem.innerHTML = "" "";
                        userItem.className = "" "";

                    }
                });
                idstring = ""#favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid;
                const conta1 = document.querySelectorAll(idstring);
                if (conta1.length == 0) {
                    PageMethods.log_to_file(""Error idstring not found in (3) update_user_favoritebar: "" + idstring, 0);
                }
                if (jsonobj.no_userdetails != ""1"") {
                    
                    conta1.forEach((userItem) => {
                        userItem.innerHTML = ""("" + jsonobj.favoriteusers[teller].queueinuser[teller2].answeredcalls + "")"";
                    });
                }
                else {

                    conta1.forEach((userItem) => {
                        userItem.innerHTML = "" "";
                    });
                }




            }

           // alert(""after_user_favoritebar"");
            return;
        }

        function create_user_favoritebar(jsonobj, teller) {
            //alert(""create_user_favoritebar "" + jsonobj.favoriteusers[teller].swyxuserid);
           // alert(""no userdetails is"" + jsonobj.no_userdetails);
            var queuenameidincall = -1;
            
            var htmlstring;
            var teller2;
            // alert(""busystate = "" + jsonobj.favoriteusers[teller].busystate);
            
           
            if (!(jsonobj.favoriteusers[teller].swyxlogin == ""0"" || jsonobj.favoriteusers[teller].state == ""0"" || jsonobj.favoriteusers[teller].state == ""3"")) {

                if (jsonobj.favoriteusers[teller].priority == ""0"") {
                    if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""5"" || jsonobj.favoriteusers[teller].state == ""2"") {
                        htmlstring =  ""                         <div class=\""userWidget  offline\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--red);\"">"";
                    }
                    else {
                        if (jsonobj.favoriteusers[teller].state == ""4"") {
                            htmlstring =  ""                         <div class=\""userWidget offline\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--orange);\"">"";
                        }
                        else {
                           
                                htmlstring =  ""                         <div class=\""userWidget offline\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--green);\"">"";
                            

                        }

                    }
                }
                else {
                    if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""5"" || jsonobj.favoriteusers[teller].state == ""2"") {
                        htmlstring =  ""                         <div class=\""userWidget\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--red);\"">"";
                    }
                    else {
                        if (jsonobj.favoriteusers[teller].state == ""4"") {
                            htmlstring =  ""                         <div class=\""userWidget\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--orange);\"">"";
                        }
                        else {
                           
                                htmlstring =  ""                         <div class=\""userWidget\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--green);\"">"";
                         

                        }

                    }

                }
            }
            else {
                if (jsonobj.design == ""0"") {
                    htmlstring =  ""                         <div class=\""userWidget\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--darkgrey);\"">"";


                }
                else {

                    htmlstring =  ""                         <div class=\""userWidget\"" id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" style=\""border-color: var(--lightgrey);\"">"";

                }
            }





            /*if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""5"") {
                htmlstring = ""<div id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" class=\""userWidget\"" style=\""border-color: var(--red);\"">"";
            }
            else
            {   if (jsonobj.favoriteusers[teller].state == ""4""){
                htmlstring = ""<div id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" class=\""userWidget\"" style=\""border-color: var(--orange);\"">"";
                }
                else {
                    if (jsonobj.favoriteusers[teller].state == ""3"" && check_min_one_available(jsonobj, teller) == ""1"") {
                    htmlstring = ""<div id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" class=\""userWidget\"" style=\""border-color: var(--green);\"">"";
                    }
                    else{
                    htmlstring = ""<div id=\""userWidget_"" + jsonobj.favoriteusers[teller].userid + ""\"" class=\""userWidget offline\"">"";
                    }



                }
            }*/
            //new caller busy?
            if (jsonobj.favoriteusers[teller].busystate == ""1"" || jsonobj.favoriteusers[teller].state == ""2"") {
                //determine whether it is a queue call
                if (anyqueuecallactive(jsonobj, jsonobj.favoriteusers[teller].swyxuserid) == 1) {
                    if (jsonobj.design == ""0"") {
                        htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""UPhon_"" + jsonobj.favoriteusers[teller].swyxuserid + ""\""><img src=\""wallboardimages\\agent_dark.png\"" class=\""imcallvis\""></img></div>"";
                    }
                    else {
                        htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""UPhon_"" + jsonobj.favoriteusers[teller].swyxuserid + ""\""><img src=\""wallboardimages\\agent_light.png\"" class=\""imcallvis\""></img></div>"";
                    }
                }
                else {
                    if (jsonobj.design == ""0"") {
                        htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""UPhon_"" + jsonobj.favoriteusers[teller].swyxuserid + ""\""><img src=\""wallboardimages\\phone-solid_dark.png\"" class=\""imcallvis\""></img></div>"";
                    }
                    else {
                        htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""UPhon_"" + jsonobj.favoriteusers[teller].swyxuserid + ""\""><img src=\""wallboardimages\\phone-solid_light.png\"" class=\""imcallvis\""></img></div>"";
                    }
                }
            }
            else {
                htmlstring = htmlstring + ""<div class=\""\"" id=\""UPhon_"" + jsonobj.favoriteusers[teller].swyxuserid + ""\""></div>"";
            }


            //new caller busy?


           // htmlstring = htmlstring + ""                <div class=\""LongestWaitingIndicator\""></div>"";
            htmlstring = htmlstring + ""                <div class=\""userProfilePic\"">"";
            if (jsonobj.favoriteusers[teller].avatar != "" "") {
               
                htmlstring = htmlstring + ""                    <img id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_img\"" src=\""avatars\\"" + htmlencode(jsonobj.favoriteusers[teller].avatar) + ""\""/>"";
            }
            else {
                htmlstring = htmlstring + ""  <p class=\""initials\"" id=\""favoriteUser_name_1\"">""+ htmlencode(get_initials(jsonobj.favoriteusers[teller].username.trim())) + ""</p>"";
            }
             htmlstring = htmlstring + ""                </div>"";
            htmlstring = htmlstring + ""                <p class=\""UserProfileName\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""\"">"" + htmlencode(jsonobj.favoriteusers[teller].username) + ""</p>"";
            htmlstring = htmlstring + ""                <div class=\""tech-slideshowQueues\"">"";
            htmlstring = htmlstring + ""                    <div class=\""noPadding ListAnimation\"">"";
           
            for (teller2 = 0; teller2 < jsonobj.favoriteusers[teller].queueinuser.length; teller2++) {
                if (jsonobj.no_userdetails != ""1"") {
                    if (jsonobj.favoriteusers[teller].busystate == ""1"") {
                        if (queuecallactive(jsonobj, jsonobj.favoriteusers[teller].swyxuserid, jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid) == 0) {
                            htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + htmlencode(jsonobj.favoriteusers[teller].queueinuser[teller2].queuename) + "" <span id=\""favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >("" + jsonobj.favoriteusers[teller].queueinuser[teller2].answeredcalls + "")</span></div>"";
                        }
                        else {
                            htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" style=\""color: var(--red);\"">"" + htmlencode(jsonobj.favoriteusers[teller].queueinuser[teller2].queuename) + "" <span id=\""favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >("" + jsonobj.favoriteusers[teller].queueinuser[teller2].answeredcalls + "")</span></div>"";
                        }
                    }
                    else {
                        htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + htmlencode(jsonobj.favoriteusers[teller].queueinuser[teller2].queuename) + "" <span id=\""favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >("" + jsonobj.favoriteusers[teller].queueinuser[teller2].answeredcalls + "")</span></div>"";
                    }
                }
                else {
                    if (jsonobj.favoriteusers[teller].busystate == ""1"") {
                        if (queuecallactive(jsonobj, jsonobj.favoriteusers[teller].swyxuserid, jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid) == 0) {
                            htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + htmlencode(jsonobj.favoriteusers[teller].queueinuser[teller2].queuename) + "" <span id=\""favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + "" "" + ""</span></div>"";
                        }
                        else {
                            htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" style=\""color: var(--red);\"">"" + htmlencode(jsonobj.favoriteusers[teller].queueinuser[teller2].queuename) + "" <span id=\""favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + "" "" + ""</span></div>"";
                        }
                    }
                    else {
                        htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_"" + jsonobj.favoriteusers[teller].userid + ""_queue_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + htmlencode(jsonobj.favoriteusers[teller].queueinuser[teller2].queuename) + "" <span id=\""favans_"" + jsonobj.favoriteusers[teller].userid + ""_"" + jsonobj.favoriteusers[teller].queueinuser[teller2].queuenameid + ""\"" >"" + "" "" + ""</span></div>"";
                    }
                }

            }
            //htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_1_queue_2\"" style=\""color: var(--red);\"" >Finance</div>"";
           // htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_1_queue_3\"">Logistics</div>"";
           // htmlstring = htmlstring + ""                        <div class=\""queueState\"" id=\""favoriteUser_name_1_queue_3\"">Logisstics</div>"";
            htmlstring = htmlstring + ""                    </div>"";
            htmlstring = htmlstring + ""                </div>"";
            htmlstring = htmlstring + ""            </div>"";
            return htmlstring;
        }
        function update_queuewidget(jsonobj, teller) {
            var teller2;
            var idstring;
           
            for (teller2 = 0; teller2 < jsonobj.subqueueinfo[teller].userinqueue.length; teller2++) {


                if (jsonobj.subqueueinfo[teller].userinqueue[teller2] != null) {
                    idstring = ""#Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid;
                    const conta1 = document.querySelectorAll(idstring);
                    if (conta1.length == 0) {
                        PageMethods.log_to_file(""Error idstring not found in (1) update_queuewidget: "" + idstring, 0);
                    }
                    conta1.forEach((userItem) => {
                        if (!(jsonobj.subqueueinfo[teller].userinqueue[teller2].swyxlogin == ""0"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""0"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""3"")) {
                            if (jsonobj.subqueueinfo[teller].userinqueue[teller2].priority == ""0"") {
                                if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2"") {
                                    userItem.className = ""QueueUserWidget offline"";
                                    userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                }
                                else {
                                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"") {
                                        userItem.className = ""QueueUserWidget offline"";
                                        userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                    }
                                    else {
                                        userItem.className = ""QueueUserWidget offline"";
                                        userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                       
                                    }

                                }
                            }
                            else {
                                if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2"") {
                                    userItem.className = ""QueueUserWidget"";
                                    userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--red"");
                                }
                                else {
                                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"") {
                                        userItem.className = ""QueueUserWidget"";
                                        userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--orange"");
                                    }
                                    else {
                                        userItem.className = ""QueueUserWidget"";
                                        userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--green"");
                                    }

                                }
                            }
                        }   else {
                            if (jsonobj.design == ""0"") {
                                userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--darkgrey"");
                            }
                            else {
                                userItem.style.borderColor = getComputedStyle(document.documentElement).getPropertyValue(""--lightgrey"");
                            }
                        }
                    });

                }
                else {
                    PageMethods.log_to_file(""Error userinqueueelement = null: "", 0);
                }

                idstring = ""#Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid;
                const conta2 = document.querySelectorAll(idstring);
                if (conta2.length == 0) {
                    PageMethods.log_to_file(""Error idstring not found in (2) update_queuewidget: "" + idstring, 0);
                }
                conta2.forEach((userItem) => {
                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2"") {
                        if (queuecallactive(jsonobj, jsonobj.subqueueinfo[teller].userinqueue[teller2].swyxuserid, jsonobj.subqueueinfo[teller].queuenameid) == 1) {

                            if (jsonobj.design == ""0"") {
                                userItem.innerHTML = ""<img src=\""wallboardimages\\agent_dark.png\"" class=\""imcallvis\""></img>"";
                            }
                            else {

                                userItem.innerHTML = ""<img src=\""wallboardimages\\agent_light.png\"" class=\""imcallvis\""></img>"";
                            }
                        }
                        else {

                            if (jsonobj.design == ""0"") {

                                userItem.innerHTML = ""<img src=\""wallboardimages\\phone-solid_dark.png\"" class=\""imcallvis\""></img>"";
                            }
                            else {
                                userItem.innerHTML = ""<img src=\""wallboardimages\\phone-solid_light.png\"" class=\""imcallvis\""></img>"";
                            }
                        }
                        userItem.className = ""callvis"";
                    }
                    else {
                        userItem.innerHTML = "" "";
                        userItem.className = "" "";

                    }
                });



                idstring = ""#LWI_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid;
                const conta3 = document.querySelectorAll(idstring);
                if (conta3.length == 0) {
                    PageMethods.log_to_file(""Error idstring not found in (3) update_queuewidget: "" + idstring, 0);
                }
                conta3.forEach((userItem) => {
                    if (amilongestwaiting(jsonobj, teller, teller2, 1) == true && jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""1"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].swyxlogin == ""1"") {
                        userItem.className = ""LongestWaitingIndicator"";

                    }
                    else {
                        userItem.className = "" "";
                    }

                });
                idstring = ""#QWac_"" + teller.toString() + ""_"" + teller2.toString();
                const conta4 = document.querySelectorAll(idstring);
                if (conta4.length == 0) {
                    PageMethods.log_to_file(""Error idstring not found in (4) update_queuewidget: "" + idstring, 0);
                }
                if (jsonobj.no_userdetails != ""1"") {

                    conta4.forEach((userItem) => {

                        userItem.innerHTML = jsonobj.subqueueinfo[teller].userinqueue[teller2].answeredcalls + "" "" + htmlencode(jsonobj.blocktext8);
                    });
                }
                else {
                    conta4.forEach((userItem) => {
                    userItem.innerHTML =  "" "" ;
                    });
                }

                idstring = ""#quser_"" + teller.toString() + ""_"" + teller2.toString();
                const conta5 = document.querySelectorAll(idstring);
                if (conta5.length == 0) {
                    PageMethods.log_to_file(""Error idstring not found in (5) update_queuewidget: "" + idstring, 0);
                }
                conta5.forEach((userItem) => {
                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""0"") {
                        userItem.innerHTML = htmlencode(jsonobj.subqueueinfo[teller].userinqueue[teller2].username);
                    }
                    else {
                        userItem.innerHTML = htmlencode(jsonobj.subqueueinfo[teller].userinqueue[teller2].username) + "" &#10004;""
                    }
                });

            }
           
            return;
        }
        function amilongestwaiting(jsonobj, teller, orgteller2, source)
        {
            var returnvalue;
          
           
            var curteller2 = -1;;
            var teller2;
            var calcwaitingseconds;
            var calcskilllevel;
            var conmode;
            var timemode;
            var waitingmode;
            var maxtimemode = 5;
            var maxwaitingmode = 20;
            var maxwaiting = 0;
            var maxskilllevel = 9999;
            var curpriority = 20;
            var priority;
            var teller3;

            
            if (jsonobj.subqueueinfo[teller].callstrategy == ""3"")
            {
                return false;
            }
            if (jsonobj.subqueueinfo[teller].callstrategy == ""5"") { 
                //parallel
                returnvalue = false;
                for (teller2 = 0; teller2 < jsonobj.subqueueinfo[teller].userinqueue.length; teller2++) {
                    //  alert(""checking user "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].username);

                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""1"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""0"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].wrapupactive == ""0"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].priority != ""0"" && (!(jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2""))) {
                        if (teller2 == orgteller2) {
                            returnvalue = true;
                        }
                    }
                }
                return returnvalue;
            }
            if (jsonobj.subqueueinfo[teller].callstrategy == ""0"" || jsonobj.subqueueinfo[teller].callstrategy == ""1"" || jsonobj.subqueueinfo[teller].callstrategy == ""2"") {
                for (teller2 = 0; teller2 < jsonobj.subqueueinfo[teller].userinqueue.length; teller2++) {
                    //  alert(""checking user "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].username);

                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""1"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""0"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].wrapupactive == ""0"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].priority != ""0"" && (!(jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2""))) {

                        //    alert(""waitingtime = "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].waitingseconds);
                        if (jsonobj.subqueueinfo[teller].callstrategy == ""2"") {
                            calcwaitingseconds = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].waitingseconds2);
                        }
                        else {
                            if (jsonobj.subqueueinfo[teller].callstrategy == ""1"") {
                                calcwaitingseconds = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].waitingseconds1);
                            }
                            else {
                                calcwaitingseconds = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].waitingseconds);
                            }
                        }
                        priority = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].priority);
                        conmode = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].mode);
                        timemode = parseInt(conmode / 100);
                        
                        waitingmode = parseInt((conmode % 100) / 2);
                        if (waitingmode == 0 && timemode == 0) {
                            continue;
                        }
                        if (timemode == 0) {
                            timemode = 1;
                        }
                        //alert(""user "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].username + ""has time mode "" + timemode + "" waitingmode "" + waitingmode);
                        if (waitingmode < maxwaitingmode) {
                            maxtimemode = timemode;
                            maxwaitingmode = waitingmode;
                            maxwaiting = calcwaitingseconds;
                            curpriority = priority;
                            curteller2 = teller2;
                        }
                        else {
                            if (waitingmode == maxwaitingmode) {
                                if (timemode < maxtimemode) {
                                    maxtimemode = timemode;
                                    maxwaitingmode = waitingmode;
                                    maxwaiting = calcwaitingseconds;
                                    curpriority = priority;
                                    curteller2 = teller2;
                                }
                                else {
                                    if (timemode == maxtimemode) {
                                        if (priority < curpriority) {
                                            maxtimemode = timemode;
                                            maxwaitingmode = waitingmode;
                                            maxwaiting = calcwaitingseconds;
                                            curpriority = priority;
                                            curteller2 = teller2;
                                        }
                                        else {
                                            if (priority == curpriority) {
                                                if (calcwaitingseconds > maxwaiting) {
                                                    maxtimemode = timemode;
                                                    maxwaitingmode = waitingmode;
                                                    maxwaiting = calcwaitingseconds;
                                                    curpriority = priority;
                                                    curteller2 = teller2;
                                                }
                                            }
                                        }

                                    }

                                }
                            }
                           
                        }
                    }
                }
            }
            //end for loop strategy 0,1,2
            //strategy 4
            if (jsonobj.subqueueinfo[teller].callstrategy == ""4"") {
               
                for (teller2 = 0; teller2 < jsonobj.subqueueinfo[teller].userinqueue.length; teller2++) {
                    //  alert(""checking user "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].username);

                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""1"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""0"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].wrapupactive == ""0"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].priority != ""0"" && (!(jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2""))) {

                        //    alert(""waitingtime = "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].waitingseconds);
                        priority = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].priority);
                        calcwaitingseconds = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].waitingseconds2);
                        calcskilllevel = parseInt(jsonobj.subqueueinfo[teller].userinqueue[teller2].skilllevel);
                       
                        //alert(""user "" + jsonobj.subqueueinfo[teller].userinqueue[teller2].username + ""has time mode "" + timemode + "" waitingmode "" + waitingmode);
                        if (priority < curpriority) {
                            
                            maxwaiting = calcwaitingseconds;
                            maxskilllevel = calcskilllevel;
                            curpriority = priority;
                            curteller2 = teller2;
                        }
                        else {
                            if (priority == curpriority) {
                                if (calcskilllevel < maxskilllevel) {
                                    maxwaiting = calcwaitingseconds;
                                    maxskilllevel = calcskilllevel;
                                    curpriority = priority;
                                    curteller2 = teller2;
                                }
                                else {
                                    if (calcskilllevel == maxskilllevel) {
                                        if (calcwaitingseconds > maxwaiting) {
                                            maxwaiting = calcwaitingseconds;
                                            maxskilllevel = calcskilllevel;
                                            curpriority = priority;
                                            curteller2 = teller2;
                                        }
                                    }
                                }
                            }

                        }





                    }
                }
               
            }
            //strategy 4

            //alert(""curteller2 "" + curteller2 + "" orgteller2 "" + orgteller2);
            if (curteller2 == orgteller2)
            {
                returnvalue =  true;
            }
            else
            {
                returnvalue = false;
            }
          //  alert(""end checking"");

            return returnvalue;
        }
        function get_initials(username)
        {
            var initials;
            var teller;
            var len = username.length;
            if (len <= 2)
            {
                initials = username;
            }
            else
            {   for (teller = len -2; teller >= 0; teller--)
                {   if (username.substr(teller, 1) == "" "")
                    {
                        break;
                    }
                }
                if (teller > 0)
                {
                    initials = username.substr(0, 1) + username.substr(teller + 1, 1);
                }
                else
                {
                    initials = username.substr(0, 2);
                }
            }
            initials = initials.toUpperCase();
            return initials;
        }
        function htmlencode(text) {
            return String(text).replace(/&/g, ""&amp;"").replace(/</g, ""&lt;"").replace(/>/g, ""&gt;"").replace(/""/g, ""&quot;"").replace(/'/g, ""&#39;"");
        }
        function create_queuewidget(jsonobj, teller) {


            var htmlstring;
            var teller2;
            var quewidcount = 0;
            var userqueuewidcount = 0;
            var rowcontentcount = 4;
            htmlstring = ""<div class=\""QueueWidget tech-slideshow2\"">"";
            htmlstring = htmlstring + ""                 <div class=\""QueueWidget_header\"">"";
            htmlstring = htmlstring + ""                     <p id=\""QueueHeader_name_1\"">""+ htmlencode(jsonobj.subqueueinfo[teller].queuename) + ""</p>"";
            htmlstring = htmlstring + ""                 </div>"";
            htmlstring = htmlstring + ""                 <div class=\""ListAnimation\"">"";

           
            
            //  alert(""before teller"");
            quewidcount = jsonobj.subqueueinfo.length;
            userqueuewidcount = jsonobj.subqueueinfo[teller].userinqueue.length;
            
            if (quewidcount <= 1)
            {
                rowcontentcount = 10;
            }
            else
            {   if (quewidcount == 2)
                {
                rowcontentcount = 5;
            }
            else if (quewidcount == 3) {
                rowcontentcount = 3;
            }
            else
            {
                rowcontentcount = 2;

            }

            }
            if (parseInt(userqueuewidcount / rowcontentcount) == parseInt(userqueuewidcount / (rowcontentcount - 1)))
            {
                rowcontentcount--;
            }

           // alert(""queuewidcount = "" + quewidcount + "" userqueuewidcount = "" + userqueuewidcount + "" rowcontentcount = "" + rowcontentcount);
            htmlstring = htmlstring + ""                     <div class=\""QueueWidget_content\"">"";
           // rowcontentcount = 1;
            for (teller2 = 0; teller2 < jsonobj.subqueueinfo[teller].userinqueue.length; teller2++) {
                if (teller2 % rowcontentcount == 0 && teller2 > 0)
                {
                    htmlstring = htmlstring + ""                     </div>"";//QueueWidget_content
                    htmlstring = htmlstring + ""                     <div class=\""QueueWidget_content\"">"";
                }
                if (!(jsonobj.subqueueinfo[teller].userinqueue[teller2].swyxlogin == ""0"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""0"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""3"")) {

                    if (jsonobj.subqueueinfo[teller].userinqueue[teller2].priority == ""0"") {
                        if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2"") {
                            htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget  offline\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--red);\"">"";
                        }
                        else {
                            if (jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"") {
                                htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget offline\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--orange);\"">"";
                            }
                            else {
                               
                                    htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget offline\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--green);\"">"";
                            }

                        }
                    }
                    else {
                        if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""5"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2"") {
                            htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--red);\"">"";
                        }
                        else {
                            if (jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""4"") {
                                htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--orange);\"">"";
                            }
                            else {
                               
                                    htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--green);\"">"";
                              

                            }

                        }

                    }
                }
                else {
                    if (jsonobj.design == ""0"") {
                        htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--darkgrey);\"">"";

                     
                    }
                    else {
                      
                        htmlstring = htmlstring + ""                         <div class=\""QueueUserWidget\"" id=\""Queue_"" + jsonobj.subqueueinfo[teller].queuenameid + ""User_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\"" style=\""border-color: var(--lightgrey);\"">"";

                    }
                }


               
                //  alert(""after teller"");
                //if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"")
                {
                   // htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""></div>"";
                }


                if (amilongestwaiting(jsonobj, teller, teller2, 0) == true && jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""1"" && jsonobj.subqueueinfo[teller].userinqueue[teller2].swyxlogin == ""1"") {
                    htmlstring = htmlstring + ""<div class=\""LongestWaitingIndicator\"" id=\""LWI_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""></div>"";
                }
                else {
                    htmlstring = htmlstring + ""<div class=\""\"" id=\""LWI_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""></div>"";
                }
                
                if (jsonobj.subqueueinfo[teller].userinqueue[teller2].busystate == ""1"" || jsonobj.subqueueinfo[teller].userinqueue[teller2].state == ""2"") {
                    //determine whether it is a queue call
                    if (queuecallactive(jsonobj, jsonobj.subqueueinfo[teller].userinqueue[teller2].swyxuserid, jsonobj.subqueueinfo[teller].queuenameid) == 1) {
                        if (jsonobj.design == ""0"") {
                            htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""><img src=\""wallboardimages\\agent_dark.png\"" class=\""imcallvis\""></img></div>"";
                        }
                        else {
                            htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""><img src=\""wallboardimages\\agent_light.png\"" class=\""imcallvis\""></img></div>"";
                        }
                    }
                    else {
                        if (jsonobj.design == ""0"") {
                            htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""><img src=\""wallboardimages\\phone-solid_dark.png\"" class=\""imcallvis\""></img></div>"";
                        }
                        else {
                            htmlstring = htmlstring + ""<div class=\""callvis\"" id=\""Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""><img src=\""wallboardimages\\phone-solid_light.png\"" class=\""imcallvis\""></img></div>"";
                        }
                    }
                }
                else {
                    htmlstring = htmlstring + ""<div class=\""\"" id=\""Phon_"" + jsonobj.subqueueinfo[teller].queuenameid + ""_"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].userid + ""\""></div>"";
                }
               

                htmlstring = htmlstring + ""                             <div class=\""userProfilePic\"">"";
               
                
                if (jsonobj.subqueueinfo[teller].userinqueue[teller2].avatar != "" "") {
  
                    htmlstring = htmlstring + ""      <img id=\""favoriteUser_name_1_img\"" src=\""avatars\\"" + htmlencode(jsonobj.subqueueinfo[teller].userinqueue[teller2].avatar) + ""\"" /> "";
                }
                else {
                   htmlstring = htmlstring + ""  <p class=\""initials\"" id=\""favoriteUser_name_1\"">"" + htmlencode(get_initials(jsonobj.subqueueinfo[teller].userinqueue[teller2].username.trim())) ;
                }

               
                
               

                if (jsonobj.subqueueinfo[teller].userinqueue[teller2].avatar == "" "") {
                    htmlstring = htmlstring + ""</p>"";
                }
                // + ""<img src=\""wallboardimages\\check_light.png\"" style=\""height: 1.1em; width: 1.1em; />

                htmlstring = htmlstring + ""                             </div>"";


                if (jsonobj.subqueueinfo[teller].userinqueue[teller2].vglogin == ""0"") {
                    htmlstring = htmlstring + ""                             <p class=\""QueueUserProfileName no_border\"" id=\""quser_"" + teller.toString() + ""_"" + teller2.toString() + ""\"">"" + htmlencode(jsonobj.subqueueinfo[teller].userinqueue[teller2].username) + ""</p>"";
                }
                else {
                    htmlstring = htmlstring + ""                             <p class=\""QueueUserProfileName no_border\"" id=\""quser_"" + teller.toString() + ""_"" + teller2.toString() + ""\"">"" + htmlencode(jsonobj.subqueueinfo[teller].userinqueue[teller2].username) + "" &#10004;</p>"";
                }
                //test
                if (jsonobj.no_userdetails != ""1"") {
                    
                    htmlstring = htmlstring + ""                             <p class=\""QueueUserProfileName no_border\"" id=\""QWac_"" + teller.toString() + ""_"" + teller2.toString() + ""\"">"" + jsonobj.subqueueinfo[teller].userinqueue[teller2].answeredcalls + "" "" + htmlencode(jsonobj.blocktext8) + ""</p>"";
                } else {
                    htmlstring = htmlstring + ""                             <p class=\""QueueUserProfileName no_border\"" id=\""QWac_"" + teller.toString() + ""_"" + teller2.toString() + ""\"">"" + "" "" + ""</p>"";
                }
                htmlstring = htmlstring + ""                         </div>"";
            }
            htmlstring = htmlstring + ""                     </div>"";//QueueWidget_content
       
           
            htmlstring = htmlstring + ""                   </div>"";//ListAnimation
            htmlstring = htmlstring + ""                </div>"";// QueueWidget tech-slideshow2
           

            return htmlstring;

        }
   </script>
");
    // Passes the new control and a fixed set of values to __PageInspector_SetTraceData before the
    // control is handed back.
    __PageInspector_SetTraceData(new object[] {
    __ctrl,
    null,
    654,
    176106,
    true});
    // Returns the control. The caller places it in the page, so the script is emitted where this
    // literal sits in the markup.
    return __ctrl;
        }
    }
}
