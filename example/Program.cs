// The host's part, as Unity would do it: sets the data folders, builds each scene's objects with their
// inspector fields, runs Awake then Start, and builds the next scene that Application.LoadLevel names.
// Usage: Example CHANNEL_ID DATA_FOLDER
using System.IO;

using UnityEngine;

public class Program
{
    public static void Main(string[] args)
    {
        string data = Path.GetFullPath(args[1]);
        Application.persistentDataPath = Path.Combine(data, "persistent");
        Application.streamingAssetsPath = Path.Combine(data, "streaming");

        GameObject update = new GameObject();
        update.AddComponent(typeof(GEHotDownloader));
        GEUpdateInlet updateInlet = (GEUpdateInlet)update.AddComponent(typeof(GEUpdateInlet));
        updateInlet._channelId = args[0];
        updateInlet._nextLevelName = "Inlet";

        string level = null;
        GameObject.StartNewComponents();
        Debug.Log("new register: " + GEGameUserRegister.Instance.IsNewRegister + ", saved user: " + PlayerPrefs.GetString(GEGameUserRegister.BXUSER_RMS_NAME, string.Empty));
        while (Application.loadedLevelName != level)
        {
            level = Application.loadedLevelName;
            Debug.Log("level " + level);
            GameObject scene = new GameObject();
            if (level == "Inlet")
            {
                GEInlet inlet = (GEInlet)scene.AddComponent(typeof(GEInlet));
                inlet._gameDllName = "GameCode";
                inlet._mainClassName = "GameMain";
            }
            else if (level == "GameInlet")
            {
                ((GESceneInlet)scene.AddComponent(typeof(GESceneInlet)))._mainClassName = "GameMain";
            }
            GameObject.StartNewComponents();
        }
    }
}
