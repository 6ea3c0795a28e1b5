using System;
using UnityEngine;

namespace Lobby
{
    // One gun a GunSpawner can drop, with its weight among the spawner's items.
    [Serializable]
    public class DropItem
    {
        public int dropChance;
        public GameObject gun;
    }
}
