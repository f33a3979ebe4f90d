/*
 * Answers HTTP requests from a telephony script against a call-queue database. Page_Load reads
 * every input from the query string, serves only requests whose rid matches a fixed value, and
 * runs the branch chosen by the integer function parameter. Each branch opens its own
 * SqlConnection, calls a stored procedure or query, and writes a small HTML-wrapped reply whose
 * child elements carry the results. Branches that record user calls pass their still-open
 * connection to check_for_usercall before closing it. Caller-name lookups read LDAP settings from
 * svg_ta_globalsettings and run do_searchldap on a task bounded by a timeout, while the
 * queue-insert branch caches per-queue license results in Application state shared by all
 * requests.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.DirectoryServices;

namespace ASP
{
	/// <summary>
	/// Page whose request entry point is Page_Load. check_for_usercall also reads Request, so it
	/// can only be called while the same request is being served. do_searchldap and
	/// escape_ldap_filter are helpers for the caller-name lookups in functions 4, 13 and 14.
	/// </summary>
	public class ecrvg_aspx : System.Web.UI.Page
	{
		/// <summary>
		/// Reads all query values up front, logs the URL and loads the connection string. Only when
		/// rid matches does it run the branch whose number equals function. The branches are
		/// separate if statements, but function is one integer, so at most one of them matches. A
		/// value with no branch, such as 7, writes no body and only logs the end marker. Exceptions
		/// inside the rid block go back to the caller as an Error body; exceptions outside it are
		/// only logged.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
            // Holds the reply text that a branch writes and then logs. Branches that reply with a
            // literal string leave it empty.
            string returnval = string.Empty;
            // Used only by the queue-insert branch to hold its NoLicense reply.
            string strconnectedusername = string.Empty;
            string datasource = Request.QueryString["datasource"];
            string catalog = Request.QueryString["catalog"];
            string rid = Request.QueryString["rid"];
            // Convert.ToInt32 turns a missing query value into 0, so a request without function
            // runs the queue-insert branch. A non-numeric value throws here, before the outer try
            // is entered, so this method does not catch it. The same holds for volgnr, callid,
            // priority, result and deactivatemode in the lines below.
            int function = Convert.ToInt32(Request.QueryString["function"]);
            int volgnr = Convert.ToInt32(Request.QueryString["volgnr"]);
            // The raw callid text is kept next to the parsed integer so the caller-info branches
            // can log the value exactly as it was received.
            string sid = Request.QueryString["callid"];
            int callid = Convert.ToInt32(sid);
            string called = Request.QueryString["called"];
            string queuenameid = Request.QueryString["queuenameid"];
            string wantedphone = Request.QueryString["wantedphone"];
            int priority = Convert.ToInt32(Request.QueryString["priority"]);
            string calling = Request.QueryString["calling"];
            // Starts as the callingpartyname query value. The LDAP lookups in functions 4, 13 and
            // 14 may replace it before it is stored or returned.
            string callingname = Request.QueryString["callingpartyname"];
            int result = Convert.ToInt32(Request.QueryString["result"]);
            string strtel = Request.QueryString["tel"];
            int deactivatemode = Convert.ToInt32(Request.QueryString["deactivatemode"]);
            string swyxuserid = Request.QueryString["connecteduserid"];
            string strswyxuserid = Request.QueryString["swyxuserid"];
            // Parsed in its own try so that a non-numeric or out-of-range value gives 0 instead of
            // aborting the request. A missing value also ends up as 0, because Convert.ToInt32 on
            // null returns 0.
            int connecteduserid;
            try
            {
                connecteduserid = Convert.ToInt32(Request.QueryString["connecteduserid"]);
            }
            catch (Exception)
            {
                connecteduserid = 0;
            }
            // Same guarded parse for the user id that functions 20, 21 and 22 use. Bad or missing
            // input becomes 0 and is passed on to the VGglobal calls as 0.
            int swyxuserid_int;
            try
            {
                swyxuserid_int = Convert.ToInt32(Request.QueryString["swyxuserid"]);
            }
            catch (Exception)
            {
                swyxuserid_int = 0;
            }
            string connectedusername = Request.QueryString["connectedusername"];

            // Outer guard. Any exception from logging, from loading the connection string or from
            // the rid test is logged with its message only. The response then ends with whatever
            // was already written, which may be nothing.
            try
            {
                // Logs the complete request URL, including every query parameter, before anything
                // is checked.
                VGglobal.global_log_to_file("ecr", Convert.ToString(Request.Url), 10, 4);

                // Every branch below opens its own connection from this single string, so a branch
                // never depends on another branch's connection.
                string connectionstring = VGglobal.get_registry_generalconnectionstring("ecr");

                // Requests are served only when rid equals this fixed value. Any other value,
                // including a missing one, gets the fixed refusal body written in the else branch
                // near the end.
                if (rid == "9398517249")
                {
                    // Inner guard for all branches. An exception thrown by a branch is caught at
                    // the end and sent back as an Error body, so the telephony side gets a reply
                    // even when a branch fails.
                    try
                    {
                        VGglobal.global_log_to_file("ecr", string.Format("Entering correct rid {0} and function {1}", Request.Url, function), 12, 4);

                        // Queue insert. It first decides whether the queue may be served, then
                        // calls svg_sp_insertintoqueue and returns that queue's call-handling
                        // settings. If the check fails it returns a NoLicense body and the
                        // procedure is not called.
                        if (function == 0) // insertintoqueue
                        {
                            bool useoldlicensecheck = false;
                            string holdmusic = string.Empty;
                            int ringtime = 0;
                            int rangmodeannouncement = 0;
                            int offercallback = 0;
                            string welcome = string.Empty;
                            bool disconnectafterwelc = false;
                            string seconds = string.Empty;
                            int actualqueueid = 0;
                            int autosend = 0;
                            // Parsed inside the inner try, so a non-numeric queuenameid ends in
                            // the Error reply. The cache key is per queue: queue 7, for example,
                            // uses the Application key License_7.
                            int queuenameidint = Convert.ToInt32(queuenameid);
                            string field = string.Format("License_{0}", queuenameidint);
                            try
                            {
                                // Reads the date string cached for this queue after its last
                                // successful check. Convert.ToString turns a missing Application
                                // entry into an empty string, which gives no match below.
                                seconds = Convert.ToString(Application[field]);
                            }
                            catch (Exception E)
                            {
                                VGglobal.global_log_to_file("ecr", string.Format("Licenseinfo error {0}", E.Message), 12, 0);
                            }
                            // Uses the server's local time. Both the cached date and the seconds
                            // test below depend on it.
                            DateTime datum = DateTime.Now;
                            // Today's date as month, year and day joined by hyphens. This is the
                            // value cached on success and compared on later requests, so a cached
                            // pass expires when the server's local date changes.
                            string stringdatum = string.Format("{0}-{1}-{2}", datum.Month, datum.Year, datum.Day);
                            // The cached pass is used only when it was stored today and the
                            // current second is not 15, 21 or 45. A request arriving on one of
                            // those three seconds runs the full database check even if today's
                            // date is already cached.
                            if (seconds == stringdatum && datum.Second != 15 && datum.Second != 45 && datum.Second != 21)
                                useoldlicensecheck = true;
                            else
                                useoldlicensecheck = false;

                            // One connection serves both the license queries and the stored
                            // procedure. It is closed explicitly after the procedure and disposed
                            // by the using block on every path, including when an exception is
                            // thrown.
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                // start license check. if useoldlicensecheck = false then the checks will be done

                                int licensevalid = 0;
                                // Full check: the queue must be active, and the license counts
                                // must allow it.
                                if (!useoldlicensecheck)
                                {
                                    // Log entry marking that the full check is being run rather
                                    // than the cached pass.
                                    VGglobal.global_log_to_file("ecr", "checking the license", 20, 4);
                                    // queuenameidint is an int, so formatting it into the SQL text
                                    // only ever inserts digits. The query counts the active rows
                                    // for this queue id, and exactly one row is required. A
                                    // missing, inactive or duplicated queue id therefore fails the
                                    // check.
                                    string call = string.Format("select count(*) from svg_ta_queuenames  where queuenameid = {0} and active = '1'", queuenameidint);
                                    VGglobal.global_log_to_file("ecr", call, 30, 4);
                                    using (SqlCommand cmd = new SqlCommand(call, conn))
                                    {
                                        cmd.CommandType = CommandType.Text;
                                        // count(*) comes back as an int, so the direct cast holds.
                                        licensevalid = (int)cmd.ExecuteScalar();
                                    }
                                    // Only a single active row leads on to the license counts; any
                                    // other count is logged and leaves licensevalid at that count,
                                    // which is not 1, so the queue is refused.
                                    if (licensevalid == 1)
                                    {
                                        bool changed = false;
                                        int within_ivrs = 0;
                                        int available_ivrs = -1;
                                        int within_sdks = 0;
                                        int licenseisen = 0;
                                        // Fills the counters through ref parameters; the literal
                                        // arguments are passed through unchanged. available_ivrs
                                        // starts at -1. If the call leaves it at -1, or sets any
                                        // negative value, it is neither positive nor zero, the
                                        // ranking query is skipped, and the queue is refused.
                                        VGglobal.get_licenses_glob("ecr", 0, -1, ref changed, ref within_ivrs, ref within_sdks, ref available_ivrs, ref licenseisen, 6033);
                                        // The sum of within_ivrs and within_sdks. It caps how many
                                        // active queues may be served when available_ivrs is
                                        // exactly 0.
                                        int available_ivr = within_ivrs + within_sdks;
                                        int queueidvolgorde = 0;
                                        // The queue's rank is computed only when available_ivrs is
                                        // 0. The rank is the number of active queues whose id is
                                        // at most this one's.
                                        if (available_ivrs == 0)
                                        {
                                            // Counts active queue ids up to and including this
                                            // one. For active ids 2, 5 and 9, queue 5 ranks 2.
                                            call = string.Format("select count(*) from svg_ta_queuenames  where queuenameid <=  {0} and active = '1'", queuenameidint);
                                            VGglobal.global_log_to_file("ecr", call, 224, 4);
                                            using (SqlCommand cmd = new SqlCommand(call, conn))
                                            {
                                                cmd.CommandType = CommandType.Text;
                                                // count(*) again comes back as an int. The value is
                                                // at least 1 here, because this queue itself is
                                                // active.
                                                queueidvolgorde = (int)cmd.ExecuteScalar();
                                            }
                                        }
                                        // Worked example: with available_ivrs 0, within_ivrs 2 and
                                        // within_sdks 1, the cap is 3. A queue ranked 3rd among
                                        // the active ids passes, and the 4th fails. A positive
                                        // available_ivrs passes every active queue without any
                                        // ranking.
                                        if (available_ivrs > 0 || (queueidvolgorde > 0 && queueidvolgorde <= available_ivr))
                                        {
                                            licensevalid = 1;
                                            // Today's date is cached under the per-queue key only
                                            // on success, so a refused queue is checked again on
                                            // its next request.
                                            Application[field] = stringdatum;
                                        }
                                        else
                                            licensevalid = 0;
                                    }
                                    else
                                        VGglobal.global_log_to_file("ecr", "count != 1", 20, 4);
                                }
                                else
                                {
                                    // The cached date matched, so the database and license lookups
                                    // are skipped and the queue counts as licensed.
                                    VGglobal.global_log_to_file("ecr", "license already checked, continue", 350, 4);
                                    licensevalid = 1;
                                }

                                // end license check
                                int agentselectiontype = 90;
                                // These variables hold outputs of svg_sp_insertintoqueue. The
                                // reply is built only when licensevalid is 1, and that is also the
                                // only case in which the procedure runs. Their defaults, including
                                // the 90 above, therefore never reach the reply.
                                string callinginfo = string.Empty;
                                string extensioninfo = string.Empty;
                                string phoneinfo = string.Empty;
                                int reactivatevalue = 0;
                                int ldaporcrm = 0;
                                int agentbyname = 0;

                                // The procedure runs only for a licensed queue. Output parsing
                                // after it throws on unusable values, which sends the request to
                                // the Error reply instead of to either reply below.
                                if (licensevalid == 1)
                                {
                                    VGglobal.global_log_to_file("ecr", string.Format("going to  svg_sp_insertintoqueue with callid  {0} and queuenameid = {1}", callid, queuenameidint), 12204, 4);
                                    // Parameters are added in a fixed order and addressed by
                                    // position, both when they are typed and when they are read
                                    // back. Inserting or reordering one shifts every later index,
                                    // including the reads of indexes 7 to 22 after execution.
                                    using (SqlCommand cmd = new SqlCommand("svg_sp_insertintoqueue", conn))
                                    {
                                        cmd.CommandType = CommandType.StoredProcedure;
                                        // AddWithValue infers the SQL type from the C# value. The
                                        // following lines then force the SQL type, size and
                                        // direction explicitly, so the inferred type does not
                                        // matter.
                                        cmd.Parameters.AddWithValue("@callid", callid);
                                        cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[0].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@queuenameid", queuenameidint);
                                        cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[1].Direction = ParameterDirection.Input;
                                        // The string inputs are typed as VarChar of size 256, here
                                        // and for calling and callingname.
                                        cmd.Parameters.AddWithValue("@called", called);
                                        cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                        cmd.Parameters[2].Size = 256;
                                        cmd.Parameters[2].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@priority", priority);
                                        cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[3].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@calling", calling);
                                        cmd.Parameters[4].SqlDbType = SqlDbType.VarChar;
                                        cmd.Parameters[4].Size = 256;
                                        cmd.Parameters[4].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@result", result);
                                        cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[5].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@callingname", callingname);
                                        cmd.Parameters[6].SqlDbType = SqlDbType.VarChar;
                                        cmd.Parameters[6].Size = 256;
                                        cmd.Parameters[6].Direction = ParameterDirection.Input;
                                        // From here on the parameters are outputs. Indexes 7 to 22
                                        // are read back in this same order after execution.
                                        cmd.Parameters.Add("@language", SqlDbType.Int);
                                        cmd.Parameters[7].Direction = ParameterDirection.Output;
                                        // The empty string only gives AddWithValue something to
                                        // infer from. The type is then forced to Int and the
                                        // direction to Output, so the value the procedure returns
                                        // replaces it.
                                        cmd.Parameters.AddWithValue("@queuerang", "");
                                        cmd.Parameters[8].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[8].Direction = ParameterDirection.Output;
                                        // Output strings are declared with size 255 so the
                                        // procedure's returned text fits the parameter.
                                        cmd.Parameters.Add("@holdmusic", SqlDbType.VarChar, 255);
                                        cmd.Parameters[9].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@ringtime", SqlDbType.Int);
                                        cmd.Parameters[10].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@queueid", SqlDbType.Int);
                                        cmd.Parameters[11].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@rangmodeannouncement", SqlDbType.Int);
                                        cmd.Parameters[12].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@offercallback", SqlDbType.Int);
                                        cmd.Parameters[13].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@callbackinterval", SqlDbType.Int);
                                        cmd.Parameters[14].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@callbackconnectto", SqlDbType.VarChar, 255);
                                        cmd.Parameters[15].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@callbackannouncement", SqlDbType.VarChar, 255);
                                        cmd.Parameters[16].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@welcomevf", SqlDbType.VarChar, 255);
                                        cmd.Parameters[17].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@disconnectafterwelcomevf", SqlDbType.Bit);
                                        cmd.Parameters[18].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@rankannouncementvf", SqlDbType.VarChar, 255);
                                        cmd.Parameters[19].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@Ca_Gap", SqlDbType.Int);
                                        cmd.Parameters[20].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@Ra_Timeout", SqlDbType.Int);
                                        cmd.Parameters[21].Direction = ParameterDirection.Output;
                                        cmd.Parameters.Add("@Agent_by_Name", SqlDbType.Int);
                                        cmd.Parameters[22].Direction = ParameterDirection.Output;
                                        // Final Int output at index 23, set up the same way as the
                                        // output at index 8.
                                        cmd.Parameters.AddWithValue("@returnval", "");
                                        cmd.Parameters[23].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[23].Direction = ParameterDirection.Output;
                                        VGglobal.global_log_to_file("ecr", "Before executing sp", 440, 4);
                                        // Runs the insert. The output values can only be read
                                        // after this call returns.
                                        cmd.ExecuteNonQuery();
                                        // Each output goes through string.Format, which turns a
                                        // DBNull into an empty string. Convert.ToInt32 throws on
                                        // that empty string, so a NULL integer output ends in the
                                        // Error reply. The @language output kept here in autosend
                                        // selects the language tag in the reply.
                                        autosend = Convert.ToInt32(string.Format("{0}", cmd.Parameters[7].Value));
                                        int queuerang = Convert.ToInt32(string.Format("{0}", cmd.Parameters[8].Value));
                                        holdmusic = string.Format("{0}", cmd.Parameters[9].Value);
                                        ringtime = Convert.ToInt32(string.Format("{0}", cmd.Parameters[10].Value));
                                        // Ring times outside 5 to 10000 are replaced by 20. An
                                        // output of 3 or of 20000 becomes 20, while 30 is kept.
                                        if (ringtime < 5 || ringtime > 10000)
                                            ringtime = 20;
                                        actualqueueid = Convert.ToInt32(string.Format("{0}", cmd.Parameters[11].Value));
                                        rangmodeannouncement = Convert.ToInt32(string.Format("{0}", cmd.Parameters[12].Value));
                                        offercallback = Convert.ToInt32(string.Format("{0}", cmd.Parameters[13].Value));
                                        // The @callbackinterval output is kept in
                                        // agentselectiontype. It is sent only in the callback form
                                        // of the reply.
                                        agentselectiontype = Convert.ToInt32(string.Format("{0}", cmd.Parameters[14].Value));
                                        // The @callbackconnectto and @callbackannouncement outputs
                                        // are kept in callinginfo and extensioninfo. They are sent
                                        // only in the callback form of the reply.
                                        callinginfo = string.Format("{0}", cmd.Parameters[15].Value);
                                        extensioninfo = string.Format("{0}", cmd.Parameters[16].Value);
                                        welcome = string.Format("{0}", cmd.Parameters[17].Value);
                                        // The Bit output formats as True or False, which
                                        // Convert.ToBoolean parses back. The value is sent as 1 or
                                        // 0.
                                        disconnectafterwelc = Convert.ToBoolean(string.Format("{0}", cmd.Parameters[18].Value));
                                        // The @rankannouncementvf output is sent in the reply's
                                        // rankannouncementvf element.
                                        phoneinfo = string.Format("{0}", cmd.Parameters[19].Value);
                                        // @Ca_Gap and @Ra_Timeout are kept in ldaporcrm and
                                        // reactivatevalue and sent as the CAGap and RATimeout
                                        // elements.
                                        ldaporcrm = Convert.ToInt32(string.Format("{0}", cmd.Parameters[20].Value));
                                        reactivatevalue = Convert.ToInt32(string.Format("{0}", cmd.Parameters[21].Value));
                                        agentbyname = Convert.ToInt32(string.Format("{0}", cmd.Parameters[22].Value));
                                        VGglobal.global_log_to_file("ecr", string.Format("actualqueueid = {0} and welcome = {1} welcome par1 {2} par2 {3} disconnect {4}", actualqueueid, welcome, Convert.ToString(cmd.Parameters["@welcomevf"].Value), Convert.ToString(cmd.Parameters["@welcomevf"].Value), disconnectafterwelc), 12204, 4);
                                        // Closed here because no further queries follow. The outer
                                        // using still disposes the connection on every path.
                                        conn.Close();
                                    }
                                }
                                // end sp_inserttovgqueue

                                if (licensevalid == 1)
                                {
                                    // A callback value of 2 is sent as 1 and adds the three
                                    // callback elements. Any other value is sent unchanged in the
                                    // shorter reply, which has no callback elements.
                                    if (offercallback == 2)
                                    {
                                        offercallback = 1;
                                        // The format arguments must stay aligned with the
                                        // placeholder numbers: {5} to {7} carry the callback
                                        // interval, connect-to and announcement outputs. At most
                                        // one of the five conditional terms is non-empty, so
                                        // autosend 2 yields nl-NL. A value outside 0 to 4 yields
                                        // an empty language element.
                                        returnval = string.Format("<html><head></head><body>OK<language>{0}</language><ringtime>{1}</ringtime><holdmusic>{2}</holdmusic><rankannoucement>{3}</rankannoucement><callback>{4}</callback><callbackinterval>{5}</callbackinterval><callbackconnectto>{6}</callbackconnectto><callbackannouncement>{7}</callbackannouncement><welcomevf>{8}</welcomevf><disconnectafterwelcomevf>{9}</disconnectafterwelcomevf><rankannouncementvf>{10}</rankannouncementvf><CAGap>{11}</CAGap><RATimeout>{12}</RATimeout><AgentByName>{13}</AgentByName></body></html>",
                                           (autosend == 0 ? "de-DE" : "") +
                                           (autosend == 1 ? "en-GB" : "") +
                                           (autosend == 2 ? "nl-NL" : "") +
                                           (autosend == 3 ? "fr-FR" : "") +
                                           (autosend == 4 ? "it-IT" : ""), ringtime, holdmusic, rangmodeannouncement, offercallback, agentselectiontype, callinginfo, extensioninfo, welcome, disconnectafterwelc ? 1 : 0, phoneinfo, ldaporcrm, reactivatevalue, agentbyname);
                                    }
                                    else
                                        returnval = string.Format("<html><head></head><body>OK<language>{0}</language><ringtime>{1}</ringtime><holdmusic>{2}</holdmusic><rankannoucement>{3}</rankannoucement><callback>{4}</callback><welcomevf>{5}</welcomevf><disconnectafterwelcomevf>{6}</disconnectafterwelcomevf><rankannouncementvf>{7}</rankannouncementvf><CAGap>{8}</CAGap><RATimeout>{9}</RATimeout><AgentByName>{10}</AgentByName></body></html>",
                                           (autosend == 0 ? "de-DE" : "") +
                                           (autosend == 1 ? "en-GB" : "") +
                                           (autosend == 2 ? "nl-NL" : "") +
                                           (autosend == 3 ? "fr-FR" : "") +
                                           (autosend == 4 ? "it-IT" : ""), ringtime, holdmusic, rangmodeannouncement, offercallback, welcome, disconnectafterwelc ? 1 : 0, phoneinfo, ldaporcrm, reactivatevalue, agentbyname);

                                    // The reply is written first and then logged in full.
                                    Response.Write(returnval);
                                    VGglobal.global_log_to_file("ecr", returnval, 10001, 4);
                                }
                                else
                                {
                                    // Reply when the queue is inactive, unknown or over the
                                    // license limit. svg_sp_insertintoqueue was not called in this
                                    // case.
                                    strconnectedusername = "<html><head></head><body><reason>NoLicense</reason></body></html>";
                                    Response.Write(strconnectedusername);
                                    VGglobal.global_log_to_file("ecr", strconnectedusername, 10002, 4);
                                }
                            }
                        }

                        // Call ended. A callback value of "1" hands the call to
                        // svg_sp_callbackfromtel. Any other value, including a missing one, hands
                        // it to svg_sp_disconnectfromtel. Both procedures take only the callid.
                        if (function == 1)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                // The comparison is against the exact string "1". A missing
                                // parameter is null and takes the disconnect path.
                                if (Request.QueryString["callback"] == "1")
                                {
                                    using (SqlCommand cmd = new SqlCommand("svg_sp_callbackfromtel", conn))
                                    {
                                        cmd.CommandType = CommandType.StoredProcedure;
                                        cmd.Parameters.AddWithValue("@callid", callid);
                                        cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[0].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@returnval", "");
                                        cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[1].Direction = ParameterDirection.Output;
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                else
                                {
                                    using (SqlCommand cmd = new SqlCommand("svg_sp_disconnectfromtel", conn))
                                    {
                                        cmd.CommandType = CommandType.StoredProcedure;
                                        cmd.Parameters.AddWithValue("@callid", callid);
                                        cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[0].Direction = ParameterDirection.Input;
                                        cmd.Parameters.AddWithValue("@returnval", "");
                                        cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                        cmd.Parameters[1].Direction = ParameterDirection.Output;
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                // This has to run before conn.Close, because it issues its insert
                                // on this open connection. It catches its own errors, so the OK
                                // reply below is written even if the user-call record fails.
                                check_for_usercall(conn, function, callid, false);

                                conn.Close();
                            }
                            // The reply carries no data. If a procedure fails it throws, and the
                            // request gets the Error reply instead.
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10011, 4);

                        }
                        // Call connected to a user. The branch stores connecteduserid (0 if
                        // missing or non-numeric) and connectedusername for the call, then records
                        // the user call.
                        if (function == 2)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                using (SqlCommand cmd = new SqlCommand("svg_sp_connectfromtelgroupinfo", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    // The guarded integer parsed at the top is used here, so a bad
                                    // connecteduserid is sent as 0 rather than failing the
                                    // request.
                                    cmd.Parameters.AddWithValue("@connecteduserid", connecteduserid);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@connectedusername", connectedusername);
                                    cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[2].Size = 256;
                                    cmd.Parameters[2].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[3].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                }
                                // Records the user call through check_for_usercall. Function 2
                                // takes its user id, name and phone from the query (see
                                // check_for_usercall).
                                check_for_usercall(conn, function, callid, false);
                                conn.Close();
                            }
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10021, 4);
                        }
                        // Reactivate the call. A rejected value of "true", in any letter case,
                        // picks the rejected variant of the procedure, and the flag is also passed
                        // on so the user-call record is stored with function code 13.
                        if (function == 3)
                        {
                            string spstring = "svg_sp_reactivatefromtel";
                            bool rejected = false;
                            // ToLower is called on the raw query value. A request without rejected
                            // therefore throws here and gets the Error reply.
                            if (Request.QueryString["rejected"].ToLower() == "true")
                            {
                                rejected = true;
                                spstring = "svg_sp_reactivaterejectedfromtel";
                            }
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                using (SqlCommand cmd = new SqlCommand(spstring, conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[1].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                }
                                // The rejected flag decides whether the stored function code is 3
                                // or 13.
                                check_for_usercall(conn, function, callid, rejected);
                                conn.Close();
                            }
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10031, 4);

                        }
                        // Wait for a user. The branch calls svg_sp_waitforuser, can look up the
                        // caller's name in LDAP, and returns phone, waiting, extension and routing
                        // details.
                        if (function == 4)
                        {
                            // Default ring time, used again if the output cannot be converted.
                            int ringtime = 20;
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                // An ldap value of "1" enables the caller-name lookup and adds a
                                // callingname element to the reply. Any other value, or none,
                                // leaves both out.
                                string ldap = Request.QueryString["ldap"];

                                // All parameters after deactivatemode are outputs, read by
                                // position at indexes 2 to 7 after execution.
                                using (SqlCommand cmd = new SqlCommand("svg_sp_waitforuser", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@deactivatemode", deactivatemode);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@phone", "");
                                    cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[2].Size = 256;
                                    cmd.Parameters[2].Direction = ParameterDirection.Output;
                                    cmd.Parameters.AddWithValue("@extension", "");
                                    cmd.Parameters[3].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[3].Size = 256;
                                    cmd.Parameters[3].Direction = ParameterDirection.Output;
                                    cmd.Parameters.AddWithValue("@waiting", "");
                                    cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[4].Direction = ParameterDirection.Output;
                                    cmd.Parameters.AddWithValue("@routing", "");
                                    cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[5].Direction = ParameterDirection.Output;
                                    cmd.Parameters.AddWithValue("@ringtime", "");
                                    cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[6].Direction = ParameterDirection.Output;
                                    cmd.Parameters.AddWithValue("@calling", "");
                                    cmd.Parameters[7].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[7].Size = 256;
                                    cmd.Parameters[7].Direction = ParameterDirection.Output;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[8].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[8].Direction = ParameterDirection.Output;
                                    // Runs the procedure once. The outputs are read individually
                                    // below.
                                    cmd.ExecuteNonQuery();

                                    // Each output is converted in its own try, so one bad value
                                    // falls back to its default (empty string, 0 or 20) and is
                                    // logged, and the other outputs are still read.
                                    string phone;
                                    try
                                    {
                                        phone = string.Format("{0}", cmd.Parameters[2].Value);
                                    }
                                    catch (Exception)
                                    {
                                        VGglobal.global_log_to_file("ecr", "error converting phone", 0, 4);
                                        phone = string.Empty;
                                    }
                                    string extension;
                                    try
                                    {
                                        extension = string.Format("{0}", cmd.Parameters[3].Value);
                                    }
                                    catch (Exception)
                                    {
                                        VGglobal.global_log_to_file("ecr", "error converting extension", 0, 4);
                                        extension = string.Empty;
                                    }
                                    int waiting;
                                    try
                                    {
                                        // A NULL output formats as an empty string, which fails to
                                        // convert, so waiting falls back to 0.
                                        waiting = Convert.ToInt32(string.Format("{0}", cmd.Parameters[4].Value));
                                    }
                                    catch (Exception)
                                    {
                                        VGglobal.global_log_to_file("ecr", "error converting waiting", 0, 4);
                                        waiting = 0;
                                    }
                                    int routing;
                                    try
                                    {
                                        // routing decides which reply layout is used below. The
                                        // fallback 0 selects the plain layout.
                                        routing = Convert.ToInt32(string.Format("{0}", cmd.Parameters[5].Value));
                                    }
                                    catch (Exception)
                                    {
                                        VGglobal.global_log_to_file("ecr", "error converting routing special", 0, 4);
                                        routing = 0;
                                    }
                                    try
                                    {
                                        ringtime = Convert.ToInt32(string.Format("{0}", cmd.Parameters[6].Value));
                                    }
                                    catch (Exception)
                                    {
                                        VGglobal.global_log_to_file("ecr", "error converting ringtime", 0, 4);
                                        ringtime = 20;
                                    }
                                    // The whole lookup sits inside a try that only logs errors. A
                                    // settings or directory failure leaves callingname as it was,
                                    // and the reply is still produced.
                                    if (ldap == "1")
                                    {
                                        try
                                        {
                                            // The number to look up is the @calling output of
                                            // svg_sp_waitforuser. It replaces the query's calling
                                            // value for the rest of this branch.
                                            calling = Convert.ToString(cmd.Parameters[7].Value);
                                            // LDAP stuff starts here
                                            int ldapenabled = 0;
                                            // Lookup state: credentials stay empty unless
                                            // authorisation mode 2 or 3 loads them, and the
                                            // timeout stays 8 seconds unless a setting overrides
                                            // it.
                                            string ldapusername = string.Empty;
                                            string ldappassword = string.Empty;
                                            int ldapauthorisation;
                                            string orgsearchstring = string.Empty;
                                            int ldapport;
                                            int ldaptimeoutinseconds = 8;
                                            int index_ou;
                                            int index_or = 0;
                                            int index_dc;
                                            int index_fc = 0;
                                            string company = string.Empty;
                                            string naam = string.Empty;
                                            string search_ou = string.Empty;
                                            string search_dc = string.Empty;

                                            // The lookup proceeds only when ldapenableldap is 1. A
                                            // missing row makes ExecuteScalar return null, which
                                            // Convert.ToInt32 turns into 0, so LDAP counts as
                                            // disabled and callingname keeps its query value.
                                            string sqlldapenabled = string.Format("SELECT isnull(settingvalue, 0) from svg_ta_globalsettings where settingname = 'ldapenableldap'");
                                            VGglobal.global_log_to_file("ecr", sqlldapenabled, 555, 4);

                                            using (SqlCommand cmdldapenabled = new SqlCommand(sqlldapenabled, conn))
                                            {
                                                ldapenabled = Convert.ToInt32(cmdldapenabled.ExecuteScalar());
                                            }
                                            if (ldapenabled == 1)
                                            {
                                                string sqldirentryserver = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapserver'");
                                                VGglobal.global_log_to_file("ecr", sqldirentryserver, 555, 4);

                                                string ldapserver;
                                                using (SqlCommand cmdldapserver = new SqlCommand(sqldirentryserver, conn))
                                                {
                                                    // The server name becomes the host part of the LDAP
                                                    // path. A missing row gives an empty host.
                                                    ldapserver = Convert.ToString(cmdldapserver.ExecuteScalar());
                                                }

                                                string sqlsearchstring = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapsearchstring'");
                                                VGglobal.global_log_to_file("ecr", sqlsearchstring, 555, 4);

                                                using (SqlCommand cmdsearchstring = new SqlCommand(sqlsearchstring, conn))
                                                {
                                                    // The configured filter may contain (dc=...) and
                                                    // (ou=...) terms, which are moved into the path
                                                    // below, and marks the place for the number with
                                                    // {0}.
                                                    orgsearchstring = Convert.ToString(cmdsearchstring.ExecuteScalar());
                                                }

                                                string sqlldapport = string.Format("SELECT isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'ldapport'");
                                                VGglobal.global_log_to_file("ecr", sqlldapport, 555, 4);

                                                using (SqlCommand cmdldapport = new SqlCommand(sqlldapport, conn))
                                                {
                                                    // A missing row converts to 0 and is still written
                                                    // into the path as port 0.
                                                    ldapport = Convert.ToInt32(cmdldapport.ExecuteScalar());
                                                }

                                                string sqlldapauthorisation = string.Format("SELECT isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'ldapauthorisation'");
                                                VGglobal.global_log_to_file("ecr", sqlldapauthorisation, 555, 4);

                                                using (SqlCommand cmdldapauthorisation = new SqlCommand(sqlldapauthorisation, conn))
                                                {
                                                    // Authorisation modes: 2 and 3 load credentials
                                                    // here, 1 and 3 request encryption in do_searchldap,
                                                    // and any other value uses neither.
                                                    ldapauthorisation = Convert.ToInt32(cmdldapauthorisation.ExecuteScalar());
                                                }

                                                // check if tiomeoutseconds is configured, if not then standard value is 8.
                                                string sqlldapcount = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'ldaptimeoutinseconds'");
                                                VGglobal.global_log_to_file("ecr", sqlldapcount, 555, 4);

                                                int ldapcount;
                                                using (SqlCommand cmdldapcount = new SqlCommand(sqlldapcount, conn))
                                                {
                                                    // The timeout value is read only when its row
                                                    // exists. With no row the timeout stays 8 seconds,
                                                    // and a row with a NULL value also yields 8 through
                                                    // isnull.
                                                    ldapcount = Convert.ToInt32(cmdldapcount.ExecuteScalar());
                                                }

                                                if (ldapcount > 0)
                                                {
                                                    string sqlldaptimeoutseconds = string.Format("SELECT isnull(settingvalue, '8') from svg_ta_globalsettings where settingname = 'ldaptimeoutinseconds'");
                                                    VGglobal.global_log_to_file("ecr", sqlldaptimeoutseconds, 555, 4);
                                                    using (SqlCommand cmdldaptimeoutinseconds = new SqlCommand(sqlldaptimeoutseconds, conn))
                                                    {
                                                        // The same number of seconds bounds the task wait
                                                        // below and the directory searcher's own time
                                                        // limits.
                                                        ldaptimeoutinseconds = Convert.ToInt32(cmdldaptimeoutinseconds.ExecuteScalar());
                                                    }
                                                }
                                                // end setting ldaptimeoutseconds

                                                if (ldapauthorisation == 2 || ldapauthorisation == 3)
                                                {
                                                    string sqldirentryusername = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapusername'");
                                                    VGglobal.global_log_to_file("ecr", sqldirentryusername, 555, 4);

                                                    using (SqlCommand cmdldapusername = new SqlCommand(sqldirentryusername, conn))
                                                    {
                                                        // The bind user name is read only in modes 2 and 3.
                                                        // In other modes it stays empty, and do_searchldap
                                                        // does not set it.
                                                        ldapusername = Convert.ToString(cmdldapusername.ExecuteScalar());
                                                    }

                                                    string sqldirentrypassword = string.Format("SELECT isnull(settingbinvalue, convert(varbinary, '')) from svg_ta_globalsettings where settingname = 'ldappassword'");
                                                    VGglobal.global_log_to_file("ecr", sqldirentrypassword, 555, 4);

                                                    using (SqlCommand cmdldappassword = new SqlCommand(sqldirentrypassword, conn))
                                                    {
                                                        // The password is stored as binary in
                                                        // settingbinvalue. It is decrypted through
                                                        // VGglobal.decrypt_password on the same open
                                                        // connection.
                                                        byte[] encryptedpassword = (byte[])cmdldappassword.ExecuteScalar();
                                                        ldappassword = VGglobal.decrypt_password("ecr", conn, encryptedpassword, 2, 16);

                                                    }

                                                }

                                                // Takes the text between "(dc=" and the next ")",
                                                // matching case-insensitively. For
                                                // (&(ou=Sales)(dc=example)(telephoneNumber={0}))
                                                // index_dc is 12, index_fc is 23 and search_dc is
                                                // "example". Without a closing parenthesis search_dc
                                                // stays empty.
                                                index_dc = orgsearchstring.IndexOf("(dc=", StringComparison.OrdinalIgnoreCase);
                                                if (index_dc >= 0)
                                                {
                                                    index_fc = orgsearchstring.IndexOf(")", index_dc);
                                                    if (index_fc >= 0)
                                                        search_dc = orgsearchstring.Substring(index_dc + 4, index_fc - index_dc - 4);
                                                }
                                                // The same extraction for the first (ou=...) term.
                                                // In the example index_ou is 2, index_or is 11 and
                                                // search_ou is "Sales".
                                                index_ou = orgsearchstring.IndexOf("(ou=", StringComparison.OrdinalIgnoreCase);
                                                if (index_ou >= 0)
                                                {
                                                    index_or = orgsearchstring.IndexOf(")", index_ou);
                                                    if (index_or >= 0)
                                                        search_ou = orgsearchstring.Substring(index_ou + 4, index_or - index_ou - 4);
                                                }
                                                // The filter starts as the configured text, and the
                                                // terms moved into the path are cut out of it below.
                                                string newsearchstring = orgsearchstring;
                                                string direntrystring;

                                                try
                                                {
                                                    if (index_dc >= 0 && index_ou >= 0)
                                                        if (index_ou < index_dc)
                                                        {
                                                            direntrystring = string.Format("LDAP://{0}:{1}/ou={2},dc={3}", ldapserver, ldapport, search_ou, search_dc);
                                                            newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                            newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                        }
                                                        else
                                                        {
                                                            // dc appears first here, so the path lists dc before
                                                            // ou. The format arguments {3} and {2} are swapped
                                                            // for that reason. ou is the later term and is cut
                                                            // first.
                                                            direntrystring = string.Format("LDAP://{0}:{1}/dc={3},ou={2}", ldapserver, ldapport, search_ou, search_dc);
                                                            newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                            newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                        }
                                                    else if (index_dc < 0 && index_ou < 0)
                                                        direntrystring = string.Format("LDAP://{0}:{1}", ldapserver, ldapport);
                                                    else if (index_dc >= 0)
                                                    {
                                                        // Only a dc term: it becomes the path's base and is
                                                        // cut from the filter.
                                                        direntrystring = string.Format("LDAP://{0}:{1}/dc={2}", ldapserver, ldapport, search_dc);
                                                        newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                    }
                                                    else
                                                    {
                                                        // Only an ou term: it becomes the path's base and is
                                                        // cut from the filter.
                                                        direntrystring = string.Format("LDAP://{0}:{1}/ou={2}", ldapserver, ldapport, search_ou);
                                                        newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                    }

                                                }
                                                catch (Exception)
                                                {
                                                    // Any exception from the cutting, such as a
                                                    // Substring index out of range, falls back to the
                                                    // bare server path and the untouched filter.
                                                    direntrystring = string.Format("LDAP://{0}:{1}", ldapserver, ldapport);
                                                    newsearchstring = orgsearchstring;
                                                }

                                                // Every {0} in the filter is replaced by the number
                                                // from the procedure.
                                                newsearchstring = newsearchstring.Replace("{0}", calling);
                                                // The password appears in the log only as ******
                                                // when one is set. An empty password is logged as
                                                // the empty string.
                                                VGglobal.global_log_to_file("ecr", string.Format("Doing LDAP with initstring {0} searchstring {1} authentication {2} user {3} password {4}  orgsearchstring {5} timeout {6}", direntrystring, newsearchstring, ldapauthorisation, ldapusername, ldappassword == string.Empty ? ldappassword : "******", orgsearchstring, ldaptimeoutinseconds), 4477, 4);

                                                // The search runs on a thread-pool task so the wait
                                                // below can give up after the configured seconds.
                                                // do_searchldap catches its own exceptions and
                                                // returns null, so the task normally completes with
                                                // null instead of faulting.
                                                Task<SearchResult> taskldap = Task.Run(
                                                () => do_searchldap(direntrystring, ldapauthorisation, newsearchstring, ldapusername, ldappassword, ldaptimeoutinseconds)
                                                );
                                                VGglobal.global_log_to_file("ecr", string.Format("After starting task"), 4477, 4);

                                                SearchResult ldapresult = null;
                                                // On timeout the task is left running and its result
                                                // is never read. ldapresult stays null, which clears
                                                // callingname below.
                                                if (taskldap.Wait(TimeSpan.FromSeconds(ldaptimeoutinseconds)))
                                                {
                                                    VGglobal.global_log_to_file("ecr", string.Format("Task wait = true"), 4477, 4);
                                                    ldapresult = taskldap.Result;
                                                }
                                                else
                                                    VGglobal.global_log_to_file("ecr", string.Format("Task timed out after {0} seconds.", ldaptimeoutinseconds), 4477, 0);

                                                // A found entry supplies company and cn. Each is
                                                // read in its own try, so a missing attribute is
                                                // logged and left empty without losing the other.
                                                if (ldapresult != null)
                                                {
                                                    try
                                                    {
                                                        // Values stored as byte arrays are decoded as UTF-8.
                                                        // Any other value is converted with
                                                        // Convert.ToString.
                                                        if (ldapresult.Properties["company"][0].GetType().IsArray)
                                                            company = Encoding.UTF8.GetString((byte[])ldapresult.Properties["company"][0]);
                                                        else
                                                            company = Convert.ToString(ldapresult.Properties["company"][0]);
                                                    }
                                                    catch (Exception Ex)
                                                    {
                                                        VGglobal.global_log_to_file("ecr", string.Format("Error getting company from ldap: {0}", Ex.Message), 8234, 0);
                                                    }
                                                    try
                                                    {
                                                        if (ldapresult.Properties["cn"][0].GetType().IsArray)
                                                            naam = Encoding.UTF8.GetString((byte[])ldapresult.Properties["cn"][0]);
                                                        else
                                                            naam = Convert.ToString(ldapresult.Properties["cn"][0]);
                                                    }
                                                    catch (Exception Ex)
                                                    {
                                                        VGglobal.global_log_to_file("ecr", string.Format("Error getting cn from ldap: {0}", Ex.Message), 8234, 0);
                                                    }
                                                    // With company North Office and cn Front Desk the
                                                    // name becomes "North Office - Front Desk". Without
                                                    // a company it is just "Front Desk". If no entry is
                                                    // found, or the wait times out, the name is set to
                                                    // empty.
                                                    if (company == string.Empty)
                                                        callingname = naam;
                                                    else
                                                        callingname = string.Format("{0} - {1}", company, naam);
                                                }
                                                else
                                                    callingname = string.Empty;
                                                VGglobal.global_log_to_file("ecr", string.Format("Resulting callingname from ldap: {0}", callingname), 8234, 4);
                                            }
                                            // LDAP stuff ends here
                                        }
                                        catch (Exception E)
                                        {
                                            VGglobal.global_log_to_file("ecr", string.Format("Error in LDAP procedure : {0} ", E.Message), 1555, 0);
                                        }
                                    }
                                    // From here the reply is built from phone, waiting, routing
                                    // and extension, and, with ldap "1", from the name resolved
                                    // above.
                                    VGglobal.global_log_to_file("ecr", "before creating answers", 10641, 4);
                                    if (ldap == "1")
                                    {
                                        // In the case lines below, routing 3 and 4 also give
                                        // reason NoAgent, with subreason 3 or 4. Any other
                                        // routing, including the fallback 0, gives only phone,
                                        // waiting, callingname and extension.
                                        switch (routing)
                                        {
                                            case 1: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                // The placeholders are out of argument order: {3} is
                                                // callingname and {4} is the routing value used as
                                                // subreason.
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{4}</subreason><callingname>{3}</callingname><extension>{5}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", callingname, routing, extension);
                                                break;
                                            case 2: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{4}</subreason><callingname>{3}</callingname><extension>{5}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", callingname, routing, extension);
                                                break;
                                            case 3: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{4}</subreason><callingname>{3}</callingname><extension>{5}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", callingname, routing, extension);
                                                break;
                                            case 4: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{4}</subreason><callingname>{3}</callingname><extension>{5}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", callingname, routing, extension);
                                                break;
                                            default:
                                                // Plain layout for routing values outside 1 to 4,
                                                // still carrying callingname because ldap was "1".
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><callingname>{2}</callingname><extension>{3}</extension></body></html>", phone, waiting, callingname, extension);
                                                break;
                                        }

                                    }
                                    else
                                    {
                                        // Same routing rules without the callingname element. Here
                                        // {3} is the routing value and {4} the extension.
                                        switch (routing)
                                        {
                                            case 1: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{3}</subreason><extension>{4}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", routing, extension);
                                                break;
                                            case 2: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{3}</subreason><extension>{4}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", routing, extension);
                                                break;
                                            case 3: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{3}</subreason><extension>{4}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", routing, extension);
                                                break;
                                            case 4: // Routing is to out of this solution ; must set in reason and subreason. 1 = noagent , 2 = cacf
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><reason>{2}</reason><subreason>{3}</subreason><extension>{4}</extension></body></html>", phone, waiting, routing == 2 ? "WaitTimeExceeded" : "NoAgent", routing, extension);
                                                break;
                                            default:
                                                // Plain layout for routing values outside 1 to 4
                                                // when no lookup was requested.
                                                returnval = string.Format("<html><head></head><body><phone>{0}</phone><waiting>{1}</waiting><extension>{2}</extension></body></html>", phone, waiting, extension);
                                                break;
                                        }
                                    }

                                    // The reply is sent before the name is stored. A failing
                                    // update therefore still leaves this reply in place, followed
                                    // by the Error body from the inner catch.
                                    Response.Write(returnval);
                                    VGglobal.global_log_to_file("ecr", returnval, 10041, 4);
                                    VGglobal.global_log_to_file("ecr", "before doing the ldap thing", 15541, 4);
                                    // The name is stored only when a lookup was requested and the
                                    // name is not empty. If ldapenableldap was not 1, the name is
                                    // the query's callingpartyname, so a non-empty query value is
                                    // stored as well.
                                    if (ldap == "1" && callingname != string.Empty)
                                    {
                                        VGglobal.global_log_to_file("ecr", "before setting executestring", 15541, 4);
                                        // The name and callid are passed as parameters of this
                                        // update on the branch's open connection.
                                        string executestring = "update svg_ta_queueactual set callingname = @callingname where callid = @callid";
                                        VGglobal.global_log_to_file("ecr", string.Format("before executing :::{0}", executestring), 15541, 4);
                                        using (SqlCommand cmdupdate = new SqlCommand(executestring, conn))
                                        {
                                            cmdupdate.Parameters.AddWithValue("@callingname", callingname);
                                            cmdupdate.Parameters.AddWithValue("@callid", callid);
                                            VGglobal.global_log_to_file("ecr", executestring, 44, 4);
                                            cmdupdate.ExecuteNonQuery();
                                        }
                                        VGglobal.global_log_to_file("ecr", "after executing ", 15541, 4);
                                    }

                                }
                                conn.Close();
                            }
                                }
                        // Calls svg_sp_maketb with called, calling and wantedphone as VarChar(64)
                        // inputs, and replies with a phone element.
                        if (function == 5)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                using (SqlCommand cmd = new SqlCommand("svg_sp_maketb", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@called", called);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[1].Size = 64;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@calling", calling);
                                    cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[2].Size = 64;
                                    cmd.Parameters[2].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@wantedphone", wantedphone);
                                    cmd.Parameters[3].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[3].Size = 64;
                                    cmd.Parameters[3].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[4].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();

                                    // Parameters[2] is the @calling input, so the phone element
                                    // returns the calling value that was sent in. It is read after
                                    // the procedure ran.
                                    returnval = "<html><head></head><body><phone>" + cmd.Parameters[2].Value + "</phone></body></html>";
                                    Response.Write(returnval);
                                    VGglobal.global_log_to_file("ecr", returnval, 10051, 4);
                                }
                                conn.Close();
                            }
                        }

                        // Fixed OK reply. No database access and no logging.
                        if (function == 6)
                        {
                            Response.Write("<html><head></head><body>OK</body></html>");
                        }
                        // Calls svg_sp_insertintoqueuename with the call details. Unlike function
                        // 0, no queuenameid is passed and there is no license check. The reply is
                        // a plain OK.
                        if (function == 10)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                using (SqlCommand cmd = new SqlCommand("svg_sp_insertintoqueuename", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@called", called);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[1].Size = 256;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@priority", priority);
                                    cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[2].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@calling", calling);
                                    cmd.Parameters[3].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[3].Size = 256;
                                    cmd.Parameters[3].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@callingname", callingname);
                                    cmd.Parameters[4].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[4].Size = 256;
                                    cmd.Parameters[4].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@result", result);
                                    cmd.Parameters[5].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[5].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[6].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[6].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                }
                                conn.Close();
                            }
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 100101, 4);
                        }
                        // Asks svg_sp_anyqueueclientrequests for a name tied to the call and
                        // returns it in a phone element.
                        if (function == 11)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                using (SqlCommand cmd = new SqlCommand("svg_sp_anyqueueclientrequests", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@swyxname", "");
                                    cmd.Parameters[1].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[1].Size = 255;
                                    cmd.Parameters[1].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                    // The @swyxname output is formatted directly, so a NULL output
                                    // produces an empty phone element.
                                    returnval = string.Format("<html><head></head><body><phone>{0}</phone></body></html>", cmd.Parameters[1].Value);
                                    Response.Write(returnval);
                                    VGglobal.global_log_to_file("ecr", returnval, 100111, 4);
                                }
                                conn.Close();
                            }
                        }
                        // Updates the connected user for the call, then records the user call. For
                        // this function check_for_usercall takes the user from usercalluserid and
                        // the phone from disconnectedusername.
                        if (function == 12)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                using (SqlCommand cmd = new SqlCommand("svg_sp_updateconnectedinfo", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@connecteduserid", connecteduserid);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@connectedusername", connectedusername);
                                    cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[2].Size = 256;
                                    cmd.Parameters[2].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[3].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                }
                                check_for_usercall(conn, function, callid, false);
                                conn.Close();
                            }
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10021, 4);

                        }
                        // Updates the caller's number and name for the call, looking the name up
                        // in LDAP when the caller sent none.
                        if (function == 13)
                        {
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                // The lookup runs only when callingpartyname is present but empty.
                                // A missing parameter is null, which does not equal String.Empty,
                                // so the name stays null and no lookup is made.
                                if (Request.QueryString["callingpartyname"] == String.Empty)
                                {
                                    int ldaptoused = 0;
                                    string ldapusername = string.Empty;
                                    string ldappassword = string.Empty;
                                    int ldapauthorisation;
                                    string orgsearchstring = string.Empty;
                                    int ldapport;
                                    int ldaptimeoutinseconds = 8;
                                    int index_ou;
                                    int index_or = 0;
                                    int index_dc;
                                    int index_fc = 0;
                                    string company = string.Empty;
                                    string naam = string.Empty;
                                    string search_ou = string.Empty;
                                    string search_dc = string.Empty;

                                    // Reads the same settings as function 4, with the enable flag
                                    // held in ldaptoused. A missing row again counts as disabled.
                                    string sqlldapenabled = string.Format("SELECT isnull(settingvalue, 0) from svg_ta_globalsettings where settingname = 'ldapenableldap'");
                                    VGglobal.global_log_to_file("ecr", sqlldapenabled, 555, 4);

                                    using (SqlCommand cmdldapenabled = new SqlCommand(sqlldapenabled, conn))
                                    {
                                        ldaptoused = Convert.ToInt32(cmdldapenabled.ExecuteScalar());
                                    }
                                    if (ldaptoused == 1)
                                    {
                                        string sqldirentryserver = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapserver'");
                                        VGglobal.global_log_to_file("ecr", sqldirentryserver, 555, 4);

                                        string ldapserver;
                                        using (SqlCommand cmdldapserver = new SqlCommand(sqldirentryserver, conn))
                                        {
                                            ldapserver = Convert.ToString(cmdldapserver.ExecuteScalar());
                                        }

                                        string sqlsearchstring = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapsearchstring'");
                                        VGglobal.global_log_to_file("ecr", sqlsearchstring, 555, 4);

                                        using (SqlCommand cmdsearchstring = new SqlCommand(sqlsearchstring, conn))
                                        {
                                            orgsearchstring = Convert.ToString(cmdsearchstring.ExecuteScalar());
                                        }

                                        string sqlldapport = string.Format("SELECT isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'ldapport'");
                                        VGglobal.global_log_to_file("ecr", sqlldapport, 555, 4);

                                        using (SqlCommand cmdldapport = new SqlCommand(sqlldapport, conn))
                                        {
                                            ldapport = Convert.ToInt32(cmdldapport.ExecuteScalar());
                                        }

                                        string sqlldapauthorisation = string.Format("SELECT isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'ldapauthorisation'");
                                        VGglobal.global_log_to_file("ecr", sqlldapauthorisation, 555, 4);

                                        using (SqlCommand cmdldapauthorisation = new SqlCommand(sqlldapauthorisation, conn))
                                        {
                                            ldapauthorisation = Convert.ToInt32(cmdldapauthorisation.ExecuteScalar());
                                        }

                                        // check if tiomeoutseconds is configured, if not then standard value is 8.
                                        string sqlldapcount = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'ldaptimeoutinseconds'");
                                        VGglobal.global_log_to_file("ecr", sqlldapcount, 555, 4);

                                        int ldapcount;
                                        using (SqlCommand cmdldapcount = new SqlCommand(sqlldapcount, conn))
                                        {
                                            ldapcount = Convert.ToInt32(cmdldapcount.ExecuteScalar());
                                        }

                                        // The timeout row is optional. Without it the default of 8
                                        // seconds stays in force for both the wait and the
                                        // searcher.
                                        if (ldapcount > 0)
                                        {
                                            string sqlldaptimeoutseconds = string.Format("SELECT isnull(settingvalue, '8') from svg_ta_globalsettings where settingname = 'ldaptimeoutinseconds'");
                                            VGglobal.global_log_to_file("ecr", sqlldaptimeoutseconds, 555, 4);
                                            using (SqlCommand cmdldaptimeoutinseconds = new SqlCommand(sqlldaptimeoutseconds, conn))
                                            {
                                                ldaptimeoutinseconds = Convert.ToInt32(cmdldaptimeoutinseconds.ExecuteScalar());
                                            }
                                        }
                                        // end setting ldaptimeoutseconds

                                        if (ldapauthorisation == 2 || ldapauthorisation == 3)
                                        {
                                            string sqldirentryusername = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapusername'");
                                            VGglobal.global_log_to_file("ecr", sqldirentryusername, 555, 4);

                                            using (SqlCommand cmdldapusername = new SqlCommand(sqldirentryusername, conn))
                                            {
                                                ldapusername = Convert.ToString(cmdldapusername.ExecuteScalar());
                                            }

                                            string sqldirentrypassword = string.Format("SELECT isnull(settingbinvalue, convert(varbinary, '')) from svg_ta_globalsettings where settingname = 'ldappassword'");
                                            VGglobal.global_log_to_file("ecr", sqldirentrypassword, 555, 4);

                                            using (SqlCommand cmdldappassword = new SqlCommand(sqldirentrypassword, conn))
                                            {
                                                byte[] encryptedpassword = (byte[])cmdldappassword.ExecuteScalar();
                                                // Decrypted on the same connection, as in function
                                                // 4, and used only for binding in modes 2 and 3.
                                                ldappassword = VGglobal.decrypt_password("ecr", conn, encryptedpassword, 2, 16);

                                            }

                                        }

                                        // Same split of the configured filter as in function 4:
                                        // the dc and ou terms move into the directory path, and
                                        // the remaining filter keeps the {0} marker.
                                        index_dc = orgsearchstring.IndexOf("(dc=", StringComparison.OrdinalIgnoreCase);
                                        if (index_dc >= 0)
                                        {
                                            index_fc = orgsearchstring.IndexOf(")", index_dc);
                                            if (index_fc >= 0)
                                                search_dc = orgsearchstring.Substring(index_dc + 4, index_fc - index_dc - 4);
                                        }
                                        index_ou = orgsearchstring.IndexOf("(ou=", StringComparison.OrdinalIgnoreCase);
                                        if (index_ou >= 0)
                                        {
                                            index_or = orgsearchstring.IndexOf(")", index_ou);
                                            if (index_or >= 0)
                                                search_ou = orgsearchstring.Substring(index_ou + 4, index_or - index_ou - 4);
                                        }
                                        string newsearchstring = orgsearchstring;
                                        string direntrystring;

                                        try
                                        {
                                            // Both terms go into the path in their textual order
                                            // and are cut from the filter, the later one first.
                                            if (index_dc >= 0 && index_ou >= 0)
                                                if (index_ou < index_dc)
                                                {
                                                    direntrystring = string.Format("LDAP://{0}:{1}/ou={2},dc={3}", ldapserver, ldapport, search_ou, search_dc);
                                                    newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                    newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                }
                                                else
                                                {
                                                    direntrystring = string.Format("LDAP://{0}:{1}/dc={3},ou={2}", ldapserver, ldapport, search_ou, search_dc);
                                                    newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                    newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                }
                                            else if (index_dc < 0 && index_ou < 0)
                                                direntrystring = string.Format("LDAP://{0}:{1}", ldapserver, ldapport);
                                            else if (index_dc >= 0)
                                            {
                                                direntrystring = string.Format("LDAP://{0}:{1}/dc={2}", ldapserver, ldapport, search_dc);
                                                newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                            }
                                            else
                                            {
                                                direntrystring = string.Format("LDAP://{0}:{1}/ou={2}", ldapserver, ldapport, search_ou);
                                                newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            // A failed cut falls back to the server root and the
                                            // original filter.
                                            direntrystring = string.Format("LDAP://{0}:{1}", ldapserver, ldapport);
                                            newsearchstring = orgsearchstring;
                                        }

                                        // The number is escaped before it is put into the filter,
                                        // so characters such as (, ), * or \ in it are matched
                                        // literally rather than read as filter syntax. calling
                                        // here is the query value.
                                        newsearchstring = newsearchstring.Replace("{0}", escape_ldap_filter(calling));
                                        VGglobal.global_log_to_file("ecr", string.Format("Doing LDAP with initstring {0} searchstring {1} authentication {2} user {3} password {4}  orgsearchstring {5} timeout {6}", direntrystring, newsearchstring, ldapauthorisation, ldapusername, ldappassword == string.Empty ? ldappassword : "******", orgsearchstring, ldaptimeoutinseconds), 4477, 4);

                                        // Same bounded search as in function 4. A timeout leaves
                                        // the result null.
                                        Task<SearchResult> taskldap = Task.Run(
                                        () => do_searchldap(direntrystring, ldapauthorisation, newsearchstring, ldapusername, ldappassword, ldaptimeoutinseconds)
                                        );
                                        VGglobal.global_log_to_file("ecr", string.Format("After starting task"), 4477, 4);

                                        SearchResult ldapresult = null;
                                        if (taskldap.Wait(TimeSpan.FromSeconds(ldaptimeoutinseconds)))
                                        {
                                            VGglobal.global_log_to_file("ecr", string.Format("Task wait = true"), 4477, 4);
                                            ldapresult = taskldap.Result;
                                        }
                                        else
                                            VGglobal.global_log_to_file("ecr", string.Format("Task timed out after {0} seconds.", ldaptimeoutinseconds), 4477, 0);

                                        // A found entry yields "company - cn", or just cn when
                                        // there is no company.
                                        if (ldapresult != null)
                                        {
                                            try
                                            {
                                                if (ldapresult.Properties["company"][0].GetType().IsArray)
                                                    company = Encoding.UTF8.GetString((byte[])ldapresult.Properties["company"][0]);
                                                else
                                                    company = Convert.ToString(ldapresult.Properties["company"][0]);
                                            }
                                            catch (Exception Ex)
                                            {
                                                VGglobal.global_log_to_file("ecr", string.Format("Error getting company from ldap: {0}", Ex.Message), 8234, 0);
                                            }
                                            try
                                            {
                                                if (ldapresult.Properties["cn"][0].GetType().IsArray)
                                                    naam = Encoding.UTF8.GetString((byte[])ldapresult.Properties["cn"][0]);
                                                else
                                                    naam = Convert.ToString(ldapresult.Properties["cn"][0]);
                                            }
                                            catch (Exception Ex)
                                            {
                                                VGglobal.global_log_to_file("ecr", string.Format("Error getting cn from ldap: {0}", Ex.Message), 8234, 0);
                                            }
                                            if (company == string.Empty)
                                                callingname = naam;
                                            else
                                                callingname = string.Format("{0} - {1}", company, naam);
                                        }
                                        else
                                            callingname = string.Empty;
                                        // When LDAP is enabled but nothing is found, callingname
                                        // is empty at this point, and svg_sp_updatecallerinfo
                                        // stores that empty name.
                                        VGglobal.global_log_to_file("ecr", string.Format("Resulting callingname from ldap: {0}", callingname), 8234, 4);
                                    }
                                }
                                // Reached by every function 13 request, whether or not a lookup
                                // ran. sid logs the callid text as received.
                                VGglobal.global_log_to_file("ecr", string.Format("svg_sp_updatecallerinfo: calling {0} callingpartyname {1} callid {2}", calling, callingname, sid), 8234, 4);
                                // Number and name are sent as VarChar(255) inputs. The result
                                // comes only through the reply below, not through @returnval.
                                using (SqlCommand cmd = new SqlCommand("svg_sp_updatecallerinfo", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@calling", calling);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[1].Size = 255;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@callingpartyname", callingname);
                                    cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[2].Size = 255;
                                    cmd.Parameters[2].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[3].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[3].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                }
                                conn.Close();
                                }
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10023, 4);
                        }
                        // Same as function 13, but the call is also given a new id taken from
                        // newcallid.
                        if (function == 14)
                        {
                            string newcallid = Request.QueryString["newcallid"];
                            // A missing newcallid converts to 0. A non-numeric one throws and gets
                            // the Error reply.
                            int newcallidint = Convert.ToInt32(newcallid);
                            using (SqlConnection conn = new SqlConnection(connectionstring))
                            {
                                conn.Open();
                                // The lookup again runs only for a present-but-empty
                                // callingpartyname.
                                if (Request.QueryString["callingpartyname"] == String.Empty)
                                {
                                    int ldaptoused = 0;
                                    string ldapusername = string.Empty;
                                    string ldappassword = string.Empty;
                                    int ldapauthorisation;
                                    string orgsearchstring = string.Empty;
                                    int ldapport;
                                    int ldaptimeoutinseconds = 8;
                                    int index_ou;
                                    int index_or = 0;
                                    int index_dc;
                                    int index_fc = 0;
                                    string company = string.Empty;
                                    string naam = string.Empty;
                                    string search_ou = string.Empty;
                                    string search_dc = string.Empty;

                                    string sqlldapenabled = string.Format("SELECT isnull(settingvalue, 0) from svg_ta_globalsettings where settingname = 'ldapenableldap'");
                                    VGglobal.global_log_to_file("ecr", sqlldapenabled, 555, 4);

                                    using (SqlCommand cmdldapenabled = new SqlCommand(sqlldapenabled, conn))
                                    {
                                        // A missing ldapenableldap row converts to 0, so the name
                                        // keeps its query value.
                                        ldaptoused = Convert.ToInt32(cmdldapenabled.ExecuteScalar());
                                    }
                                    if (ldaptoused == 1)
                                    {
                                        string sqldirentryserver = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapserver'");
                                        VGglobal.global_log_to_file("ecr", sqldirentryserver, 555, 4);

                                        string ldapserver;
                                        using (SqlCommand cmdldapserver = new SqlCommand(sqldirentryserver, conn))
                                        {
                                            ldapserver = Convert.ToString(cmdldapserver.ExecuteScalar());
                                        }

                                        string sqlsearchstring = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapsearchstring'");
                                        VGglobal.global_log_to_file("ecr", sqlsearchstring, 555, 4);

                                        using (SqlCommand cmdsearchstring = new SqlCommand(sqlsearchstring, conn))
                                        {
                                            orgsearchstring = Convert.ToString(cmdsearchstring.ExecuteScalar());
                                        }

                                        string sqlldapport = string.Format("SELECT isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'ldapport'");
                                        VGglobal.global_log_to_file("ecr", sqlldapport, 555, 4);

                                        using (SqlCommand cmdldapport = new SqlCommand(sqlldapport, conn))
                                        {
                                            ldapport = Convert.ToInt32(cmdldapport.ExecuteScalar());
                                        }

                                        string sqlldapauthorisation = string.Format("SELECT isnull(settingvalue, '0') from svg_ta_globalsettings where settingname = 'ldapauthorisation'");
                                        VGglobal.global_log_to_file("ecr", sqlldapauthorisation, 555, 4);

                                        using (SqlCommand cmdldapauthorisation = new SqlCommand(sqlldapauthorisation, conn))
                                        {
                                            ldapauthorisation = Convert.ToInt32(cmdldapauthorisation.ExecuteScalar());
                                        }

                                        // check if tiomeoutseconds is configured, if not then standard value is 8.
                                        string sqlldapcount = string.Format("SELECT count(*) from svg_ta_globalsettings where settingname = 'ldaptimeoutinseconds'");
                                        VGglobal.global_log_to_file("ecr", sqlldapcount, 555, 4);

                                        int ldapcount;
                                        using (SqlCommand cmdldapcount = new SqlCommand(sqlldapcount, conn))
                                        {
                                            ldapcount = Convert.ToInt32(cmdldapcount.ExecuteScalar());
                                        }

                                        if (ldapcount > 0)
                                        {
                                            string sqlldaptimeoutseconds = string.Format("SELECT isnull(settingvalue, '8') from svg_ta_globalsettings where settingname = 'ldaptimeoutinseconds'");
                                            VGglobal.global_log_to_file("ecr", sqlldaptimeoutseconds, 555, 4);
                                            using (SqlCommand cmdldaptimeoutinseconds = new SqlCommand(sqlldaptimeoutseconds, conn))
                                            {
                                                ldaptimeoutinseconds = Convert.ToInt32(cmdldaptimeoutinseconds.ExecuteScalar());
                                            }
                                        }
                                        // end setting ldaptimeoutseconds

                                        if (ldapauthorisation == 2 || ldapauthorisation == 3)
                                        {
                                            string sqldirentryusername = string.Format("SELECT isnull(settingvalue, '') from svg_ta_globalsettings where settingname = 'ldapusername'");
                                            VGglobal.global_log_to_file("ecr", sqldirentryusername, 555, 4);

                                            using (SqlCommand cmdldapusername = new SqlCommand(sqldirentryusername, conn))
                                            {
                                                ldapusername = Convert.ToString(cmdldapusername.ExecuteScalar());
                                            }

                                            string sqldirentrypassword = string.Format("SELECT isnull(settingbinvalue, convert(varbinary, '')) from svg_ta_globalsettings where settingname = 'ldappassword'");
                                            VGglobal.global_log_to_file("ecr", sqldirentrypassword, 555, 4);

                                            using (SqlCommand cmdldappassword = new SqlCommand(sqldirentrypassword, conn))
                                            {
                                                byte[] encryptedpassword = (byte[])cmdldappassword.ExecuteScalar();
                                                ldappassword = VGglobal.decrypt_password("ecr", conn, encryptedpassword, 2, 16);

                                            }

                                        }

                                        // The dc and ou terms of the configured filter become the
                                        // directory path, as in the other lookups.
                                        index_dc = orgsearchstring.IndexOf("(dc=", StringComparison.OrdinalIgnoreCase);
                                        if (index_dc >= 0)
                                        {
                                            index_fc = orgsearchstring.IndexOf(")", index_dc);
                                            if (index_fc >= 0)
                                                search_dc = orgsearchstring.Substring(index_dc + 4, index_fc - index_dc - 4);
                                        }
                                        index_ou = orgsearchstring.IndexOf("(ou=", StringComparison.OrdinalIgnoreCase);
                                        if (index_ou >= 0)
                                        {
                                            index_or = orgsearchstring.IndexOf(")", index_ou);
                                            if (index_or >= 0)
                                                search_ou = orgsearchstring.Substring(index_ou + 4, index_or - index_ou - 4);
                                        }
                                        string newsearchstring = orgsearchstring;
                                        string direntrystring;

                                        try
                                        {
                                            // Both terms are cut, the later one first, so the
                                            // first index still points at its term.
                                            if (index_dc >= 0 && index_ou >= 0)
                                                if (index_ou < index_dc)
                                                {
                                                    direntrystring = string.Format("LDAP://{0}:{1}/ou={2},dc={3}", ldapserver, ldapport, search_ou, search_dc);
                                                    newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                    newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                }
                                                else
                                                {
                                                    direntrystring = string.Format("LDAP://{0}:{1}/dc={3},ou={2}", ldapserver, ldapport, search_ou, search_dc);
                                                    newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                                    newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                                }
                                            else if (index_dc < 0 && index_ou < 0)
                                                direntrystring = string.Format("LDAP://{0}:{1}", ldapserver, ldapport);
                                            else if (index_dc >= 0)
                                            {
                                                direntrystring = string.Format("LDAP://{0}:{1}/dc={2}", ldapserver, ldapport, search_dc);
                                                newsearchstring = newsearchstring.Substring(0, index_dc) + newsearchstring.Substring(index_fc + 1);
                                            }
                                            else
                                            {
                                                direntrystring = string.Format("LDAP://{0}:{1}/ou={2}", ldapserver, ldapport, search_ou);
                                                newsearchstring = newsearchstring.Substring(0, index_ou) + newsearchstring.Substring(index_or + 1);
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            direntrystring = string.Format("LDAP://{0}:{1}", ldapserver, ldapport);
                                            newsearchstring = orgsearchstring;
                                        }

                                        // The number is escaped before substitution, as in
                                        // function 13.
                                        newsearchstring = newsearchstring.Replace("{0}", escape_ldap_filter(calling));
                                        VGglobal.global_log_to_file("ecr", string.Format("Doing LDAP with initstring {0} searchstring {1} authentication {2} user {3} password {4}  orgsearchstring {5} timeout {6}", direntrystring, newsearchstring, ldapauthorisation, ldapusername, ldappassword == string.Empty ? ldappassword : "******", orgsearchstring, ldaptimeoutinseconds), 4477, 4);

                                        Task<SearchResult> taskldap = Task.Run(
                                        () => do_searchldap(direntrystring, ldapauthorisation, newsearchstring, ldapusername, ldappassword, ldaptimeoutinseconds)
                                        );
                                        VGglobal.global_log_to_file("ecr", string.Format("After starting task"), 4477, 4);

                                        SearchResult ldapresult = null;
                                        // The wait uses the same configured seconds as the
                                        // searcher's own limits.
                                        if (taskldap.Wait(TimeSpan.FromSeconds(ldaptimeoutinseconds)))
                                        {
                                            VGglobal.global_log_to_file("ecr", string.Format("Task wait = true"), 4477, 4);
                                            ldapresult = taskldap.Result;
                                        }
                                        else
                                            VGglobal.global_log_to_file("ecr", string.Format("Task timed out after {0} seconds.", ldaptimeoutinseconds), 4477, 0);

                                        if (ldapresult != null)
                                        {
                                            try
                                            {
                                                if (ldapresult.Properties["company"][0].GetType().IsArray)
                                                    company = Encoding.UTF8.GetString((byte[])ldapresult.Properties["company"][0]);
                                                else
                                                    company = Convert.ToString(ldapresult.Properties["company"][0]);
                                            }
                                            catch (Exception Ex)
                                            {
                                                VGglobal.global_log_to_file("ecr", string.Format("Error getting company from ldap: {0}", Ex.Message), 8234, 0);
                                            }
                                            try
                                            {
                                                if (ldapresult.Properties["cn"][0].GetType().IsArray)
                                                    naam = Encoding.UTF8.GetString((byte[])ldapresult.Properties["cn"][0]);
                                                else
                                                    naam = Convert.ToString(ldapresult.Properties["cn"][0]);
                                            }
                                            catch (Exception Ex)
                                            {
                                                VGglobal.global_log_to_file("ecr", string.Format("Error getting cn from ldap: {0}", Ex.Message), 8234, 0);
                                            }
                                            // The name is built as in the other lookups. An empty
                                            // result clears it.
                                            if (company == string.Empty)
                                                callingname = naam;
                                            else
                                                callingname = string.Format("{0} - {1}", company, naam);
                                        }
                                        else
                                            callingname = string.Empty;
                                        VGglobal.global_log_to_file("ecr", string.Format("Resulting callingname from ldap: {0}", callingname), 8234, 4);
                                    }
                                }
                                // Logs the old and new call id texts exactly as received.
                                VGglobal.global_log_to_file("ecr", string.Format("svg_sp_updatecallerinfoandcallid: calling {0} callingpartyname {1} callid {2} newcallid {3}", calling, callingname, sid, newcallid), 8234, 4);
                                // Passes the old callid and the new one together with the number
                                // and the name.
                                using (SqlCommand cmd = new SqlCommand("svg_sp_updatecallerinfoandcallid", conn))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.AddWithValue("@callid", callid);
                                    cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[0].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@newcallid", newcallidint);
                                    cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[1].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@calling", calling);
                                    cmd.Parameters[2].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[2].Size = 255;
                                    cmd.Parameters[2].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@callingpartyname", callingname);
                                    cmd.Parameters[3].SqlDbType = SqlDbType.VarChar;
                                    cmd.Parameters[3].Size = 255;
                                    cmd.Parameters[3].Direction = ParameterDirection.Input;
                                    cmd.Parameters.AddWithValue("@returnval", "");
                                    cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                                    cmd.Parameters[4].Direction = ParameterDirection.Output;
                                    cmd.ExecuteNonQuery();
                                }
                                conn.Close();
                            }
                            returnval = "<html><head></head><body>OK</body></html>";
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10023, 4);
                        }
                        // Log-in branch. The user is identified only by swyxuserid, which is 0
                        // when missing or non-numeric.
                        if (function == 20) // Login UC user
                        {
                            string ipaddress;
                            try
                            {
                                // REMOTE_ADDR is the client address of this HTTP request. If
                                // reading it throws, the address is sent as empty.
                                ipaddress = Request.ServerVariables["REMOTE_ADDR"];
                            }
                            catch (Exception)
                            {
                                ipaddress = string.Empty;
                            }

                            // The return code decides the HTTP status: 0 gives 200 and OK, -2
                            // gives 403 with NoLicense, and -1 gives 404 with NoVGUser. Any other
                            // code writes no body and leaves the status at its default.
                            int SwMgrCmd_LogIn_ret = VGglobal.add_swyxuserid_to_VisualGroups_Status_and_login("ecr", swyxuserid_int, ipaddress);
                            if (SwMgrCmd_LogIn_ret == 0)
                            {
                                Response.StatusCode = 200;
                                returnval = "<html><head></head><body>OK</body></html>";
                                Response.Write(returnval);
                            }
                            if (SwMgrCmd_LogIn_ret == -2) // Geen licentie
                            {
                                Response.StatusCode = 403;
                                returnval = "<html><head></head><body>NOK<reason>NoLicense</reason></body></html>";
                                Response.Write(returnval);
                                VGglobal.global_log_to_file("ecr", string.Format("Returning logging in uc 403  VG user (swyxuserid {0} licenseproblem.", swyxuserid_int), 10023, 0);
                            }
                            if (SwMgrCmd_LogIn_ret == -1) // Geen user
                            {
                                Response.StatusCode = 404;
                                returnval = "<html><head></head><body>NOK<reason>NoVGUser</reason></body></html>";
                                Response.Write(returnval);
                                VGglobal.global_log_to_file("ecr", string.Format("Returning logging in uc 404 no VG user (swyxuserid {0}).", swyxuserid_int), 10022, 0);
                            }

                        }
                        // Logs the user out. Only return code 0 produces the OK body; any other
                        // code writes nothing.
                        if (function == 21) // Logout UC user from CRM
                        {
                            string ipaddress;
                            try
                            {
                                ipaddress = Request.ServerVariables["REMOTE_ADDR"];
                            }
                            catch (Exception)
                            {
                                ipaddress = string.Empty;
                            }
                            // The user id is the guarded parse from the top, so a bad swyxuserid
                            // is sent as 0.
                            int retcode = VGglobal.delete_swyxuserid_from_VisualGroups_Status_and_logout("ecr", swyxuserid_int);
                            if (retcode == 0)
                            {
                                returnval = "<html><head></head><body>OK</body></html>";
                                Response.Write(returnval);
                                VGglobal.global_log_to_file("ecr", returnval, 10022, 4);
                            }

                        }
                        // Returns the user's language. An empty result gives a plain OK with no
                        // language element.
                        if (function == 22) // Get language of UC user
                        {
                            string language = string.Empty;
                            string ipaddress;
                            try
                            {
                                ipaddress = Request.ServerVariables["REMOTE_ADDR"];
                            }
                            catch (Exception)
                            {
                                ipaddress = string.Empty;
                            }
                            // The lookup uses the guarded user id, which is 0 when missing or
                            // non-numeric.
                            language = VGglobal.get_language_for_swyxuser(swyxuserid_int);
                            if (language == string.Empty)
                                returnval = "<html><head></head><body>OK</body></html>";
                            else
                                returnval = string.Format("<html><head></head><body>OK<language>{0}</language></body></html>", language);
                            Response.Write(returnval);
                            VGglobal.global_log_to_file("ecr", returnval, 10022, 4);

                        }
                        // Enhanced-license query. When the license is present, the reply carries a
                        // hash that depends on the current day.
                        if (function == 100)
                        {
                            bool enhancedlicensefound = false;

                            int new_automaticforwardings = 0;
                            int new_queues = 0;
                            int new_agents = 0;
                            int actives = -1;
                            // Mode 3 reports the enhanced-license flag through the first ref
                            // argument. The branch depends only on enhancedlicensefound.
                            VGglobal.get_licenses_glob("ecr", 3, -1, ref enhancedlicensefound, ref new_automaticforwardings, ref new_queues, ref actives, ref new_agents, 6002);
                            if (enhancedlicensefound)
                            {
                                DateTime datum = DateTime.Now;
                                // A fixed prefix followed by month, year and day joined by &. The
                                // hash therefore changes when the server's local date changes, and
                                // it is the same for every call on one day.
                                string thisstringdatum = string.Format("SALT_PLACEHOLDER{0}&{1}&{2}", datum.Month, datum.Year, datum.Day);
                                byte[] tmpSource;
                                byte[] tmpHash;

                                tmpSource = Encoding.UTF8.GetBytes(thisstringdatum);
                                // SHA-1 gives 20 bytes. Each byte is written as two lowercase hex
                                // digits, so the crypt element holds 40 characters.
                                tmpHash = new SHA1CryptoServiceProvider().ComputeHash(tmpSource);
                                StringBuilder sOutput = new StringBuilder(tmpHash.Length);
                                for (int i = 0; i < tmpHash.Length; i++)
                                {
                                    sOutput.Append(tmpHash[i].ToString("x2"));
                                }
                                // The reply word and the hash element are the only content of the
                                // body.
                                Response.Write(string.Format("<html><head></head><body>Validenhancedlicense<crypt>{0}</crypt></body></html>", sOutput.ToString()));
                                VGglobal.global_log_to_file("ecr", "License found", 1001001, 4);
                            }
                            else
                            {
                                // Reply when the flag is not set. The same text is logged.
                                Response.Write("<html><head></head><body>Noenhancedlicense</body></html>");
                                VGglobal.global_log_to_file("ecr", "<html><head></head><body>Noenhancedlicense</body></html>", 1001002, 4);

                            }
                        }

                    // Logged after whichever branch ran, or after none, as long as no exception
                    // was thrown.
                    VGglobal.global_log_to_file("ecr", "ending big loop", 88941, 4);
                    }
                    catch (Exception ex)
                    {
                        // The full exception text, including the stack trace, is returned inside
                        // an Error body and logged. Anything a branch already wrote stays in front
                        // of it.
                        string returnstring = "<html><head></head><body>Error:" + ex.ToString() + "</body></html>";
                        Response.Write(returnstring);
                        VGglobal.global_log_to_file("ecr", returnstring, 1008882, 4);

                    }
                }
                else
                {
                    // Refusal body for a wrong or missing rid. It is not logged.
                    Response.Write("<html><head></head><body>geen juiste rid</body></html>");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. No body is written here.
                VGglobal.global_log_to_file("ecr", string.Format("Error in processing call: {0}", ex.Message), 55, 0);

            }
        }

        /// <summary>
        /// Records a finished or connected user call through svg_sp_insertintousercallsfromserver
        /// on the caller's open connection, taking its details from the current query string. It
        /// does nothing when VGglobal.clientusercalllogging is true or when usercallstarttime is
        /// missing, zero or negative. It logs and swallows every exception, so the calling branch
        /// still replies OK. Functions 1, 2, 3 and 12 call it, and the function number chooses
        /// which query fields supply the user and phone.
        /// </summary>
        public void check_for_usercall(
            SqlConnection con,
            int function,
            int callid,
            bool rejected)
        {
            // Returns without touching the database when VGglobal.clientusercalllogging is true.
            if (VGglobal.clientusercalllogging)
                return;
            try
            {
                // A missing start time converts to 0, so no record is written. Non-numeric times
                // throw, are logged below, and also leave no record.
                int starttime = Convert.ToInt32(Request.QueryString["usercallstarttime"]);
                if (starttime > 0)
                {
                    int swyxuserid = 0;
                    string username = string.Empty;
                    string phone = string.Empty;

                    int endtime = Convert.ToInt32(Request.QueryString["usercallendtime"]);
                    int wasconnected = Convert.ToInt32(Request.QueryString["usercallwasconnected"]);
                    int queuenameid = Convert.ToInt32(Request.QueryString["queuenameid"]);
                    // Functions 1 and 2 take the user from connecteduserid and connectedusername.
                    // Here the id is parsed without a guard, so a non-numeric value throws and no
                    // record is written.
                    if (function == 1) // disconnectfromtel
                    {
                        swyxuserid = Convert.ToInt32(Request.QueryString["connecteduserid"]);
                        username = Request.QueryString["connectedusername"];
                        phone = Request.QueryString["phone"];
                    }
                    if (function == 2) // connectfromtelgroupinfo
                    {
                        swyxuserid = Convert.ToInt32(Request.QueryString["connecteduserid"]);
                        username = Request.QueryString["connectedusername"];
                        phone = Request.QueryString["phone"];

                    }
                    // A reactivated call has no user: id 0, empty name, and only the phone from
                    // the query.
                    if (function == 3) // reactivatefromtel
                    {
                        swyxuserid = 0;
                        username = string.Empty;
                        phone = Request.QueryString["phone"];
                    }
                    // Function 12 takes the user id from usercalluserid and stores
                    // disconnectedusername in the phone field.
                    if (function == 12) // updateconnectedinfo
                    {
                        swyxuserid = Convert.ToInt32(Request.QueryString["usercalluserid"]);
                        username = string.Empty;
                        phone = Request.QueryString["disconnectedusername"];
                    }
                    // Duration is the difference of the two query times in their own units. Start
                    // 1000 and end 1085 give 85, while a missing end time gives 0 and so a
                    // negative duration.
                    int duration = endtime - starttime;

                    // Each value is wrapped in X marks in the log so empty or space-padded values
                    // are visible.
                    VGglobal.global_log_to_file("ecr", string.Format("Going to call svg_sp_insertintousercallsfromserver connecteduserid = X{0}X , callid = X{1}X, queuenameid = X{2}X, usercallwasconnected = X{3}X, duration = X{4}X, connectedusername = X{5}X, phone = X{6}X, function = X{7}X",
                        swyxuserid,
                        callid,
                        queuenameid,
                        wasconnected,
                        duration,
                        username,
                        phone,
                        function
                        ), 2011, 4);

                    // The insert runs on the caller's connection, which is why the callers invoke
                    // this before closing it.
                    using (SqlCommand cmd = new SqlCommand("svg_sp_insertintousercallsfromserver", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@swyxuserid", swyxuserid);
                        cmd.Parameters[0].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[0].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@callid", callid);
                        cmd.Parameters[1].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[1].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@queuenameid", queuenameid);
                        cmd.Parameters[2].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[2].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@wasconnected", wasconnected);
                        // The connected flag from the query is sent as a Bit parameter.
                        cmd.Parameters[3].SqlDbType = SqlDbType.Bit;
                        cmd.Parameters[3].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@duration", duration);
                        cmd.Parameters[4].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[4].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@connectedusername", username);
                        cmd.Parameters[5].SqlDbType = SqlDbType.VarChar;
                        // Name and phone are declared as VarChar(50), smaller than the 256 used
                        // for names in the branches.
                        cmd.Parameters[5].Size = 50;
                        cmd.Parameters[5].Direction = ParameterDirection.Input;
                        cmd.Parameters.AddWithValue("@phone", phone);
                        cmd.Parameters[6].SqlDbType = SqlDbType.VarChar;
                        cmd.Parameters[6].Size = 50;
                        cmd.Parameters[6].Direction = ParameterDirection.Input;
                        // The stored function code is the caller's number, plus 10 for a rejected
                        // reactivation. Function 3 with rejected true is stored as 13, otherwise
                        // 3. Other functions are stored unchanged.
                        cmd.Parameters.AddWithValue("@function", function + (function == 3 && rejected ? 10 : 0));
                        cmd.Parameters[7].SqlDbType = SqlDbType.Int;
                        cmd.Parameters[7].Direction = ParameterDirection.Input;
                        cmd.ExecuteNonQuery();

                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged. The caller is not told and goes on to write its OK
                // reply.
                VGglobal.global_log_to_file("ecr", string.Format("Error in check_for_usercall {0}", ex.Message), 353, 0);
            }
        }

        /// <summary>
        /// Runs one subtree search from the given path with the given filter and returns the first
        /// match. It returns null when nothing matches or when any step throws, in which case the
        /// exception is logged. The timeout value sets both the client and the server time limits,
        /// on top of the caller's own wait on the task.
        /// </summary>
        SearchResult do_searchldap(string direntrystring, int ldapauthorisation, string newsearchstring, string ldapusername, string ldappassword, int ldaptimeoutinseconds)
        {
            SearchResult result = null;
            try
            {
                DirectoryEntry entry;
                entry = new DirectoryEntry(direntrystring);
                // Starts with no authentication flags. Only modes 1 and 3 change this below.
                entry.AuthenticationType = AuthenticationTypes.None;
                // Modes 2 and 3 bind with the configured user and decrypted password. Other modes
                // leave the entry's own defaults.
                if (ldapauthorisation == 2 || ldapauthorisation == 3)
                {
                    entry.Username = ldapusername;
                    entry.Password = ldappassword;
                }
                // Modes 1 and 3 replace None with Encryption. So mode 0 is plain, 1 is encrypted
                // without credentials, 2 uses credentials without encryption, and 3 uses both.
                if (ldapauthorisation == 1 || ldapauthorisation == 3)
                    entry.AuthenticationType = AuthenticationTypes.Encryption;

                DirectorySearcher search;
                search = new DirectorySearcher(entry);
                // The seconds value becomes a TimeSpan: 8 gives eight seconds.
                TimeSpan waittime = new TimeSpan(0, 0, ldaptimeoutinseconds);
                search.ClientTimeout = waittime;
                search.ServerTimeLimit = waittime;
                // The filter still holds only the terms that were not moved into the path, with
                // the number already substituted.
                search.Filter = newsearchstring;
                search.SearchScope = SearchScope.Subtree;
                // FindOne returns the first matching entry, or null when none matches.
                result = search.FindOne();
            }
            catch (Exception E)
            {
                VGglobal.global_log_to_file("ecr", string.Format("Exception in do_searchldap: {0} ", E.Message), 14477, 0);
            }
            // Null both for no match and after a caught exception, so callers cannot tell the two
            // apart and both clear the caller name.
            return result;
        }

        /// <summary>
        /// Escapes the characters that have meaning in an LDAP search filter by writing each one as
        /// a backslash followed by its two-digit hex code. Other characters pass through unchanged,
        /// and null is returned as null. Example: 0(1)* becomes 0\281\29\2a.
        /// </summary>
        private static string escape_ldap_filter(string value)
        {
            if (value == null)
                return value;
            // The builder starts at the input length. It grows as needed when escapes add
            // characters.
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    // Each input character is examined once, so a backslash added for an escape is
                    // never escaped again. A literal backslash in the input becomes \5c.
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    // The NUL character also becomes a three-character escape.
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            // Returns the escaped copy. An input with no special characters comes back with the
            // same text.
            return sb.ToString();
        }

    }
}
