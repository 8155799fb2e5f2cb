/*
 * Runs GEInlet, which loads the game dll from the gsexportbytes bundle found in the download
 * folder or in the streaming folder and then records the GameInlet level. It then runs
 * GESceneInlet, which adds the main class by name and so starts GameMain. With IsDll false, the
 * bundle is not needed.
 */
using System.IO;

using UnityEngine;

using Xunit;

public class GEInletTests
{
    private static void RunInlet()
    {
        ((GEInlet)new GameObject().AddComponent(typeof(GEInlet)))._gameDllName = "GameCode";
        GameObject.StartNewComponents();
    }

    private static string RunSceneInlet(string mainClassName)
    {
        ((GESceneInlet)new GameObject().AddComponent(typeof(GESceneInlet)))._mainClassName = mainClassName;
        return Host.Log(GameObject.StartNewComponents);
    }

    private static void CopyBundle(string folder)
    {
        Directory.CreateDirectory(folder);
        File.Copy(Host.SampleBundle, Path.Combine(folder, "gsexportbytes.bytes"));
    }

    [Fact]
    public void LoadsTheGameDllFromTheDownloadedOrTheStreamingBundleThenStartsItsMainClass()
    {
        Host.NewData();
        CopyBundle(GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH);
        RunInlet();
        Assert.Equal("GameInlet", Application.loadedLevelName);
        Assert.Equal("GameCode", GEInlet.GetClass("GameMain").Assembly.GetName().Name);
        Assert.Contains("game started: GameCode", RunSceneInlet("GameMain"));

        Host.NewData();
        // NewData left the download folder empty, so the only bundle left to load is the copy in
        // the streaming folder.
        CopyBundle(Path.Combine(Application.streamingAssetsPath, "AssetBundlePackage"));
        RunInlet();
        Assert.Equal("GameInlet", Application.loadedLevelName);

        // A name that cannot be resolved is logged, with the class shown as null, instead of
        // stopping the test with an exception.
        Assert.Contains("class component error null NoSuchClass", RunSceneInlet("NoSuchClass"));
    }

    [Fact]
    public void WithoutTheDllGoesStraightToTheLevelAndAddsTheMainClassByName()
    {
        Host.NewData();
        GEInlet.IsDll = false;
        try
        {
            RunInlet();
            Assert.Equal("GameInlet", Application.loadedLevelName);
            Assert.Contains("game started", RunSceneInlet("GameMain"));
        }
        finally
        {
            // IsDll is static, so it is put back even when an assertion fails; otherwise later
            // tests would skip the dll.
            GEInlet.IsDll = true;
        }
    }
}
