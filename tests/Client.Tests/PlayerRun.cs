namespace ClientTests;

/*
 * Runs the program as the start command does: the stand-in servers on a free loopback port and the
 * player against them, with a fresh data folder (or a given one), and talks to the player over its
 * standard input and output. A test may change the shipped settings, the CDN content or the
 * servers' data of its run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class PlayerRun : IDisposable
{
    public static readonly string Root = FindRoot();

    public readonly string Dir = Directory.CreateTempSubdirectory("client_test").FullName;
    public string DataDir;
    public string ServerOut { get { return Path.Combine(Dir, "server_out"); } }
    public readonly int Port;

    private Process _servers, _player;
    private readonly StringBuilder _log = new StringBuilder();
    private int _seen;

    /// <summary>
    /// Copies the Assets folder into the run; edit may change the copy before the servers start.
    /// With servers false the player starts while the servers are down.
    /// </summary>
    public PlayerRun(Action<string> edit = null, string data_dir = null, bool servers = true)
    {
        Port = FreePort();
        DataDir = data_dir ?? Path.Combine(Dir, "data");
        var assets = Path.Combine(Dir, "Assets");
        CopyDir(Path.Combine(Root, "Assets"), assets);
        foreach (var f in Directory.GetFiles(Path.Combine(assets, "StreamingAssets"), "*.txt"))
            File.WriteAllText(f, File.ReadAllText(f).Replace("127.0.0.1:8000", "127.0.0.1:" + Port));
        CopyDir(Path.Combine(Root, "stubs/Servers/data"), ServerData(assets));
        if (edit != null) edit(assets);
        if (servers) StartServers();
        _player = Start("stubs/Player/bin/Debug/net10.0/Player.dll",
            "--assets " + assets + " --data " + DataDir, _log);
    }

    /// <summary>
    /// Starts the servers on the run's port and waits until they say they listen (a connection
    /// made while the listener starts can make it fail).
    /// </summary>
    public void StartServers()
    {
        var log = new StringBuilder();
        _servers = Start("stubs/Servers/bin/Debug/net10.0/Servers.dll",
            Port + " --assets " + Path.Combine(Dir, "Assets") + " --out " + ServerOut + " --data " + ServerData(Path.Combine(Dir, "Assets")), log);
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed.TotalSeconds < 30 && !_servers.HasExited)
        {
            lock (log) if (log.ToString().Contains("listening")) break;
            Thread.Sleep(50);
        }
    }

    /// <summary>The run's copy of the servers' data files, beside its Assets copy.</summary>
    public static string ServerData(string assets)
    {
        return Path.Combine(Path.GetDirectoryName(assets), "server_data");
    }

    /// <summary>A settings line of a StreamingAssets file, set in an edit callback.</summary>
    public static void SetSetting(string assets, string file, string key, string value)
    {
        var path = Path.Combine(assets, "StreamingAssets", file);
        var lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
        lines.RemoveAll(l => l.StartsWith(key + "="));
        lines.Add(key + "=" + value);
        File.WriteAllLines(path, lines);
    }

    public string Log { get { lock (_log) return _log.ToString(); } }

    /// <summary>Sends one player command.</summary>
    public void Send(string command)
    {
        _player.StandardInput.WriteLine(command);
        _player.StandardInput.Flush();
    }

    /// <summary>Waits until the log shows text after what earlier waits saw; false on time-out.</summary>
    public bool WaitFor(string text, double seconds = 30)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed.TotalSeconds < seconds)
        {
            lock (_log)
            {
                var i = _log.ToString().IndexOf(text, _seen, StringComparison.Ordinal);
                if (i >= 0)
                {
                    _seen = i + text.Length;
                    return true;
                }
            }
            if (_player.HasExited) return false;
            Thread.Sleep(50);
        }
        return false;
    }

    /// <summary>Sends "screen" and returns what the player printed.</summary>
    public string Screen()
    {
        Send("screen");
        WaitFor("---- screen ----");
        int start = _seen;
        WaitFor("----------------");
        lock (_log) return _log.ToString().Substring(start, _seen - start);
    }

    /// <summary>Ends the player with "quit" and waits for it to exit.</summary>
    public void Quit()
    {
        if (_player.HasExited) return;
        Send("quit");
        _player.WaitForExit(30000);
    }

    public void Dispose()
    {
        try { if (!_player.HasExited) _player.Kill(); } catch (InvalidOperationException) { }
        if (_servers != null)
        {
            try { _servers.Kill(); } catch (InvalidOperationException) { }
            _servers.WaitForExit(10000);
        }
        _player.WaitForExit(10000);
    }

    private Process Start(string dll, string args, StringBuilder log)
    {
        var psi = new ProcessStartInfo("dotnet", Path.Combine(Root, dll) + " " + args)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        var p = Process.Start(psi);
        DataReceivedEventHandler on_line = (s, e) =>
        {
            if (e.Data == null || log == null) return;
            lock (log) log.Append(e.Data).Append('\n');
        };
        p.OutputDataReceived += on_line;
        p.ErrorDataReceived += on_line;
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    private static readonly HashSet<int> s_Ports = new HashSet<int>();

    /// <summary>
    /// A free port below the range the system gives outgoing connections, so that none of the
    /// many connections of parallel runs takes it before the servers listen on it; never the port
    /// of another run.
    /// </summary>
    private static int FreePort()
    {
        var random = new Random();
        while (true)
        {
            int p = random.Next(20000, 32000);
            lock (s_Ports) if (!s_Ports.Add(p)) continue;
            var l = new TcpListener(IPAddress.Loopback, p);
            try
            {
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }
            catch (SocketException) { }
        }
    }

    private static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }

    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Client.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
