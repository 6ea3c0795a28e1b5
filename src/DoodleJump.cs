using System;
using UnityEngine;

/// <summary>
/// Teleport pad: a fighter that enters its trigger is pulled in, moved to the destination and launched
/// (Player.DoodleJump / Bot.DoodleJump). InTeleport is raised for each fighter it takes.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class DoodleJump : MonoBehaviour
{
    public Transform destinationPoint;
    public float forceAmount = 500f;
    public Vector2 vectorDirection = Vector2.up;
    public float suckSteps = 6f;

    public event Action InTeleport;

    private void OnTriggerEnter2D(Collider2D other)
    {
        var pad = GetComponent<BoxCollider2D>();
        var player = other.GetComponentInParent<Person.Player>();
        var bot = other.GetComponentInParent<ArtificialIntelligence.Bot>();
        if (player != null && !player.isTeleporting)
        {
            player.StartCoroutine(player.DoodleJump(pad, destinationPoint, forceAmount, vectorDirection, suckSteps));
        }
        else if (bot != null && !bot.isTeleporting)
        {
            bot.StartCoroutine(bot.DoodleJump(pad, destinationPoint, forceAmount, vectorDirection, suckSteps));
        }
        else return;
        InTeleport?.Invoke();
    }
}
