// The call-routing endpoint ecrvg.aspx, over HTTP against the running site, as the PBX's call-routing script calls it.
using System;
using System.Data.SqlClient;
using System.Net;
using Xunit;

public class CallRoutingTests
{
    /// <summary>
    /// It must match the rid the site expects; wrong_rid_is_refused shows another one writes
    /// nothing.
    /// </summary>
    const string Rid = "9398517249";

    [Fact]
    public void health_check_answers_ok()
    {
        Assert.Contains("<body>OK</body>", Harness.Get("ecrvg.aspx?rid=" + Rid + "&function=6"));
    }

    // 10 registers the call for its queue name, 0 is refused (no licence; the call enters behind it, first in rank, going on with
    // the row of 10: one history row), 4 offers it to the agent, 2 connects,
    // 12 updates the connected agent, 1 ends it: svg_ta_queueactual -> svg_ta_queue, agent call in svg_ta_usercalls
    [Fact]
    public void whole_call_through_the_queue()
    {
        string qname = "ecr-" + fresh(); int q = queue(qname, 1); int agent = fresh(); int uid = add_agent(q, agent, "201"); int call = fresh();
        // This writes the one history row in svg_ta_queue that the checks below count.
        Assert.Contains("<body>OK</body>", ecr("function=10&callid=" + call + "&called=" + qname + "&calling=0309999999&priority=0&result=0&callingpartyname="));
        Assert.Equal(1, Harness.Scalar("select count(*) from svg_ta_queue where callid = " + call + " and queuenameid = " + q));
        // function 0 refuses while the PBX does not know the site's account (its licence query fails: NoLicense); once the
        // first admin login has registered it, the PBX answers "no licence" as licence system SDC, under which the code lets
        // the first queues in. Refused, the call enters as function 0's procedure would put it there.
        string entered = ecr("function=0&callid=" + call + "&queuenameid=" + q + "&called=" + qname + "&calling=0309999999");
        // Both branches must leave the call in the queue with still only one history row, as
        // checked next.
        if (entered.Contains("<reason>NoLicense</reason>")) Assert.Equal(1, enter(call, q, qname, "0309999999"));
        else Assert.Contains("<body>OK<language>", entered);
        Assert.Equal(1, Harness.Scalar("select count(*) from svg_ta_queue where callid = " + call));
        // Function 4 offers the call to the free member with extension 201, marking the
        // queueactual row result 1 with that user.
        Assert.Contains("<phone>201</phone><waiting>1</waiting><extension>201</extension>", ecr("function=4&callid=" + call + "&deactivatemode=0"));
        Assert.Equal(uid, Harness.Scalar("select userid from svg_ta_queueactual where callid = " + call + " and result = 1"));
        // The same agent-call parameters serve functions 2 and 1; only the end time differs.
        string usercall = "&connecteduserid=" + agent + "&connectedusername=agent" + agent + "&queuenameid=" + q + "&phone=201&usercallstarttime=1000&usercallwasconnected=1";
        Assert.Contains("<body>OK</body>", ecr("function=2&callid=" + call + usercall + "&usercallendtime=1010"));
        Assert.Equal(20, Harness.Scalar("select result from svg_ta_queueactual where callid = " + call + " and connecteduserid = " + agent));
        Assert.Contains("<body>OK</body>", ecr("function=12&callid=" + call + "&connecteduserid=" + agent + "&connectedusername=agentnew"));
        Assert.Equal("agentnew", Harness.Scalar("select connectedusername from svg_ta_queue where callid = " + call + " and result = 20"));
        Assert.Contains("<body>OK</body>", ecr("function=1&callid=" + call + usercall + "&usercallendtime=1060"));
        // Ending the call clears it from svg_ta_queueactual and stamps endtime on the history row.
        Assert.Equal(0, Harness.Scalar("select count(*) from svg_ta_queueactual where callid = " + call));
        Assert.Equal(20, Harness.Scalar("select result from svg_ta_queue where callid = " + call + " and endtime is not null"));
        Assert.Equal(1, Harness.Scalar("select count(*) from svg_ta_usercalls where userid = " + uid + " and callid = " + call + " and wasconnected = 1 and discreason = 1"));
    }

    // 5 hands out the number to call back (the caller's), 1 with callback=1 ends the call as a callback request
    [Fact]
    public void callback_requested()
    {
        string qname = "ecr-" + fresh(); int q = queue(qname, 1); int call = fresh();
        enter(call, q, qname, "0308888888");
        // The answered number is the caller's, not wantedphone.
        Assert.Contains("<phone>0308888888</phone>", ecr("function=5&callid=" + call + "&called=" + qname + "&calling=0308888888&wantedphone=299"));
        Assert.Contains("<body>OK</body>", ecr("function=1&callid=" + call + "&callback=1"));
        // A callback request is stored as result 10.
        Assert.Equal(10, Harness.Scalar("select result from svg_ta_queue where callid = " + call));
        Assert.Equal(0, Harness.Scalar("select count(*) from svg_ta_queueactual where callid = " + call));
    }

