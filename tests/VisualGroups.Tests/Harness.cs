// Shared test plumbing: where the repository and the built programs are, and running a program under Mono.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

static class Harness
{
    /// <summary>
    /// Found once for the whole test run: the first folder upward from the test binaries that holds
    /// VisualGroups.slnx.
    /// </summary>
    public static readonly string Root = find_root();
    public static readonly string Run = Environment.GetEnvironmentVariable("VG_RUN") ?? Path.Combine(Root, ".run");
    // the site and the database as scripts/stack.sh started them (ports from scripts/settings.sh)
    public static readonly string Web = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VG_WEB_PORT") ?? "8080") + "/";
    /// <summary>
    /// Read on every access, not cached. If the key is missing, OpenSubKey returns null and this
    /// throws NullReferenceException.
    /// </summary>
    public static string ConnectionString =>
        (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Swyx\VisualGroups").GetValue("queuegeneralcon");

    public static string Get(string path)
    {
        using (var wc = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 }) return wc.DownloadString(Web + path);
    }

    // A page method (POST page.aspx/method, JSON) as the pages' scripts call it; returns the JSON answer.
    public static string PageMethod(string page, string method, string json)
    {
        using (var wc = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 })
        {
            wc.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
            return wc.UploadString(Web + page + "/" + method, json);
        }
    }

    public static object Scalar(string sql)
    {
        using (var conn = new System.Data.SqlClient.SqlConnection(ConnectionString))
        {
            conn.Open();
            using (var cmd = new System.Data.SqlClient.SqlCommand(sql, conn)) return cmd.ExecuteScalar();
        }
    }

    /// <summary>
    /// Walks upward one folder at a time. TrimEnd('/') makes GetDirectoryName drop the last folder
    /// rather than only a trailing slash. With no solution file up to the root, dir becomes null
    /// and Path.Combine throws.
    /// </summary>
    static string find_root()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "VisualGroups.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }

    public static string TempDir()
    {
        // Each call gets a new folder that nothing here deletes; callers remove it themselves when
        // needed.
        string dir = Path.Combine(Path.GetTempPath(), "vgtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Writes a Mono registry key (values.xml in the folder of the key, folder names lower-case).
    public static void WriteRegistryKey(string registry, string key, IDictionary<string, string> values)
    {
        string dir = Path.Combine(registry, "LocalMachine", key.Replace('\\', '/').ToLowerInvariant());
        Directory.CreateDirectory(dir);
        var xml = new System.Text.StringBuilder("<values>\n");
        foreach (var kv in values)
            xml.AppendFormat("<value name=\"{0}\"\ntype=\"string\">{1}</value>\n", kv.Key, System.Security.SecurityElement.Escape(kv.Value));
        File.WriteAllText(Path.Combine(dir, "values.xml"), xml.Append("</values>\n").ToString());
    }

    // Runs a .NET exe under mono and returns its exit code.
    public static int Mono(string exe, string cwd, IDictionary<string, string> env, int timeoutms = 60000)
    {
        var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = cwd, UseShellExecute = false };
        foreach (var kv in env) psi.EnvironmentVariables[kv.Key] = kv.Value;
        using (var p = Process.Start(psi))
        {
            // A program still running at the timeout is killed and reported as TimeoutException
            // naming the exe, so a hang fails the test instead of blocking it.
            if (!p.WaitForExit(timeoutms)) { p.Kill(); throw new TimeoutException(exe); }
            return p.ExitCode;
        }
    }
}
