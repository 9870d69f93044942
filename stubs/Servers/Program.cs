/*
 * Stand-in for the game's servers: one HTTP program on 127.0.0.1 that answers as the platform
 * configuration source and the resource CDN (and, in the files beside this one, the other
 * servers the client asks). Its answers are computed from its data files and the request.
 * Usage: Servers PORT [--assets DIR] [--data DIR] [--out DIR]
 *   --assets  the Assets folder whose Cdn/ sources the CDN publishes (default ./Assets)
 *   --data    the folder of the data files (default: data/ beside the program)
 *   --out     the folder where records of what the client sent are written (default ./server_out)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
    public static string DataDir;
    public static string OutDir;
    public static string BaseUrl;

    /// <summary>Handlers by the first segment of the path.</summary>
    static readonly Dictionary<string, Action<HttpListenerContext>> s_Routes = new Dictionary<string, Action<HttpListenerContext>>();

    public static int Main(string[] args)
    {
        int port = int.Parse(args[0]);
        string assets = "Assets";
        DataDir = Path.Combine(AppContext.BaseDirectory, "data");
        OutDir = "server_out";
        for (int i = 1; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--assets") assets = args[i + 1];
            else if (args[i] == "--data") DataDir = args[i + 1];
            else if (args[i] == "--out") OutDir = args[i + 1];
        }
        Directory.CreateDirectory(OutDir);
        BaseUrl = "http://127.0.0.1:" + port;

        Cdn.Publish(Path.Combine(assets, "Cdn"));
        s_Routes["cdn"] = Cdn.Handle;
        s_Routes["platform"] = Platform.Handle;
        s_Routes["servlist.php"] = ServerList.Handle;
        s_Routes["tools"] = ServerList.HandleCharacters;
        s_Routes["login"] = GameLogin.Handle;
        s_Routes["proxy"] = GameLogin.HandleProxy;
        s_Routes["active.php"] = Activation.Handle;
        // The built game plugin (stubs/GamePlugins), copied beside this program.
        s_Routes["plugins"] = ctx => { if (ctx.Request.Url.AbsolutePath != "/plugins/GamePlugins.dll") Reply(ctx, 404, "not found");
            else Reply(ctx, 200, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GamePlugins.dll"))); };
        s_Routes["report"] = Report.Handle;

        var listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        Console.WriteLine("Servers listening on " + BaseUrl);
        while (true)
        {
            var ctx = listener.GetContext();
            try
            {
                var path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                var first = path.Split('/')[0];
                Action<HttpListenerContext> handler;
                if (s_Routes.TryGetValue(first, out handler)) handler(ctx);
                else Reply(ctx, 404, "not found");
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
                Reply(ctx, 500, e.Message);
            }
        }
    }

    public static void Reply(HttpListenerContext ctx, int status, string text)
    {
        Reply(ctx, status, Encoding.UTF8.GetBytes(text));
    }

    public static void Reply(HttpListenerContext ctx, int status, byte[] body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }

    /// <summary>The fields of a posted form (application/x-www-form-urlencoded).</summary>
    public static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        var form = new Dictionary<string, string>();
        string body;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        foreach (var pair in body.Split('&'))
        {
            if (pair.Length == 0) continue;
            var kv = pair.Split(new[] { '=' }, 2);
            form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
        }
        return form;
    }
}
