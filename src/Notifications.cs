/*
 * Holds localized share and reminder texts and hands reminder messages, with a delay in minutes,
 * to the global notification list.
 */
using System;
using Unity.Notifications.Android;
using UnityEngine;

[Serializable]
public struct Notifications
{
    public string[] shareWinText;
    public string[] shareLoseText;
    public string title;
    public string rouletteReady;
    public string chestReady;
    public string dailyQuestReady;

    public string GetShareWinText()
    {
        // With int bounds, Random.Range excludes the upper bound, so the index stays in range; an
        // empty array makes the lookup throw.
        return shareWinText[UnityEngine.Random.Range(0, shareWinText.Length)] + "\n\n" + GlobalController.instance.gameSettings.facebookLinkText;
    }
    public string GetShareLoseText()
    {
        return shareLoseText[UnityEngine.Random.Range(0, shareLoseText.Length)] + "\n\n" + GlobalController.instance.gameSettings.facebookLinkText;
    }

    //notification methods
    public void ChestNotification(int delayMinutes)
    {
        // The delay is passed on unchanged, in minutes.
        SendNotification(chestReady, delayMinutes);
    }
    public void QuestNotification(int delayMinutes)
    {
        SendNotification(dailyQuestReady, delayMinutes);
    }
    public void RouletteReady(int delayMinutes)
    {
        SendNotification(rouletteReady, delayMinutes);
    }
    private void SendNotification(string message, int minutes)
    {
        GlobalController.instance.notifications.AddNotification(minutes, message);
    }
}
