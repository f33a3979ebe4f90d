// The JSON API apivg.aspx (class apirest), over HTTP against the running site, with the PBX login in the
// Username/Password headers; every test writes its own rows (own queue, own user) and reads them back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

/// <summary>
/// Every test builds its own rows with random names or ids, so it relies on no seed data. Results
/// are checked by id and sorted where order is not asserted, so rows left by other tests or runs do
/// not disturb them.
/// </summary>
public class ApiTests
{
    /// <summary>
    /// All test rows are dated on this fixed day, and every period query spans exactly this day.
    /// </summary>
    const string Day = "2024-03-05";
    /// <summary>
    /// Period bounds in the ISO form with milliseconds and Z that the API accepts. The
    /// space-separated form is refused with 400 further down.
    /// </summary>
    const string From = Day + "T00:00:00.000Z", To = Day + "T23:59:59.000Z";

    [Fact]
    public void queues_answers_a_queue_with_its_settings()
    {
        int q = new_queue(7);
        // The foreground colour is packed as 65536*R + 256*G + B, so 65536*10 + 256*20 + 30 =
        // 660510. The API answers it split back into the three channels [10, 20, 30].
        Harness.Scalar($"update svg_ta_queuenames set queuecolorfg = 65536 * 10 + 256 * 20 + 30, callstrategy = 2, ringtime = 25, wrapuptime = 15 where queuenameid = {q}");
        var queue = (Dictionary<string, object>)ok("Vgfunction=queues&queuenameid=" + q);
        Assert.Equal(q, queue["queueNameId"]);
        Assert.Equal(Scalar<string>($"select queuename from svg_ta_queuenames where queuenameid = {q}"), queue["name"]);
        // JavaScriptSerializer turns JSON arrays into object[] and small integers into int. That
        // is why the casts and the boxed int comparisons work.
        Assert.Equal(new object[] { 10, 20, 30 }, (object[])queue["queuecolorfg"]);
        Assert.Equal(2, queue["callStrategy"]);
        Assert.Equal(25, queue["ringtime"]);
        Assert.Equal(15, queue["wrapupTime"]);
        // Comes from new_queue(7), not from the update above.
        Assert.Equal(7, queue["callvalidminseconds"]);
        Assert.Equal(true, queue["active"]);
    }

    [Fact]
    public void users_answers_a_user_with_the_userid_from_a_header()
    {
        // A random suffix keeps the name unique, so the assertion cannot match a row from another
        // run.
        string name = "apiuser-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        int u = insert($"insert into svg_ta_users (name, swyxuserid, active) values ('{name}', 4711, 1)");
        // For users the id travels as a request header, not in the query string.
        var user = (Dictionary<string, object>)ok("Vgfunction=users", new Dictionary<string, string> { { "userid", u.ToString() } });
        Assert.Equal(u, user["userId"]);
        Assert.Equal(name, user["name"]);
        Assert.Equal(true, user["active"]);
        Assert.Equal(4711, user["swyxUserId"]);
    }

    [Fact]
    public void calls_of_a_queue_are_filtered_by_disconnection_time_and_result()
    {
        // A call counts as valid only once it lasts at least 10 seconds.
        int q = new_queue(10);
        // Result 20 is the only result for which new_call also sets connectiontime.
        int answered = new_call(q, 20, "10:00:00", "10:02:00");
        // Lasts 3 seconds, below the queue's 10-second minimum.
        int shortmissed = new_call(q, 11, "10:10:00", "10:10:03");
        int missed = new_call(q, 12, "10:20:00", "10:20:30");
        // This call ends on the next day, after To, so the period filter on disconnectiontime must
        // leave it out of every list below.
        Harness.Scalar($"update svg_ta_queue set disconnectiontime = '2024-03-06 08:00:00' where callid = {new_call(q, 20, "23:59:00", "23:59:30")}");

        var all = calls("calls", q, "");
        // Both sides are sorted because the API's row order is not part of the contract tested
        // here.
        Assert.Equal(new[] { answered, shortmissed, missed }.OrderBy(x => x), all.Select(c => (int)c["callid"]).OrderBy(x => x));
        var call = all.Single(c => (int)c["callid"] == answered);
        Assert.Equal(q, call["queuenameid"]);
        Assert.Equal(20, call["result"]);
        // The stored local times come back as the same wall-clock time with .000Z appended.
        Assert.Equal(Day + "T10:00:00.000Z", call["starttime"]);
        Assert.Equal(Day + "T10:02:00.000Z", call["disconnectiontime"]);
        Assert.Equal("+4930123", call["calling"]);

        // Results 11 and 12 both count as missed. Only result 20 counts as connected.
        var miss = calls("calls", q, "missed");
        Assert.Equal(new[] { shortmissed, missed }.OrderBy(x => x), miss.Select(c => (int)c["callid"]).OrderBy(x => x));
        // a missed call shorter than the queue's callvalidminseconds is not a valid call
        Assert.Equal(0, miss.Single(c => (int)c["callid"] == shortmissed)["callvalid"]);
        // This call lasts 30 seconds, which is at least the 10-second minimum, so it is valid.
        Assert.Equal(1, miss.Single(c => (int)c["callid"] == missed)["callvalid"]);

        Assert.Equal(new[] { answered }, calls("calls", q, "connected").Select(c => (int)c["callid"]));
    }

