/*
 * On tablet aspects, 4/3 up to 16/9, replaces the grid's cell height with tabletHeight and keeps
 * its width.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class UpgradesScale : MonoBehaviour
{
    public GridLayoutGroup grid;
    public float tabletHeight;

    void Start()
    {
        float aspect = (float)Screen.width / Screen.height;

        if (aspect >= 4 / 3f && aspect < 16 / 9f)
        {
            Vector2 size = grid.cellSize;
            size.y = tabletHeight;
            grid.cellSize = size;
        }
    }
    
}
