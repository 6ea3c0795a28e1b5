/*
 * Declares an internal component with no members.
 */
using Photon.Pun;
using UnityEngine;

namespace Ragdoll.EndlessScroll
{
    internal class ItemMover : MonoBehaviour
    {

    }
}