    [Fact]
    public void userattempts_lists_the_offers_of_incoming_queue_calls_to_a_user()
    {
        int q = new_queue(0);
        int u = insert($"insert into svg_ta_users (name) values ('attempts-{Guid.NewGuid():N}')");
        // One call the user takes (result 20) and one the user refuses (result 12).
        int taken = new_call(q, 20, "11:00:00", "11:05:00"), refused = new_call(q, 12, "11:10:00", "11:11:00");
        offer(u, taken, false, true);
        offer(u, refused, false, false);
        // The refused call gets a second offer marked outgoing. It must not appear, so the refused
        // call is listed once.
        offer(u, refused, true, false);   // outgoing: not an attempt

        // Two rows: the outgoing offer is excluded, leaving one offer per call.
        var all = calls("userattempts", u, "");
        Assert.Equal(2, all.Count);
        var miss = calls("userattempts", u, "missed").Single();
        Assert.Equal(refused, miss["callId"]);
        Assert.Equal(u, miss["userId"]);
        Assert.Equal(q, miss["queueNameId"]);
        Assert.Equal(false, miss["wasConnected"]);
        Assert.Equal(taken, calls("userattempts", u, "connected").Single()["callId"]);
    }

    [Fact]
    public void userslog_first_closes_stale_logins_with_the_last_heartbeat()
    {
        int u = insert($"insert into svg_ta_users (name) values ('userslog-{Guid.NewGuid():N}')");
        // The user's last heartbeat, 30 minutes after the open login below.
        Harness.Scalar($"insert into svg_ta_queuewaitingusers (userid, heartbeat) values ({u}, '{Day} 12:30:00')");
        // Queue 0 with no logout is an open VisualGroups login, which the endpoint reports as
        // vgLogin.
        int vg = insert($"insert into svg_ta_userslog (userid, queuenameid, login) values ({u}, 0, '{Day} 12:00:00')");
        // A queue login that is already closed; its logout must stay as stored.
        int queue = insert($"insert into svg_ta_userslog (userid, queuenameid, login, logout) values ({u}, 42, '{Day} 12:05:00', '{Day} 12:10:00')");

        var rows = calls("userslog", u, "");
        var vglogin = rows.Single(r => (int)r["id"] == vg);
        Assert.Equal("vgLogin", vglogin["action"]);
        Assert.Equal(Day + "T12:00:00.000Z", vglogin["login"]);
        // The open login was closed with the heartbeat time, not with the time of the request.
        Assert.Equal(Day + "T12:30:00.000Z", vglogin["logout"]);
        var queuelogin = rows.Single(r => (int)r["id"] == queue);
        Assert.Equal("queueLogin", queuelogin["action"]);
        Assert.Equal(42, queuelogin["queueNameId"]);
        Assert.Equal(Day + "T12:10:00.000Z", queuelogin["logout"]);
    }

    [Fact]
    public void categories_lists_the_call_categories()
    {
        string name = "category-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        int c = insert($"insert into svg_ta_callcategories (name) values ('{name}')");
        // The endpoint lists every category, so the new one is picked out by its id.
        var category = ((object[])ok("Vgfunction=categories")).Cast<Dictionary<string, object>>().Single(x => (int)x["categoryId"] == c);
        Assert.Equal(name, category["name"]);
    }

