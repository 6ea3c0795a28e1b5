/*
 * An empty subclass of Element that marks the ultra-wide layout profile type.
 */
using UnityEngine;

[System.Serializable]
public class UltraWideElement : Element
{
}
