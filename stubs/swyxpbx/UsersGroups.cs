// Stands in for the SwyxWare Configuration Data client library: Proxies.Users (users, credentials, settings BLOB)
// and Proxies.Groups (groups, memberships, call delivery), read from and written to the PBX state (STATE.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SWConfigDataClientLib.Data;

namespace SWConfigDataClientLib.Proxies.Users
{
    /// <summary>
    /// Users and groups are read from and saved straight into the local JSON state, not through a
    /// server. For duplicate names, the exception texts only copy the wording of a SQL Server
    /// unique-key violation.
    /// </summary>
    public class UserEntry
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Comment { get; set; }
        public int LocationID { get; set; }
        public int AdminProfileID { get; set; }
        public int ProfileID { get; set; }
        public int FeatureProfileID { get; set; }
        public bool IpPbxLoginAllowed { get; set; }
        public bool AutoLogin { get; set; }
        public bool MobileExtensionEnabled { get; set; }
        public bool SIPLoginAllowed { get; set; }
        public bool WindowsLoginAllowed { get; set; }
        public bool H323LoginAllowed { get; set; }
        public bool Locked { get; set; }
        public bool CodecG729 { get; set; }
        public bool CodecT38 { get; set; }
        public bool CodecTransparent { get; set; }

        public void SetDefaultValues()
        {
            UserID = 0; Name = ""; ShortName = ""; Comment = ""; LocationID = 0; AdminProfileID = 0; ProfileID = 0; FeatureProfileID = 0;
            IpPbxLoginAllowed = true; AutoLogin = false; MobileExtensionEnabled = false; SIPLoginAllowed = false; WindowsLoginAllowed = false;
            H323LoginAllowed = false; Locked = false; CodecG729 = true; CodecT38 = false; CodecTransparent = true;
        }

        public byte[] GetUserConfigData()
        {
            string b = (string)PbxState.find(PbxState.read(), "users", "UserID", UserID)?["Settings"];
            return string.IsNullOrEmpty(b) ? new byte[0] : Convert.FromBase64String(b);
        }

        // written at once, as the callers do no Update afterwards
        public void SetUserConfigData(byte[] blob)
        {
            PbxState.update(s => user(s, UserID)["Settings"] = Convert.ToBase64String(blob ?? new byte[0]));
        }

        public void Update(bool p0) { PbxState.update(s => save(s)); }

        internal static JObject user(JObject s, int id)
        {
            JObject u = PbxState.find(s, "users", "UserID", id);
            if (u == null) throw new Exception(string.Format("User {0} does not exist", id));
            return u;
        }

        // inserts a new entry (UserID 0; -1 when the name exists) or saves an existing one
        internal void save(JObject s)
        {
            JObject other = PbxState.find_user(s, Name);
            if (UserID <= 0)
            {
                if (other != null) { UserID = -1; return; }
                UserID = PbxState.next_id(s);
                JObject n = JObject.FromObject(this);
                n["Password"] = ""; n["EMail"] = ""; n["Numbers"] = new JArray(); n["PublicNumbers"] = new JArray();
                n["Roles"] = new JArray(); n["Status"] = 3; n["Settings"] = "";
                PbxState.list(s, "users").Add(n);
                return;
            }
            if (other != null && (int)other["UserID"] != UserID)
                throw new Exception(string.Format("Violation of UNIQUE KEY constraint 'IX_Users_Name'. Cannot insert duplicate key in object 'dbo.Users'. The duplicate key value is ({0}).", Name));
            user(s, UserID).Merge(JObject.FromObject(this));
        }
    }

    public class UserPrimaryCollection : List<UserEntry> { }

    public class UserEnum
    {
        public UserPrimaryCollection PrimaryCollection { get; private set; } = new UserPrimaryCollection();

        void fill(Func<JObject, bool> filter)
        {
            PrimaryCollection = new UserPrimaryCollection();
            foreach (JObject u in PbxState.list(PbxState.read(), "users").OfType<JObject>().Where(filter)) PrimaryCollection.Add(u.ToObject<UserEntry>());
        }

        public void ExecuteIDFilter(int id) { fill(u => (int)u["UserID"] == id); }
        public void ExecuteNameFilter(string name, OrderByList orderBy) { fill(u => PbxState.like((string)u["Name"], name)); }

        public void Update() { PbxState.update(s => { foreach (UserEntry e in PrimaryCollection) e.save(s); }); }

        public void SetUserCredentials(int userId, string loginName, string password, bool maxSecurityComplexity)
        {
            PbxState.update(s => UserEntry.user(s, userId)["Password"] = password ?? "");
        }

        public void DeleteUserEntry(int userId)
        {
            List<int> files = PbxState.update(s =>
            {
                UserEntry.user(s, userId).Remove();
                foreach (JObject g in PbxState.list(s, "groups").OfType<JObject>())
                    foreach (string k in new[] { "Members", "DeliveryDisabled" })
                        if (g[k] is JArray a) foreach (JToken t in a.Where(t => (int)t == userId).ToList()) t.Remove();
                foreach (JObject r in PbxState.list(s, "signalrelations").OfType<JObject>().Where(r => (int?)r["SignalToUserID"] == userId).ToList()) r.Remove();
                List<JObject> own = PbxState.list(s, "files").OfType<JObject>().Where(f => (int?)f["UserID"] == userId).ToList();
                own.ForEach(f => f.Remove());
                return own.Select(f => (int)f["FileID"]).ToList();
            });
            foreach (int f in files) File.Delete(PbxState.file_path(f));
            PrimaryCollection.RemoveAll(e => e.UserID == userId);
        }
    }
}

