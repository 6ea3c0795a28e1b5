/*
 * Spawns bot opponents at fixed points when the game is flagged as a bot match. Each bot's prefab
 * is chosen from the hero type saved by BotSkinManager. When several bots are spawned, a fresh
 * random type is saved after each one, and later bots are moved to separate body layers.
 */
using ArtificialIntelligence;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;

class BotCustomizer : MonoBehaviour
{
    [SerializeField] Transform[] points;
    [SerializeField] List<BotStruct> allBots = new List<BotStruct>();
    Bot bot;
    void Start()
    {
        if (!Ragdoll.Settings.StaticSettings.IsThisGameThisBot)
        {
            return;
        }

        // Caps the count at three, which also writes the cap back into the shared settings; points
        // needs at least that many entries.
        if (Ragdoll.Settings.StaticSettings.botCount > 3)
        {
            Ragdoll.Settings.StaticSettings.botCount = 3;
        }

        for (int i = 0; i < Ragdoll.Settings.StaticSettings.botCount; i++)
        {
            bot = Instantiate(GetBot(), points[i].transform.position, Quaternion.identity);

            // Saving a new random bot after each spawn makes the next GetBot call read a different
            // saved choice; a single bot keeps the stored one.
            if (Ragdoll.Settings.StaticSettings.botCount > 1)
            {
                BotSkinManager.SetRandomBotObject();
            }

            // The first bot keeps its prefab layer; the second and third are put on distinct enemy
            // body layers.
            switch (i)
            {
                case 1:
                    bot.gameObject.layer = GlobalController.instance.gameSettings.layerMask.secondEnemyBodyLayer;
                    break;
                case 2:
                    bot.gameObject.layer = GlobalController.instance.gameSettings.layerMask.secondBodyLayer;
                    break;
            }
        }
    }

    Bot GetBot()
    {
        HeroType botType = HeroType.Man;

        // If nothing usable is saved yet, a random bot is saved first and then read back.
        if (BotSkinManager.GetBotObject() != null && BotSkinManager.GetBotObject().currentBot != null)
        {
            botType = BotSkinManager.GetBotObject().currentBot.characterType;
        }
        else
        {
            BotSkinManager.SetRandomBotObject();
            botType = BotSkinManager.GetBotObject().currentBot.characterType;
        }

        return allBots.Find(a => a.heroType == botType).botPrefab;
    }
}
