/*
 * Stand-in for the platform configuration source: GET /platform answers the JSON object of data/platform.json
 * with "{base}" replaced by this server's address, and the filelist version of every published
 * CDN directory added to its config map as "flist_ver-<dir>".
 */
using System.Net;
using System.IO;
using System.Text.Json.Nodes;

public static class Platform
{
    public static void Handle(HttpListenerContext ctx)
    {
        var text = File.ReadAllText(Path.Combine(Program.DataDir, "platform.json")).Replace("{base}", Program.BaseUrl);
        var json = JsonNode.Parse(text).AsObject();
        var config = json["config"] as JsonObject;
        if (config == null) json["config"] = config = new JsonObject();
        foreach (var kv in Cdn.FlistVersions) config["flist_ver-" + kv.Key] = kv.Value;
        Program.Reply(ctx, 200, json.ToJsonString());
    }
}
