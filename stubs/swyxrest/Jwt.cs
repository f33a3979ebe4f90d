// Stands in for the SwyxWare REST API's tokens: HS256-signed JWTs (claims sub = PBX user id, unique_name,
// typ = access|refresh, iat, nbf, exp). The key is kept in $VG_PBX_STATE/rest.key, made on first use.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

static class Jwt
{
    static readonly byte[] key = load_key();

    static byte[] load_key()
    {
        string file = Path.Combine(PbxState.folder, "rest.key");
        if (!File.Exists(file))
        {
            var fresh = new byte[32];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(fresh);
            Directory.CreateDirectory(PbxState.folder);
            File.WriteAllText(file, Convert.ToBase64String(fresh));
        }
        return Convert.FromBase64String(File.ReadAllText(file).Trim());
    }

    static string b64(byte[] data) { return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }

    static byte[] unb64(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
    }

    static string sign(string data) { using (var h = new HMACSHA256(key)) return b64(h.ComputeHash(Encoding.ASCII.GetBytes(data))); }

    public static string issue(int userid, string name, string typ, int seconds)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var payload = new JObject { ["sub"] = userid.ToString(), ["unique_name"] = name, ["typ"] = typ, ["jti"] = Guid.NewGuid().ToString("N"),
            ["iat"] = now, ["nbf"] = now, ["exp"] = now + seconds };
        string data = b64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + b64(Encoding.UTF8.GetBytes(payload.ToString(Newtonsoft.Json.Formatting.None)));
        return data + "." + sign(data);
    }

    // the token's claims if it is signed with our key, of the given typ and not expired; else null
    public static JObject validate(string token, string typ)
    {
        try
        {
            var parts = token.Split('.');
            if (parts.Length != 3 || sign(parts[0] + "." + parts[1]) != parts[2]) return null;
            var claims = JObject.Parse(Encoding.UTF8.GetString(unb64(parts[1])));
            if ((string)claims["typ"] != typ || (long)claims["exp"] <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
            return claims;
        }
        catch (Exception) { return null; }
    }
}
