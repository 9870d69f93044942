/// <summary>
/// Holds an account lookup result: error id and message, account, pid and region token.
/// </summary>
public class AccountInfoRegion
{
	public int err_id;
	public string err_msg;
	public string account;
	public string pid;
	public string region_token;
}
