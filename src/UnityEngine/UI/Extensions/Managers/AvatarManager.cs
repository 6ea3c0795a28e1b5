using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine.UI.Extensions.CharacterStore;

namespace UnityEngine.UI.Extensions.Managers
{
    /// <summary>
    /// The load screen's two hero avatars: the local player on the left, the opponent on the right.
    /// Online each client sends its hero by the SetAvatar RPC; in a game against bots SetLevelID shows the local hero.
    /// </summary>
    public class AvatarManager : MonoBehaviour
    {
        [SerializeField] Image leftAvatar;
        [SerializeField] Image rightAvatar;
        [SerializeField] List<DailyReward.Avatar> avatars = new List<DailyReward.Avatar>();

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
