using System.Collections;
using ArtificialIntelligence.Data;
using ArtificialIntelligence.Targeting;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Settings;
using Ragdoll.Targets;
using UnityEngine;
namespace ArtificialIntelligence.Commands
{
    // The bot's mind. Every decision step it picks where to go: a gun while it has none, a
    // first-aid kit when hurt, a shield or boost lying nearer than its enemy, else the enemy, and
    // sends the bot along a path there. The bot fires or punches on the way (Bot.FollowPath).
    internal class MainCommander : MonoBehaviour
    {
        [SerializeField] internal AIAssetManager assetManager;
        // Scenes without a match countdown (tutorials): the bot acts before IsGameStarted.
        [SerializeField] internal bool useCustomSetup;
        [SerializeField] internal bool useCustomSecondSetup;
        internal Command commandType;
        internal Target targetForCombat;
        internal GunController hashedGun;
        internal Boost hashedBoost;
        internal Shield hashedShield;
        internal FirstAid hashedFirstAidKit;
        Bot bot;
        TargetingSystem targeting;

        void Start()
        {
            bot = GetComponent<Bot>();
            targeting = GetComponent<TargetingSystem>();
            assetManager.Load();
            // One count per bot match, by the first of the bots.
            if (StaticSettings.IsThisGameThisBot && FindObjectOfType<MainCommander>() == this)
            {
                assetManager.CountGame();
            }
            StartCoroutine(Decide());
        }

        IEnumerator Decide()
        {
            while (true)
            {
                yield return new WaitForSeconds(assetManager.asset.decisionRate);
                if (CanAct())
                {
                    NextCommand();
                }
            }
        }

        bool CanAct() => bot.Alive() && targeting.IsStart() && (useCustomSetup || useCustomSecondSetup || StaticSettings.IsGameStarted);

        internal bool MoreThenTenGames() => assetManager.asset.gameWithBotPlayed > 10;

        void NextCommand()
        {
            if (!bot.IsBotHasGun() && (hashedGun = targeting.GetGun()) != null)
            {
                GoTo(Command.GunSearch, hashedGun.transform);
                return;
            }
            if (bot.HealthAmount() < bot.startHealth * assetManager.asset.firstAidHealthPart && (hashedFirstAidKit = targeting.GetFirstAidKit()) != null)
            {
                GoTo(Command.FirstAidKitSearch, hashedFirstAidKit.transform);
                return;
            }
            targetForCombat = targeting.GetTargetForShoot();
            if (targetForCombat.TargetHealth() <= 0f)
            {
                commandType = Command.None;
                return;
            }
            float targetDistance = Distance(targetForCombat.transform);
            if ((hashedShield = targeting.GetShield()) != null && Distance(hashedShield.transform) < targetDistance)
            {
                GoTo(Command.ShieldSearch, hashedShield.transform);
                return;
            }
            if ((hashedBoost = targeting.GetBoost()) != null && Distance(hashedBoost.transform) < targetDistance)
            {
                GoTo(Command.BoostSearch, hashedBoost.transform);
                return;
            }
            GoTo(Command.Attack, targetForCombat.transform);
        }

        float Distance(Transform t) => Vector2.Distance(t.position, transform.position);

        void GoTo(Command command, Transform point)
        {
            commandType = command;
            bot.FindPathToPoint(point.position);
        }

        // The gun the bot went for was taken: the bot goes after whoever took it.
        internal void WeaponGopStop(Target thief)
        {
            hashedGun = null;
            targetForCombat = thief;
            GoTo(Command.Attack, thief.transform);
        }

        internal void BoostGopStop()
        {
            hashedBoost = null;
            Rethink();
        }

        internal void ShieldGopStop()
        {
            hashedShield = null;
            Rethink();
        }

        internal void FirstAidKitGopStop()
        {
            hashedFirstAidKit = null;
            Rethink();
        }

        void Rethink()
        {
            commandType = Command.None;
            if (CanAct())
            {
                NextCommand();
            }
        }
    }
}
