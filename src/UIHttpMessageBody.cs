/// <summary>
/// JSON bodies for the version check: the reply fields and the request's channel id.
/// </summary>
public class UIRPGetVerstion
{
	public string returnCode;
	
	public string returnResult;
	
	public string newPath;
	
	public string newVersion;
}

public class UIRQGetVerstion
{
	public string channelId;
} 
