/*
 * A plain GET of one URL through WWW, polled with IsDone; no retry or backup address (see
 * WWWLoaderEx for those).
 */
using UnityEngine;

public class WWWLoader
{
    readonly WWW _www;

    public WWWLoader(string url)
    {
        _www = new WWW(url);
    }

    public bool IsDone { get { return _www.isDone; } }
    public bool HasError { get { return !string.IsNullOrEmpty(_www.error); } }
    public string Error { get { return _www.error; } }
    public byte[] Bytes { get { return _www.bytes; } }
}
