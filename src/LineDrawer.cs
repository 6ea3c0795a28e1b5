/*
 * Draws a shot line from the object's position along its right axis up to the first hit, then
 * fades it out and deactivates the object. DrawLine raycasts, builds the line and collider from
 * the hit, and starts FadeLine. FadeLine shows a thin line for thinTime and then switches to the
 * thick look. It then enables the collider so the line can push rigidbodies, and shrinks the width
 * to zero over fadeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineDrawer : MonoBehaviour
{
    public float thinWidth, thinTime;
    public Material[] thickMat;
    public Material thinLineMat;
    public float fadeTime = 0.5f, rayLenght = 100f, maxSegmentLenght = 4f;
    public LayerMask layersToHit;
    public Gradient thinGrad;

    private LineRenderer line;
    private EdgeCollider2D col;
    [HideInInspector]
    public float lineForce;
    private float startWidth;

    private LayerMask newLayers;
    private Gradient startColor;

    private void Awake()
    {
        line = GetComponent<LineRenderer>();
        col = GetComponent<EdgeCollider2D>();

        // Width and gradient are captured once so that SetThickLine and OnEnable can restore them
        // after the thin look.
        startWidth = line.startWidth;
        startColor = line.colorGradient;
    }

    private void OnEnable()
    {
        // These are reset on every enable, so a reused object starts with full width and a
        // collider that pushes nothing.
        col.enabled = false;
        line.startWidth = startWidth;
    }

    public void DrawLine(LayerMask layer)
    {
        if (layer == GlobalController.instance.gameSettings.layerMask.playerBulletLayer)
        {
            // int.MaxValue clears only bit 31 of the mask, while the other branch clears bit 30
            // instead. Which layer the ray skips therefore depends on whether the caller passed
            // the player bullet layer.
            newLayers = layersToHit & int.MaxValue;
        }
        else
        {
            newLayers = layersToHit & ~(1 << 30);
        }

        // Triggers are excluded only for this raycast. The global flag is then set back to true,
        // not to whatever it held before.
        Physics2D.queriesHitTriggers = false;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.right, rayLenght, newLayers);
        Physics2D.queriesHitTriggers = true;

        SetLineSegments(hit);
        StartCoroutine(FadeLine());
    }

    private void SetLineSegments(RaycastHit2D hit)
    {
        float length = hit ? Vector2.Distance(transform.position, hit.point) : rayLenght;

        // Splits the distance into near-equal segments of about maxSegmentLenght. Example: a hit 9
        // units away with maxSegmentLenght 4 gives round(2.25) = 2 segments of 4.5. A miss gives
        // 100 / 4 = 25 segments of 4.
        int count = Mathf.RoundToInt(length / maxSegmentLenght);

        // This guards very short hits, where rounding gives 0 and the division below would be by
        // zero.
        if (count < 1)
        {
            count = 1;
        }

        float segmentLength = length / count;

        Vector3[] positions = new Vector3[count + 1];
        for (int i = 0; i <= count; i++)
        {
            positions[i] = new Vector3(segmentLength * i, 0, 0);
        }

        line.positionCount = count + 1;
        line.SetPositions(positions);

        Vector2[] colliderPositions = col.points;

        // The collider must already have at least two points. Its second point is placed one unit
        // past the line's end.
        colliderPositions[1] = positions[positions.Length - 1] + new Vector3(1, 0);
        col.points = colliderPositions;
    }

    private void SetThinLine()
    {
        line.colorGradient = thinGrad;
        line.startWidth = thinWidth;
        line.material = thinLineMat;
    }

    private void SetThickLine()
    {
        line.colorGradient = startColor;
        line.startWidth = startWidth;
        line.materials = thickMat;
    }

    private IEnumerator FadeLine()
    {
        SetThinLine();
        yield return new WaitForSeconds(thinTime);
        SetThickLine();

        col.enabled = true;
        float time = 0;
        // time climbs from 0 to 1 over fadeTime seconds, shrinking the width linearly.
        while (time < 1)
        {
            time += Time.deltaTime / fadeTime;
            line.startWidth = startWidth - startWidth * time;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Only bodies touching the line while the collider is enabled, which is during the fade,
        // are pushed along the line's direction by lineForce.
        if (other.rigidbody != null)
        {
            other.rigidbody.AddForce(transform.right * lineForce, ForceMode2D.Impulse);
        }
    }
}
