using Photon.Pun;
using UnityEngine;

// Melee of a fighter that holds no gun. GunPosition starts it with the elbow limits of the facing
// (SetNormalJoints or SetFlippedJoints, again on every flip) and ends it with StopMelee, locally or as an RPC
// through the fighter's view. During melee the knuckles are out, so the stick swings the fists into punches;
// afterwards the elbows go back to the walking limits of the Player or Bot.
public class MeleeCon : MonoBehaviour
{
    [SerializeField] private GameObject[] knuckles = new GameObject[0];
    [SerializeField] private float normalMin, normalMax;
    [SerializeField] private float flippedMin, flippedMax;

    internal bool isBot;
    private GunPosition gp;

    private void Awake()
    {
        gp = GetComponent<GunPosition>();
        SetKnuckles(false);
    }

    internal void SetNormalJoints()
    {
        SetElbows(normalMin, normalMax);
        SetKnuckles(true);
    }

    internal void SetFlippedJoints()
    {
        SetElbows(flippedMin, flippedMax);
        SetKnuckles(true);
    }

    [PunRPC]
    internal void StopMelee()
    {
        gp.melee = false;
        SetKnuckles(false);
        if (isBot)
        {
            var anim = gp.bot.iAnimation;
            if (gp.bot.flip)
                SetElbows(anim.elbowFlipMin, anim.elbowFlipMax);
            else
                SetElbows(anim.elbowNormalMin, anim.elbownNormalMax);
        }
        else
        {
            var anim = gp.player.iAnimation;
            if (gp.player.flip)
                SetElbows(anim.elbowFlipMin, anim.elbowFlipMax);
            else
                SetElbows(anim.elbowNormalMin, anim.elbownNormalMax);
        }
    }

    private void SetElbows(float min, float max)
    {
        if (isBot)
            gp.bot.ChangeJointLimit(gp.bot.iAnimation.elbowJoints, min, max);
        else
            gp.player.ChangeJointLimit(gp.player.iAnimation.elbowJoints, min, max);
    }

    private void SetKnuckles(bool active)
    {
        foreach (GameObject knuckle in knuckles)
        {
            knuckle.SetActive(active);
        }
    }
}
