// Stands in for the SwyxWare Configuration Data client library: LibManager (login against the PBX state,
// role checks, facades), SProxyObject.AuthenticationMode, WSConfigManager.BuildInRoles, Data.OrderByList.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using SWConfigDataClientLib.WSConfigManager;

namespace SWConfigDataClientLib
{
    /// <summary>
    /// Logs in against the local state file instead of a SwyxServer, which the real library
    /// contacts. A user name is matched in the users list and its stored password is compared as
    /// plain text. A token is accepted if its HS256 signature matches rest.key. With neither, the
    /// Windows account is looked up in adminusers and then among the users.
    /// </summary>
    public class SProxyObject
    {
        // every spelling the callers use
        public enum AuthenticationMode
        {
            ADUsingCurrentTokenForFederatedAccess, ApplicationKey, AsCurrentUser, Authenticated, Basic, BasicAuthentication,
            BasicAuthenticationTokenBased, Credentials, JasonWebToken, JsonWebToken, Jwt, NT, NTLM, OAuth2, Password, password,
            ServerLevel, Swyx, SwyxAccessKeyJWT, SwyxAuthenticationToken, SwyxUser, SwyxUsernamePasswordForFederatedAccess,
            UserAccount, UserName, UserNameToken, UsernameToken, UserPassword, UsernamePassword, Windows, WindowsAuthentication,
            WindowsIntegratedPasswordLastResort, WindowsLogin, WindowsTrusted, forceCurrentUser, usingCDSWSAPI
        }
    }

    public class LibManager : IDisposable
    {
        public SProxyObject.AuthenticationMode AuthenticationMode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string WSBaseUrl { get; set; }
        public string EncodedJasonWebToken { get; set; }

        internal string current_name;          // logged-in PBX user or Windows account
        internal int current_userid;
        internal string current_profile = "";
        internal List<string> current_roles;

        static readonly SProxyObject.AuthenticationMode[] token_modes = {
            SProxyObject.AuthenticationMode.JasonWebToken, SProxyObject.AuthenticationMode.JsonWebToken, SProxyObject.AuthenticationMode.Jwt,
            SProxyObject.AuthenticationMode.SwyxAccessKeyJWT, SProxyObject.AuthenticationMode.OAuth2,
            SProxyObject.AuthenticationMode.BasicAuthenticationTokenBased, SProxyObject.AuthenticationMode.SwyxAuthenticationToken };

        // logs in on first use (as the library does on its first call) and keeps the login
        internal JObject login()
        {
            JObject s = PbxState.read();
            if (current_roles != null) return s;
            JObject user = null, account = null;
            if (token_modes.Contains(AuthenticationMode) && !string.IsNullOrEmpty(EncodedJasonWebToken))
            {
                user = check_token(s, EncodedJasonWebToken);
            }
            else if (!string.IsNullOrEmpty(Username))
            {
                user = PbxState.find_user(s, Username);
                if (user == null || (string)user["Password"] != (Password ?? ""))
                    throw new Exception("Username or password is incorrect");
            }
            else
            {
                string win = Environment.UserDomainName + "\\" + Environment.UserName;
                account = PbxState.list(s, "adminusers").OfType<JObject>().FirstOrDefault(a => string.Equals((string)a["Account"], win, StringComparison.OrdinalIgnoreCase));
                user = account == null ? PbxState.find_user(s, Environment.UserName) : null;
                if (account == null && user == null) throw new Exception(string.Format("Windows account {0} is not a SwyxWare user", win));
            }
            if (user != null && ((bool?)user["Locked"] == true || (bool?)user["IpPbxLoginAllowed"] == false)) throw new Exception("Username or password is incorrect");
            JObject source = user ?? account;
            JObject profile = PbxState.find(s, "adminprofiles", "ID", (int?)source["AdminProfileID"] ?? 0);
            current_name = user != null ? (string)user["Name"] : (string)account["Account"];
            current_userid = user != null ? (int)user["UserID"] : 0;
            current_profile = profile != null ? (string)profile["Name"] : "";
            current_roles = ((source["Roles"] as JArray) ?? new JArray()).Concat((profile?["Roles"] as JArray) ?? new JArray()).Select(r => (string)r).ToList();
            return s;
        }

        // an access token of the REST stand-in: HS256 with the key in rest.key, sub = UserID, typ = access
        static JObject check_token(JObject s, string token)
        {
            string[] parts = token.Split('.');
            string keyfile = System.IO.Path.Combine(PbxState.folder(), "rest.key");
            if (parts.Length == 3 && System.IO.File.Exists(keyfile))
            {
                using (HMACSHA256 h = new HMACSHA256(Convert.FromBase64String(System.IO.File.ReadAllText(keyfile).Trim())))
                {
                    string sig = Convert.ToBase64String(h.ComputeHash(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                    if (sig == parts[2])
                    {
                        string p = parts[1].Replace('-', '+').Replace('_', '/');
                        JObject claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(p.PadRight(p.Length + (4 - p.Length % 4) % 4, '='))));
                        JObject user = int.TryParse((string)claims["sub"], out int id) ? PbxState.find(s, "users", "UserID", id) : null;
                        if (user != null && (string)claims["typ"] == "access" && (long?)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return user;
                    }
                }
            }
            throw new Exception("The access token is invalid or has expired");
        }

        public bool HasCurrentUserRole(BuildInRoles role)
        {
            login();
            return current_roles.Any(r => string.Equals(r, role.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        public Proxies.Admin.AdminFacade GetAdminFacade() { login(); return new Proxies.Admin.AdminFacade(this); }
        public Proxies.Users.UserEnum GetUserEnum() { login(); return new Proxies.Users.UserEnum(); }
        public Proxies.Groups.GroupEnum GetGroupEnum() { login(); return new Proxies.Groups.GroupEnum(); }
        public Proxies.Files.FilesFacade GetFilesFacade() { login(); return new Proxies.Files.FilesFacade(); }
        public Proxies.FeatureProfiles.FeatureProfileEnum GetFeatureProfileEnum() { login(); return new Proxies.FeatureProfiles.FeatureProfileEnum(); }
        public Proxies.GlobalConfig.GlobalConfigItems GetGlobalConfigItems() { login(); return new Proxies.GlobalConfig.GlobalConfigItems(); }
        public Proxies.GlobalConfig.GlobalConfigEntry GetGlobalConfigEntry() { return new Proxies.GlobalConfig.GlobalConfigEntry((JObject)login()["mail"] ?? new JObject()); }
        public Proxies.Security.RoleEnum GetRoleEnum() { login(); return new Proxies.Security.RoleEnum(); }
        public Proxies.UserPhoneBook.UserPhoneBookEnum GetUserPhoneBookEnum() { login(); return new Proxies.UserPhoneBook.UserPhoneBookEnum(); }

        public void Dispose() { current_roles = null; }
    }
}

namespace SWConfigDataClientLib.WSConfigManager
{
    // both spellings the callers use (PascalCase and camelCase)
    public enum BuildInRoles
    {
        Administrator, AdminRO, ClusterAdministration, IpPbxFunctionCalloutAccess, IpPbxMinimumAccess, WallboardUser,
        userAdministratorRW, licenseAdministratorRO, serverPropertyAdministratorRW, securityAdministratorLevel5, activeCallsAdministratorRO
    }
}

namespace SWConfigDataClientLib.Data
{
    public class OrderByList : List<string> { }
}
