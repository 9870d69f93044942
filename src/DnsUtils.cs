/*
 * Turns a URL into its host's IP addresses, joined by commas, through a blocking DNS lookup.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

public static class DnsUtils
{
    public static string GetDomainFromUrl(string url) { //from http://xxx.xxx.xx.x:8080:80 , result: xxx.xxx.xx.x
        // The look-behind starts after "://" and stops at ':' or '/', dropping port and path.
        Match m = Regex.Match(url, @"(?<=://)[-_a-zA-Z\.0-9]+");
		return m.Success ? m.Value : null;
    }
    
    public static string GetIpsFromUrl(string url) {
        if(url == null || !url.StartsWith("http"))
            return "";

        string result = null;
		string domain = GetDomainFromUrl(url);
		if (domain != null)
		{
		    try {
		        IPAddress[] ips = Dns.GetHostAddresses (domain);
		        if (ips.Length > 0)
		        {
		            result = string.Join (",", Array.ConvertAll (ips, (ip) => { return ip.ToString (); }));
		        }
		    } catch (Exception e) {
		        // Exceptions HandleException accepts become the returned text; others propagate.
		        if(!MyExpception.HandleException(e))
		            throw;
		        result = e.ToString();
		    }
		}

		return result;
    }
}
