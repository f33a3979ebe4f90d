// Stands in for the SwyxWare Configuration Data client library: Proxies.Files, Proxies.GlobalConfig,
// Proxies.FeatureProfiles, Proxies.Security, Proxies.UserPhoneBook and the user-settings BLOB codec IpPbxBLOB.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using SWConfigDataClientLib.Data;

namespace SWConfigDataClientLib.Proxies.Files
{
    // every spelling the callers use; stored as "User" or "Global" (STATE.md), the rest match any scope
    public enum FileScope { User, UserFiles, UserLocal, ForUser, SCOPE_USER, Local, Public, SwitchWide, Copper, AllScopes, Current, PredefinedCategory }

    /// <summary>
    /// File contents are kept on disk under files/&lt;FileID&gt; rather than on a SwyxServer.
    /// RoleEnum lists the members of BuildInRoles, each with its enum position as RoleID, rather
    /// than roles read from a server.
    /// </summary>
    public enum PreDefinedFileCategory
    {
        Script, Scriptfiles_jscript, ScriptsScriptingFile, CallBack, LuaScript, Scriptfiles_Lua, ScriptsLuaQueue,
        Sounds, SoundFiles, CATEGORY_SOUND, VoiceFile, Greeting, Holdmusic, Announcements, Skins, UserAvatar, AvatarBinaryDataForwardLib, OtherIppbxFile
    }

    public class FileListEntry { public int FileID { get; set; } public string Name { get; set; } }
    public class FileListPrimaryCollection : List<FileListEntry>, IDisposable { public void Dispose() { } }

    public class FilesFacade
    {
        static string scope_of(FileScope s)
        {
            switch (s)
            {
                case FileScope.Public: case FileScope.SwitchWide: case FileScope.Copper: return "Global";
                case FileScope.AllScopes: case FileScope.Current: case FileScope.PredefinedCategory: return null;
                default: return "User";
            }
        }

        static string category_of(string c)
        {
            if (!Enum.TryParse(c, true, out PreDefinedFileCategory p)) return c;
            switch (p)
            {
                case PreDefinedFileCategory.Script: case PreDefinedFileCategory.Scriptfiles_jscript: case PreDefinedFileCategory.ScriptsScriptingFile: return "Script";
                case PreDefinedFileCategory.LuaScript: case PreDefinedFileCategory.Scriptfiles_Lua: case PreDefinedFileCategory.ScriptsLuaQueue: return "LuaScript";
                case PreDefinedFileCategory.Sounds: case PreDefinedFileCategory.SoundFiles: case PreDefinedFileCategory.CATEGORY_SOUND: case PreDefinedFileCategory.VoiceFile: return "Sound";
                case PreDefinedFileCategory.Greeting: return "Greeting";
                case PreDefinedFileCategory.Holdmusic: return "HoldMusic";
                case PreDefinedFileCategory.Announcements: return "Announcement";
                case PreDefinedFileCategory.Skins: return "Skin";
                case PreDefinedFileCategory.UserAvatar: case PreDefinedFileCategory.AvatarBinaryDataForwardLib: return "Avatar";
                default: return "Other";
            }
        }

        // name: SQL LIKE pattern; the user id must match exactly (0 = files of no user)
        FileListPrimaryCollection list(string name, FileScope scope, string[] categories, int userId)
        {
            string sc = scope_of(scope);
            List<string> cats = categories?.Select(category_of).ToList();
            FileListPrimaryCollection c = new FileListPrimaryCollection();
            foreach (JObject f in PbxState.list(PbxState.read(), "files").OfType<JObject>())
                if (PbxState.like((string)f["Name"], name) && (sc == null || sc == (string)f["Scope"]) && ((int?)f["UserID"] ?? 0) == userId
                    && (cats == null || cats.Any(x => string.Equals(x, (string)f["Category"], StringComparison.OrdinalIgnoreCase))))
                    c.Add(new FileListEntry { FileID = (int)f["FileID"], Name = (string)f["Name"] });
            return c;
        }

