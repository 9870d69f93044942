/// <summary>
/// Describes one server entry with its id, title, login and report addresses and flags;
/// RoleServerInfo adds a role's level, nickname, profession and gender.
/// </summary>
public class ServerInfoRegion
{
	public int id = 0;
	public string server_id = "";
	public string title = "";
	public string login_url = "";
	public string login_ip = "";
	public string report_url = "";
	public int hot = 0;
	public int is_recent = 0;
	public int open_flag = 1;
}

public class RoleServerInfo : ServerInfoRegion
{
	public int level = 0;
	public string nick = "";
	/// <summary>
	/// Defaults come from the ProfType and GenderType enums, stored as int.
	/// </summary>
	public int prof = (int)ProfType.dianqiuswordsman;
	public int gender = (int)GenderType.male;
}
