/// <summary>
/// Holds server list paging data and the recent server; ServerPageinfo holds one page's start, end
/// and page index.
/// </summary>
public class ServerInfo
{
	public int total_num = 0;
	public int per_num = 0;
	public string err_msg = "";
	public int start_index = 1;

	public ServerInfoRegion recent = null;
}

public class ServerPageinfo
{
    public int startindex = 0;
    public int endindex = 0;
	public int pageindex = 0;
}
