using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine.UI.Extensions.CharacterStore;

namespace UnityEngine.UI.Extensions.Managers
{
    /// <summary>
    /// The load screen's two hero avatars: the local player on the left, the opponent on the right.
    /// Online each client sends its hero by the SetAvatar RPC; offline LevelManager sets the mode.
    /// </summary>
    public class AvatarManager : MonoBehaviour
    {
        [SerializeField] Image leftAvatar;
        [SerializeField] Image rightAvatar;
        [SerializeField] List<DailyReward.Avatar> avatars = new List<DailyReward.Avatar>();
        // The load screen's view for each game mode; only the one of the mode being loaded is shown.
        [SerializeField] GameObject[] modeViews = new GameObject[0];

        [PunRPC]
        void SetAvatar(int actor, string heroName)
        {
            ShowAvatar(actor == PhotonNetwork.LocalPlayer.ActorNumber ? leftAvatar : rightAvatar, heroName);
        }

        internal HeroType GetHeroType()
        {
            return PlayerGlobalSettings.Instance.GetCurrentType();
        }

        internal void DisableAvatars()
        {
            leftAvatar.gameObject.SetActive(false);
            rightAvatar.gameObject.SetActive(false);
        }

        /// <summary>
        /// A game against bots: no RPC comes, so the local hero is shown here.
        /// </summary>
        internal void SetLevelID(int id)
        {
            for (int i = 0; i < modeViews.Length; i++)
            {
                modeViews[i].SetActive(i == id);
            }
            ShowAvatar(leftAvatar, GetHeroType().ToString());
        }

        void ShowAvatar(Image image, string heroName)
        {
            HeroType type;
            if (!Enum.TryParse(heroName, out type))
            {
                return;
            }
            var avatar = avatars.Find(a => a.GetCharacterType() == type);
            if (avatar != null)
            {
                image.sprite = avatar.GetSprite();
            }
            image.gameObject.SetActive(true);
        }
    }
}