    [Fact]
    public void firstcall_answers_the_start_of_the_oldest_call()
    {
        // Ensures the table holds at least one call. The oldest call may still be an older row.
        new_call(new_queue(0), 20, "09:00:00", "09:01:00");
        // The expected value is read as the row with the lowest queueid, matching what the
        // endpoint is expected to answer.
        var first = Convert.ToDateTime(Harness.Scalar("select top(1) starttime from svg_ta_queue order by queueid"));
        Assert.Equal(first.ToString("yyyy-MM-dd'T'HH:mm:ss") + ".000Z", ((Dictionary<string, object>)ok("Vgfunction=firstcall"))["starttime"]);
    }

    [Fact]
    public void wallboards_come_with_their_queues_and_users()
    {
        string name = "wb-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        int w = insert($"insert into svg_ta_wallboardconfigurations (wallboardname, displayname, wallboardtype, authorisation, missed_parameter) values ('{name}', 'Hall', 2, 1, 3)");
        int q1 = new_queue(0), q2 = new_queue(0);
        // Only q1 gets a waiting_parameter.
        Harness.Scalar($"insert into svg_ta_wallboardqueues (wallboardid, queuenameid, waiting_parameter, sequence) values ({w}, {q1}, 4, 1)");
        Harness.Scalar($"insert into svg_ta_wallboardqueues (wallboardid, queuenameid, sequence) values ({w}, {q2}, 2)");
        // No user row is inserted for 9001; the wallboard user is answered from this link row
        // alone.
        Harness.Scalar($"insert into svg_ta_wallboardusers (wallboardid, userid, sequence) values ({w}, 9001, 1)");

        // All wallboards are listed, so this one is found by its id.
        var wb = ((object[])ok("Vgfunction=wallboards")).Cast<Dictionary<string, object>>().Single(x => (int)x["wallboardId"] == w);
        Assert.Equal(name, wb["wallboardname"]);
        Assert.Equal("Hall", wb["displayname"]);
        Assert.Equal(2, wb["wallboardtype"]);
        Assert.Equal(1, wb["authorisation"]);
        var queues = ((object[])wb["queues"]).Cast<Dictionary<string, object>>().ToList();
        Assert.Equal(new[] { q1, q2 }, queues.Select(x => (int)x["queuenameId"]).OrderBy(x => x));
        Assert.Equal(4, queues.Single(x => (int)x["queuenameId"] == q1)["waiting_parameter"]);
        Assert.Equal(9001, ((Dictionary<string, object>)((object[])wb["users"]).Single())["userId"]);
    }

    [Fact]
    public void wrapuplogs_of_a_user_in_the_period()
    {
        int u = insert($"insert into svg_ta_users (name) values ('wrapup-{Guid.NewGuid():N}')");
        int log = insert($"insert into svg_ta_wrapuplogs (userid, action, callid, duration, logtime) values ({u}, 1, 777, 30, '{Day} 14:00:00')");
        // Logged two days later, outside the period, so Single below sees only the first log.
        insert($"insert into svg_ta_wrapuplogs (userid, action, callid, duration, logtime) values ({u}, 2, 778, 10, '2024-03-07 14:00:00')");
        var row = calls("wrapuplogs", u, "").Single();
        Assert.Equal(log, row["wrapuplogid"]);
        Assert.Equal(1, row["action"]);
        Assert.Equal(777, row["callid"]);
        Assert.Equal(30, row["duration"]);
        Assert.Equal(Day + "T14:00:00.000Z", row["logtime"]);
    }

    [Fact]
    public void without_a_valid_pbx_login_the_answer_is_401()
    {
        // Passing null for both credentials leaves out the Username and Password headers entirely.
        Assert.Equal(401, request("Vgfunction=categories", out _, null, null));
        Assert.Equal(401, request("Vgfunction=categories", out _, "vgadmin", "wrong"));
    }

    [Fact]
    public void an_unknown_function_is_forbidden()
    {
        // The misspelt function name must be refused with 403, not 400.
        Assert.Equal(403, request("Vgfunction=queuez", out _));
    }

    [Fact]
    public void bad_dates_filters_and_ids_are_refused_with_400()
    {
        // Date with a space and no T or Z.
        Assert.Equal(400, request($"Vgfunction=calls&datetimefrom=2024-03-05 00:00:00&datetimeto={To}", out _));
        // datetimeto is missing.
        Assert.Equal(400, request($"Vgfunction=calls&datetimefrom={From}", out _));
        // Only an empty filter, missed or connected are accepted.
        Assert.Equal(400, request($"Vgfunction=userattempts&datetimefrom={From}&datetimeto={To}&filter=lost", out _));
        Assert.Equal(400, request("Vgfunction=queues&queuenameid=abc", out _));
    }

