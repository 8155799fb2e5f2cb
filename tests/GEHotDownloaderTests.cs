using System.IO;

using UnityEngine;

using Xunit;

/// <summary>
/// The update scene as the program builds it: GEHotDownloader with the start component GEUpdateInlet.
/// </summary>
public class GEHotDownloaderTests
{
    private static string RunUpdateScene()
    {
        // With no level recorded, a null loadedLevelName afterwards shows that Finish never ran,
        // and the failure test relies on this.
        Application.LoadLevel(null);
        GameObject update = new GameObject();
        update.AddComponent(typeof(GEHotDownloader));
        GEUpdateInlet inlet = (GEUpdateInlet)update.AddComponent(typeof(GEUpdateInlet));
        inlet._channelId = "official";
        inlet._nextLevelName = "Inlet";
        return Host.Log(GameObject.StartNewComponents);
    }

    private static string Served(string data, params string[] nameAndVersion)
    {
        string served = Path.Combine(data, "served");
        // The config lists only the names passed in, while A, B and C are always written, so a
        // listed name such as D has no file behind it.
        Host.WriteConfig(Path.Combine(served, GEHotDownloader.ART_CONFIG_FINE_NAME), nameAndVersion);
        foreach (string name in new string[] { "A", "B", "C" })
        {
            File.WriteAllText(Path.Combine(served, name), "package " + name);
        }
        return served;
    }

    [Fact]
    public void DownloadsTheChangedPackagesThenFinishes()
    {
        string data = Host.NewData();
        // Local A 1 and B 1 against served A 1, B 2 and C 1: A is unchanged, B is newer and C is
        // new, so two files download, logged as 2/2, and A is never fetched.
        Host.WriteConfig(Path.Combine(Application.streamingAssetsPath, "AssetBundlePackage", GEHotDownloader.ART_CONFIG_FINE_NAME), "A", "1", "B", "1");
        Host.WithServer(Served(data, "A", "1", "B", "2", "C", "1"), "2.0.0", () =>
        {
            string log = RunUpdateScene();
            Assert.Equal("official", GEGameUserRegister.Instance.ChannelId);
            Assert.Equal("Inlet", Application.loadedLevelName);
            Assert.Contains("download progress 2/2", log);
            string package = GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH;
            Assert.False(File.Exists(package + "A"));
            Assert.Equal("package B", File.ReadAllText(package + "B"));
            Assert.Equal("package C", File.ReadAllText(package + "C"));
            Assert.Contains("fileName=\"C\" version=\"1\"", File.ReadAllText(package + "a00_config.dat"));
            // The server's version, 2.0.0, is saved under GEVERSTION_RMS_NAME as JSON with a field
            // named verstion.
            Assert.Contains("\"verstion\":\"2.0.0\"", PlayerPrefs.GetString(GEHotDownloader.GEVERSTION_RMS_NAME, ""));

            // Same folders again: nothing now differs from what is served, so nothing downloads
            // and no progress is logged, yet Finish still loads Inlet.
            log = RunUpdateScene();
            Assert.Equal("Inlet", Application.loadedLevelName);
            Assert.DoesNotContain("download progress", log);
        });

        // a new version whose files are all here already
        Host.WithServer(Path.Combine(data, "served"), "3.0.0", () =>
        {
            // The server now reports 3.0.0 but serves the same config, so the downloader logs
            // STATE_NOT_NEWFILE and still finishes.
            string log = RunUpdateScene();
            Assert.Contains("update state " + GEHotDownloader.STATE_NOT_NEWFILE, log);
            Assert.Equal("Inlet", Application.loadedLevelName);
        });
    }

    [Fact]
    public void AMissingPackageOrConfigOrNoServerFails()
    {
        string data = Host.NewData();
        // D is listed but never written, so its download fails: ERROR_DOWNFILE is logged, Fail
        // logs its error, and no level is loaded.
        Host.WithServer(Served(data, "A", "1", "D", "1"), "2.0.0", () =>
        {
            string log = RunUpdateScene();
            Assert.Contains("update state " + GEHotDownloader.ERROR_DOWNFILE, log);
            Assert.Contains("update failed", log);
            Assert.Null(Application.loadedLevelName);
        });

        // no a00_config.dat on the server
        Host.WithServer(data, "2.0.0", () =>
        {
            Assert.Contains("update failed", RunUpdateScene());
            Assert.Null(Application.loadedLevelName);
        });

        // With the proxy port closed, no request is answered, and the scene fails in the same way.
        Host.NoServer();
        Assert.Contains("update failed", RunUpdateScene());
        Assert.Null(Application.loadedLevelName);
    }
}
