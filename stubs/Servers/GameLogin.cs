/*
 * Stand-in for the game login server (POST /login, the client's 15 form fields) and the proxy
 * the game connects to after it (GET /proxy). The login answers from data/servers.json and
 * data/accounts.json: err_id 0 with the account's pid, the server's config id (voucher_aid), a
 * session token and this server's host and port as the proxy; 404 with the maintenance note of a
 * server in maintenance; another err_id with its message for a refused login (a missing field, a
 * closed or unknown server, an unknown or refused account). A server marked "down" fails with
 * HTTP 503. Each login starts a new session of its account; the proxy answers "ok" to the latest
 * session of an account and "kicked" to an older one (the account signed in elsewhere).
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

public static class GameLogin
{
    static readonly string[] Fields = { "account", "region_token", "os_name", "ly_name", "lang_id", "kl_unition_id",
        "version", "systemLanguage", "country", "language", "server_id", "login_url", "device_name", "device_model", "pack_name" };

    static readonly Dictionary<string, string> s_Sessions = new Dictionary<string, string>();
    static int s_Count;

    public static void Handle(HttpListenerContext ctx)
    {
        var form = Program.ReadForm(ctx.Request);
        var missing = Fields.FirstOrDefault(f => !form.ContainsKey(f));
        var server = ServerList.Find(form.GetValueOrDefault("server_id"));
        var account = ServerList.Load("accounts.json")[form.GetValueOrDefault("account") ?? ""] as JsonObject;
        JsonObject reply;
        if (missing != null)
            reply = Refuse(2, "Missing field: " + missing);
        else if (server == null || ((int?)server["open_flag"] ?? 1) != 1)
            reply = Refuse(3, "The server " + form["server_id"] + " is not open.");
        else if ((bool?)server["down"] == true)
        {
            Program.Reply(ctx, 503, "Service Unavailable");
            return;
        }
        else if (server["maintenance"] != null)
            reply = Refuse(404, (string)server["maintenance"]);
        else if (account == null)
            reply = Refuse(1, "Unknown account: " + form["account"]);
        else if (account["refused"] != null)
            reply = Refuse(5, (string)account["refused"]);
        else
        {
            var token = form["account"] + "-" + ++s_Count;
            s_Sessions[form["account"]] = token;
            var host = ctx.Request.Url.Host;
            reply = new JsonObject
            {
                ["err_id"] = 0, ["err_msg"] = "", ["account"] = form["account"],
                ["pid"] = (int)account["pid"], ["upid"] = (int)account["pid"],
                ["aid"] = (int)server["id"], ["voucher_aid"] = (int)server["aid"], ["product_id"] = 1,
                ["token"] = token, ["proxy_host"] = host, ["proxy_ips"] = host, ["port"] = ctx.Request.Url.Port,
            };
        }
        Program.Reply(ctx, 200, reply.ToJsonString());
    }

    static JsonObject Refuse(int err_id, string msg)
    {
        return new JsonObject { ["err_id"] = err_id, ["err_msg"] = msg };
    }

    /// <summary>GET /proxy?account=A&amp;token=T</summary>
    public static void HandleProxy(HttpListenerContext ctx)
    {
        var q = ctx.Request.QueryString;
        string token;
        s_Sessions.TryGetValue(q["account"] ?? "", out token);
        Program.Reply(ctx, 200, token != null && token == q["token"] ? "ok" : "kicked");
    }
}
