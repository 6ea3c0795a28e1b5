/*
 * Sends a GET request to the configured URL every checkPeriod seconds and keeps the latest result
 * in isConnected, which IsNetConnected returns. A finished request that downloaded no bytes counts
 * as no connection.
 */
using UnityEngine;
using UnityEngine.Networking;
using Photon.Pun;
using System.Collections;

public class TestConnection : MonoBehaviour
{
	[SerializeField] private string url = "http://google.com";
	[SerializeField] private float checkPeriod = 5f;

	/// <summary>
	/// Starts as true, so callers see a connection until the first request finishes.
	/// </summary>
	private bool isConnected = true;

	void Start()
	{
		StartCoroutine(PingUpdate());
    }

	IEnumerator PingUpdate()
	{
		while (true)
        {
			UnityWebRequest www = UnityWebRequest.Get(url);
			// Yielding the send operation resumes the loop only when the request has finished.
			yield return www.SendWebRequest();

			// Check if the web reuest is done, if it have gone some byte and if so set the connection as true
			if (www.isDone && www.downloadedBytes != 0)
            {
				isConnected = true;
            }

			// Check also if the web request if down but don't have gone any byte so mean the only internet
			// connection is from a Router and not from a internet connection
			if(www.isDone && www.downloadedBytes == 0)
            {
				isConnected = false;
			}
			// Disposing each request frees its resources before the next one is made.
			www.Dispose();

			// The wait starts after each request ends, so the time between checks is the request
			// time plus checkPeriod.
			yield return new WaitForSeconds(checkPeriod);
		}
	}
    /// <summary>
    /// Function that could be called by any other scripts to test the internet connection
    /// </summary>
    /// <returns>Result of the internet connection as bool</returns>
	public bool IsNetConnected()
	{
		return isConnected;
	}
}