    [Fact]
    public void an_unknown_queue_or_user_is_not_found()
    {
        // Assumes no queue or user with id 999999 exists.
        Assert.Equal(404, request("Vgfunction=queues&queuenameid=999999", out _));
        Assert.Equal(404, request("Vgfunction=users&userid=999999", out _));
    }

    // --- helpers ---

    static readonly Random random = new Random();

    /// <summary>
    /// Answers the HTTP status code and hands the body out. Unless told otherwise, it logs in as
    /// vgadmin/vgadmin.
    /// </summary>
    static int request(string query, out string body, string user = "vgadmin", string password = "vgadmin", IDictionary<string, string> headers = null)
    {
        var req = (HttpWebRequest)WebRequest.Create(Harness.Web + "apivg.aspx?" + query);
        if (user != null) req.Headers["Username"] = user;
        if (password != null) req.Headers["Password"] = password;
        foreach (var h in headers ?? new Dictionary<string, string>()) req.Headers[h.Key] = h.Value;
        HttpWebResponse resp;
        // GetResponse throws a WebException for 4xx and 5xx statuses. The catch takes the response
        // carried by the exception, so error statuses are returned like 200. Failures with no
        // response, such as a refused connection, still throw.
        try { resp = (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
        // Disposing the response releases the connection for the next request.
        using (resp)
        using (var reader = new System.IO.StreamReader(resp.GetResponseStream()))
        {
            body = reader.ReadToEnd();
            return (int)resp.StatusCode;
        }
    }

    /// <summary>
    /// Fails the test unless the status is 200. Returns a Dictionary&lt;string, object&gt; for a
    /// JSON object or an object[] for a JSON array.
    /// </summary>
    static object ok(string query, IDictionary<string, string> headers = null)
    {
        Assert.Equal(200, request(query, out string body, headers: headers));
        return new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(body);
    }

    // an endpoint with a period (the test day) and an id filter (queue for calls, user for the others)
    static List<Dictionary<string, object>> calls(string function, int id, string filter)
    {
        // The id parameter is named queuenameid only for calls and userid for every other
        // function.
        string idname = function == "calls" ? "queuenameid" : "userid";
        // An empty filter is still sent, as filter=.
        return ((object[])ok($"Vgfunction={function}&datetimefrom={From}&datetimeto={To}&{idname}={id}&filter={filter}"))
            .Cast<Dictionary<string, object>>().ToList();
    }

    static int insert(string sql) => Convert.ToInt32(Harness.Scalar(sql + "; select @@IDENTITY"));

    /// <summary>
    /// This is an unboxing cast, so T must be exactly the CLR type of the column; for example, int
    /// does not work for a bigint column.
    /// </summary>
    static T Scalar<T>(string sql) => (T)Harness.Scalar(sql);

    /// <summary>
    /// Answers the new queuenameid.
    /// </summary>
    static int new_queue(int callvalidminseconds) =>
        insert($"insert into svg_ta_queuenames (queuename, callvalidminseconds) values ('apiqueue-{Guid.NewGuid():N}', {callvalidminseconds})");

    // a finished call of the queue on the test day; returns its callid
    static int new_call(int queue, int result, string start, string end)
    {
        // The large random callid makes a clash with existing calls unlikely, so lookups by callid
        // find only this call.
        int callid = random.Next(100000000, int.MaxValue);
        Harness.Scalar($"insert into svg_ta_queue (queuenameid, callid, called, calling, starttime, connectiontime, disconnectiontime, result) " +
            $"values ({queue}, {callid}, '200', '+4930123', '{Day} {start}', {(result == 20 ? $"'{Day} {start}'" : "null")}, '{Day} {end}', {result})");
        return callid;
    }

    /// <summary>
    /// The offer times are fixed at 11:00 to 11:01 on the test day, whatever the call's own times
    /// are.
    /// </summary>
    static void offer(int user, int callid, bool outgoing, bool connected) =>
        Harness.Scalar($"insert into svg_ta_usercalls (userid, callid, isoutgoingcall, wasconnected, starttime, finishedtime) " +
            $"values ({user}, {callid}, {(outgoing ? 1 : 0)}, {(connected ? 1 : 0)}, '{Day} 11:00:00', '{Day} 11:01:00')");
}
