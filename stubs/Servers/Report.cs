/*
 * Stand-in for the two report endpoints: POST /report/platform (system info, start-up phases, crashes, log
 * dumps) and POST /report/game (errors, game state). Each posted form is appended to
 * report_<platform|game>.txt in the --out folder, one record a line as a JSON object of its fields.
 */
using System.IO;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class Report
{
    static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Handle(HttpListenerContext ctx)
    {
        var name = ctx.Request.Url.AbsolutePath.Trim('/').Substring("report".Length).Trim('/');
        if (ctx.Request.HttpMethod != "POST" || (name != "platform" && name != "game"))
        {
            Program.Reply(ctx, 404, "not found");
            return;
        }
        var line = JsonSerializer.Serialize(Program.ReadForm(ctx.Request), s_Json);
        File.AppendAllText(Path.Combine(Program.OutDir, "report_" + name + ".txt"), line + "\n");
        Program.Reply(ctx, 200, "ok");
    }
}
