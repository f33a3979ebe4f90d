// Stands in for the SwyxWare Configuration Data client library: the PBX's configuration data is kept in
// $VG_PBX_STATE/pbx.json (+ files/<FileID>), shared with the REST stand-in; format in STATE.md.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SWConfigDataClientLib
{
    /// <summary>
    /// Holds no connection to a server, unlike the client library it stands in for. Every read
    /// parses pbx.json afresh. Writes are serialized by an in-process lock plus a record lock on
    /// pbx.lock.
    /// </summary>
    internal static class PbxState
    {
        static readonly object gate = new object();

        internal static string folder()
        {
            string f = Environment.GetEnvironmentVariable("VG_PBX_STATE"), run = Environment.GetEnvironmentVariable("VG_RUN");
            if (!string.IsNullOrEmpty(f)) return f;
            if (!string.IsNullOrEmpty(run)) return Path.Combine(run, "pbx");
            throw new InvalidOperationException("PBX stand-in: set VG_PBX_STATE (or VG_RUN) to the PBX state folder (scripts/settings.sh does)");
        }

        internal static string file_path(int fileId) { return Path.Combine(folder(), "files", fileId.ToString()); }

        // read without lock; writers replace pbx.json atomically
        internal static JObject read()
        {
            for (int i = 0; ; i++)
            {
                try { return JObject.Parse(File.ReadAllText(Path.Combine(folder(), "pbx.json"))); }
                catch (IOException) when (i < 100) { Thread.Sleep(20); }
            }
        }

        // read-modify-write under pbx.lock (FileShare.None)
        internal static T update<T>(Func<JObject, T> change)
        {
            Directory.CreateDirectory(folder());
            lock (gate)
            using (FileStream lck = new FileStream(Path.Combine(folder(), "pbx.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // Mono does not enforce FileShare across processes: an fcntl record lock does
                for (int i = 0; ; i++)
                {
                    try { lck.Lock(0, 1); break; }
                    catch (IOException) when (i < 400) { Thread.Sleep(50); }
                }
                JObject s = read();
                T result = change(s);
                string tmp = Path.Combine(folder(), "pbx.json.tmp");
                File.WriteAllText(tmp, s.ToString(Formatting.Indented));
                File.Replace(tmp, Path.Combine(folder(), "pbx.json"), null);
                return result;
            }
        }

        internal static void update(Action<JObject> change) { update<int>(s => { change(s); return 0; }); }

        internal static JArray list(JObject s, string key)
        {
            if (!(s[key] is JArray a)) { a = new JArray(); s[key] = a; }
            return a;
        }

        internal static JObject find(JObject s, string key, string idField, int id)
        {
            return list(s, key).OfType<JObject>().FirstOrDefault(o => (int?)o[idField] == id);
        }

        internal static JObject find_user(JObject s, string name)
        {
            return list(s, "users").OfType<JObject>().FirstOrDefault(o => string.Equals((string)o["Name"], name, StringComparison.OrdinalIgnoreCase));
        }

        // SQL LIKE pattern (% and _), case-insensitive
        internal static bool like(string value, string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) return true;
            string rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(value ?? "", rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
        }

        internal static int next_id(JObject s)
        {
            int id = (int?)s["nextid"] ?? 1000;
            s["nextid"] = id + 1;
            return id;
        }
    }
}
