/*
 * Stand-in for the activation server (GET /active.php?account=A&code=C&...). It refuses every
 * account and every code: the status query (an empty code) answers err_id 1, a typed code
 * err_id 2. The platform configuration names this address only when data/platform.json names it
 * as active_url.
 */
using System.Net;
using System.Text.Json.Nodes;

public static class Activation
{
    public static void Handle(HttpListenerContext ctx)
    {
        var code = ctx.Request.QueryString["code"] ?? "";
        var reply = code == "" ? new JsonObject { ["err_id"] = 1, ["err_msg"] = "The account is not activated." }
            : new JsonObject { ["err_id"] = 2, ["err_msg"] = "Wrong activation code." };
        Program.Reply(ctx, 200, reply.ToJsonString());
    }
}
