// Stands in for the SwyxWare REST API (IpPbx API, base path /ippbx/api/v1.0/) that VisualGroups calls:
// login, refreshtoken, password, license/info, productinfo, groups, featureprofiles, users.
// Answers from the PBX state shared with the client-library stand-in (stubs/swyxpbx/STATE.md).
// Usage: mono SwyxRest.exe <port> [access token lifetime in seconds, default 3600]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static class Program
{
    const string basepath = "/ippbx/api/v1.0/";
    static int accessseconds = 3600;
    const int refreshseconds = 30 * 24 * 3600;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 19201;
        if (args.Length > 1) accessseconds = int.Parse(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        listener.Start();
        log(string.Format("SwyxWare REST stand-in on http://127.0.0.1:{0}{1}, state {2}", port, basepath, PbxState.folder));
        while (true)
        {
            var ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => handle(ctx));
        }
    }

    static void log(string text) { Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, text); }

    static void handle(HttpListenerContext ctx)
    {
        int status = 500; string answer = "";
        string path = ctx.Request.Url.AbsolutePath, method = ctx.Request.HttpMethod;
        try
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            if (!path.StartsWith(basepath, StringComparison.OrdinalIgnoreCase)) { status = 404; answer = message("Not found"); }
            else
            {
                string route = path.Substring(basepath.Length).Trim('/').ToLowerInvariant();
                // tenant/..., tenants/{id}/... and serviceprovider/... all address this one PBX
                var m = System.Text.RegularExpressions.Regex.Match(route, @"^(tenant|tenants/\d+|serviceprovider)/(.+)$");
                if (m.Success) route = m.Groups[2].Value;
                status = dispatch(method, route, body, ctx.Request.Headers["Authorization"], out answer);
            }
        }
        catch (Exception e) { status = 500; answer = message(e.Message); log("error: " + e); }
        log(string.Format("{0} {1} -> {2}", method, path, status));
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception e) { log("error answering: " + e.Message); }
    }

    static string message(string text) { return JsonConvert.SerializeObject(new { Message = text }); }

    // first value among the given keys, key names compared case-insensitively (the callers' fragments differ)
    static string field(JObject o, params string[] names)
    {
        foreach (var p in o.Properties())
            if (names.Any(n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase)) && p.Value.Type != JTokenType.Null)
                return (string)p.Value;
        return null;
    }

    static int dispatch(string method, string route, string body, string authorization, out string answer)
    {
        if (method == "POST" && route == "login")
        {
            var o = JObject.Parse(body);
            var user = PbxState.check_login(field(o, "username", "loginId", "user", "login_login"), field(o, "password", "login_psw"));
            if (user == null) { answer = message("Username or password is incorrect"); return 401; }
            answer = tokens(user); return 200;
        }
        if (method == "POST" && route == "refreshtoken")
        {
            var token = JToken.Parse(body);
            var claims = token.Type == JTokenType.String ? Jwt.validate((string)token, "refresh") : null;
            var user = claims == null ? null : PbxState.find_user((int)claims["sub"]);
            if (user == null) { answer = message("Invalid refresh token"); return 401; }
            answer = tokens(user); return 200;
        }
        if (method == "PUT" && route == "password")
        {
            var o = JObject.Parse(body);
            bool changed = PbxState.change_password(field(o, "username", "loginId", "user", "login_login"),
                field(o, "oldpassword", "password"), field(o, "newpassword"));
            answer = changed ? "" : message("Username or password is incorrect");
            return changed ? 200 : 401;
        }
        // everything else needs a valid access token
        string bearer = authorization != null && authorization.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
        if (bearer == null || Jwt.validate(bearer, "access") == null) { answer = message("Authorization has been denied for this request."); return 401; }

        if (method == "GET" && route == "license/info") { answer = message("No licence"); return 403; }
        var state = PbxState.read();
        if (method == "GET" && route == "productinfo")
        {
            answer = JsonConvert.SerializeObject(new { Version = (string)state.SelectToken("productinfo.Version") ?? "" }); return 200;
        }
        if (method == "GET" && route == "groups")
        {
            answer = new JArray(list(state, "groups").Select(g => new JObject { ["GroupId"] = g["GroupID"], ["Name"] = g["Name"], ["Description"] = g["Description"] })).ToString(); return 200;
        }
        if (method == "GET" && route == "featureprofiles")
        {
            answer = new JArray(list(state, "featureprofiles").Select(f => new JObject { ["ProfileId"] = f["ID"], ["GlobalId"] = f["UUID"], ["Name"] = f["Name"] })).ToString(); return 200;
        }
        if (method == "GET" && route == "users")
        {
            answer = new JArray(list(state, "users").Select(u => new JObject { ["UserId"] = u["UserID"], ["Name"] = u["Name"], ["Comment"] = u["Comment"], ["Email"] = u["EMail"], ["IsLocked"] = u["Locked"] })).ToString(); return 200;
        }
        if (method == "POST" && route == "users")
        {
            int id = PbxState.create_user(JObject.Parse(body));
            if (id < 0) { answer = message("A user with this name already exists"); return 409; }
            answer = id.ToString(); return 201;
        }
        answer = message("Not found"); return 404;
    }

    static JToken[] list(JObject state, string key) { return (state[key] as JArray ?? new JArray()).ToArray(); }

    static string tokens(JObject user)
    {
        int id = (int)user["UserID"]; string name = (string)user["Name"];
        return JsonConvert.SerializeObject(new
        {
            AccessToken = Jwt.issue(id, name, "access", accessseconds),
            RefreshToken = Jwt.issue(id, name, "refresh", refreshseconds),
            UserId = id
        });
    }
}
