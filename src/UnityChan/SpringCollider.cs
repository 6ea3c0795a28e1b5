/*
 * Holds a sphere radius and, while the object is selected in the editor, draws it as a green wire
 * sphere.
 */
using UnityEngine;

namespace UnityChan
{
    //
    // 揺れ物の衝突判定（コライダ）のコンポーネント
    //

    public class SpringCollider : MonoBehaviour
    {

        public float radius = 0.5f;

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
