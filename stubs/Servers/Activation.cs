/*
 * The activation server (GET /active.php?account=A&code=C&...): an account may enter the game
 * once it gave one of the codes that data/accounts.json lists for it. The status query (an empty
 * code) answers err_id 0 for an account activated since this server started, a code answers 0
 * when the account's data accepts it. The platform configuration names this address only while
 * some account lists codes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

public static class Activation
{
    static readonly HashSet<string> s_Activated = new HashSet<string>();

    /// <summary>The address, or null when no account lists codes.</summary>
    public static string Url()
    {
        var accounts = ServerList.Load("accounts.json");
        return accounts.Any(a => a.Value["codes"] is JsonArray c && c.Count > 0) ? Program.BaseUrl + "/active.php" : null;
    }

    public static void Handle(HttpListenerContext ctx)
    {
        var account = ctx.Request.QueryString["account"] ?? "";
        var code = ctx.Request.QueryString["code"] ?? "";
        var codes = ServerList.Load("accounts.json")[account]?["codes"] as JsonArray;
        if (code != "" && codes != null && codes.Any(c => (string)c == code)) s_Activated.Add(account);
        var reply = s_Activated.Contains(account) ? new JsonObject { ["err_id"] = 0, ["err_msg"] = "" }
            : code == "" ? new JsonObject { ["err_id"] = 1, ["err_msg"] = "The account is not activated." }
            : new JsonObject { ["err_id"] = 2, ["err_msg"] = "Wrong activation code." };
        Program.Reply(ctx, 200, reply.ToJsonString());
    }
}
