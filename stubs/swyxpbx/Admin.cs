// Stands in for the SwyxWare Configuration Data client library: Proxies.Admin (admin facade: profiles, views of
// users and groups, signal relations, product info; licence queries always answer "no licence"), FeatureList,
// SWConfigDataSharedLib (ProductID, Config.Feature).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SWConfigDataClientLib.Proxies.Admin
{
    public class AdminFacade
    {
        readonly LibManager lib;
        internal AdminFacade(LibManager lib) { this.lib = lib; }

        public AdminProfilePrimaryCollection GetAdminProfilesView()
        {
            AdminProfilePrimaryCollection c = new AdminProfilePrimaryCollection();
            foreach (JObject p in PbxState.list(PbxState.read(), "adminprofiles").OfType<JObject>())
                c.Add(new AdminProfileEntry { AdminProfileID = (int)p["ID"], Name = (string)p["Name"] });
            return c;
        }

        public void AddAdminUser(string account, int adminProfileId)
        {
            PbxState.update(s =>
            {
                if (PbxState.find(s, "adminprofiles", "ID", adminProfileId) == null) throw new Exception(string.Format("Admin profile {0} does not exist", adminProfileId));
                JArray a = PbxState.list(s, "adminusers");
                foreach (JObject o in a.OfType<JObject>().Where(o => string.Equals((string)o["Account"], account, StringComparison.OrdinalIgnoreCase)).ToList()) o.Remove();
                a.Add(new JObject { ["Account"] = account, ["AdminProfileID"] = adminProfileId });
            });
        }

        public void GetCurrentUserRoles(out string role, out bool manager, out bool portalAccess, out bool tenantAdmin, out bool superAdmin)
        {
            lib.login();
            Func<string, bool> has = r => lib.current_roles.Any(x => string.Equals(x, r, StringComparison.OrdinalIgnoreCase));
            role = lib.current_profile;
            manager = has("userAdministratorRW");
            portalAccess = lib.current_userid > 0;
            tenantAdmin = has("Administrator");
            superAdmin = has("ClusterAdministration");
        }

        public GroupAdminView1PrimaryCollection GetGroupAdminView1()
        {
            GroupAdminView1PrimaryCollection c = new GroupAdminView1PrimaryCollection();
            foreach (JObject g in PbxState.list(PbxState.read(), "groups").OfType<JObject>())
                c.Add(new GroupAdminView1Entry { GroupID = (int)g["GroupID"], Name = (string)g["Name"], InternalName = (string)g["Name"] });
            return c;
        }

        public UserAdminView1PrimaryCollection GetUserAdminView1(bool withDevices, out UserDeviceSmallMap map)
        {
            map = new UserDeviceSmallMap();
            UserAdminView1PrimaryCollection c = new UserAdminView1PrimaryCollection();
            foreach (JObject u in PbxState.list(PbxState.read(), "users").OfType<JObject>())
                c.Add(new UserAdminView1Entry
                {
                    UserID = (int)u["UserID"], Name = (string)u["Name"], Locked_ = (bool?)u["Locked"], Comment = (string)u["Comment"],
                    UserEmailAddress = (string)u["EMail"], InternalNumbers = join(u["Numbers"]), PublicNumbers = join(u["PublicNumbers"])
                });
            return c;
        }

        static string join(JToken numbers)
        {
            return numbers is JArray a && a.Count > 0 ? string.Join(",", a.Select(n => (string)n)) : null;
        }

        public SignalRelationPrimaryCollection GetAllSignalRelations()
        {
            SignalRelationPrimaryCollection c = new SignalRelationPrimaryCollection();
            foreach (JObject r in PbxState.list(PbxState.read(), "signalrelations").OfType<JObject>())
            {
                SignalRelationEntry e = new SignalRelationEntry();
                if (r["GroupID"] != null) e.GroupId = (int)r["GroupID"];
                if (r["SignalToUserID"] != null) e.SignalToUserId = (int)r["SignalToUserID"];
                if (Enum.TryParse((string)r["Type"], out SignalType t)) e.Type = t;
                c.Add(e);
            }
            return c;
        }

        public void AddSignalRelation(SignalRelationEntry entry)
        {
            PbxState.update(s =>
            {
                if (PbxState.find(s, "groups", "GroupID", entry.GroupId) == null) throw new Exception(string.Format("Group {0} does not exist", entry.GroupId));
                if (PbxState.find(s, "users", "UserID", entry.SignalToUserId) == null) throw new Exception(string.Format("User {0} does not exist", entry.SignalToUserId));
                PbxState.list(s, "signalrelations").Add(new JObject { ["ID"] = PbxState.next_id(s), ["GroupID"] = entry.GroupId, ["SignalToUserID"] = entry.SignalToUserId, ["Type"] = entry.Type.ToString() });
            });
        }

        public ProductInfo GetProductInfo(out int error)
        {
            error = 0;
            return new ProductInfo { m_sProdVersion = (string)PbxState.read()["productinfo"]?["Version"] ?? "" };
        }

        // no licence: nothing is licensed on this PBX
        public SCl14TotalLicenseSummary GetTotalLicenseSummary14(out int status) { status = 0; return new SCl14TotalLicenseSummary(); }
        public SCl4LicenseInfoList GetLicenseInfoList(out int status) { status = 0; return new SCl4LicenseInfoList(); }

        public void CheckFeatureList(int userId, FeatureList features)
        {
            if (PbxState.find(PbxState.read(), "users", "UserID", userId) == null) throw new Exception(string.Format("User {0} does not exist", userId));
            foreach (SWConfigDataSharedLib.Config.Feature f in features.Values) { f.Enabled = false; f.Licensed = false; }
        }
    }

    public class AdminProfileEntry { public int AdminProfileID { get; set; } public string Name { get; set; } }
    public class AdminProfilePrimaryCollection : List<AdminProfileEntry> { }

    public class GroupAdminView1Entry { public int GroupID { get; set; } public string Name { get; set; } public string InternalName { get; set; } }
    public class GroupAdminView1PrimaryCollection : List<GroupAdminView1Entry> { }

    public class UserAdminView1Entry
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        internal bool? Locked_;
        public bool Locked { get { return Locked_ ?? false; } set { Locked_ = value; } }
        public string Comment { get; set; }
        public string UserEmailAddress { get; set; }
        public string InternalNumbers { get; set; }
        public string PublicNumbers { get; set; }
        public bool IsLockedNull { get { return Locked_ == null; } }
        public bool IsCommentNull { get { return Comment == null; } }
        public bool IsUserEmailAddressNull { get { return UserEmailAddress == null; } }
        public bool IsInternalNumbersNull { get { return InternalNumbers == null; } }
        public bool IsPublicNumbersNull { get { return PublicNumbers == null; } }
    }
    public class UserAdminView1PrimaryCollection : List<UserAdminView1Entry> { }
    public class UserDeviceSmallMap : Dictionary<int, string> { }

    public enum SignalType { Group, GroupFullScreen, Presence, SIGNAL_TYPE_LOGIN }

    public class SignalRelationEntry
    {
        int? group, user; SignalType? type;
        public int GroupId { get { return group ?? 0; } set { group = value; } }
        public int SignalToUserId { get { return user ?? 0; } set { user = value; } }
        public SignalType Type { get { return type ?? SignalType.Group; } set { type = value; } }
        public bool IsGroupIdNull { get { return group == null; } }
        public bool IsSignalToUserIdNull { get { return user == null; } }
        public bool IsTypeNull { get { return type == null; } }
        public void SetDefaultValues() { group = null; user = null; type = null; }
    }
    public class SignalRelationPrimaryCollection : List<SignalRelationEntry> { }

    public class ProductInfo { public string m_sProdVersion; }

    public class SCl14TotalLicenseSummary
    {
        public int EffectiveTotalChannels { get; internal set; }
        public int EffectiveTotalUsers { get; internal set; }
        public int EffectiveTotalSwyxPlusVisualGroupsEnhanced { get; internal set; }
        public int EffectiveTotalSwyxPlusVisualGroupsStandard { get; internal set; }
    }

    public enum SCl4LicenseType { None, Standard, Subscription, TestLicense }
    public class SCl4LicenseInfo
    {
        public uint ProductID { get; internal set; }
        public SCl4LicenseType Type { get; internal set; }
        public long LicenseCount { get; internal set; }
    }
    public class SCl4LicenseInfoList : List<SCl4LicenseInfo> { }
}

namespace SWConfigDataClientLib.Proxies
{
    public class FeatureList : Dictionary<Guid, SWConfigDataSharedLib.Config.Feature> { }
}

namespace SWConfigDataSharedLib
{
    public enum ProductID : uint { PRODUCT_VGCLIENT = 27, PRODUCT_VGPROFILE = 31 }
}

namespace SWConfigDataSharedLib.Config
{
    public class Feature
    {
        public Feature(Guid featureId) { FeatureId = featureId; }
        public Guid FeatureId { get; }
        public bool Enabled { get; internal set; }
        public bool Licensed { get; internal set; }
    }
}
