/*
 * Keeps this object at the target's position plus offset every LateUpdate, in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Follow : MonoBehaviour {

    public Transform target;
    public Vector3 offset;
	
    void LateUpdate () {
        if (target)
        {
            transform.position = target.position + offset;
        }
    }
}
