/*
 * Stores which character the bot plays as. DataSet loads one CharacterObject for each HeroType
 * value from the character path. SetRandomBotObject picks one of them at random and saves it under
 * the name "Bot", and GetBotObject loads that saved choice back into a new hidden instance.
 */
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
    static List<CharacterObject> DataSet()
    {
        List<CharacterObject> characters = new List<CharacterObject>();
        string path = PathManager.GetCharacterPath();

        // Each enum value becomes its own character entry, loaded by the value's name.
        foreach (HeroType type in Enum.GetValues(typeof(HeroType)))
        {
            string name = type.ToString();

            CharacterObject character = ScriptableObject.CreateInstance<CharacterObject>();
            character.characterType = type;
            characters.Add(LoadManager.Load(character, name, path));
            character.hideFlags = HideFlags.HideAndDontSave;
        }
        return characters;
    }

    internal static void SetRandomBotObject()
    {
        List<CharacterObject> characters = new List<CharacterObject>();
        characters.Clear();
        characters.AddRange(DataSet());

        int size = characters.Count;
        // The integer Range excludes its upper bound, so any index from 0 to size minus one can be
        // picked, covering every loaded character.
        int randomBot = UnityEngine.Random.Range(0, size);

        BotOjbect botObject = ScriptableObject.CreateInstance<BotOjbect>();
        botObject.currentBot = characters[randomBot];

        LoadManager.Save(botObject, "Bot", PathManager.GetBotPath());
        botObject.hideFlags = HideFlags.HideAndDontSave;
    }

    internal static BotOjbect GetBotObject()
    {
        BotOjbect botObject = LoadManager.Load(ScriptableObject.CreateInstance<BotOjbect>(), "Bot", PathManager.GetBotPath());
        botObject.hideFlags = HideFlags.HideAndDontSave;

        return botObject;
    }
}
