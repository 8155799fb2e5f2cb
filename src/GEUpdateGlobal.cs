using UnityEngine;

public class GEUpdateGlobal
{
    //AssetBundle
    public static string PACKAGE_RESOURCE_SOURCE_PATH = Application.persistentDataPath + "/AssetBundlePackage/";

    //AssetBundle for data resource
    public static string DataURL = "http://cdn.example/game_system/upload/channel/global/add/";
     //Local path
    public static string LOCAL_PACKAGE_RESOURCE_SOURECT_PATH = Application.streamingAssetsPath + "/AssetBundlePackage/";

    //UNITY 路径前缀
    public static string LOCAL_FILE_PATH_ROOT
    {
        get
        {
            return "file://";
        }
    }

    public static string LOCAL_STREAMING_PATH_ROOT
    {
        get
        {
            // Where streamingAssetsPath already contains "://", as on Android, no prefix is added,
            // so the scheme is never doubled.
            return Application.streamingAssetsPath.Contains("://") ? string.Empty : "file://";
        }
    }
}

public class SFile
{
    /// <summary>
    /// 名称
    /// </summary>
    public string _fileName;

    /// <summary>
    /// 版本号
    /// </summary>
    public string _version;
}

public class GEVersion
{
	public string verstion;
	
	public string newPath;
}
