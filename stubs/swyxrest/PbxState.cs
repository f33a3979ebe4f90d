// Stands in for the SwyxWare PBX's configuration data behind the REST API: reads and writes the PBX state
// shared with the client-library stand-in ($VG_PBX_STATE/pbx.json, format in stubs/swyxpbx/STATE.md).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

static class PbxState
{
    public static readonly string folder = Environment.GetEnvironmentVariable("VG_PBX_STATE") is string f && f != "" ? f
        : Environment.GetEnvironmentVariable("VG_RUN") is string run && run != "" ? Path.Combine(run, "pbx")
        : throw new InvalidOperationException("PBX stand-in: set VG_PBX_STATE (or VG_RUN) to the PBX state folder (scripts/settings.sh does)");
    static string file { get { return Path.Combine(folder, "pbx.json"); } }

    public static JObject read()
    {
        return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
    }

    // read-modify-write under pbx.lock (FileShare.None + byte-0 record lock); change returns false to leave the file as it was
    static void modify(Func<JObject, bool> change)
    {
        Directory.CreateDirectory(folder);
        FileStream lockfile = null;
        while (lockfile == null)
        {
            try
            {
                lockfile = new FileStream(Path.Combine(folder, "pbx.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                lockfile.Lock(0, 1); // Mono keeps FileShare within one process; this record lock holds across processes
            }
            catch (IOException) { lockfile?.Dispose(); lockfile = null; Thread.Sleep(50); }
        }
        using (lockfile)
        {
            var state = read();
            if (!change(state)) return;
            File.WriteAllText(file + ".tmp", state.ToString());
            File.Replace(file + ".tmp", file, null);
        }
    }

    static JObject find_user(JObject state, string name)
    {
        var users = (state["users"] as JArray ?? new JArray()).OfType<JObject>();
        Func<string, JObject> byname = n => users.FirstOrDefault(u => string.Equals((string)u["Name"], n, StringComparison.OrdinalIgnoreCase));
        // the callers append "@<swyxapiuserdomain>" to the login name
        return name == null ? null : byname(name) ?? (name.Contains("@") ? byname(name.Substring(0, name.IndexOf('@'))) : null);
    }

    public static JObject find_user(int userid)
    {
        return (read()["users"] as JArray ?? new JArray()).OfType<JObject>().FirstOrDefault(u => (int?)u["UserID"] == userid);
    }

    public static JObject check_login(string name, string password)
    {
        var user = find_user(read(), name);
        if (user == null || password == null || (string)user["Password"] != password) return null;
        if ((bool?)user["Locked"] == true || (bool?)user["IpPbxLoginAllowed"] == false) return null;
        return user;
    }

    public static bool change_password(string name, string oldpassword, string newpassword)
    {
        bool done = false;
        modify(state =>
        {
            var user = find_user(state, name);
            if (user == null || string.IsNullOrEmpty(newpassword) || (string)user["Password"] != oldpassword) return false;
            user["Password"] = newpassword;
            return done = true;
        });
        return done;
    }

    // POST users body (tenant user or queue user); returns the new UserID, -1 if the name is taken
    public static int create_user(JObject body)
    {
        int id = -1;
        var credentials = body["IpPbxLoginCredentials"] as JObject ?? new JObject();
        modify(state =>
        {
            string name = (string)body["Name"];
            if (string.IsNullOrEmpty(name) || find_user(state, name) != null) return false;
            id = (int?)state["nextid"] ?? 1000;
            state["nextid"] = id + 1;
            if (!(state["users"] is JArray)) state["users"] = new JArray();
            ((JArray)state["users"]).Add(new JObject
            {
                ["UserID"] = id, ["Name"] = name, ["Password"] = (string)credentials["Password"] ?? "",
                ["EMail"] = (string)body["Email"] ?? "", ["Comment"] = (string)body["Comment"] ?? "", ["ShortName"] = (string)body["ShortName"] ?? "",
                ["Numbers"] = new JArray(), ["PublicNumbers"] = new JArray(), ["Roles"] = new JArray(),
                ["FeatureProfileID"] = (int?)body["FeatureProfileId"] ?? 0,
                ["AdminProfileID"] = (int?)body["AdminProfileId"] ?? (int?)state.SelectToken("globalconfig.DefaultAdminProfileID") ?? 0,
                ["ProfileID"] = (int?)body["CallingRightsId"] ?? 0,
                ["LocationID"] = (int?)body["LocationId"] ?? (int?)state.SelectToken("globalconfig.DefaultLocationID") ?? 0,
                ["Locked"] = (bool?)body["IsLocked"] ?? false, ["IpPbxLoginAllowed"] = (bool?)credentials["IpPbxLoginAllowed"] ?? false,
                ["WindowsLoginAllowed"] = (bool?)credentials["WindowsLoginAllowed"] ?? false,
                ["Status"] = 3, ["Settings"] = ""
            });
            return true;
        });
        return id;
    }
}
