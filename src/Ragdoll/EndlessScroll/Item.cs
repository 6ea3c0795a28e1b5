/*
 * Component whose Start and Update methods are both empty.
 */
using UnityEngine;

namespace Ragdoll.EndlessScroll
{
    public class Item : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
