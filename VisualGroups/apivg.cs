/*
 * Answers a request with JSON built from SQL Server queue, user, call and wallboard tables.
 * Page_Load takes the parameters from the query string, or from request headers where the query
 * string left them empty. It checks the caller's credentials and roles against the configuration
 * web service, then validates the parameters in a fixed order. It then calls getjsondata, which
 * runs the SQL for the requested function and builds the JSON text by string concatenation.
 * check_datetime is the format test for both date bounds. The error and datafound flags carry
 * getjsondata's outcome back so Page_Load can pick the status code.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data.SqlClient;

/// <summary>
/// The page class behind the endpoint. All work starts in Page_Load, with getjsondata and
/// check_datetime as helpers. The class has no fields, so nothing is kept between requests.
/// </summary>
public class apirest : System.Web.UI.Page
{
    /// <summary>
    /// Handles one request from start to finish. The steps run in this order: collect parameters,
    /// authenticate, validate, query, then set the status. Every early exit calls Response.End. In
    /// ASP.NET that raises ThreadAbortException, so the Close and return after it are normally not
    /// reached, and the outer catch sees that exception. This is why the final catch must not treat
    /// every exception as a login failure.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        int i;
        string username = string.Empty;
        string password = string.Empty;
        string vgfunction = string.Empty;
        string vgqueuenameid = string.Empty;
        string vgdatetimefrom = string.Empty;
        string vgdatetimeto = string.Empty;
        string vgfilter = string.Empty;
        string vguserid = string.Empty;
        // Set through ref by getjsondata when its SQL work throws; Page_Load turns it into status
        // 500.
        bool error = false;
        // Scratch integer used by both the queue id check and the user id check below; getjsondata
        // converts the strings again itself.
        int queuenameid;
        DateTime datetimefrom = DateTime.Now;
        DateTime datetimeto = DateTime.Now;
        // Progress marker raised in steps of 100 before each stage, so the final catch can log
        // where a failure happened. For example, an exception thrown by the role checks is logged
        // with pos = 300.
        int pos = 100;
        // Starts true and is cleared only after a role check succeeds. It selects between a 401
        // response and a normal close, and it tells the final catch whether it may still set 401.
        bool forbidden = true;
        try
        {
            VGglobal.global_log_to_file("api", "Starting apivg.aspx", 2, 4L);
            try
            {
                // Query string values are read first. A missing key gives null, which is replaced
                // by the empty string so that the later comparisons with string.Empty and
                // String.Compare never see null.
                vgfunction = Request.QueryString["Vgfunction"];
                if (vgfunction == null)
                {
                    vgfunction = string.Empty;
                }
                vgqueuenameid = Request.QueryString["queuenameid"];
                if (vgqueuenameid == null)
                {
                    vgqueuenameid = string.Empty;
                }
                vgdatetimefrom = Request.QueryString["datetimefrom"];
                if (vgdatetimefrom == null)
                {
                    vgdatetimefrom = string.Empty;
                }
                vgdatetimeto = Request.QueryString["datetimeto"];
                if (vgdatetimeto == null)
                {
                    vgdatetimeto = string.Empty;
                }
                vgfilter = Request.QueryString["filter"];
                if (vgfilter == null)
                {
                    vgfilter = string.Empty;
                }
                vguserid = Request.QueryString["userid"];
                if (vguserid == null)
                {
                    vguserid = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the query string is only logged. The variables keep what
                // was assigned so far, and the header loop below can still fill the ones that are
                // empty.
                VGglobal.global_log_to_file("api", $"Catch  error in query string {ex.Message}", 13, 0L);
            }

            pos = 200;
            // Walks every request header by index and takes only the first value of each. Keys are
            // compared case-insensitively, as the third String.Compare argument is true. Username
            // and Password come only from headers. The other six parameters are taken from a
            // header only when the query string left them empty, so the query string wins. For
            // example, ?Vgfunction=users together with a header VGfunction: calls gives users.
            for (i = 0; i < Request.Headers.Count; i++)
            {
                // Every header is logged. The value of a header named Password, in any letter
                // case, is replaced by asterisks before it reaches the log.
                VGglobal.global_log_to_file("api", $"Header = {Request.Headers.GetKey(i)} Value = {(String.Compare(Request.Headers.GetKey(i), "Password", true) == 0 ? "******" : Request.Headers.GetValues(i)[0])}", 2, 4L);

                if (String.Compare(Request.Headers.GetKey(i) , "Username", true) == 0)
                {
                    // A repeated Username header overwrites the earlier one, so the last header
                    // with that key is used.
                    username = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "Password", true) == 0)
                {
                    password = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "VGfunction", true) == 0 && vgfunction == string.Empty)
                {
                    // The check for an empty vgfunction makes a header apply only when the query
                    // string did not set the value.
                    vgfunction = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "queuenameid", true) == 0 && vgqueuenameid == string.Empty)
                {
                    vgqueuenameid = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "datetimefrom", true) == 0 && vgdatetimefrom == string.Empty)
                {
                    vgdatetimefrom = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "datetimeto", true) == 0 && vgdatetimeto == string.Empty)
                {
                    vgdatetimeto = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "filter", true) == 0 && vgfilter == string.Empty)
                {
                    vgfilter = Request.Headers.GetValues(i)[0];
                }
                if (String.Compare(Request.Headers.GetKey(i), "userid", true) == 0 && vguserid == string.Empty)
                {
                    vguserid = Request.Headers.GetValues(i)[0];
                }
            }

            pos = 300;
            // The JSON content type is set before any body is written. Error responses further
            // down keep it even though they send no body.
            Response.ContentType = "application/json";
            // The X markers make leading or trailing spaces in the username visible in the log;
            // the password itself is never written.
            VGglobal.global_log_to_file("api", $"Setting username: X{username}X and password x{"******"}X", 7, 4L);

            // A client for the configuration web service is built for each request. Its base URL
            // comes from get_registry_swyxadmin, and it authenticates with the header credentials
            // as a username token. Empty credentials are passed on unchanged; a refused login
            // surfaces as an exception in the final catch.
            SWConfigDataClientLib.LibManager manager = new SWConfigDataClientLib.LibManager();
            manager.WSBaseUrl = VGglobal.get_registry_swyxadmin("api");
            manager.AuthenticationMode = SWConfigDataClientLib.SProxyObject.AuthenticationMode.UserNameToken;
            manager.Username = username;
            manager.Password = password;

            // Any one of four built-in roles is enough. The || operator stops at the first true
            // result, so a caller holding the first role needs only one service call.
            if (manager.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.IpPbxFunctionCalloutAccess)
                || manager.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.Administrator)
                || manager.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.IpPbxMinimumAccess)
                || manager.HasCurrentUserRole(SWConfigDataClientLib.WSConfigManager.BuildInRoles.ClusterAdministration)
                )
            {
                pos = 400;
                VGglobal.global_log_to_file("api", $"User has some admin rights", 4, 4L);
                // Status 200 is set here in advance; each later failure branch overwrites it with
                // 4xx or 5xx.
                Response.StatusCode = 200;
                forbidden = false;

                pos = 500;
                // The function name must be one of nine values, compared case-insensitively. An
                // empty vgfunction also fails here, because neither the query string nor a header
                // supplied one. Unknown or missing names are answered with 403, not 400.
                if (String.Compare(vgfunction, "queues", true) != 0 &&
                    String.Compare(vgfunction, "users", true) != 0 &&
                    String.Compare(vgfunction, "calls", true) != 0 &&
                    String.Compare(vgfunction, "userattempts", true) != 0 &&
                    String.Compare(vgfunction, "userslog", true) != 0 &&
                    String.Compare(vgfunction, "categories", true) != 0 &&
                    String.Compare(vgfunction, "wallboards", true) != 0 &&
                    String.Compare(vgfunction, "wrapuplogs", true) != 0 &&
                    String.Compare(vgfunction, "firstcall", true) != 0
                    )
                {
                    VGglobal.global_log_to_file("api", $"Unknown vgfunction {vgfunction} : Valid functions are queues, users, calls , userattempts, userslog, categories, wallboards, wrapuplogs and firstcall.", 15, 0L);
                    // Status is set before End because End stops the request and nothing after it
                    // runs.
                    Response.StatusCode = 403;
                    // In ASP.NET, Response.End raises ThreadAbortException to stop the request.
                    // The final catch logs that abort and, because of its type test, leaves the
                    // 403 in place.
                    Response.End();
                    Response.Close();
                    return;
                }

                pos = 600;
                // check_datetime accepts the empty string, so a missing lower bound passes here.
                // Whether a bound is actually required depends on the function and is checked
                // later at pos 800.
                if (!check_datetime(vgdatetimefrom))
                {
                    VGglobal.global_log_to_file("api", $"Datetimefrom {vgdatetimefrom} has wrong format (for instance 2019-11-06T16:12:26.000Z).", 15, 0L);
                    // A malformed lower bound answers 400, and the upper bound is not examined.
                    Response.StatusCode = 400;
                    Response.End();
                    Response.Close();
                    return;
                }

                pos = 700;
                // Same test for the upper bound. When present, it must have exactly the
                // 24-character shape yyyy-MM-ddTHH:mm:ss.fffZ.
                if (!check_datetime(vgdatetimeto))
                {
                    VGglobal.global_log_to_file("api", $"Datetimeto {vgdatetimeto} has wrong format (for instance 2019-11-06T16:12:26.000Z).", 16, 0L);
                    Response.StatusCode = 400;
                    Response.End();
                    Response.Close();
                    return;
                }

                pos = 800;
                // The four functions that select by time (calls, userattempts, userslog,
                // wrapuplogs) need both bounds. queues, users, categories, wallboards and
                // firstcall ignore them. Each missing bound is logged on its own line before a
                // single 400 is sent.
                if (
                    (String.Compare(vgfunction, "calls", true) == 0 ||
                     String.Compare(vgfunction, "userattempts", true) == 0 ||
                     String.Compare(vgfunction, "userslog", true) == 0 ||
                     String.Compare(vgfunction, "wrapuplogs", true) == 0) 
                    && 
                    (vgdatetimefrom == string.Empty ||
                     vgdatetimeto == string.Empty)
                   )
                {
                    if (vgdatetimefrom == string.Empty)
                    {
                        VGglobal.global_log_to_file("api", $"Datetimefrom {vgdatetimefrom} is empty. Not allowed with vgfunction {vgfunction}", 16, 0L);
                    }

                    if (vgdatetimeto == string.Empty)
                    {
                        VGglobal.global_log_to_file("api", $"Datetimeto {vgdatetimeto} is empty. Not allowed with vgfunction {vgfunction}", 16, 0L);
                    }

                    Response.StatusCode = 400;
                    Response.End();
                    Response.Close();
                    return;
                }

                pos = 900;
                // A filter is checked only for calls and userattempts; for any other function the
                // filter text is ignored. Allowed values are all, missed and connected in any
                // letter case. An empty filter adds no condition, the same as all.
                if ((String.Compare(vgfunction, "calls", true) == 0 ||
                     String.Compare(vgfunction, "userattempts", true) == 0) && vgfilter != string.Empty)

                {
                    if (String.Compare(vgfilter, "all", true) != 0 &&
                        String.Compare(vgfilter, "missed", true) != 0 &&
                        String.Compare(vgfilter, "connected", true) != 0
                       )

                    {
                        VGglobal.global_log_to_file("api", $"Unknown filter {vgfilter}  with vgfunction {vgfunction}", 16, 0L);
                        Response.StatusCode = 400;
                        Response.End();
                        Response.Close();
                        return;
                    }
                }

                pos = 1000;
                // A queue id is optional for queues and calls, but when given it must convert to a
                // nonzero Int32.
                if ((String.Compare(vgfunction, "queues", true) == 0 ||
                     String.Compare(vgfunction, "calls", true) == 0) && vgqueuenameid != string.Empty)
                {
                    queuenameid = 0;
                    try
                    {
                        // Convert.ToInt32 throws for non-numeric text and for values outside the
                        // Int32 range.
                        queuenameid = Convert.ToInt32(vgqueuenameid);
                    }
                    catch (Exception)
                    {
                        // The catch maps a failed conversion to 0, so "abc", "0" and "99999999999"
                        // all lead to the 400 below.
                        queuenameid = 0;
                    }

                    if (queuenameid == 0)
                    {
                        VGglobal.global_log_to_file("api", $"Invalid queuenameid {vgqueuenameid}  with vgfunction {vgfunction}", 16, 0L);
                        Response.StatusCode = 400;
                        Response.End();
                        Response.Close();
                        return;
                    }
                }

                pos = 1100;
                // The user id rule mirrors the queue id rule for users, userattempts, userslog and
                // wrapuplogs, and reuses queuenameid as scratch. For example, userid=12 passes and
                // userid=x fails with 400.
                if ((String.Compare(vgfunction, "users", true) == 0 ||
                     String.Compare(vgfunction, "userattempts", true) == 0 ||
                     String.Compare(vgfunction, "userslog", true) == 0 ||
                     String.Compare(vgfunction, "wrapuplogs", true) == 0) && vguserid != string.Empty)
                {
                    queuenameid = 0;
                    try
                    {
                        queuenameid = Convert.ToInt32(vguserid);
                    }
                    catch (Exception)
                    {
                        queuenameid = 0;
                    }

                    if (queuenameid == 0)
                    {
                        VGglobal.global_log_to_file("api", $"Invalid userid {vguserid}  with vgfunction {vgfunction}", 16, 0L);
                        Response.StatusCode = 400;
                        Response.End();
                        Response.Close();
                        return;
                    }
                }

                pos = 1200;
                // Starts true. getjsondata clears it only when one specific queue or user was
                // requested and no row came back.
                bool datafound = true;
                // The JSON text is written before the status is chosen. Because ASP.NET buffers
                // output by default until Flush, the status code set just below still takes
                // effect.
                Response.Write(getjsondata(vgfunction, vgqueuenameid, vgdatetimefrom, vgdatetimeto, vgfilter, vguserid, ref error, ref datafound));
                // An exception inside getjsondata gives 500, which takes precedence over 404.
                // Otherwise a missing single record gives 404, and every other result keeps 200,
                // including an empty array.
                if (error)
                {
                    Response.StatusCode = 500;
                }
                else
                {
                    if (!datafound)
                    {
                        Response.StatusCode = 404;
                    }
                }


                // Flush sends the headers and the buffered body, after which the status code can
                // no longer change.
                Response.Flush();
            }
            else
            {
                // Only logged here. The 401 itself is set just below, because forbidden is still
                // true.
                VGglobal.global_log_to_file("api", $"User has no admin rights!!!!!!", 5, 0L);

            }
            // forbidden is true only when no role matched. That path sets 401 and ends the
            // response; the success path only closes it.
            if (forbidden)
            {
                Response.StatusCode = 401;
                Response.End();
                Response.Close();
            }
            else
            {
                // Close ends the connection without the ThreadAbortException that End raises.
                Response.Close();
            }
        }
        catch (Exception ex)
        {
            // Besides real failures, every Response.End above lands here as ThreadAbortException,
            // so this line is also logged for ordinary early exits. pos shows which step was
            // reached.
            VGglobal.global_log_to_file("api", $"Catch final error {ex.Message} on pos = {pos}", 3, 0L);
            // the PBX refusing the login (no or wrong credentials) lands here before the role check: not allowed either
            if (forbidden && !(ex is System.Threading.ThreadAbortException))
            {
                // ThreadAbortException is excluded so that the early exits and the 401 path keep
                // the status they already set. Any other exception raised before the role check
                // succeeds becomes 401.
                Response.StatusCode = 401;
            }
        }


    }

    /// <summary>
    /// Runs the SQL for one vgfunction on a single connection and returns the JSON text. Only one
    /// branch below can match, since each compares vgfunction case-insensitively with a different
    /// name. String columns are passed through VGglobal.adjust_string_for_json before being placed
    /// between quotes. On any exception, error is set, the failure and query text are logged, and
    /// whatever text was built so far is returned. Ids are converted again here, so Page_Load must
    /// have validated them first.
    /// </summary>
    public string getjsondata(string vgfunction, string vgqueuenameid, string vgdatetimefrom, string vgdatetimeto, string vgfilter, string vguserid, ref bool error, ref bool datafound)
    {
        string jsontxt = string.Empty;
        int queuenameid = 0;
        int userid = 0;
        string query = string.Empty;
        int num;
        // Despite its name, true means no object has been written yet. The first row clears it,
        // and every later row writes a comma separator before its object. Only one branch runs, so
        // the flag is never shared between lists.
        bool notfirst = true;
        // One reader variable serves every branch; each branch opens and closes its own reader on
        // cnn.
        System.Data.SqlClient.SqlDataReader reader;

        // Logs all inputs between X markers so that empty or space-padded values can be seen in
        // the log.
        VGglobal.global_log_to_file("api", $"vgfunction X{vgfunction}X , vgqueuenameid X{vgqueuenameid}X, datetimefrom X{vgdatetimefrom}X, datetimeto X{vgdatetimeto}X, filter X{vgfilter}X ,userid X{vguserid}X, error X{error}X ", 200, 4L);


        // The same connection string is used again in the wallboards branch to open a second
        // connection.
        string connetionString = VGglobal.get_registry_generalconnectionstring("api");
        try
        {
            DateTime v;
            using (SqlConnection cnn = new SqlConnection(connetionString))
            {
                // cnn stays open for the whole branch and is disposed by the using block, also
                // when a query throws.
                cnn.Open();
                if (String.Compare(vgfunction, "queues", true) == 0)
                {
                    if (vgqueuenameid != string.Empty)
                    {
                        // Only a positive id adds the where clause. Zero leaves the query
                        // unfiltered and selects the list form below.
                        queuenameid = Convert.ToInt32(vgqueuenameid);
                    }
                    // Column order matters here. The reader reads values by position, from 0 for
                    // queuenameid up to 24 for callvalidminseconds. Adding or moving a column
                    // means renumbering every IsDBNull and Get call that follows.
                    query = "SELECT [queuenameid],[queuename] ,[priority],[queuecolorfg] ,[queuecolorbg] ,[callstrategy] ,[language] ,[ringtime] ,[forward_nousernumber],[maxwaitingtime] ,[maxwaitingtimenumber] ,[wrapuptime],[notifycolourokfg] ,[notifycolourokbg],[notifycolournotokfg] ,[notifycolournotokbg],[active] ,[license],[swyxuserid] ,[allowuserstochangepreferences],[holdmusic],[lastusermode] ,[lastusercallwithinseconds] ,[lastuserwaitforuserseconds], [callvalidminseconds]   FROM [dbo].[svg_ta_queuenames]";
                    if (queuenameid > 0)
                    {
                        query += $" where queuenameid = {queuenameid}";
                    }

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        reader = cmd.ExecuteReader();
                        // With no id the result is a JSON array; with an id it is a bare object.
                        // The brackets are therefore written only when queuenameid is 0.
                        if (queuenameid == 0)
                        {
                            jsontxt = "[\n";
                        }
                        else
                        {
                            jsontxt = "";
                        }

                        // Read is called once before the do-while loop so the empty case can be
                        // handled separately. No rows gives [] for the list form, or a single
                        // space and datafound false for a single queue.
                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                // Every column follows the same pattern. A SQL NULL is written as
                                // 0, false or an empty string rather than omitted, so clients
                                // always receive every key.
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"queueNameId\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"queueNameId\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    // Text values are escaped by adjust_string_for_json before
                                    // being placed between quotes.
                                    jsontxt += $"\"name\": \"{VGglobal.adjust_string_for_json(reader.GetString(1))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"name\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    jsontxt += $"\"priority\": {reader.GetInt32(2)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"priority\": {0},\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    num = reader.GetInt32(3);
                                    // Colours are stored as one integer and split by integer
                                    // division into a three-element array, highest byte first. For
                                    // example, 1193046 gives 1193046/65536 = 18, (1193046/256)%256
                                    // = 52 and 1193046%256 = 86, so the array is [18, 52, 86].
                                    jsontxt += $"\"queuecolorfg\": [\n{num / 65536},\n{(num / 256) % 256},\n{num % 256}],\n";
                                }
                                else
                                {
                                    // A NULL colour is written as the number 0 rather than an
                                    // array, so clients must accept both shapes.
                                    jsontxt += $"\"queuecolorfg\": {0},\n";
                                }
                                if (!reader.IsDBNull(4))
                                {
                                    num = reader.GetInt32(4);
                                    // The background colour column is published under the key
                                    // color, not queuecolorbg.
                                    jsontxt += $"\"color\": [\n{num / 65536},\n{(num / 256) % 256},\n{num % 256}],\n";
                                }
                                else
                                {
                                    jsontxt += $"\"color\": {0},\n";
                                }
                                if (!reader.IsDBNull(5))
                                {
                                    jsontxt += $"\"callStrategy\": {reader.GetInt32(5)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callStrategy\": {0},\n";
                                }
                                if (!reader.IsDBNull(6))
                                {
                                    jsontxt += $"\"language\": {reader.GetInt32(6)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"language\": {0},\n";
                                }
                                if (!reader.IsDBNull(7))
                                {
                                    jsontxt += $"\"ringtime\": {reader.GetInt32(7)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"ringtime\": {0},\n";
                                }
                                if (!reader.IsDBNull(8))
                                {
                                    jsontxt += $"\"forwardNoUser\": \"{VGglobal.adjust_string_for_json(reader.GetString(8))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"forwardNoUser\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(9))
                                {
                                    jsontxt += $"\"maxWaitingTime\": {reader.GetInt32(9)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"maxWaitingTime\": {0},\n";
                                }
                                if (!reader.IsDBNull(10))
                                {
                                    jsontxt += $"\"forwardMaxWaitingTime\": \"{VGglobal.adjust_string_for_json(reader.GetString(10))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"forwardMaxWaitingTime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(11))
                                {
                                    jsontxt += $"\"wrapupTime\": {reader.GetInt32(11)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"wrapupTime\": {0},\n";
                                }
                                if (!reader.IsDBNull(12))
                                {
                                    num = reader.GetInt32(12);
                                    jsontxt += $"\"notifycolourokfg\": [\n{num / 65536},\n{(num / 256) % 256},\n{num % 256}],\n";
                                }
                                else
                                {
                                    jsontxt += $"\"notifycolourokfg\": {0},\n";
                                }
                                if (!reader.IsDBNull(13))
                                {
                                    num = reader.GetInt32(13);
                                    jsontxt += $"\"notifycolourokbg\": [\n{num / 65536},\n{(num / 256) % 256},\n{num % 256}],\n";
                                }
                                else
                                {
                                    jsontxt += $"\"notifycolourokbg\": {0},\n";
                                }
                                if (!reader.IsDBNull(14))
                                {
                                    num = reader.GetInt32(14);
                                    jsontxt += $"\"notifycolournotokfg\": [\n{num / 65536},\n{(num / 256) % 256},\n{num % 256}],\n";
                                }
                                else
                                {
                                    jsontxt += $"\"notifycolournotokfg\": {0},\n";
                                }
                                if (!reader.IsDBNull(15))
                                {
                                    num = reader.GetInt32(15);
                                    jsontxt += $"\"notifycolournotokbg\": [\n{num / 65536},\n{(num / 256) % 256},\n{num % 256}],\n";
                                }
                                else
                                {
                                    jsontxt += $"\"notifycolournotokbg\": {0},\n";
                                }
                                if (!reader.IsDBNull(16))
                                {
                                    // Bit columns are read with GetBoolean and written as the JSON
                                    // literals true and false.
                                    jsontxt += $"\"active\": {(reader.GetBoolean(16) ? "true" : "false")},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"active\": {"false"},\n";
                                }
                                if (!reader.IsDBNull(18))
                                {
                                    // swyxuserid is read from position 18 of the select list.
                                    jsontxt += $"\"swyxuserid\": {reader.GetInt32(18)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"swyxuserid\": {0},\n";
                                }

                                if (!reader.IsDBNull(19))
                                {
                                    jsontxt += $"\"allowUserToChangePreference\": {(reader.GetBoolean(19) ? "true" : "false")},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"allowUserToChangePreference\": {"false"},\n";
                                }

                                if (!reader.IsDBNull(20))
                                {
                                    jsontxt += $"\"holdMusic\": \"{VGglobal.adjust_string_for_json(reader.GetString(20))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"holdMusic\": \"{""}\",\n";
                                }

                                if (!reader.IsDBNull(21))
                                {
                                    jsontxt += $"\"lastusermode\": {reader.GetInt32(21)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lastusermode\": {0},\n";
                                }

                                if (!reader.IsDBNull(22))
                                {
                                    jsontxt += $"\"lastusercallwithinseconds\": {reader.GetInt32(22)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lastusercallwithinseconds\": {0},\n";
                                }

                                if (!reader.IsDBNull(23))
                                {
                                    jsontxt += $"\"lastuserwaitforuserseconds\": {reader.GetInt32(23)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lastuserwaitforuserseconds\": {0},\n";
                                }

                                if (!reader.IsDBNull(24))
                                {
                                    // The last property has no trailing comma, which keeps the
                                    // object valid JSON. A property added after it must take over
                                    // the comma.
                                    jsontxt += $"\"callvalidminseconds\": {reader.GetInt32(24)}\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callvalidminseconds\": {0}\n";
                                }

                                jsontxt += "}\n";
                            } while (reader.Read());
                            // The array is closed only in list form, matching the opening bracket
                            // written before the loop.
                            if (queuenameid == 0)
                            {
                                jsontxt += "]";
                            }
                        }
                        else
                        {
                            if (queuenameid == 0)
                            {
                                // The list form with no rows replaces the opening bracket with a
                                // complete empty array.
                                jsontxt = "[]";
                            }
                            else
                            {
                                // A single space, rather than an empty body, is returned for a
                                // queue that does not exist. datafound false makes Page_Load
                                // answer 404.
                                jsontxt = " ";
                                datafound = false;
                            }
                        }
                        // Closing the reader frees the connection before the using block disposes
                        // the command.
                        reader.Close();
                    }
                }

                // Works like the queues branch. An optional positive user id selects one object
                // instead of an array, and a missing user gives a single space and datafound
                // false.
                if (String.Compare(vgfunction, "users", true) == 0)
                {
                    if (vguserid != string.Empty)
                    {
                        // The user id was already validated in Page_Load, so the conversion here
                        // repeats a check that has passed.
                        userid = Convert.ToInt32(vguserid);
                    }
                    query = "SELECT [userid],[name],[active],[swyxuserid],[aftercalltimemode] FROM [dbo].[svg_ta_users]";
                    if (userid > 0)
                    {
                        query += $" where userid = {userid}";
                    }

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        reader = cmd.ExecuteReader();

                        if (userid == 0)
                        {
                            jsontxt = "[\n";
                        }
                        else
                        {
                            jsontxt = "";
                        }

                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"userId\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"userId\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    jsontxt += $"\"name\": \"{VGglobal.adjust_string_for_json(reader.GetString(1))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"name\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    jsontxt += $"\"active\": {(reader.GetBoolean(2) ? "true" : "false")},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"active\": {"false"},\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    // swyxUserId is the last property written and closes the
                                    // object without a comma.
                                    jsontxt += $"\"swyxUserId\": {reader.GetInt32(3)}\n";
                                }
                                else
                                {
                                    jsontxt += $"\"swyxUserId\": {0}\n";
                                }
                                jsontxt += "}\n";
                            } while (reader.Read());
                            if (userid == 0)
                            {
                                jsontxt += "]";
                            }
                        }
                        else
                        {
                            if (userid == 0)
                            {
                                jsontxt = "[]";
                            }
                            else
                            {
                                jsontxt = " ";
                                datafound = false;
                            }
                        }
                        reader.Close();
                    }
                }

                // Lists rows of the queue table whose disconnectiontime lies between the two
                // bounds, inclusive at both ends. The list can be narrowed to one queue and by the
                // filter. The result is always an array, even when a queue id is given, and
                // datafound is never cleared here.
                if (String.Compare(vgfunction, "calls", true) == 0)
                {
                    if (vgqueuenameid != string.Empty)
                    {
                        queuenameid = Convert.ToInt32(vgqueuenameid);
                    }
                    // The last selected value, read as position 24 callvalid, is 0 for a missed
                    // call (result 11 to 14) that lasted fewer seconds from starttime to
                    // disconnectiontime than its queue's callvalidminseconds, with NULL counted as
                    // 0. Every other row gives 1. For example, with callvalidminseconds 5, a call
                    // missed after 3 seconds gives 0 and one missed after 8 seconds gives 1. A
                    // connected call with result 20 is always 1.
                    query = "SELECT  [queueid],[queuenameid],[callid],[called],[priority],[starttime],[calling],[userrequesttime],[userid],[phone],[connectiontry],[connectiontime],[disconnectiontime],[endtime] ,[result],[livedate],[callingname],[specialrouting],[connectedusername],[connecteduserid],[connecteduseroutsidevggroup],[lastusermode],[lastuserid],[lastusermodevalid], case when [result] >= 11 and [result] <= 14 and datediff(second, [starttime], [disconnectiontime]) < (select isnull(callvalidminseconds,0) from [dbo].[svg_ta_queuenames] where [dbo].[svg_ta_queuenames].[queuenameid] = [dbo].[svg_ta_queue].[queuenameid]) then 0 else 1 end  FROM [dbo].[svg_ta_queue]";
                    query += " where disconnectiontime >= @datetimefrom and disconnectiontime <= @datetimeto";
                    if (queuenameid > 0)
                    {
                        query += $" and  queuenameid = {queuenameid}";
                    }

                    // missed keeps results 11 to 14, connected keeps result 20, and all adds no
                    // condition, just like an empty filter.
                    if (vgfilter != string.Empty)
                    {
                        if (String.Compare(vgfilter, "missed", true) == 0)
                        {
                            query += $" and result >= 11 and result <= 14";
                        }

                        if (String.Compare(vgfilter, "connected", true) == 0)
                        {
                            query += $" and result = 20";
                        }
                    }

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // AddWithValue with a string sends each bound as text exactly as received,
                        // for example 2019-11-06T16:12:26.000Z. SQL Server converts it when
                        // comparing with disconnectiontime.
                        cmd.Parameters.AddWithValue("@datetimefrom", vgdatetimefrom);
                        cmd.Parameters.AddWithValue("@datetimeto", vgdatetimeto);
                        reader = cmd.ExecuteReader();

                        // The array is opened here whatever the outcome; an empty result replaces
                        // the whole text with [].
                        jsontxt = "[\n";
                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"queueId\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"queueId\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    jsontxt += $"\"queuenameid\": {reader.GetInt32(1)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"queuenameid\": {0},\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    jsontxt += $"\"callid\": {reader.GetInt32(2)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callid\": {0},\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    jsontxt += $"\"called\": \"{VGglobal.adjust_string_for_json(reader.GetString(3))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"called\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(4))
                                {
                                    jsontxt += $"\"priority\": {reader.GetInt32(4)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"priority\": {0},\n";
                                }
                                if (!reader.IsDBNull(5))
                                {
                                    v = reader.GetDateTime(5);
                                    // Timestamps are formatted field by field as ISO 8601 with a
                                    // fixed .000Z suffix. Milliseconds are dropped and the value
                                    // is labelled UTC whatever the database stored. For example,
                                    // 2019-11-06 16:12:26.480 becomes 2019-11-06T16:12:26.000Z. A
                                    // NULL date becomes an empty string.
                                    jsontxt += $"\"starttime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"starttime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(6))
                                {
                                    jsontxt += $"\"calling\": \"{VGglobal.adjust_string_for_json(reader.GetString(6))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"calling\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(7))
                                {
                                    v = reader.GetDateTime(7);
                                    jsontxt += $"\"userrequesttime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"userrequesttime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(8))
                                {
                                    jsontxt += $"\"userid\": {reader.GetInt32(8)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"userid\": {0},\n";
                                }
                                if (!reader.IsDBNull(9))
                                {
                                    jsontxt += $"\"phone\": \"{VGglobal.adjust_string_for_json(reader.GetString(9))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"phone\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(10))
                                {
                                    jsontxt += $"\"connectiontry\": {reader.GetInt32(10)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"connectiontry\": {0},\n";
                                }
                                if (!reader.IsDBNull(11))
                                {
                                    v = reader.GetDateTime(11);
                                    jsontxt += $"\"connectiontime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"connectiontime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(12))
                                {
                                    v = reader.GetDateTime(12);
                                    jsontxt += $"\"disconnectiontime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"disconnectiontime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(13))
                                {
                                    v = reader.GetDateTime(13);
                                    jsontxt += $"\"endtime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"endtime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(14))
                                {
                                    jsontxt += $"\"result\": {reader.GetInt32(14)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"result\": {0},\n";
                                }
                                if (!reader.IsDBNull(15))
                                {
                                    v = reader.GetDateTime(15);
                                    jsontxt += $"\"livedate\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"livedate\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(16))
                                {
                                    jsontxt += $"\"callingname\": \"{VGglobal.adjust_string_for_json(reader.GetString(16))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callingname\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(17))
                                {
                                    jsontxt += $"\"specialrouting\": {reader.GetInt32(17)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"specialrouting\": {0},\n";
                                }
                                if (!reader.IsDBNull(18))
                                {
                                    jsontxt += $"\"connectedusername\": \"{VGglobal.adjust_string_for_json(reader.GetString(18))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"connectedusername\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(19))
                                {
                                    jsontxt += $"\"connecteduserid\": {reader.GetInt32(19)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"connecteduserid\": {0},\n";
                                }
                                if (!reader.IsDBNull(20))
                                {
                                    jsontxt += $"\"connecteduseroutsidevggroup\": {reader.GetInt32(20)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"connecteduseroutsidevggroup\": {0},\n";
                                }
                                if (!reader.IsDBNull(21))
                                {
                                    jsontxt += $"\"lastusermode\": {reader.GetInt32(21)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lastusermode\": {0},\n";
                                }

                                if (!reader.IsDBNull(22))
                                {
                                    jsontxt += $"\"lastuserid\": {reader.GetInt32(22)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lastuserid\": {0},\n";
                                }


                                if (!reader.IsDBNull(23))
                                {
                                    v = reader.GetDateTime(23);
                                    jsontxt += $"\"lastusermodevalid\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lastusermodevalid\": \"{""}\",\n";
                                }

                                if (!reader.IsDBNull(24))
                                {
                                    // callvalid is the last property and closes the object without
                                    // a trailing comma.
                                    jsontxt += $"\"callvalid\": {reader.GetInt32(24)}\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callvalid\": {0}\n";
                                }

                                jsontxt += "}\n";
                            } while (reader.Read());
                            // userid is never assigned in this branch, so it is 0 and the closing
                            // bracket is always appended, matching the opening bracket written
                            // earlier.
                            if (userid == 0)
                            {
                                jsontxt += "]";
                            }
                        }
                        else
                        {
                            jsontxt = "[]";
                        }
                        reader.Close();
                    }
                }

                // Lists incoming user call attempts. Rows of svg_ta_usercalls are joined on callid
                // to the queue table, keeping only isoutgoingcall = 0 and queue calls whose
                // disconnectiontime lies in the range. Because the join is inner, a usercalls row
                // without a matching queue call is never returned. Columns found in both tables
                // are qualified, so startTime is the user call's start while callvalid uses the
                // queue call's start.
                if (String.Compare(vgfunction, "userattempts", true) == 0)
                {
                    if (vguserid != string.Empty)
                    {
                        userid = Convert.ToInt32(vguserid);
                    }
                    query = "SELECT [id] ,[dbo].[svg_ta_usercalls].[userid],  [dbo].[svg_ta_usercalls].[callid] , [dbo].[svg_ta_queue].[queuenameid] ,[isoutgoingcall] ,[wasconnected] ,[discreason] ,[dbo].[svg_ta_usercalls].[starttime],[finishedtime] ,[callextension],[calledextension]  ,[calledname] ,[peersnumber],[peerspabxusername] ,[lcrprefix] ,[chargingdetails]  ,[logdate], [category], case when [result] >= 11 and [result] <= 14 and datediff(second, [dbo].[svg_ta_queue].[starttime], [disconnectiontime]) < (select isnull(callvalidminseconds,0) from [dbo].[svg_ta_queuenames] where [dbo].[svg_ta_queuenames].[queuenameid] = [dbo].[svg_ta_queue].[queuenameid]) then 0 else 1 end  FROM [dbo].[svg_ta_usercalls] inner join [dbo].[svg_ta_queue] on [dbo].[svg_ta_usercalls].[callid] = [dbo].[svg_ta_queue].[callid]";
                    query += " where isoutgoingcall = 0 and disconnectiontime >= @datetimefrom and disconnectiontime <= @datetimeto";
                    if (userid > 0)
                    {
                        // The user condition names the usercalls table explicitly, since both
                        // joined tables have a userid column.
                        query += $" and [dbo].[svg_ta_usercalls].userid = {userid}";
                    }

                    // Here the filter applies to the attempt itself: missed means wasconnected = 0
                    // and connected means wasconnected = 1. This differs from the queue result
                    // codes used by calls.
                    if (vgfilter != string.Empty)
                    {
                        if (String.Compare(vgfilter, "missed", true) == 0)
                        {
                            query += $" and wasconnected = 0";
                        }

                        if (String.Compare(vgfilter, "connected", true) == 0)
                        {
                            query += $" and wasconnected = 1";
                        }
                    }

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@datetimefrom", vgdatetimefrom);
                        cmd.Parameters.AddWithValue("@datetimeto", vgdatetimeto);
                        reader = cmd.ExecuteReader();

                        jsontxt = "[\n";
                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"Id\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"Id\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    jsontxt += $"\"userId\": {reader.GetInt32(1)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"userId\": {0},\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    jsontxt += $"\"callId\": {reader.GetInt32(2)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callId\": {0},\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    jsontxt += $"\"queueNameId\": {reader.GetInt32(3)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"queueNameId\": {0},\n";
                                }
                                if (!reader.IsDBNull(4))
                                {
                                    jsontxt += $"\"isoutgoingcall\": {(reader.GetBoolean(4) ? "true" : "false")},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"isoutgoingcall\": {"false"},\n";
                                }
                                if (!reader.IsDBNull(5))
                                {
                                    jsontxt += $"\"wasConnected\": {(reader.GetBoolean(5) ? "true" : "false")},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"wasConnected\": {"false"},\n";
                                }
                                if (!reader.IsDBNull(6))
                                {
                                    jsontxt += $"\"disconnectReason\": {reader.GetInt32(6)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"disconnectReason\": {0},\n";
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    v = reader.GetDateTime(7);
                                    jsontxt += $"\"startTime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"startTime\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(8))
                                {
                                    v = reader.GetDateTime(8);
                                    jsontxt += $"\"endTime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"endTime\": \"{""}\",\n";
                                }

                                if (!reader.IsDBNull(9))
                                {
                                    // The callextension column is published under the key
                                    // Extension.
                                    jsontxt += $"\"Extension\": \"{VGglobal.adjust_string_for_json(reader.GetString(9))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"Extension\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(10))
                                {
                                    jsontxt += $"\"calledextension\": \"{VGglobal.adjust_string_for_json(reader.GetString(10))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"calledextension\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(11))
                                {
                                    jsontxt += $"\"calledname\": \"{VGglobal.adjust_string_for_json(reader.GetString(11))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"calledname\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(12))
                                {
                                    jsontxt += $"\"peersnumber\": \"{VGglobal.adjust_string_for_json(reader.GetString(12))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"peersnumber\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(13))
                                {
                                    jsontxt += $"\"peerspabxusername\": \"{VGglobal.adjust_string_for_json(reader.GetString(13))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"peerspabxusername\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(14))
                                {
                                    jsontxt += $"\"lcrprefix\": \"{VGglobal.adjust_string_for_json(reader.GetString(14))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"lcrprefix\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(15))
                                {
                                    jsontxt += $"\"chargingdetails\": \"{VGglobal.adjust_string_for_json(reader.GetString(15))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"chargingdetails\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(16))
                                {
                                    v = reader.GetDateTime(16);
                                    jsontxt += $"\"logdate\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"logdate\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(17))
                                {
                                    jsontxt += $"\"category\": {reader.GetInt32(17)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"category\": {0},\n";
                                }

                                if (!reader.IsDBNull(18))
                                {
                                    jsontxt += $"\"callvalid\": {reader.GetInt32(18)}\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callvalid\": {0}\n";
                                }

                                jsontxt += "}\n";
                            } while (reader.Read());
                            // The closing bracket is appended unconditionally because this branch
                            // always opens with [.
                            jsontxt += "]";
                        }
                        else
                        {
                            jsontxt = "[]";
                        }
                        reader.Close();
                    }
                }

                //UPDATE

                if (String.Compare(vgfunction, "userslog", true) == 0)
                {
                    // Sessions that look abandoned are closed before reading. A log row with no
                    // logout gets its last heartbeat as its logout when that heartbeat is over two
                    // minutes old and the user also appears in svg_ta_queuewaitingusers. The
                    // update runs on every userslog request, so the read below already sees these
                    // logout times. For example, a heartbeat at 10:00 with no logout is closed at
                    // 10:00 by a request made at 10:03.
                    query = "update svg_ta_userslog set logout = heartbeat from svg_ta_userslog inner join  svg_ta_queuewaitingusers on svg_ta_userslog.userid = svg_ta_queuewaitingusers.userid where logout is null and heartbeat < dateadd(minute, -2, getdate())";
                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }


                    if (vguserid != string.Empty)
                    {
                        userid = Convert.ToInt32(vguserid);
                    }
                    query = "SELECT  [ID] ,[userid],[queuenameid],[login],[logout] FROM [dbo].[svg_ta_userslog]";
                    // A session is returned when its login or its logout lies within the bounds,
                    // both inclusive. A session that began before the range and ended after it
                    // matches neither test. A row with no logout can match only through its login.
                    query += " where ((login >= @datetimefrom and login <= @datetimeto) or (logout >= @datetimefrom and logout <= @datetimeto))";
                    if (userid > 0)
                    {
                        query += $" and userid = {userid}";
                    }

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@datetimefrom", vgdatetimefrom);
                        cmd.Parameters.AddWithValue("@datetimeto", vgdatetimeto);
                        reader = cmd.ExecuteReader();
                        // Unlike the other list branches, the opening bracket is written only
                        // after the first row is read. No rows gives [ followed by ]\n.
                        if (reader.Read())
                        {
                            jsontxt = "[\n";
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"id\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"id\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    jsontxt += $"\"userId\": {reader.GetInt32(1)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"userId\": {0},\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    num = reader.GetInt32(2);
                                    // queuenameid also encodes the kind of session. A positive
                                    // value is a login to that queue, 0 is a general login, and -1
                                    // and -2 are the states named in the strings. Any other
                                    // negative value writes no action key, only queueNameId.
                                    if (num > 0)
                                    {
                                        jsontxt += $"\"action\": \"queueLogin\",\n";
                                    }
                                    if (num == 0)
                                    {
                                        jsontxt += $"\"action\": \"vgLogin\",\n";
                                    }
                                    if (num == -1)
                                    {
                                        jsontxt += $"\"action\": \"swyxNotAvailable\",\n";
                                    }
                                    if (num == -2)
                                    {
                                        jsontxt += $"\"action\": \"wrapUpTime\",\n";
                                    }

                                    jsontxt += $"\"queueNameId\": {num},\n";
                                }

                                else
                                {
                                    // A NULL queuenameid writes -4 and no action key.
                                    jsontxt += $"\"queueNameId\": {-4},\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    v = reader.GetDateTime(3);
                                    jsontxt += $"\"login\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"login\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(4))
                                {
                                    v = reader.GetDateTime(4);
                                    jsontxt += $"\"logout\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\"\n";
                                }
                                else
                                {
                                    jsontxt += $"\"logout\": \"{""}\"\n";
                                }
                                jsontxt += "}\n";
                            } while (reader.Read());

                            jsontxt += "]";
                        }
                        else
                        {
                            jsontxt = "[";
                            jsontxt += "]\n";
                        }
                        reader.Close();
                    }
                }

                // Lists every call category, with no range or id filter.
                if (String.Compare(vgfunction, "categories", true) == 0)
                {
                    query = "SELECT [callcategoryid],[name] FROM [dbo].[svg_ta_callcategories]";
                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        reader = cmd.ExecuteReader();

                        jsontxt = "[\n";
                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"categoryId\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"categoryId\": {0},\n";
                                }

                                if (!reader.IsDBNull(1))
                                {
                                    // Names are HTML-decoded before JSON escaping, so a stored
                                    // &amp; is sent as &.
                                    jsontxt += $"\"name\": \"{VGglobal.adjust_string_for_json(HttpUtility.HtmlDecode(reader.GetString(1)))}\"\n";
                                }
                                else
                                {
                                    jsontxt += $"\"name\": \"{""}\"\n";
                                }

                                jsontxt += "}\n";
                            } while (reader.Read());
                            jsontxt += "]";
                        }
                        else
                        {
                            jsontxt = "[]";
                        }
                        reader.Close();
                    }
                }

                // Returns one object with the start time of the queue row that has the lowest
                // queueid, never an array. jsontxt is still empty at this point, so the appends
                // build the whole body. An empty table or a NULL start time both give an empty
                // starttime string.
                if (String.Compare(vgfunction, "firstcall", true) == 0)
                {
                    query = "select top(1) starttime from [dbo].[svg_ta_queue] order by queueid";
                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        reader = cmd.ExecuteReader();
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                v = reader.GetDateTime(0);
                                // The doubled braces in the interpolated string produce literal {
                                // and } around the single property.
                                jsontxt += $"{{ \"starttime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\"\n}}\n";
                            }
                            else
                            {
                                jsontxt += $"{{ \"starttime\": \"{""}\"\n}}\n";
                            }
                        }
                        else
                        {
                            jsontxt += $"{{ \"starttime\": \"{""}\"\n}}\n";
                        }
                        reader.Close();
                    }
                }

                // Lists every wallboard configuration and nests two arrays into each object. The
                // queues array is read from svg_ta_wallboardqueues and the users array from
                // svg_ta_wallboardusers, both for that wallboard's id.
                if (String.Compare(vgfunction, "wallboards", true) == 0)
                {
                    query = "SELECT  [wallboardid],[wallboardname] ,[displayname],[design] ,[language] ,[refreshinseconds] ,[waiting_parameter],[agentsbusy_parameter],[agentsavailable_parameter],[avgwaitingtime_parameter] ,[servicelevel_parameter],[missed_parameter],[wallboardtype],[authorisation] FROM [dbo].[svg_ta_wallboardconfigurations]";

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        reader = cmd.ExecuteReader();
                        jsontxt = "[\n";
                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    // num carries the wallboard id into the nested queries below.
                                    num = reader.GetInt32(0);
                                    jsontxt += $"\"wallboardId\": {num},\n";
                                }
                                else
                                {
                                    // A NULL wallboard id becomes 0 and is used with that value in
                                    // the nested queries.
                                    num = 0;
                                    jsontxt += $"\"wallboardId\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    jsontxt += $"\"wallboardname\": \"{VGglobal.adjust_string_for_json(reader.GetString(1))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"wallboardname\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    jsontxt += $"\"displayname\": \"{VGglobal.adjust_string_for_json(reader.GetString(2))}\",\n";
                                }
                                else
                                {
                                    jsontxt += $"\"displayname\": \"{""}\",\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    jsontxt += $"\"design\": {reader.GetInt32(3)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"design\": {0},\n";
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    jsontxt += $"\"language\": {reader.GetInt32(4)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"language\": {0},\n";
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    jsontxt += $"\"refreshinseconds\": {reader.GetInt32(5)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"refreshinseconds\": {0},\n";
                                }

                                if (!reader.IsDBNull(6))
                                {
                                    jsontxt += $"\"waiting_parameter\": {reader.GetInt32(6)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"waiting_parameter\": {0},\n";
                                }

                                if (!reader.IsDBNull(7))
                                {
                                    jsontxt += $"\"agentsbusy_parameter\": {reader.GetInt32(7)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"agentsbusy_parameter\": {0},\n";
                                }

                                if (!reader.IsDBNull(8))
                                {
                                    jsontxt += $"\"agentsavailable_parameter\": {reader.GetInt32(8)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"agentsavailable_parameter\": {0},\n";
                                }

                                if (!reader.IsDBNull(9))
                                {
                                    jsontxt += $"\"avgwaitingtime_parameter\": {reader.GetInt32(9)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"avgwaitingtime_parameter\": {0},\n";
                                }

                                if (!reader.IsDBNull(10))
                                {
                                    jsontxt += $"\"servicelevel_parameter\": {reader.GetInt32(10)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"servicelevel_parameter\": {0},\n";
                                }

                                if (!reader.IsDBNull(11))
                                {
                                    jsontxt += $"\"missed_parameter\": {reader.GetInt32(11)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"missed_parameter\": {0},\n";
                                }

                                if (!reader.IsDBNull(12))
                                {
                                    jsontxt += $"\"wallboardtype\": {reader.GetInt32(12)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"wallboardtype\": {0},\n";
                                }

                                if (!reader.IsDBNull(13))
                                {
                                    // authorisation ends with a comma because the queues and users
                                    // arrays follow inside the same object.
                                    jsontxt += $"\"authorisation\": {reader.GetInt32(13)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"authorisation\": {0},\n";
                                }

                                // A second connection is opened for each wallboard because the
                                // outer reader still holds cnn while its rows are read. SqlClient
                                // does not allow a second command on a connection with an open
                                // reader unless multiple active result sets are enabled.
                                using (SqlConnection wbcnn = new SqlConnection(connetionString))
                                {
                                    // The same first-element flag as notfirst, kept separate for
                                    // the nested arrays and reset before the users array.
                                    bool nextwb = true;
                                    wbcnn.Open();
                                    // query is overwritten here, so the log line after the
                                    // branches shows the last nested query rather than the
                                    // wallboard query.
                                    query = $"SELECT [queuenameid],[waiting_parameter],[agentsbusy_parameter],[agentsavailable_parameter],[avgwaitingtime_parameter],[servicelevel_parameter],[missed_parameter],[sequence] FROM[dbo].[svg_ta_wallboardqueues] where[wallboardid] = {num}";
                                    jsontxt += $"\"queues\":[";
                                    using (SqlCommand wbcmd = new SqlCommand(query, wbcnn))
                                    {
                                        wbcmd.CommandType = System.Data.CommandType.Text;
                                        SqlDataReader wbreader = wbcmd.ExecuteReader();
                                        if (wbreader.Read())
                                        {
                                            do
                                            {
                                                if (!nextwb)
                                                {
                                                    jsontxt += ",\n";
                                                }
                                                else
                                                {
                                                    nextwb = false;
                                                }
                                                jsontxt += "{\n";
                                                if (!wbreader.IsDBNull(0))
                                                {
                                                    jsontxt += $"\"queuenameId\": {wbreader.GetInt32(0)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"queuenameId\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(1))
                                                {
                                                    jsontxt += $"\"waiting_parameter\": {wbreader.GetInt32(1)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"waiting_parameter\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(2))
                                                {
                                                    jsontxt += $"\"agentsbusy_parameter\": {wbreader.GetInt32(2)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"agentsbusy_parameter\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(3))
                                                {
                                                    jsontxt += $"\"agentsavailable_parameter\": {wbreader.GetInt32(3)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"agentsavailable_parameter\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(4))
                                                {
                                                    jsontxt += $"\"avgwaitingtime_parameter\": {wbreader.GetInt32(4)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"avgwaitingtime_parameter\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(5))
                                                {
                                                    jsontxt += $"\"servicelevel_parameter\": {wbreader.GetInt32(5)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"servicelevel_parameter\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(6))
                                                {
                                                    jsontxt += $"\"missed_parameter\": {wbreader.GetInt32(6)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"missed_parameter\": {0},\n";
                                                }

                                                if (!wbreader.IsDBNull(7))
                                                {
                                                    jsontxt += $"\"sequence\": {wbreader.GetInt32(7)}\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"sequence\": {0}\n";
                                                }
                                                jsontxt += "}\n";
                                            } while (wbreader.Read());
                                        }
                                        wbreader.Close();
                                    }
                                    // Closes the queues array and adds the comma before users. A
                                    // wallboard with no queues gives "queues":[].
                                    jsontxt += $"],";
                                    query = $"SELECT [userid],[sequence] FROM[dbo].[svg_ta_wallboardusers] where[wallboardid] = {num}";
                                    jsontxt += $"\"users\":[";
                                    // Resetting the flag keeps the users array from starting with
                                    // a comma left over from the queues array.
                                    nextwb = true;
                                    using (SqlCommand wbcmd = new SqlCommand(query, wbcnn))
                                    {
                                        wbcmd.CommandType = System.Data.CommandType.Text;
                                        SqlDataReader wbreader = wbcmd.ExecuteReader();
                                        if (wbreader.Read())
                                        {
                                            do
                                            {
                                                if (!nextwb)
                                                {
                                                    jsontxt += ",\n";
                                                }
                                                else
                                                {
                                                    nextwb = false;
                                                }
                                                jsontxt += "{\n";
                                                if (!wbreader.IsDBNull(0))
                                                {
                                                    jsontxt += $"\"userId\": {wbreader.GetInt32(0)},\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"userId\": {0},\n";
                                                }
                                                if (!wbreader.IsDBNull(1))
                                                {
                                                    jsontxt += $"\"sequence\": {wbreader.GetInt32(1)}\n";
                                                }
                                                else
                                                {
                                                    jsontxt += $"\"sequence\": {0}\n";
                                                }
                                                jsontxt += "}\n";
                                            } while (wbreader.Read());
                                        }
                                        wbreader.Close();
                                    }
                                    // users is the last property, so the wallboard object then
                                    // closes without a trailing comma.
                                    jsontxt += $"]";

                                }


                                jsontxt += "}\n";
                            } while (reader.Read());
                            jsontxt += "]";
                        }
                        else
                        {
                            jsontxt = "[]";
                        }
                        reader.Close();
                    }

                }

                // Lists wrap-up log entries whose logtime lies within the bounds, inclusive,
                // optionally for one user. The result is always an array, and datafound is never
                // cleared here.
                if (String.Compare(vgfunction, "wrapuplogs", true) == 0)
                {
                    if (vguserid != string.Empty)
                    {
                        userid = Convert.ToInt32(vguserid);
                    }
                    query = "select [wrapuplogid],[userid],[action],[callid],[duration],[logtime] FROM [dbo].[svg_ta_wrapuplogs]";
                    query += " where [logtime] >= @datetimefrom and [logtime] <= @datetimeto";
                    if (userid > 0)
                    {
                        query += $" and userid = {userid}";
                    }

                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@datetimefrom", vgdatetimefrom);
                        cmd.Parameters.AddWithValue("@datetimeto", vgdatetimeto);
                        reader = cmd.ExecuteReader();

                        jsontxt = "[\n";
                        if (reader.Read())
                        {
                            do
                            {
                                if (!notfirst)
                                {
                                    jsontxt += ",\n";
                                }
                                else
                                {
                                    notfirst = false;
                                }
                                jsontxt += "{\n";
                                if (!reader.IsDBNull(0))
                                {
                                    jsontxt += $"\"wrapuplogid\": {reader.GetInt32(0)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"wrapuplogid\": {0},\n";
                                }
                                if (!reader.IsDBNull(1))
                                {
                                    jsontxt += $"\"userid\": {reader.GetInt32(1)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"userid\": {0},\n";
                                }
                                if (!reader.IsDBNull(2))
                                {
                                    // action is published as the stored integer, with no mapping
                                    // to names.
                                    jsontxt += $"\"action\": {reader.GetInt32(2)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"action\": {0},\n";
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    jsontxt += $"\"callid\": {reader.GetInt32(3)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"callid\": {0},\n";
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    jsontxt += $"\"duration\": {reader.GetInt32(4)},\n";
                                }
                                else
                                {
                                    jsontxt += $"\"duration\": {0},\n";
                                }

                                if (!reader.IsDBNull(5))
                                {
                                    v = reader.GetDateTime(5);
                                    jsontxt += $"\"logtime\": \"{v.Year}-{v.Month:00}-{v.Day:00}T{v.Hour:00}:{v.Minute:00}:{v.Second:00}.000Z\"\n";
                                }
                                else
                                {
                                    jsontxt += $"\"logtime\": \"{""}\"\n";
                                }
                                jsontxt += "}\n";
                            } while (reader.Read());
                            jsontxt += "]";
                        }
                        else
                        {
                            jsontxt = "[]";
                        }
                        reader.Close();
                    }
                }
            }
            // Logs the last query text built; this line is reached only when no exception
            // occurred.
            VGglobal.global_log_to_file("api", $"Query =  {query}", 32, 4L);
        }
        catch (Exception ex)
        {
            // Tells Page_Load to answer 500; the query text in the log shows which statement
            // failed.
            error = true;
            VGglobal.global_log_to_file("api", $"Catch final in getjsondata {ex.Message}:\n{query}", 3, 0L);
        }

        return jsontxt;
    }


    /// <summary>
    /// Accepts either an empty string, meaning no bound was given, or exactly the 24-character
    /// shape yyyy-MM-ddTHH:mm:ss.fffZ. The test is positional. It requires fixed separators at
    /// indexes 4, 7, 10, 13, 16, 19 and 23, and a single decimal digit at every other index from 0
    /// to 22. Field values are not range-checked, so only the shape is guaranteed. Page_Load passes
    /// only non-null strings.
    /// </summary>
    private static bool check_datetime(string datetimeex)
    {
        bool OK = true;

        try
        {
            //2019-11-06T16:12:26.000Z
            if (datetimeex == string.Empty)
            {
                // An empty bound is valid here; Page_Load decides separately whether the function
                // needs it.
                return true;
            }

            if (datetimeex.Length == 0)
            {
                return true;
            }

            // The length must be exactly 24, as in 2019-11-06T16:12:26.000Z. A value without
            // milliseconds, or with an offset such as +01:00 instead of Z, fails here.
            if (datetimeex.Length != 24)
            {
                return false;
            }

            // The Z must be at index 23 and the T at index 10.
            if (datetimeex.Substring(23, 1) != "Z" || datetimeex.Substring(10, 1) != "T")
            {
                return false;
            }

            // The date dashes must sit at indexes 4 and 7.
            if (datetimeex.Substring(4, 1) != "-" || datetimeex.Substring(7, 1) != "-")
            {
                return false;
            }

            // The time colons must sit at indexes 13 and 16, and the dot before the milliseconds
            // at index 19.
            if (datetimeex.Substring(13, 1) != ":" || datetimeex.Substring(16, 1) != ":" || datetimeex.Substring(19, 1) != ".")
            {
                return false;
            }

            // The loop stops at index 22, since index 23 has already been checked for Z.
            for (int i = 0; i < 23; i++)
            {

                // Separator indexes are skipped because their characters were checked above.
                if (i == 4 || i == 7 || i == 10 || i == 13 || i == 16 || i == 19)
                {

                }
                else
                {
                    try
                    {
                        // Convert.ToInt32 on a one-character string throws for anything other than
                        // a digit.
                        int tstnum = Convert.ToInt32(datetimeex.Substring(i, 1));
                    }
                    catch
                    {
                        // The first non-digit makes the result false and ends the loop, so later
                        // positions are not examined.
                        OK = false;
                        break;
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // Any exception is only logged, and OK is returned as it stood at that moment.
            VGglobal.global_log_to_file("api", $"Catch final in check_datetime {ex.Message}", 3, 0L);
        }
        // true means the value is empty or has the required shape.
        return OK;
    }
}
