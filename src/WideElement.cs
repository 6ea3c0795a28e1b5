/*
 * An empty subclass of Element that marks the wide layout profile type.
 */
using UnityEngine;

[System.Serializable]
public class WideElement : Element
{
}
