// Stand-in for the game's ad layer AdsModel (the publisher's ad asset, not in src): no ad network. A video ends at
// once and its callback runs on the next frame (a finished video is a granted reward); the banner only keeps its state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdsModel : ScriptableObject
{
    static AdsModel instance;
    public static readonly List<string> Shown = new List<string>();

    static AdsModel() { Engine.Resetting += () => { instance = null; Shown.Clear(); }; }

    public static AdsModel Instance
    {
        get { if (instance is null) instance = CreateInstance<AdsModel>(); return instance; }
        set => instance = value;
    }

    public bool BannerShown { get; private set; }

    void OnEnable() => instance = this;

    public void ShowVideoForReward(Action onReward) => Play("rewarded video", onReward);
    public void ShowUnityFleeVideo(Action onClosed) => Play("flee video", onClosed);
    public void ShowUnityWinVideo(Action onClosed) => Play("win video", onClosed);

    public void ShowBanner(bool show)
    {
        BannerShown = show;
        Record(show ? "banner shown" : "banner hidden");
    }

    static void Play(string what, Action callback)
    {
        Record(what);
        Engine.Later(() => callback?.Invoke());
    }

    static void Record(string what)
    {
        Shown.Add(what);
        Debug.Log("Ads: " + what);
    }
}