    // 3 puts an offered call back into the queue; the agent call is logged as 3 (not answered) or 13 (rejected)
    [Fact]
    public void offered_call_back_to_the_queue_rejected_or_not()
    {
        string qname = "ecr-" + fresh(); int q = queue(qname, 1); int uid = add_agent(q, fresh(), "202"); int call = fresh();
        enter(call, q, qname, "0307777777");
        string usercall = "&queuenameid=" + q + "&phone=202&usercallstarttime=1000&usercallendtime=1020&usercallwasconnected=0";
        // The call must be offered before function 3 can put it back.
        ecr("function=4&callid=" + call + "&deactivatemode=0");
        Assert.Contains("<body>OK</body>", ecr("function=3&callid=" + call + "&rejected=false" + usercall));
        Assert.Equal(3, Harness.Scalar("select discreason from svg_ta_usercalls where userid = " + uid + " and callid = " + call));
        // It is offered again, since function 3 returned it to the queue.
        ecr("function=4&callid=" + call + "&deactivatemode=0");
        Assert.Contains("<body>OK</body>", ecr("function=3&callid=" + call + "&rejected=true" + usercall));
        // After a rejection the call waits again (result 0, no userid), and lastuserid keeps the
        // agent who rejected it.
        Assert.Equal(uid, Harness.Scalar("select lastuserid from svg_ta_queueactual where callid = " + call + " and result = 0 and userid is null"));
        Assert.Equal(13, Harness.Scalar("select discreason from svg_ta_usercalls where userid = " + uid + " and callid = " + call));
    }

    // 11: the agent that picked the call in his visible queue (the agent page sets userrequesttime) is handed out once
    [Fact]
    public void agent_request_handed_out_once()
    {
        string qname = "ecr-" + fresh(); int q = queue(qname, 1); int agent = fresh(); int uid = add_agent(q, agent, "203"); int call = fresh();
        enter(call, q, qname, "0306666666");
        // This is how the agent page marks a call as picked by an agent.
        Harness.Scalar("update svg_ta_queueactual set userid = " + uid + ", userrequesttime = getdate() where callid = " + call);
        Assert.Contains("<phone>agent" + agent + "</phone>", ecr("function=11&callid=" + call));
        // The second request for the same call gets an empty phone.
        Assert.Contains("<phone></phone>", ecr("function=11&callid=" + call));
    }

    // caller name from the LDAP directory (settings as the admin LDAP page stores them, password encrypted):
    // 13 stores it, 4 with ldap=1 answers it, 14 moves the call to its new call id
    [Fact]
    public void caller_name_found_in_ldap()
    {
        using (var conn = new SqlConnection(Harness.ConnectionString))
        {
            conn.Open();
            byte[] pw = VGglobal.encrypt_password("admin", conn, "vgldap", 2, 7);
            // Old LDAP settings are deleted first, so repeated runs do not leave duplicate rows.
            exec(conn, "delete from svg_ta_globalsettings where settingname in ('ldapenableldap', 'ldapserver', 'ldapport', 'ldapauthorisation', 'ldapusername', 'ldappassword', 'ldapsearchstring')");
            exec(conn, "insert into svg_ta_globalsettings (settingname, settingvalue) values ('ldapenableldap', '1'), ('ldapserver', '127.0.0.1'), ('ldapport', @port), ('ldapauthorisation', '2'), " +
                "('ldapusername', 'cn=admin,dc=visualgroups,dc=test'), ('ldapsearchstring', '(ou=people)(dc=visualgroups,dc=test)(telephoneNumber={0})')",
                "@port", Environment.GetEnvironmentVariable("VG_LDAP_PORT") ?? "3389");
            exec(conn, "insert into svg_ta_globalsettings (settingname, settingbinvalue) values ('ldappassword', @pw)", "@pw", pw);
        }
        string qname = "ecr-" + fresh(); int q = queue(qname, 1); add_agent(q, fresh(), "204"); int call = fresh(); int newcall = fresh();
        enter(call, q, qname, "0301234567");
        Assert.Contains("<body>OK</body>", ecr("function=13&callid=" + call + "&calling=0301234567&callingpartyname="));
        // The name comes from the directory entry whose telephoneNumber is the calling number.
        Assert.Equal("Anna Caller", Harness.Scalar("select callingname from svg_ta_queueactual where callid = " + call));
        Assert.Contains("<callingname>Anna Caller</callingname>", ecr("function=4&callid=" + call + "&deactivatemode=0&ldap=1"));
        Assert.Contains("<body>OK</body>", ecr("function=14&callid=" + call + "&newcallid=" + newcall + "&calling=0301234567&callingpartyname="));
        // The name moves with the call to the new call id.
        Assert.Equal("Anna Caller", Harness.Scalar("select callingname from svg_ta_queue where callid = " + newcall));
    }

