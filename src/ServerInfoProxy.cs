/*
 * Holds a proxy login result and turns its raw contact entries into typed objects. The contact
 * field holds Hashtables, and GetContactList converts each one with
 * ConvertUtils.ChangeType4Hashtable on the first call and caches the result for every later call.
 */
using System.Collections;
using System.Collections.Generic;

public class ServerContactInfo
{
	public string type;
	public string name;
	public string url;
	public string img_id;
	public bool is_sdk;
}

public class ServerInfoProxy
{
	public int err_id;
	public string err_msg;
	public string account;
	public int pid;
	public uint upid;

	public int aid;
	public int voucher_aid;

	/// <summary>
	/// config_aid reads voucher_aid while proxy_aid reads aid, so the two ids come from different
	/// fields.
	/// </summary>
	public int config_aid { get { return voucher_aid; } }
	public int proxy_aid { get { return aid; }}

	public int product_id;
	public string token;
	public string proxy_host;
	public string proxy_ips;
	public int port;

	public ArrayList contact;
	public string data_path;

	public string code_ver;
	public string res_ver;

	/// <summary>
	/// Built once by GetContactList, so later changes to contact are not seen.
	/// </summary>
	List<ServerContactInfo> _contact_list;

	public override string ToString ()
	{
		// token is left out of this text.
		return string.Format ("account:{0}, pid:{1}, product_id:{2}, aid:{3}, proxy_host:{4}, proxy_ips:{5}, port:{6}, data_path:{7}", account, pid, product_id, aid, proxy_host, proxy_ips, port, data_path);
	}

	public List<ServerContactInfo> GetContactList()
	{
		// Null means not built yet; a null contact still caches an empty list. Each element must
		// be a Hashtable, or the foreach cast throws.
		if(_contact_list == null)
		{
			_contact_list = new List<ServerContactInfo>();
			if(contact != null)
			{
				foreach(Hashtable h in contact)
				{
                    ServerContactInfo new_item = ConvertUtils.ChangeType4Hashtable<ServerContactInfo>(h);
					_contact_list.Add(new_item);
				}
			}
		}
		return _contact_list;
    }
}