        public FileListPrimaryCollection GetFileList(string name, FileScope scope, int userId, bool b) { return list(name, scope, null, userId); }
        public FileListPrimaryCollection GetFileList(string name, FileScope scope, PreDefinedFileCategory category, int userId, bool b) { return list(name, scope, new[] { category.ToString() }, userId); }
        public FileListPrimaryCollection GetFileList(string name, FileScope scope, string[] categories, int userId, bool b) { return list(name, scope, categories, userId); }

        // local path of the file's contents
        public string GetIpPbxFile(FileListEntry entry)
        {
            string p = PbxState.file_path(entry.FileID);
            if (!File.Exists(p)) throw new FileNotFoundException(string.Format("File {0} does not exist on the PBX", entry.FileID), p);
            return p;
        }

        // a file of the same name, scope and user is replaced
        public void AddIpPbxFile(string name, FileScope scope, PreDefinedFileCategory category, int userId, bool b1, bool b2, string description, bool b3, bool b4, string s9, byte[] content, bool b5)
        {
            string sc = scope_of(scope) ?? "Global";
            int id = PbxState.update(s =>
            {
                if (userId > 0 && PbxState.find(s, "users", "UserID", userId) == null) throw new Exception(string.Format("User {0} does not exist", userId));
                JObject f = PbxState.list(s, "files").OfType<JObject>().FirstOrDefault(o => string.Equals((string)o["Name"], name, StringComparison.OrdinalIgnoreCase)
                    && (string)o["Scope"] == sc && ((int?)o["UserID"] ?? 0) == userId);
                if (f == null) { f = new JObject { ["FileID"] = PbxState.next_id(s) }; PbxState.list(s, "files").Add(f); }
                f["Name"] = name; f["Scope"] = sc; f["Category"] = category_of(category.ToString()); f["UserID"] = userId; f["Description"] = description ?? "";
                Directory.CreateDirectory(Path.GetDirectoryName(PbxState.file_path(0)));
                File.WriteAllBytes(PbxState.file_path((int)f["FileID"]), content ?? new byte[0]);
                return (int)f["FileID"];
            });
        }

        public void DeleteIpPbxFile(int fileId)
        {
            PbxState.update(s =>
            {
                JObject f = PbxState.find(s, "files", "FileID", fileId);
                if (f == null) throw new Exception(string.Format("File {0} does not exist on the PBX", fileId));
                f.Remove();
                File.Delete(PbxState.file_path(fileId));
            });
        }
    }
}

namespace SWConfigDataClientLib.Proxies.GlobalConfig
{
    public class GlobalConfigItems
    {
        static string key(string section, string subsection, string name) { return section + "/" + subsection + "/" + name; }
        static string read(string k) { return (string)PbxState.read()["globalconfig"]?["Items"]?[k]; }

        public int DefaultAdminProfileID { get { return (int?)PbxState.read()["globalconfig"]?["DefaultAdminProfileID"] ?? 0; } }
        public int DefautLocationID { get { return (int?)PbxState.read()["globalconfig"]?["DefaultLocationID"] ?? 0; } }

        public int ReadGlobalConfigIntItem(string section, string subsection, string name, int defaultValue)
        {
            return int.TryParse(read(key(section, subsection, name)), out int v) ? v : defaultValue;
        }

        public Guid ReadGlobalConfigGuidItem(string section, string subsection, string name, Guid defaultValue)
        {
            return Guid.TryParse(read(key(section, subsection, name)), out Guid v) ? v : defaultValue;
        }

        public void WriteGlobalConfigItem(string section, string subsection, string name, string value)
        {
            PbxState.update(s =>
            {
                if (!(s["globalconfig"] is JObject g)) s["globalconfig"] = g = new JObject();
                if (!(g["Items"] is JObject items)) g["Items"] = items = new JObject();
                items[key(section, subsection, name)] = value;
            });
        }
    }

