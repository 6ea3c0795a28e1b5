using UnityEngine;
namespace ArtificialIntelligence.Data
{
    // The bots' difficulty, and how many bot games this player has played (saved in the
    // persistentDataPath "AIEasy" file). New players meet a looser aim for their first ten games.
    [CreateAssetMenu(fileName = "AIEasy", menuName = "AI/Difficulty")]
    internal class AIEasy : ScriptableObject
    {
        public int gameWithBotPlayed;
        //seconds between a decision and the next
        public float decisionRate = 0.5f;
        //seconds of aiming before each shot; 0 waits the gun's fire rate
        public float aimRateInSeconds = 0.3f;
        //aim error once the player has more than ten bot games
        [Range(0f, 1f)] public float targetShootingOffset = 0.1f;
        public bool canAttackMelee = true;
        public float meleeDistance = 3f;
        //seconds between punches; 0 punches every physics step
        public float meleePunchRate = 0.2f;
        //below this part of its start health the bot looks for a first-aid kit
        [Range(0f, 1f)] public float firstAidHealthPart = 0.4f;
    }
}
