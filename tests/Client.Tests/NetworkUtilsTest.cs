namespace ClientTests;

using Xunit;

/// <summary>
/// Addresses put into URLs.
/// </summary>
public class NetworkUtilsTest
{
    [Fact]
    public void UrlWithoutASchemeComesBackUnchanged()
    {
        string host;
        Assert.Equal("no-scheme-here", NetworkUtils.ReplaceHost2Ip("no-scheme-here", "127.0.0.1", out host));
        Assert.Null(host);
    }
}
