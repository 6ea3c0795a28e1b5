/*
 * Serializable aim look settings: margin, material, width and colour gradient.
 */
using UnityEngine;

[System.Serializable]
public struct AimSettings {
    public float margin;
    public Material material;
    public float width;
    public Gradient color;
}