namespace SWConfigDataClientLib.Proxies.Groups
{
    public class MembershipEntry
    {
        public int GroupID { get; set; }
        public int UserID { get; set; }
        public int Position { get; set; }
        public void SetDefaultValues() { GroupID = 0; UserID = 0; Position = 0; }
    }

    public class MembershipPrimaryCollection : List<MembershipEntry>
    {
        public bool ContainsObjectByPrimaryKey(int userId, int groupId) { return GetObjectByPrimaryKey(userId, groupId) != null; }
        public MembershipEntry GetObjectByPrimaryKey(int userId, int groupId) { return this.FirstOrDefault(m => m.UserID == userId && m.GroupID == groupId); }
    }

    public class GroupEntry
    {
        public int GroupID { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public MembershipPrimaryCollection MembershipEntryCollection { get; } = new MembershipPrimaryCollection();

        public void SetDefaultValues() { GroupID = 0; Name = ""; Comment = ""; MembershipEntryCollection.Clear(); }

        public void Update(bool p0) { PbxState.update(s => save(s)); }

        internal static GroupEntry load(JObject g)
        {
            GroupEntry e = new GroupEntry { GroupID = (int)g["GroupID"], Name = (string)g["Name"], Comment = (string)g["Description"] };
            int pos = 1;
            foreach (JToken m in (g["Members"] as JArray) ?? new JArray())
                e.MembershipEntryCollection.Add(new MembershipEntry { GroupID = e.GroupID, UserID = (int)m, Position = pos++ });
            return e;
        }

        internal void save(JObject s)
        {
            JObject other = PbxState.list(s, "groups").OfType<JObject>().FirstOrDefault(g => string.Equals((string)g["Name"], Name, StringComparison.OrdinalIgnoreCase));
            if (other != null && (int)other["GroupID"] != GroupID)
                throw new Exception(string.Format("Violation of UNIQUE KEY constraint 'IX_Groups_Name'. Cannot insert duplicate key in object 'dbo.Groups'. The duplicate key value is ({0}).", Name));
            foreach (MembershipEntry m in MembershipEntryCollection)
                if (PbxState.find(s, "users", "UserID", m.UserID) == null) throw new Exception(string.Format("User {0} does not exist", m.UserID));
            JObject g = GroupID > 0 ? PbxState.find(s, "groups", "GroupID", GroupID) : null;
            if (g == null)
            {
                if (GroupID > 0) throw new Exception(string.Format("Group {0} does not exist", GroupID));
                GroupID = PbxState.next_id(s);
                g = new JObject { ["GroupID"] = GroupID, ["DeliveryDisabled"] = new JArray() };
                PbxState.list(s, "groups").Add(g);
            }
            g["Name"] = Name;
            g["Description"] = Comment ?? "";
            g["Members"] = new JArray(MembershipEntryCollection.OrderBy(m => m.Position).Select(m => m.UserID).Distinct());
            foreach (MembershipEntry m in MembershipEntryCollection) m.GroupID = GroupID;
        }
    }

    public class GroupPrimaryCollection : List<GroupEntry> { }

    public class GroupEnum
    {
        public GroupPrimaryCollection PrimaryCollection { get; private set; } = new GroupPrimaryCollection();
        List<int> loaded = new List<int>();

        void fill(Func<JObject, bool> filter)
        {
            PrimaryCollection = new GroupPrimaryCollection();
            foreach (JObject g in PbxState.list(PbxState.read(), "groups").OfType<JObject>().Where(filter)) PrimaryCollection.Add(GroupEntry.load(g));
            loaded = PrimaryCollection.Select(e => e.GroupID).ToList();
        }

        public void ExecuteIDFilter(int id) { fill(g => (int)g["GroupID"] == id); }
        public void ExecuteNameFilter(string name) { fill(g => PbxState.like((string)g["Name"], name)); }

        // saves new and changed entries, deletes the loaded entries removed from PrimaryCollection
        public void Update()
        {
            PbxState.update(s =>
            {
                foreach (int id in loaded.Except(PrimaryCollection.Select(e => e.GroupID)))
                {
                    PbxState.find(s, "groups", "GroupID", id)?.Remove();
                    foreach (JObject r in PbxState.list(s, "signalrelations").OfType<JObject>().Where(r => (int?)r["GroupID"] == id).ToList()) r.Remove();
                }
                foreach (GroupEntry e in PrimaryCollection) e.save(s);
            });
            loaded = PrimaryCollection.Select(e => e.GroupID).ToList();
        }

        public void SetGroupCallDeliveryDisabledFlag(int groupId, int userId, bool disabled)
        {
            PbxState.update(s =>
            {
                JObject g = PbxState.find(s, "groups", "GroupID", groupId);
                if (g == null) throw new Exception(string.Format("Group {0} does not exist", groupId));
                if (!(((g["Members"] as JArray) ?? new JArray()).Any(m => (int)m == userId))) throw new Exception(string.Format("User {0} is not a member of group {1}", userId, groupId));
                JArray d = PbxState.list(g, "DeliveryDisabled");
                foreach (JToken t in d.Where(t => (int)t == userId).ToList()) t.Remove();
                if (disabled) d.Add(userId);
            });
        }
    }
}
