/*
 * Turns a server host name into an IP string for connecting. By default it picks a random entry
 * from a comma-separated fallback list and asks DNS only when no fallback exists or IPv6-only mode
 * is on. ReplaceHost2Ip puts the chosen address into a URL.
 */
using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;

public static class NetworkUtils
{
    /// <summary>
    /// When true, GetBestIp asks DNS before it uses a fallback address.
    /// </summary>
    public static bool IsSupport_ipv6_only = false;
    public static AddressFamily GetIpType(string ipstr) {
        if(ipstr != null) {
	        if(Regex.IsMatch(ipstr, @"^[\d\.]+$")) return AddressFamily.InterNetwork;
			if(Regex.IsMatch(ipstr, @"^[a-fA-F0-9]*:[a-fA-F0-9:]*$")) return AddressFamily.InterNetworkV6;
        }
		return AddressFamily.Unknown;
	}

	public static string GetBestIp(string host, string def_ips_str)
    {
    	if(GetIpType (host) != AddressFamily.Unknown) return host;
        // def_ips
        string def_ip = null;
        if(def_ips_str != null) {
            string[] def_ips = def_ips_str.Split(',');
            if(def_ips.Length > 0) {
                int idx = UnityEngine.Random.Range(0, def_ips.Length);
                def_ip = def_ips[idx];
            }
        }
        if(!IsSupport_ipv6_only && def_ip != null) {
            return def_ip;
        }
        try {
            IPAddress[] addr = Dns.GetHostAddresses(host);
            if(addr.Length > 0) {
                return addr[0].ToString();
            }
        } catch(Exception e) {
            Console.WriteLine ("GetBestIp, host:{0}, error:{1}", host, e.ToString ());
        }
        if(def_ip != null) return def_ip;
        return host;
	}

	public static string ReplaceHost2Ip(string url, string default_ips, out string host)
	{
		host = GetHostNameByUrl(url);
		if(host == null) {
			Console.WriteLine ("ReplaceHost2Ip, GetHostNameByUrl failed! url:{0}", url);
			return url;
		}
		string ip = GetBestIp(host, default_ips);
        // An IPv6 literal must be bracketed in a URL so its colons are not read as a port
        // separator.
        if(GetIpType(ip) == AddressFamily.InterNetworkV6) {
            ip = "[" + ip + "]";
        }
		// Replace swaps every occurrence of the host text in the URL, not only the authority part.
		string ret = url.Replace(host, ip);
		return ret;
	}

    public static string GetHostNameByUrl(string url)
    {
        return DnsUtils.GetDomainFromUrl(url);
	}

	
}
