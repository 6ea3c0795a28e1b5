using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;
using UnityEngine;
using System.Collections.Generic;
using System;

class BotOjbect : ScriptableObject
{
    [SerializeField] internal CharacterObject currentBot;
}

static class BotSkinManager
{
    /// <summary>
    /// Builds one CharacterObject per HeroType value, loaded from the character path.
    /// </summary>
    static List<CharacterObject> DataSet()
    {
        List<CharacterObject> l = new List<CharacterObject>();
        string path = PathManager.GetCharacterPath();

        foreach (HeroType type in (HeroType[])Enum.GetValues(typeof(HeroType)))
        {
            string name = type.ToString();

            CharacterObject cs = ScriptableObject.CreateInstance<CharacterObject>();
            cs.characterType = type;
            l.Add(LoadManager.Load(cs, name, path));
            cs.hideFlags = HideFlags.HideAndDontSave;
        }
        return l;
    }

    /// <summary>
    /// Saves a uniformly random character as the current bot; reading it back goes through
    /// GetBotObject.
    /// </summary>
    internal static void SetRandomBotObject()
    {
        List<CharacterObject> l = new List<CharacterObject>();
        l.Clear();
        l.AddRange(DataSet());

        int size = l.Count;
        // The int overload of Random.Range excludes the max, so the index is always in range for a
        // non-empty list.
        int randomBot = UnityEngine.Random.Range(0, size);

        BotOjbect cs = ScriptableObject.CreateInstance<BotOjbect>();
        cs.currentBot = l[randomBot];

        LoadManager.Save(cs, "Bot", PathManager.GetBotPath());
        cs.hideFlags = HideFlags.HideAndDontSave;
    }

    /// <summary>
    /// Creates and loads a new instance on every call, so callers that call it twice read storage
    /// twice.
    /// </summary>
    internal static BotOjbect GetBotObject()
    {
        BotOjbect botObject = LoadManager.Load(ScriptableObject.CreateInstance<BotOjbect>(), "Bot", PathManager.GetBotPath());
        botObject.hideFlags = HideFlags.HideAndDontSave;

        return botObject;
    }
}
