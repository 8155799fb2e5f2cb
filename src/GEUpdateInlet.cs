/*
 * Update-scene component: in Awake it sets up the user register with the channel,
 * GEHotDownloader's version and the device id, loads the saved data, and listens to the
 * downloader; Finish loads _nextLevelName.
 */
using UnityEngine;

public class GEUpdateInlet : MonoBehaviour, GEHotUpdateListener
{
	public string _channelId;
	public string _nextLevelName;

	private void Awake()
	{
		GEGameUserRegister.Instance.Init(_channelId, GEHotDownloader.VERSTION_NAME, SystemInfo.deviceUniqueIdentifier);
		GEGameUserRegister.Instance.LoadData();
		// The downloader has to sit on this same GameObject, as both the program and the tests add
		// it.
		GetComponent<GEHotDownloader>().Listener = this;
	}

	public void UpdateState(int state)
	{
		Debug.Log("update state " + state);
	}

	public void DownLoaderProgress(int current, int total)
	{
		Debug.Log("download progress " + current + "/" + total);
	}

	public void Finish()
	{
		Application.LoadLevel(_nextLevelName);
	}

	public void Fail()
	{
		Debug.LogError("update failed");
	}
}