    // mail settings; a missing field is null
    public class GlobalConfigEntry
    {
        readonly JObject m;
        internal GlobalConfigEntry(JObject mail) { m = mail; }
        public string MailServer { get { return (string)m["MailServer"]; } }
        public int SmtpPort { get { return (int?)m["SmtpPort"] ?? 0; } }
        public string SMTPUser { get { return (string)m["SMTPUser"]; } }
        public bool UseSMTPAuthentication { get { return (bool?)m["UseSMTPAuthentication"] ?? false; } }
        public bool SmtpWithTls { get { return (bool?)m["SmtpWithTls"] ?? false; } }
        public string VoiceMailSenderAddress { get { return (string)m["VoiceMailSenderAddress"]; } }
        bool is_null(string k) { return m[k] == null || m[k].Type == JTokenType.Null; }
        public bool IsMailServerNull { get { return is_null("MailServer"); } }
        public bool IsSmtpPortNull { get { return is_null("SmtpPort"); } }
        public bool IsSMTPUserNull { get { return is_null("SMTPUser"); } }
        public bool IsUseSMTPAuthenticationNull { get { return is_null("UseSMTPAuthentication"); } }
        public bool IsSmtpWithTlsNull { get { return is_null("SmtpWithTls"); } }
        public bool IsVoiceMailSenderAddressNull { get { return is_null("VoiceMailSenderAddress"); } }
    }
}

namespace SWConfigDataClientLib.Proxies.FeatureProfiles
{
    public class FeatureProfileEntry { public int FeatureProfileID { get; set; } public string Name { get; set; } }

    public class FeatureProfileEnum
    {
        public List<FeatureProfileEntry> PrimaryCollection { get; } = new List<FeatureProfileEntry>();

        public void ExecuteAllFilter(OrderByList orderBy)
        {
            PrimaryCollection.Clear();
            foreach (JObject p in PbxState.list(PbxState.read(), "featureprofiles").OfType<JObject>())
                PrimaryCollection.Add(new FeatureProfileEntry { FeatureProfileID = (int)p["ID"], Name = (string)p["Name"] });
        }
    }
}

namespace SWConfigDataClientLib.Proxies.Security
{
    public class RoleEntry { public int RoleID { get; set; } public string Name { get; set; } }

    // the built-in roles of the PBX
    public class RoleEnum
    {
        public List<RoleEntry> PrimaryCollection { get; } = new List<RoleEntry>();

        public void ExecuteAllFilter(OrderByList orderBy)
        {
            PrimaryCollection.Clear();
            foreach (WSConfigManager.BuildInRoles r in Enum.GetValues(typeof(WSConfigManager.BuildInRoles)))
                PrimaryCollection.Add(new RoleEntry { RoleID = (int)r, Name = r.ToString() });
        }
    }
}

namespace SWConfigDataClientLib.Proxies.UserPhoneBook
{
    public class PBXPhoneBookEntry { public int UserID { get; set; } public string Name { get; set; } public int UserStatus { get; set; } }
    public class PBXPhoneBookPrimaryCollection : List<PBXPhoneBookEntry> { }

    public class UserPhoneBookEnum
    {
        // users whose name contains the filter, with their presence (users.Status)
        public PBXPhoneBookPrimaryCollection GetPBXPhoneBook(string filter, bool b1, bool b2)
        {
            PBXPhoneBookPrimaryCollection c = new PBXPhoneBookPrimaryCollection();
            foreach (JObject u in PbxState.list(PbxState.read(), "users").OfType<JObject>())
                if (string.IsNullOrEmpty(filter) || ((string)u["Name"] ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                    c.Add(new PBXPhoneBookEntry { UserID = (int)u["UserID"], Name = (string)u["Name"], UserStatus = (int?)u["Status"] ?? 0 });
            return c;
        }
    }
}

namespace IpPbxBLOB
{
    // user-settings BLOB: here UTF-8 lines "key=value"; keys it does not know are kept
    public class UserSettings
    {
        public string m_szSkinName = "";
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void SetBLOB(byte[] blob)
        {
            values.Clear();
            foreach (string line in Encoding.UTF8.GetString(blob ?? new byte[0]).Split('\n'))
                if (line.IndexOf('=') > 0) values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            m_szSkinName = values.TryGetValue("SkinName", out string skin) ? skin : "";
        }

        public byte[] GetBLOB()
        {
            values["SkinName"] = m_szSkinName ?? "";
            return Encoding.UTF8.GetBytes(string.Join("\n", values.Select(kv => kv.Key + "=" + kv.Value)));
        }
    }
}
