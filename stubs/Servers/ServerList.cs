/*
 * Stand-in for the server-list server (/servlist.php) and the character-info server
 * (/tools/getCharacterInfo.php), answering from data/servers.json (the servers with their ids,
 * titles, open flags, hot marks and maintenance notes, and the page size) and data/accounts.json
 * (the accounts with their characters):
 *   ?type=servinfo   the page info: total_num, per_num, start_index, err_msg and the recommended
 *                    server (the first one marked is_recent)
 *   ?server_id=ID    one server
 *   ?pageid=N        the servers of page N (from 1), per_num a page
 *   getCharacterInfo ?type=servinfo&pid=P: the servers where the account P has characters
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

public static class ServerList
{
    public static JsonObject Load(string name)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(Program.DataDir, name))).AsObject();
    }

    public static JsonObject Find(string server_id)
    {
        return Load("servers.json")["servers"].AsArray().Select(s => s.AsObject())
            .FirstOrDefault(s => (string)s["server_id"] == server_id);
    }

    /// <summary>A server as the client reads it (ServerInfoRegion).</summary>
    static JsonObject Wire(JsonObject s)
    {
        return new JsonObject
        {
            ["id"] = (int)s["id"],
            ["server_id"] = (string)s["server_id"],
            ["title"] = (string)s["title"],
            ["login_url"] = Program.BaseUrl + "/login",
            ["login_ip"] = "",
            ["report_url"] = Program.BaseUrl + "/report/game",
            ["hot"] = (int?)s["hot"] ?? 0,
            ["is_recent"] = (int?)s["is_recent"] ?? 0,
            ["open_flag"] = (int?)s["open_flag"] ?? 1,
        };
    }

    public static void Handle(HttpListenerContext ctx)
    {
        var q = ctx.Request.QueryString;
        var data = Load("servers.json");
        var servers = data["servers"].AsArray().Select(s => s.AsObject()).ToList();
        JsonNode reply;
        if (q["type"] == "servinfo")
        {
            var recent = servers.FirstOrDefault(s => ((int?)s["is_recent"] ?? 0) == 1);
            reply = new JsonObject
            {
                ["recent"] = recent != null ? Wire(recent) : null,
                ["per_num"] = (int)data["per_num"],
                ["total_num"] = servers.Count,
                ["err_msg"] = (string)data["err_msg"] ?? "",
                ["start_index"] = (int)data["start_index"],
            };
        }
        else if (q["server_id"] != null)
        {
            var s = Find(q["server_id"]);
            if (s == null)
            {
                Program.Reply(ctx, 404, "no server " + q["server_id"]);
                return;
            }
            reply = Wire(s);
        }
        else if (q["pageid"] != null)
        {
            int per = (int)data["per_num"];
            reply = new JsonArray(servers.Skip((int.Parse(q["pageid"]) - 1) * per).Take(per).Select(s => (JsonNode)Wire(s)).ToArray());
        }
        else
        {
            Program.Reply(ctx, 400, "type, server_id or pageid expected");
            return;
        }
        Program.Reply(ctx, 200, reply.ToJsonString());
    }

    /// <summary>The platform's player id is the account name.</summary>
    public static void HandleCharacters(HttpListenerContext ctx)
    {
        var account = Load("accounts.json")[ctx.Request.QueryString["pid"] ?? ""] as JsonObject;
        var roles = new JsonArray();
        foreach (var c in (account?["characters"] as JsonArray ?? new JsonArray()).Select(c => c.AsObject()))
        {
            var s = Find((string)c["server_id"]);
            if (s == null) continue;
            var role = Wire(s);
            foreach (var key in new[] { "level", "prof", "gender" }) role[key] = (int)c[key];
            role["nick"] = (string)c["nick"];
            roles.Add(role);
        }
        var reply = new JsonObject { ["is_new"] = (int?)account?["is_new"] ?? 1, ["serverinfo"] = roles };
        Program.Reply(ctx, 200, reply.ToJsonString());
    }
}
