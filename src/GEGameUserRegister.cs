/*
 * Registers the player with a remote game server and keeps the returned user info in PlayerPrefs.
 * A lazily created singleton reached through Instance must first get the channel id, client
 * version and IMEI through Init. LoadData then looks for stored JSON under a fixed key; if none is
 * found it serializes a request with LitJson and posts it through BXHttpUtils. OnRegisterFinished
 * parses the reply and, only on a "SUCCESS" result, keeps the user info and writes it back through
 * SaveData. Static helpers compare the channel id and read a flag from the assigned ChannelConfig.
 */
using System;

using BestHTTP;

using UnityEngine;

using LitJson;

/// <summary>
/// User record from the registration reply; SaveData stores it as JSON.
/// </summary>
public class BXGameUserInfo
{
    public string uid;

    public string userName;
    
}

/// <summary>
/// 玩家游戏记录
/// </summary>
public class GEGameUserRegister
{
#region  CONST
    /// <summary>
    /// PlayerPrefs key for the stored user JSON; with another key, data already stored is not found
    /// and LoadData registers again.
    /// </summary>
    public const string BXUSER_RMS_NAME = "BXGameUserData36";

    public const string BXUSER_URL = "http://game.example:8080/game_system";

    public const string BXREGISTER = "http://game.example:8080/game_system/interfaces/gameUserRegister.do";
    #endregion End CONST

    private static GEGameUserRegister _instance;

    private ChannelConfig _channelConfig;

    private string _channelId;
    
    private string _clientVerstion;

    private string _imei;

    private BXGameUserInfo _userData;
    
    private bool _isLoaded = false;

    private bool _isNewRegister = false;

    public GEGameUserRegister()
    {
    }

    public static GEGameUserRegister Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GEGameUserRegister();
            }
            return _instance;
        }
    }

    public ChannelConfig ChannelConfig
    {
        get
        {
            return _channelConfig;
        }
        set
        {
            _channelConfig = value;
        }
    }

    public string ChannelId
    {
        get
        {
            return _channelId;
        }
    }

    public string ClientVerstion
    {
        get
        {
            return _clientVerstion;
        }
    }

    public string Imei
    {
        get
        {
            return _imei;
        }
    }


    public bool IsNewRegister
    {
        get
        {
            return _isNewRegister;
        }
        set
        {
            _isNewRegister = value;
        }
    }

    /// <summary>
    /// Must run before LoadData, because Register sends these three values as they are.
    /// </summary>
    public void Init(string channelId,string clientVerstion,string imei)
    {
        _channelId = channelId;
        _clientVerstion = clientVerstion;
        _imei = imei;
    }

    public void LoadData()
    {
        if (_isLoaded)
            return;
        // An empty string default means "nothing stored"; any stored text, even invalid JSON,
        // counts as registered.
        string userData = PlayerPrefs.GetString(BXUSER_RMS_NAME, string.Empty);
        if (!userData.Equals(string.Empty))
        {
            // Returns without setting _isLoaded or filling _userData, so the stored record is only
            // checked for presence, never parsed here.
            return;
        }
        else
        {
        	//玩家尚未注册
      		NewGameData() ;
        }
        
        // Reached only after the register request has been sent, so both flags are set before the
        // server answers, whatever the later result.
        _isLoaded = true;
    
	    _isNewRegister = true;
    }

    //创建新的游戏记录
    void NewGameData()
    {
	        Register();
    }

    /// <summary>
    /// 玩家注册
    /// </summary>
    private void Register()
    {
		BXRQGameUserRegister request = new BXRQGameUserRegister();
		request.channelId = _channelId;
		request.clientVersion = _clientVerstion;
		request.imei = _imei;
 		
 		string requestJson = LitJson.JsonMapper.ToJson(request);
		// The reply arrives later in OnRegisterFinished.
		BXHttpUtils.getInstance().PostJson(BXREGISTER, requestJson, OnRegisterFinished);
		
    }
    
    void OnRegisterFinished(HTTPRequest request, HTTPResponse response)
    {
    	// With no response nothing is saved, so the next launch's LoadData finds no stored data
    	// and registers again.
    	if (response == null)
        {
            return;
        }
        BXRPGameUserRegister respond = null;
        
        // A parse failure is only logged; respond stays null and the method returns below.
        try
        {
        	respond = LitJson.JsonMapper.ToObject<BXRPGameUserRegister>(response.DataAsText);
 		}
        catch
        {
            Debug.Log("Request Error! " +response.DataAsText);
        }
 		
 		if(respond == null)
 		{
 			return;
 		}
 
 		// Only the exact text "SUCCESS" keeps the user info; any other result is dropped without a
 		// log.
 		if(respond.returnResult.Equals("SUCCESS"))
 		{
 			_userData = respond.userInfo;
 			SaveData();
 		}
     }

    /// <summary>
    /// 保存玩家数据
    /// </summary>
	public void SaveData()
    {
        // Does nothing until a successful registration has filled _userData.
        if (_userData == null)
        {
            return;
        }
		
		string userDataJson = LitJson.JsonMapper.ToJson(_userData);
        //save to local
        //保存本地RMS
       PlayerPrefs.SetString(BXUSER_RMS_NAME, userDataJson);
    }

    public static bool IsChannelByName(string channelName)
    {
     	// Exact, case-sensitive match against the id given to Init, which must have run first.
     	return Instance.ChannelId.Equals(channelName);
    }
    
    public static bool IsCMGame()
    {   
       	// An unassigned ChannelConfig counts as "not CM game" instead of failing.
       	if(Instance.ChannelConfig == null)
       	{
       		return false;
       	}
    	return Instance.ChannelConfig.IsCMGame;
    }
}
