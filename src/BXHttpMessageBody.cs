/// <summary>
/// Fields of the user-registration request sent to the server, and of its answer.
/// </summary>
public class BXRQGameUserRegister
{
	public string channelId;
	
	public string clientVersion;
	
	public string imei;
}

public class BXRPGameUserRegister
{
	public string returnResult;
	
	public BXGameUserInfo userInfo;
}
