// Stand-in for the publisher SDK wrapper SDKManager (not in src): no ad network. An image ad request is only
// recorded; OnADClick plays a rewarded video that ends at once, so its callback runs on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SDKManager : MonoBehaviour
{
    static SDKManager instance;
    public static readonly List<string> Requests = new List<string>();

    static SDKManager() { Engine.Resetting += () => { instance = null; Requests.Clear(); }; }

    public static SDKManager Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("SDKManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SDKManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null) instance = this;
    }

    // The game's ADSort enum lives in src, so the sort arrives as System.Enum.
    public void AdShowRequest_Unity(Enum sort, int count, string place = "")
    {
        Record("ad request " + sort + " x" + count + (string.IsNullOrEmpty(place) ? "" : " at " + place));
    }

    public void OnADClick(Action onReward)
    {
        Record("rewarded video");
        Engine.Later(() => onReward?.Invoke());
    }

    static void Record(string what)
    {
        Requests.Add(what);
        Debug.Log("SDKManager: " + what);
    }
}
