// The reporting service's report and mail jobs, in-process on EvvaNia.Service1 as the service creates it, called as
// init_task calls them: scheduling, requests, actual_send_email. They sit behind the licence handshake
// with ecrvg.aspx (function 100), which never succeeds here: the tests begin behind it, with the flag license_enhanced
// the handshake would have set.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class ReportTests
{
    static ReportTests()
    {
        // %APPDATA% (reportbasepath is empty): the reports land in the run folder
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Harness.Run, "appdata"));
        // the logos the PDF code requires, where the code looks for them (a path joined with backslashes, without MONO_IOMAP)
        string install = VGglobal.get_registry_installationpath("reporting");
        foreach (string logo in new[] { "VG35.png", "VG1000.png" })
            File.Copy(Path.Combine(install, "images", logo), install + "\\images\\" + logo, true);
    }

    // a daily report over yesterday (reportdatetype 1), every weekday at 00:00: due until its run is logged
    [Fact]
    public void a_due_daily_definition_produces_the_pdfs_queues_the_mail_and_logs_the_run()
    {
        // Every row and query of a test carries this tag, so rows of other tests and earlier runs
        // never enter its counts.
        string tag = fresh();
        var (q1, q2) = queues_with_calls(tag, DateTime.Today.AddDays(-1));
        int report = definition(tag, 127, q1, q2);

        run("scheduling");

        var mail = queued_mail(tag);
        Assert.Equal("Swyx VisualGroups Daily report", mail.subject);
        // Invariant culture gives English day and month names, matching language 1 of the
        // definition.
        Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<p>daily report</p><p>of {0:dddd d MMMM yyyy}</p>", DateTime.Today.AddDays(-1)), mail.body);
        string[] pdfs = mail.attachments.Split(';');
        Assert.Equal(3, pdfs.Length);
        Assert.EndsWith("VisualGroupsReporting_Overview_Day_" + DateTime.Today.AddDays(-1).ToString("yyyy_MM_dd") + "_" + report + ".pdf", pdfs[0]);
        string overview = pdftotext(pdfs[0]);
        Assert.Contains("All queues", overview);
        Assert.Contains("Scheduled", overview);
        // rq1: 3 calls, 2 answered, 1 missed; 2 of 3 is 66.7 %, printed as 66 %, so the level is
        // cut, not rounded.
        Assert.Matches(@"rq1-" + tag + @"\s+3\s+2\s+1\s+66 %", overview);
        Assert.Matches(@"rq2-" + tag + @"\s+1\s+1\s+0\s+100 %", overview);
        // All queues together: 3 of 4 calls answered gives 75 %.
        Assert.Contains("75 %", overview);
        Assert.Contains("Missed calls: 1", overview);
        Assert.Contains("Queue: rq1-" + tag, pdftotext(pdfs.Single(p => p.Contains("rq1-" + tag))));
        Assert.Contains("Queue: rq2-" + tag, pdftotext(pdfs.Single(p => p.Contains("rq2-" + tag))));
        // The log holds the moment the report covers up to, today 00:00, not the day reported on.
        Assert.Equal(DateTime.Today, Convert.ToDateTime(Harness.Scalar($"select reportdate from svg_ta_reportlogs where reportid = {report}")));

        // logged: the next run leaves it alone
        run("scheduling");
        // Still one mail and one log row: the logged run keeps the second scheduling run from
        // producing the report again.
        Assert.Equal(1, Harness.Scalar($"select count(*) from svg_ta_smtpmails where [to] = 'rep-{tag}@example.test'"));
        Assert.Equal(1, Harness.Scalar($"select count(*) from svg_ta_reportlogs where reportid = {report}"));
    }

    // not due: its last run is logged for today's execution time, or no weekday is selected
    [Fact]
    public void a_definition_that_is_not_due_produces_nothing()
    {
        string tag = fresh();
        var (q1, q2) = queues_with_calls(tag, DateTime.Today.AddDays(-1));
        int logged = definition(tag, 127, q1, q2);
        // The same reportdate a run of today would log, so the definition counts as done.
        Harness.Scalar($"insert into svg_ta_reportlogs (reportid, executiondatetime, reportdate) values ({logged}, getdate(), '{DateTime.Today:yyyy-MM-dd} 00:00:00')");
        // Mask 0 selects no weekday.
        int noday = definition(tag, 0, q1, q2);

        run("scheduling");

        Assert.Equal(0, Harness.Scalar($"select count(*) from svg_ta_smtpmails where [to] = 'rep-{tag}@example.test'"));
        // Only the row inserted above: neither definition logged a run.
        Assert.Equal(1, Harness.Scalar($"select count(*) from svg_ta_reportlogs where reportid in ({logged}, {noday})"));
    }

    // a request for one day (d-m-yyyy) of a definition that is never due itself, in German (language 0)
    [Fact]
    public void a_requested_report_is_produced_mailed_and_marked_processed()
    {
        string tag = fresh();
        DateTime day = DateTime.Today.AddDays(-3);
        var (q1, q2) = queues_with_calls(tag, day);
        int report = definition(tag, 0, q1, q2);
        Harness.Scalar($"update svg_ta_reportdefinitions set language = 0 where reportid = {report}");
        // The day is written without leading zeros: day 5 of month 3 gives 5-3-yyyy.
        int request = Convert.ToInt32(Harness.Scalar($"insert into svg_ta_reportrequests (reportid, request) values ({report}, '{day.Day}-{day.Month}-{day.Year}'); select @@IDENTITY"));

        run("requests");

        Assert.NotEqual(DBNull.Value, Harness.Scalar($"select processed from svg_ta_reportrequests where reportrequestid = {request}"));
        string[] pdfs = queued_mail(tag).attachments.Split(';');
        Assert.Equal(3, pdfs.Length);
        string overview = pdftotext(pdfs[0]);
        Assert.Contains("Auf Anfrage", overview);
        Assert.Matches(@"Warteschlange\s+Anrufe\s+Angenommen\s+Verpasste\s+Servicelevel", overview);   // the column titles
        // The period is the whole requested day, from 00:00 to 23:59.
        Assert.Contains(day.ToString("dd-MM-yyyy") + " | 00:00", overview);
        Assert.Contains(day.ToString("dd-MM-yyyy") + " | 23:59", overview);
        Assert.Matches(@"rq1-" + tag + @"\s+3\s+2\s+1\s+66 %", overview);
        // A request logs no run, so the definition's own schedule is left as it was.
        Assert.Equal(0, Harness.Scalar($"select count(*) from svg_ta_reportlogs where reportid = {report}"));

        // The request is marked processed, so a second run sends no second mail.
        run("requests");
        Assert.Equal(1, Harness.Scalar($"select count(*) from svg_ta_smtpmails where [to] = 'rep-{tag}@example.test'"));
    }

    // through a configuration with authentication (user name and the password as the admin page stores it, encrypted);
    // the test's server offers no AUTH, so the client sends without
    [Fact]
    public void a_queued_mail_with_a_pdf_arrives_at_the_smtp_server_and_is_marked_sent()
    {
        string tag = fresh();
        int config = smtp_config(tag, Environment.GetEnvironmentVariable("VG_SMTP_PORT") ?? "2525");
        using (var conn = new System.Data.SqlClient.SqlConnection(Harness.ConnectionString))
        {
            conn.Open();
            using (var cmd = new System.Data.SqlClient.SqlCommand($"update svg_ta_smtpconfigurations set authorisation = 2, username = 'mail-{tag}', password = @pw where smtpconfigurationid = {config}", conn))
            {
                cmd.Parameters.AddWithValue("@pw", VGglobal.encrypt_password("admin", conn, "secret-" + tag, 1, 0));
                cmd.ExecuteNonQuery();
            }
        }
        // a report file as create_filename names it (folder and file joined with a backslash)
        string pdf = Path.Combine(Harness.TempDir(), "31") + "\\VisualGroupsReporting_Overview_Day_2026_01_31_7.pdf";
        byte[] content = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n% report " + tag + "\n%%EOF\n");
        File.WriteAllBytes(pdf, content);
        int mail = queue_mail(config, $"Anna [anna-{tag}@example.test];bert-{tag}@example.test", $"Subject {tag}", pdf);

        run("actual_send_email");

        // Status 10 is the sent state this test expects after one try.
        Assert.Equal(10, Harness.Scalar($"select status from svg_ta_smtpmails where smtpmailid = {mail}"));
        Assert.Equal(1, Harness.Scalar($"select tries from svg_ta_smtpmails where smtpmailid = {mail}"));
        Assert.NotEqual(DBNull.Value, Harness.Scalar($"select statusdatetime from svg_ta_smtpmails where smtpmailid = {mail}"));
        string message = Directory.GetFiles(Path.Combine(Harness.Run, "maildir", "new")).Select(File.ReadAllText).Single(m => m.Contains("Subject " + tag));
        Assert.Contains($"From: \"VisualGroups\" <vg-{tag}@example.test>", message);
        // "Name [address]" becomes "Name" <address>, and the configuration's To is added after the
        // mail's own recipients.
        Assert.Contains($"To: \"Anna\" <anna-{tag}@example.test>, bert-{tag}@example.test, conf-{tag}@example.test", message);
        // The configuration's Bcc appears only among the envelope recipients, never in To.
        Assert.Contains($"X-RcptTo: anna-{tag}@example.test, bert-{tag}@example.test, conf-{tag}@example.test, bcc-{tag}@example.test", message);
        // The attachment is named without the folder part and without the trailing _7.
        Assert.Contains("name=VisualGroupsReporting_Overview_Day_2026_01_31.pdf", message);
        // Base64 in the message is wrapped into lines, so line breaks are removed before
        // comparing.
        Assert.Contains(Convert.ToBase64String(content), message.Replace("\r", "").Replace("\n", ""));
    }

    // down: the mail waits an hour for its next try; one that has failed 5 times already is given up (11); refused with a
    // reply of 510 or above (here 553 for a malformed sender address): given up at once (12); one whose sender is no
    // address at all fails before the send and waits half an hour
    [Fact]
    public void a_mail_the_server_cannot_take_is_tried_again_later_or_given_up()
    {
        string tag = fresh();
        // Port 0 lets the system pick a free port. Stopping the listener leaves nothing listening
        // there, so connections to it are refused.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        string closed = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        int down = smtp_config(tag, closed);
        int first = queue_mail(down, $"down-{tag}@example.test", $"Down {tag}", "");
        int fifth = queue_mail(down, $"down-{tag}@example.test", $"Down {tag}", "", 5);
        int refused = queue_mail(smtp_config(tag, Environment.GetEnvironmentVariable("VG_SMTP_PORT") ?? "2525"), $"refused-{tag}@example.test", $"Refused {tag}", "");
        // The trailing dot in the domain makes the sender malformed; the test's server answers
        // 553.
        Harness.Scalar($"update svg_ta_smtpmails set [from] = 'Sender [sender-{tag}@example.test.]' where smtpmailid = {refused}");
        int nosender = queue_mail(down, $"down-{tag}@example.test", $"Down {tag}", "");
        Harness.Scalar($"update svg_ta_smtpmails set [from] = 'no address' where smtpmailid = {nosender}");

        run("actual_send_email");

        Assert.Equal("0 1", Harness.Scalar($"select concat(status, ' ', tries) from svg_ta_smtpmails where smtpmailid = {first}"));
        // A margin below 60 minutes allows for the time the run takes.
        Assert.Equal(1, Harness.Scalar($"select count(*) from svg_ta_smtpmails where smtpmailid = {first} and startdatetime > dateadd(minute, 55, getdate())"));
        // Five earlier tries plus this one makes 6.
        Assert.Equal("11 6", Harness.Scalar($"select concat(status, ' ', tries) from svg_ta_smtpmails where smtpmailid = {fifth}"));
        Assert.Equal("12 1", Harness.Scalar($"select concat(status, ' ', tries) from svg_ta_smtpmails where smtpmailid = {refused}"));
        // A margin below 30 minutes, as above.
        Assert.Equal(1, Harness.Scalar($"select count(*) from svg_ta_smtpmails where smtpmailid = {nosender} and status = 0 and tries = 1 and startdatetime > dateadd(minute, 25, getdate())"));
    }

    // --- helpers ---

    static string fresh() => Guid.NewGuid().ToString("N").Substring(0, 10);

    static void run(string job)
    {
        var service = new EvvaNia.Service1();
        // A new service for every job. The flag stands in for the passed handshake, and the job
        // gets the arguments init_task passes.
        typeof(EvvaNia.Service1).GetField("license_enhanced", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, true);
        typeof(EvvaNia.Service1).GetMethod(job, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(service, new object[] { EvvaNia.Service1.get_registry_generalconnectionstring(), "VisualGroups" });
    }

    static int insert(string sql) => Convert.ToInt32(Harness.Scalar(sql + "; select @@IDENTITY"));

    // two queues; on the given day the first has 2 answered calls and 1 missed, the second 1 answered
    static (int, int) queues_with_calls(string tag, DateTime day)
    {
        int q1 = insert($"insert into svg_ta_queuenames (queuename, queuecolorbg) values ('rq1-{tag}', 200100050)");
        int q2 = insert($"insert into svg_ta_queuenames (queuename) values ('rq2-{tag}')");
        // Result 20 is answered, connected after 20 s and hung up after 80 s. Result 12 is missed,
        // with no connection or disconnection time. Every call ends after 90 s.
        foreach (var (q, result, hour) in new[] { (q1, 20, 9), (q1, 20, 10), (q1, 12, 11), (q2, 20, 14) })
        {
            DateTime start = day.AddHours(hour);
            Harness.Scalar("insert into svg_ta_queue (queuenameid, callid, starttime, connectiontime, disconnectiontime, endtime, result) values " +
                $"({q}, {new Random().Next(100000000, int.MaxValue)}, '{start:yyyy-MM-dd HH:mm:ss}', " +
                (result == 20 ? $"'{start.AddSeconds(20):yyyy-MM-dd HH:mm:ss}', '{start.AddSeconds(80):yyyy-MM-dd HH:mm:ss}'" : "null, null") +
                $", '{start.AddSeconds(90):yyyy-MM-dd HH:mm:ss}', {result})");
        }
        return (q1, q2);
    }

    // a daily definition over the previous day, at 00:00 on the weekdays of the mask, for the two queues, mailed through a
    // configuration of the test's SMTP server; subject and body from the language's template
    static int definition(string tag, int weekdays, int q1, int q2)
    {
        int config = smtp_config(tag, Environment.GetEnvironmentVariable("VG_SMTP_PORT") ?? "2525");
        // frequencytype 0 is daily. Office hours 08:00 to 18:00 in 60-minute intervals.
        int report = insert("insert into svg_ta_reportdefinitions (name, frequencytype, frequencydaysofweek, frequencyexecutiontime, reportdatetype, " +
            "torecipients, smtpconfigurationid, language, starttime_officehours, endtime_officehours, interval_in_minutes) values " +
            $"('report {tag}', 0, {weekdays}, '2020-01-01 00:00:00', 1, 'rep-{tag}@example.test', {config}, 1, '2020-01-01 08:00:00', '2020-01-01 18:00:00', 60)");
        Harness.Scalar($"insert into svg_ta_reportqueues (reportid, queuenameid) values ({report}, {q1}), ({report}, {q2})");
        return report;
    }

    /// <summary>
    /// authorisation 0 sends without login. [from] uses the "Name [address]" form the mail turns
    /// into a display name.
    /// </summary>
    static int smtp_config(string tag, string port) =>
        insert("insert into svg_ta_smtpconfigurations (name, server, port, authorisation, [from], [to], bcc) values " +
            $"('smtp {tag}', '127.0.0.1', {port}, 0, 'VisualGroups [vg-{tag}@example.test]', 'conf-{tag}@example.test', 'bcc-{tag}@example.test')");

    static int queue_mail(int config, string to, string subject, string attachments, int tries = 0) =>
        insert("insert into svg_ta_smtpmails (smtpconfigurationid, [to], subject, body, isbodyhtml, attachments, tries) values " +
            $"({config}, '{to}', '{subject}', '<p>report</p>', 1, '{attachments}', {tries})");

    /// <summary>
    /// Fails with "no mail queued" if nothing was queued; when several match, only the first row is
    /// read.
    /// </summary>
    static (string subject, string body, string attachments) queued_mail(string tag)
    {
        using (var conn = new System.Data.SqlClient.SqlConnection(Harness.ConnectionString))
        {
            conn.Open();
            using (var cmd = new System.Data.SqlClient.SqlCommand($"select subject, body, attachments from svg_ta_smtpmails where [to] = 'rep-{tag}@example.test'", conn))
            using (var r = cmd.ExecuteReader())
            {
                Assert.True(r.Read(), "no mail queued");
                return (r.GetString(0), r.GetString(1), r.GetString(2));
            }
        }
    }

    // the text of a PDF, by Debian's pdftotext (poppler-utils)
    static string pdftotext(string pdf)
    {
        // Works on a copy with a plain name in its own folder, so the report's name with
        // backslashes never reaches the command line.
        string dir = Harness.TempDir(), copy = Path.Combine(dir, "report.pdf");
        File.Copy(pdf, copy);
        // -layout keeps a table row on one line, which the \s+ patterns between columns rely on;
        // "-" writes the text to standard output.
        var psi = new ProcessStartInfo("pdftotext", "-layout \"" + copy + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
        using (var p = Process.Start(psi))
        {
            // Standard output is read to the end before waiting, so a full pipe cannot block the
            // child.
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Directory.Delete(dir, true);
            return text;
        }
    }
}
