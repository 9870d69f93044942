/*
 * Stand-in for the engine's WWW: one HTTP request (GET, or POST when there is body data) or one
 * file:// read, run in the background through HttpClient. The caller polls isDone, or yields the
 * WWW from a coroutine: as an IEnumerator it keeps waiting until done. error holds
 * "<status code> <reason>" for an HTTP failure, or the failure message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable, IEnumerator
    {
        static readonly HttpClient s_client = new HttpClient();

        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        volatile bool _is_done;
        long _loaded;
        long _total = -1;
        byte[] _bytes;
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>();

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, null)
        {
        }

        /// <summary>
        /// POSTs postData when it is not null; a "host" entry in headers sets the Host header.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Load(postData, headers);
        }

        public string url { get; private set; }
        /// <summary>
        /// Stored but never read here; in Unity it sets the priority of the AssetBundle
        /// decompression thread.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }
        public bool isDone { get { return _is_done; } }
        public string error { get { return _is_done ? _error : null; } }
        public byte[] bytes { get { return _is_done ? _bytes : null; } }
        public int size { get { return bytes == null ? 0 : _bytes.Length; } }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(_bytes); } }
        public Dictionary<string, string> responseHeaders { get { return _headers; } }

        public float progress
        {
            get
            {
                if (_is_done)
                    return 1;
                long total = Interlocked.Read(ref _total);
                return total > 0 ? (float)Interlocked.Read(ref _loaded) / total : 0;
            }
        }

        /// <summary>
        /// The body read as an image; null when nothing was loaded.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (bytes == null)
                    return null;
                var tex = new Texture2D(2, 2);
                tex.LoadImage(_bytes);
                return tex;
            }
        }

        async void Load(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file:"))
                {
                    // As the engine does, extra slashes after "file:" are taken as one ("file:////tmp/a" is /tmp/a).
                    string path = new Uri("file:///" + url.Substring(5).TrimStart('/')).LocalPath;
                    if (!File.Exists(path))
                        throw new IOException("Couldn't open file " + path);
                    _bytes = await File.ReadAllBytesAsync(path, _cts.Token);
                }
                else
                {
                    var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                    {
                        foreach (var kv in headers)
                        {
                            if (string.Equals(kv.Key, "host", StringComparison.OrdinalIgnoreCase))
                                req.Headers.Host = kv.Value;
                            else
                                req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    using (var resp = await s_client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, _cts.Token))
                    {
                        var hs = new Dictionary<string, string>();
                        hs["STATUS"] = string.Format("HTTP/{0} {1} {2}", resp.Version, (int)resp.StatusCode, resp.ReasonPhrase);
                        foreach (var h in resp.Headers)
                            hs[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        foreach (var h in resp.Content.Headers)
                            hs[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        _headers = hs;
                        Interlocked.Exchange(ref _total, resp.Content.Headers.ContentLength ?? -1);

                        var ms = new MemoryStream();
                        using (var stream = await resp.Content.ReadAsStreamAsync(_cts.Token))
                        {
                            var buf = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(buf, 0, buf.Length, _cts.Token)) > 0)
                            {
                                ms.Write(buf, 0, n);
                                Interlocked.Add(ref _loaded, n);
                            }
                        }
                        _bytes = ms.ToArray();
                        if (!resp.IsSuccessStatusCode)
                            _error = string.Format("{0} {1}", (int)resp.StatusCode, resp.ReasonPhrase);
                    }
                }
            }
            catch (HttpRequestException ex) when (ex.HttpRequestError == HttpRequestError.NameResolutionError)
            {
                _error = "Host not found: " + ex.Message;
            }
            catch (Exception ex)
            {
                _error = ex.Message;
            }
            _is_done = true;
        }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !_is_done; }
        void IEnumerator.Reset() { }

        /// <summary>
        /// Cancels a request still running.
        /// </summary>
        public void Dispose()
        {
            _cts.Cancel();
        }
    }
}
