/*
 * Checks how NetworkUtils.ReplaceHost2Ip rewrites a URL's host, and that WWWLoaderEx, retrying
 * against a backup IP, keeps sending the URL's own host name in each request.
 */
namespace ClientTests;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// Addresses put into URLs, and loads sent to a server's backup IP.
/// </summary>
public class NetworkUtilsTest
{
    [Fact]
    public void UrlWithoutASchemeComesBackUnchanged()
    {
        string host;
        // A string with no scheme has no host to swap, so it comes back as given and the out host
        // is left null.
        Assert.Equal("no-scheme-here", NetworkUtils.ReplaceHost2Ip("no-scheme-here", "127.0.0.1", out host));
        Assert.Null(host);
    }

    [Fact]
    public void HostWithoutADotTakesTheBackupIp()
    {
        string host;
        // localhost has no dot, so the backup IP replaces it while the port and path are kept.
        Assert.Equal("http://127.0.0.1:8000/x", NetworkUtils.ReplaceHost2Ip("http://localhost:8000/x", "127.0.0.1", out host));
    }

    [Fact]
    public void RetryOnTheBackupIpSendsTheHostAgain()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var hosts = new List<string>();
        new Thread(() =>
        {
            // The first request fails with an error that is tried again, the second succeeds.
            foreach (var reply in new[] { "500 Busy\r\nContent-Length: 0", "200 OK\r\nContent-Length: 2" })
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream);
                    string line;
                    // Headers end at the blank line, and a null from a closed stream also stops
                    // the loop.
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        if (line.StartsWith("Host:")) lock (hosts) hosts.Add(line.Substring(5).Trim());
                    var bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply + "\r\nConnection: close\r\n\r\nok");
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }) { IsBackground = true }.Start();
        var loader = new WWWLoaderEx("http://game.example:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/login", "127.0.0.1", null);
        loader.enable_error = false;
        // Polls every 20 ms for at most 10 s, so a loader that never finishes fails the asserts
        // below instead of hanging the test.
        for (var end = DateTime.Now.AddSeconds(10); !loader.IsDone && DateTime.Now < end; Thread.Sleep(20)) { }
        Assert.Null(loader.Error);
        Assert.Equal(new[] { "game.example", "game.example" }, hosts);
    }
}
