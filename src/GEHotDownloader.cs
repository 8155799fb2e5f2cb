/*
 * Checks the server for a new resource version and downloads changed files into the persistent
 * sandbox folder, reporting each stage to a GEHotUpdateListener. Start loads the stored version
 * record from PlayerPrefs, posts the channel id to the version endpoint, and runs the Init
 * coroutine when the returned version string differs from the stored one. Init reads the local
 * file list (the sandbox copy, else the one in StreamingAssets) and the server list. Both are XML
 * with fileName/version attributes. It downloads each server entry whose name and version pair is
 * not in the local list, then writes the server list to the sandbox. Files and lists come from
 * GEUpdateGlobal.DataURL; the reply's newPath is only kept in the version record. The version
 * record is saved only after every download and the list save succeed, so an interrupted run
 * starts again on the next launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using BestHTTP;

using LitJson;

using UnityEngine;

public class GEHotDownloader : MonoBehaviour
{
#region CONST
	/// <summary>
	/// Version used when nothing is stored yet; it is compared with the server's version by plain
	/// string equality.
	/// </summary>
	public const string VERSTION_NAME = "1.0.0";
	
    /// <summary>
    /// a00 配置文件名
    /// </summary>
    public  static  int STATE_DOWNFILE_INFO = 0;

    /// <summary>
    /// 开始下载
    /// </summary>
    public static int STATE_START_DOWNLOAD = 1;
    /// <summary>
    /// 结束下载
    /// </summary>
    public static int STATE_FINSHE_DOWNLOAD = 2;
    /// <summary>
    /// 结束A00配置文件
    /// </summary>
    public static int STATE_FINSHE_INFO = 3;
    /// <summary>
    /// 不需要下载
    /// </summary>
    public static int STATE_NOT_NEWFILE = 4;
    
    /// <summary>
    /// State codes 0 to 6 and error codes 10 to 14 are passed to the listener through UpdateState;
    /// error codes are followed by Fail.
    /// </summary>
    public static int STATE_CHECK_VERSTION = 5;
    
    public static int STATE_CHECK_OVER = 6;

    /// <summary>
    /// 错误：创建文件夹
    /// </summary>	
    public static int ERROR_CREATE_DIRECTORY = 10;
    /// <summary>
    /// 错误：Load文件
    /// </summary>
    public static int ERROR_LOADFINLE_INFO = 11;
    /// <summary>
    /// 错误：Down文件 
    /// </summary>
    public static int ERROR_DOWNFILE = 12;
    /// <summary>
    /// 错误 SaveFile
    /// </summary>
    public static int ERROR_SAVEFILE = 13;
    /// <summary>
    /// 错误：SaveL文件 
    /// </summary>
    public static int ERROR_SAVEL_FINLE_INFO = 14;

 	public const string PACKAGE_DATA = "package_data";

    /// <summary>
    /// Name of the XML file list, read from DataURL on the server and from the sandbox or
    /// StreamingAssets locally.
    /// </summary>
    public const string ART_CONFIG_FINE_NAME = "a00_config.dat";
    public const string DATA_CONFIG_FINE_NAME = "data_config.dat";
    
    
    public const string BXUSER_URL = "http://game.example:8080/game_system";

    /// <summary>
    /// Receives a JSON body holding only the channel id and answers with a UIRPGetVerstion.
    /// </summary>
    public const string BXGETVERSTION = "http://game.example:8080/game_system/interfaces/getVersion.do";

     /// <summary>
     /// PlayerPrefs key for the JSON of the GEVersion record.
     /// </summary>
     public const string GEVERSTION_RMS_NAME = "GEVSERTION1";
#endregion CONST

#region 下载
    /// <summary>
    /// 下载进度
    /// </summary>   
    [HideInInspector]
    public int _packageTotal;

    /// <summary>
    /// 总共下载量
    /// </summary>
    [HideInInspector]
    public int _needUpdatePackageTotal;

    /// <summary>
    /// 剩余下载量
    /// </summary>
    [HideInInspector]
    public int _remainUpdatePackageCount;
    
    /// <summary>
    /// Start and every callback call this without a null check, so it must be assigned before Start
    /// runs.
    /// </summary>
    private GEHotUpdateListener _listener;

#endregion 下载

    /// <summary>
    /// 旧的SFile
    /// </summary>
    private List<SFile> _oldSFileList = new List<SFile>();

    /// <summary>
    /// Holds the same SFile objects as _oldSFileList, which LoadSFileInfo fills with AddRange, so a
    /// version change made through one list shows in the other.
    /// </summary>
    private List<SFile> _oldArtSFileList = new List<SFile>();


      /// <summary>
    /// 新的SFile
    /// </summary>
    private List<SFile> _newSFileList = new List<SFile>();

    /// <summary>
    /// Server list that SaveFile writes to the sandbox once all downloads are done.
    /// </summary>
    private List<SFile> _newArtSFileList = new List<SFile>();

    /// <summary>
    /// 下载文件名称
    /// </summary>
    [HideInInspector]
	public string _curUpdatePackageName = string.Empty;
	
	/// <summary>
	/// Version record loaded from PlayerPrefs or created by NewGameData; FinishedGetVersion changes
	/// it in memory and SaveVerstionData persists it.
	/// </summary>
	private GEVersion _geVerstion;
	
	private bool _isLoaded = false;
	
	/// <summary>
	/// Set by LoadFile and reset at the start of each LoadFile call, so Init's check reflects only
	/// the server list load.
	/// </summary>
	private bool _isLoadFileError = false;
	
	public GEHotUpdateListener Listener
	{
		set
		{
			_listener = value;
		}
		get
		{
			return _listener;	
		}
		
	}


	private void Start()
	{
		// Must come before PostVerstion, since FinishedGetVersion compares against _geVerstion.
		LoadData();
		
		_listener.UpdateState(STATE_CHECK_VERSTION);
		
        PostVerstion();
	}
	
	public void PostVerstion()
	{
		UIRQGetVerstion request = new UIRQGetVerstion();
		// Needs GEGameUserRegister.Init to have set the channel id.
		request.channelId = GEGameUserRegister.Instance.ChannelId;
 		
 		string requestJson =LitJson.JsonMapper.ToJson(request);
		Debug.Log("BX PostVerstion" + requestJson);

		BXHttpUtils.getInstance().PostJson(BXGETVERSTION, requestJson, FinishedGetVersion);
	}
	
	public void FinishedGetVersion(HTTPRequest request, HTTPResponse response)
	{
		// No response means the request failed, and the update is reported as failed.
		if (response == null)
        {
            Debug.Log("BX FinishedGetVersion1");
            _listener.Fail();
            return;
        }
        
        UIRPGetVerstion respond = null;
        
        try
        {
        	respond = LitJson.JsonMapper.ToObject<UIRPGetVerstion>(response.DataAsText);
 		}
        catch
        {
            Debug.Log("Request Error! " +response.DataAsText);
        }
        
        Debug.Log("BX FinishedGetVersion2");
        if(respond == null)
        {
            Debug.Log("BX FinishedGetVersion text" + response.DataAsText);
			_listener.Fail();
        	return;
        }
        
        // Sent only once a reply has been parsed, whatever its result.
        _listener.UpdateState(STATE_CHECK_OVER);
         if(respond.returnResult.Equals("SUCCESS"))
 		{
 			Debug.Log("BX FinishedGetVersion3");
 			string newVersion= respond.newVersion;
 			//本地版本小于当前版本
 		 	if(!_geVerstion.verstion.Equals(newVersion))
		 	{
				// Changed in memory only; it is written to PlayerPrefs at the end of a successful
				// Init, so a failed update keeps the old stored version.
				_geVerstion.verstion = newVersion;
				_geVerstion.newPath= respond.newPath;
				Debug.Log("BX FinishedGetVersion4");

            	StartCoroutine(Init());
			}
			else
			{
	 			// Same version: no file work at all.
	 			_listener.Finish();
	 		}
 		}
 		else
 		{
 			Debug.Log("BX FinishedGetVersion5:" + respond.returnCode);
 			_listener.Fail();
		}
	}
	
    public void LoadData()
    {
        if (_isLoaded)
            return;
        string versionData = PlayerPrefs.GetString(GEVERSTION_RMS_NAME, string.Empty);
        if (!versionData.Equals(string.Empty))
        {
            // Returns before _isLoaded is set, so a later call re-reads PlayerPrefs.
            _geVerstion = LitJson.JsonMapper.ToObject<GEVersion>(versionData);
            return;
        }
        else
        {
      		NewGameData() ;
        }
        _isLoaded = true;
    }

    void NewGameData()
    {
    	// Default record for a first launch; it is not persisted until an update completes.
    	_geVerstion = new GEVersion();
        _geVerstion.verstion = VERSTION_NAME;
        _geVerstion.newPath = GEUpdateGlobal.DataURL;
    }
    
        
    //保存版本信息
    void SaveVerstionData()
    {
    	if (_geVerstion == null)
        {
            return;
        }
		
		string userDataJson = LitJson.JsonMapper.ToJson(_geVerstion);
 		PlayerPrefs.SetString(GEVERSTION_RMS_NAME, userDataJson);
    }
    
    IEnumerator Init()
    {
        try
        {
            // The sandbox folder must exist before File.WriteAllBytes is called; a failure here
            // reports ERROR_CREATE_DIRECTORY and stops.
            bool dirExists = Directory.Exists(GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH);
            if (!dirExists)
            {
                Directory.CreateDirectory(GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH);
		        Debug.Log("create directory : " + GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH);
            }
        }
        catch (Exception ex)
        {
            _listener.UpdateState(ERROR_CREATE_DIRECTORY);
            _listener.Fail();
            Debug.LogError("create Directory failed:" + ex.ToString());
            yield break;
        }

        //读取本地SFile文件
        yield return StartCoroutine(LoadSFileInfo(true, _oldSFileList,_oldArtSFileList));

        //读取服务器SFile文件
        _listener.UpdateState(STATE_DOWNFILE_INFO);
        // A failed local load alone does not stop Init: this second load resets the error flag,
        // and the local list stays empty, so every server entry is downloaded.
        yield return StartCoroutine(LoadSFileInfo(false, _newSFileList,_newArtSFileList));

        if (_isLoadFileError)
        {
            _listener.Fail();
            yield break;
        }

        // Counts all server entries, not just those to download.
        _packageTotal = _newSFileList.Count;
        List<SFile> needDownloadSFileList = new List<SFile>();
        foreach (SFile tempSFile in _newSFileList)
        {
            //判断是否需要更新
            if(IsNeedDownload(tempSFile)) {
                needDownloadSFileList.Add(tempSFile);
            }
        }
        
        _needUpdatePackageTotal = needDownloadSFileList.Count;
        // The remaining count starts at the total and drops by one per file, and progress is total
        // minus remaining: with 3 files, progress reports 0/3, then 1/3, 2/3, 3/3.
        _remainUpdatePackageCount = _needUpdatePackageTotal;

        Debug.Log("download file count = " + _needUpdatePackageTotal);

        //不需要更新
        if (_needUpdatePackageTotal == 0)
        {
            _listener.UpdateState(STATE_NOT_NEWFILE);
            // Reports (1, 1) so a progress display shows complete even with no downloads.
            _listener.DownLoaderProgress(1, 1);
            _listener.Finish();

            yield break;
        }


        _listener.UpdateState(STATE_START_DOWNLOAD);
        _listener.DownLoaderProgress(_needUpdatePackageTotal - _remainUpdatePackageCount, _needUpdatePackageTotal);


        //循环下载
        foreach (SFile tempSFile in needDownloadSFileList)
        {
            _curUpdatePackageName = tempSFile._fileName;
            // Each file URL is DataURL followed by the list entry's fileName, so names may hold
            // subpaths relative to that base.
            WWW www = new WWW(GEUpdateGlobal.DataURL + tempSFile._fileName);
            yield return www;

            // Any error aborts the whole run; files already written stay in the sandbox, but the
            // saved list and version are unchanged, so the next launch checks them again.
            if (www.error != null && www.error.Length > 0)
            {
                Debug.LogError("download package error " + www.error);
                _listener.UpdateState(ERROR_DOWNFILE);
                _listener.Fail();
                yield break;
            }

            // An empty body skips the write but still counts the file as done.
            if (www.bytes.Length > 0)
            {
                try
                {
                    File.WriteAllBytes(GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH + tempSFile._fileName, www.bytes);
                }
                catch (Exception e)
                {
                    Debug.LogError("download package error " + e.Message);
                    _listener.UpdateState(ERROR_SAVEFILE);
                    _listener.Fail();                
                    yield break;
                }
            }

             		// Records the new version in the in-memory local list.
             		UpdateSFileInfo(tempSFile);
            _remainUpdatePackageCount--;
            _listener.DownLoaderProgress(_needUpdatePackageTotal-_remainUpdatePackageCount, _needUpdatePackageTotal);
        }
        needDownloadSFileList.Clear();

        _listener.UpdateState(STATE_FINSHE_DOWNLOAD);

         //保存本地声明文件

        string localArtPath = GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH + ART_CONFIG_FINE_NAME;

        // Writes the server list, not the updated local list, as the new local list for the next
        // launch.
        bool isArtSaveSucess =SaveFile(localArtPath, _newArtSFileList);
       
        if(!isArtSaveSucess)
        {
            _listener.UpdateState(ERROR_SAVEL_FINLE_INFO);
            _listener.Fail();
            yield break;
        }

        _listener.UpdateState(STATE_FINSHE_INFO);

		// After a full loop the remaining count is zero, so this leads to Finish and then to
		// saving the version.
		if(_remainUpdatePackageCount <= 0)
		{
			_listener.Finish();
			SaveVerstionData();
		}
		else
		{
			_listener.Fail();
		}
    }

	/// <summary>
	/// Builds the whole XML in memory as &lt;list&gt; with one &lt;sFile fileName=".."
	/// version=".."/&gt; per entry, indented by 4, then writes it in one call; only that write is
	/// guarded, and a failure returns false.
	/// </summary>
	public bool SaveFile(string path, List<SFile> sFileList)
	{
		 using (MemoryStream ms = new MemoryStream())
		{
			// A null encoding makes XmlTextWriter write UTF-8 without an encoding attribute in the
			// declaration.
			XmlTextWriter writer = new XmlTextWriter(ms, null);
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 4;

			writer.WriteStartDocument();
			writer.WriteStartElement("list");
			foreach (SFile tempSFile in sFileList)
			{
				writer.WriteStartElement("sFile");
				MyXmlTools.AddXmlElement(writer, "fileName", tempSFile._fileName);
				MyXmlTools.AddXmlElement(writer, "version", tempSFile._version);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();

			// Close finishes the writer; MemoryStream.ToArray still works on the closed stream.
			writer.Close();
			try
			{
				File.WriteAllBytes(path, ms.ToArray());
			}
			catch (System.Exception)
			{
				return false;
			}

			return true;
		}
	}
	
	
	
	   /// <summary>
    /// 更新SFile信息
    /// </summary>
    /// <param name="newSFile"></param>
    private void UpdateSFileInfo(SFile newSFile)
    {
        // Matches by file name: the first match takes the new version, otherwise the entry is
        // appended.
        bool hadSame = false;
        foreach (SFile oldSFile in _oldSFileList)
        {
            if (newSFile._fileName == oldSFile._fileName)
            {
                hadSame = true;
                 	
                oldSFile._version = newSFile._version;
                break;
            }
        }

        if (!hadSame)
        {
            _oldSFileList.Add(newSFile);
        }
    }
	   /// <summary>
    /// 是否需要下载
    /// </summary>
    /// <param name="newSFile"></param>
    private bool IsNeedDownload(SFile newSFile)
    {
        // Returns false only if some local entry has the same name and the same version. Example:
        // local "a.dat" version "2" and server "a.dat" version "3" gives true, and so does a
        // server file missing locally.
        foreach (SFile oldSFile in _oldSFileList)
        {
            if (newSFile._fileName == oldSFile._fileName)
            {
                if (newSFile._version == oldSFile._version)
                {
                    return false;
                }
            }
        }

        Debug.Log("NeedDownload file:" + newSFile._fileName);
        return true;
    }



	//加载文件节点信息
    private IEnumerator LoadSFileInfo(bool isLocal, List<SFile> sFileList, List<SFile> artSFileList)
    {
        if (isLocal)
        {
            // A sandbox copy means an earlier update succeeded, so it wins over the copy shipped
            // in StreamingAssets.
            string sandboxArtPath = GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH + ART_CONFIG_FINE_NAME;
            bool fileExist = File.Exists(sandboxArtPath);

            if (fileExist)
            {
                yield return StartCoroutine(LoadSFileInfo(GEUpdateGlobal.LOCAL_FILE_PATH_ROOT + sandboxArtPath,artSFileList));
            } else {
                string assetsPath = Application.streamingAssetsPath;
                // Gives a path like prefix + streamingAssetsPath +
                // "/AssetBundlePackage/a00_config.dat", and the prefix is empty where
                // streamingAssetsPath already holds a scheme.
                string localArtPath = string.Format(GEUpdateGlobal.LOCAL_STREAMING_PATH_ROOT + "{0}/{1}", assetsPath,  "AssetBundlePackage/" + ART_CONFIG_FINE_NAME);
                yield return StartCoroutine(LoadSFileInfo(localArtPath,artSFileList));
            }
        }
        else
        {
            string serverPath = GEUpdateGlobal.DataURL + ART_CONFIG_FINE_NAME;
            yield return StartCoroutine(LoadSFileInfo(serverPath,artSFileList));
        }
        // Both lists end up holding the same entries; the "art" list alone is what gets saved
        // later.
        sFileList.AddRange(artSFileList);
    }


	//加载文件节点信息
    private IEnumerator LoadSFileInfo(string path, List<SFile> sFileList)
    {
	    yield return StartCoroutine(LoadFile(path, sFileList));

    }

    public IEnumerator LoadFile(string path, List<SFile> sFileList)
    {
    	Debug.Log("LoadFile="+ path);
        _isLoadFileError = false;
        if (sFileList == null)
        {
            sFileList = new List<SFile>();
        }
        else
        {
            // Clearing keeps a repeated load from duplicating entries.
            sFileList.Clear();
        }
        

        WWW www = new WWW(path);
        yield return www;
        // On error only the state and flag are set; the caller decides whether to fail.
        if (www.error != null)
        {
            Debug.LogError(www.error);
            _listener.UpdateState(ERROR_LOADFINLE_INFO);
            _isLoadFileError = true;
            yield break;
        }

        MemoryStream stream = null;
        try
        {
            stream = new MemoryStream(www.bytes);
        }
        catch (Exception ex1)
        {
            Debug.LogError(ex1.Message);
            _listener.UpdateState(ERROR_LOADFINLE_INFO);
            _isLoadFileError = true;
            yield break;
        }

        XmlDocument iDocument = new XmlDocument();
        // Without a resolver, external DTDs and entities are not fetched while loading.
        iDocument.XmlResolver = null;
        try
        {
            iDocument.Load(stream);
        }
        catch (Exception ex1)
        {
            Debug.LogError("Load Xml error :" + ex1.ToString());
            _listener.UpdateState(ERROR_LOADFINLE_INFO);
            _isLoadFileError = true;
            yield break;
        }

        // Expects the root element "list"; each child element becomes one SFile, read from its
        // fileName and version attributes, and a missing attribute gives null with a logged error.
        XmlElement iRoot = iDocument["list"];

        foreach (XmlElement iObj in iRoot)
        {
            SFile sFile = new SFile();

            sFile._fileName = MyXmlTools.XmlGetStr(iObj, "fileName");
            sFile._version = MyXmlTools.XmlGetStr(iObj, "version");

            sFileList.Add(sFile);
        }
    }
}
