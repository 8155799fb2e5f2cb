using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;

using UnityEngine;

using Xunit;

// The tests share the static state of Unity's stand-in and of the project's classes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the host does for the tests: fresh data folders, the server stand-in as the HTTP proxy, the log.
/// </summary>
public static class Host
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);

    public static readonly string SampleBundle = Path.Combine(Root, "stubs", "GameCode", "sample", "gsexportbytes.bytes");

    private static string FindRoot(string folder)
    {
        return File.Exists(Path.Combine(folder, "Game.slnx")) ? folder : FindRoot(Path.GetDirectoryName(folder));
    }

    /// <summary>
    /// New empty persistent and streaming folders, and no level loaded yet.
    /// </summary>
    public static string NewData()
    {
        string data = Directory.CreateTempSubdirectory("ge").FullName;
        Application.persistentDataPath = Path.Combine(data, "persistent");
        Application.streamingAssetsPath = Path.Combine(data, "streaming");
        GEUpdateGlobal.PACKAGE_RESOURCE_SOURCE_PATH = Application.persistentDataPath + "/AssetBundlePackage/";
        Application.LoadLevel(null);
        return data;
    }

    /// <summary>
    /// Runs the action with the game server stand-in on a free port, the project's HTTP sent through it.
    /// </summary>
    public static void WithServer(string served, string version, Action action)
    {
        ProcessStartInfo start = new ProcessStartInfo("python3");
        start.ArgumentList.Add(Path.Combine(Root, "stubs", "server.py"));
        start.ArgumentList.Add("0");
        start.ArgumentList.Add(served);
        start.ArgumentList.Add(version);
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        Process server = Process.Start(start);
        server.BeginErrorReadLine();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.StandardOutput.ReadLine());
        try
        {
            action();
        }
        finally
        {
            server.Kill();
        }
    }

    /// <summary>
    /// No server answers: the proxy's port on this machine is closed.
    /// </summary>
    public static void NoServer()
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
    }

    public static void WriteConfig(string path, params string[] nameAndVersion)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string list = "<list>";
        for (int i = 0; i < nameAndVersion.Length; i += 2)
        {
            list += "<sFile fileName=\"" + nameAndVersion[i] + "\" version=\"" + nameAndVersion[i + 1] + "\"/>";
        }
        File.WriteAllText(path, list + "</list>");
    }

    /// <summary>
    /// What the action logs, Debug.Log and Debug.LogError alike.
    /// </summary>
    public static string Log(Action action)
    {
        TextWriter output = Console.Out;
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return log.ToString();
    }
}
