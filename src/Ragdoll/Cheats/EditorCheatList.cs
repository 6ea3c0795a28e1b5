/*
 * Declares an empty internal class that has no members.
 */
using UnityEngine;

namespace Ragdoll.Cheats
{
    internal class EditorCheatList
    {
    }

}