    // 20 logs an agent in from UC (licence-checked: refused here; unknown user 404), 21 logs him out, 22 his queues' language
    [Fact]
    public void uc_login_logout_and_language()
    {
        // Queue language 2 is what function 22 answers below as nl-NL.
        int q = queue("ecr-" + fresh(), 2); int agent = fresh(); int uid = add_agent(q, agent, "205");
        // The agent exists but has no licence, so the answer is 403, not 404.
        Assert.Equal("403 <html><head></head><body>NOK<reason>NoLicense</reason></body></html>", status_and_body("function=20&swyxuserid=" + agent));
        Assert.Equal("404 <html><head></head><body>NOK<reason>NoVGUser</reason></body></html>", status_and_body("function=20&swyxuserid=" + fresh()));
        Assert.Contains("<body>OK</body>", ecr("function=21&swyxuserid=" + agent));
        // add_agent set ucloginstatus 1; function 21 must reset it to 0.
        Assert.Equal(0, Harness.Scalar("select ucloginstatus from svg_ta_queuewaitingusers where userid = " + uid));
        Assert.Contains("<body>OK<language>nl-NL</language></body>", ecr("function=22&swyxuserid=" + agent));
    }

    [Fact]
    public void enhanced_licence_probe_answers_no_licence()
    {
        Assert.Contains("<body>Noenhancedlicense</body>", ecr("function=100"));
    }

    [Fact]
    public void wrong_rid_is_refused()
    {
        int call = fresh();
        Assert.Contains("<body>geen juiste rid</body>", Harness.Get("ecrvg.aspx?rid=1234&function=10&callid=" + call + "&called=x"));
        Assert.Equal(0, Harness.Scalar("select count(*) from svg_ta_queue where callid = " + call));
    }

    [Fact]
    public void non_numeric_function_is_a_server_error()
    {
        Assert.StartsWith("500 ", status_and_body("function=abc"));
    }

    static string ecr(string query) => Harness.Get("ecrvg.aspx?rid=" + Rid + "&" + query);

    // function 0 refuses without a licence: the call enters the queue as its stored procedure would put it there (answers its rank)
    static object enter(int call, int q, string qname, string calling) =>
        Harness.Scalar(string.Format("select queuerang from svg_sp_insertintoqueue({0}, {1}, '{2}', 0, '{3}', 0, '')", call, q, qname, calling));

    static string status_and_body(string query)
    {
        // A WebException carrying the error response is turned into its status and body, so
        // refusals can be compared as text.
        try { return "200 " + ecr(query); }
        catch (WebException e)
        {
            var r = (HttpWebResponse)e.Response;
            using (var s = new System.IO.StreamReader(r.GetResponseStream())) return (int)r.StatusCode + " " + s.ReadToEnd();
        }
    }

    static readonly Random random = new Random();
    /// <summary>
    /// The lock is there because Random is not thread-safe. Ids start at 100000, well away from 0.
    /// </summary>
    static int fresh() { lock (random) return random.Next(100000, 2000000000); }

    static int queue(string name, int language) =>
        (int)Harness.Scalar("insert into svg_ta_queuenames (queuename, language) values ('" + name + "', " + language + ") returning queuenameid");

    // a VG user in the queue, logged in to VisualGroups and free
    static int add_agent(int queuenameid, int swyxuserid, string extension)
    {
        int uid = (int)Harness.Scalar("insert into svg_ta_users (swyxuserid, name, internalnumbers) values (" + swyxuserid + ", 'agent" + swyxuserid + "', '" + extension + "') returning userid");
        Harness.Scalar("insert into svg_ta_queuemembers (queuenameid, userid) values (" + queuenameid + ", " + uid + ")");
        // Status 1 makes the agent logged in and free, so function 4 can offer him calls.
        Harness.Scalar("insert into svg_ta_queuewaitingusers (userid, ucloginstatus) values (" + uid + ", 1)");
        return uid;
    }

    static void exec(SqlConnection conn, string sql, string name = null, object value = null)
    {
        using (var cmd = new SqlCommand(sql, conn))
        {
            if (name != null) cmd.Parameters.AddWithValue(name, value);
            cmd.ExecuteNonQuery();
        }
    }
}
