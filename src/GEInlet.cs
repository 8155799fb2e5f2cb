/*
 * Loads the game code and then switches to the "GameInlet" scene. When IsDll is true it opens the
 * AssetBundle "gsexportbytes", taking the sandbox copy if present and otherwise the
 * StreamingAssets one. It reads the TextAsset named _gameDllName and loads its bytes as an
 * Assembly kept in a static field. GetClass then resolves types from that assembly for
 * GESceneInlet. When IsDll is false it switches scenes at once.
 */
using System.Collections;
using System.IO;
using System.Reflection;

using UnityEngine;

public class GEInlet : MonoBehaviour
{
	public string _gameDllName;
	public string _mainClassName;
	
	public static bool IsDll =true;
	
	private static Assembly _assembly;

	private void Start()
	{
		if(IsDll)
		{
			StartCoroutine(loadScript());
		}
		else
		{
			LoadScriptOkToScene();
		}
	}
 
	private IEnumerator loadScript()
	{
	  string sandboxArtPath = GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH + "gsexportbytes.bytes";
            
	  bool fileExist = File.Exists(sandboxArtPath);
	  string bundlePath = string.Empty;
		if (fileExist)
		 {
		     bundlePath = GEUpdateGlobal.LOCAL_FILE_PATH_ROOT + sandboxArtPath;
             
		 } else {
		     
		     string assetsPath = Application.streamingAssetsPath;
		     
             bundlePath = string.Format(GEUpdateGlobal.LOCAL_STREAMING_PATH_ROOT + "{0}/{1}.bytes", assetsPath,  "AssetBundlePackage/gsexportbytes");
		}
		
		WWW bundlewww = new WWW(bundlePath);
		yield return bundlewww;
		
		AssetBundle bundle = bundlewww.assetBundle;
		TextAsset asset = bundle.Load(_gameDllName, typeof(TextAsset)) as TextAsset;
		_assembly = Assembly.Load(asset.bytes);
		// Unload(false) frees the bundle but keeps loaded objects, so the assembly bytes are
		// already used.
		bundle.Unload(false);
		bundlewww.Dispose();
		
		 
		LoadScriptOkToScene();
    }
    
    private void LoadScriptOkToScene()
    {
      	Application.LoadLevel("GameInlet");
    }
    
    public static System.Type GetClass(string name)
    {
    	// Valid only after loadScript has set _assembly.
    	return _assembly.GetType(name);
    }
}
