/*
 * Draws a one-shot laser beam. DrawLaser casts a ray along the object's right axis.
 * SetLineSegments splits the hit distance into evenly sized line segments and stretches the edge
 * collider and particle emitter to match. FadeLine keeps the collider live and the line thick for
 * timeShooting seconds, then Reuse asks the owning turret to shoot again and deactivates the
 * object. While the beam is up, collisions push rigidbodies with lineForce and recast the ray, so
 * the beam length follows whatever blocks it.
 */
using System.Collections;
using UnityEngine;

namespace Ragdoll.Guns.Laser
{
    [RequireComponent(typeof(LineRenderer), typeof(EdgeCollider2D))]
    class LaserLine : MonoBehaviour
    {
        [SerializeField] private Gradient thinGrad;
        [SerializeField] private float thinWidth;
        [SerializeField] private float thinTime;
        [SerializeField] private Material[] thickMat;
        [SerializeField] private Material thinLineMat;
        [SerializeField] private float rayLenght;
        [SerializeField] private float maxSegmentLenght;
        [SerializeField] private LayerMask layersToHit;
        [SerializeField] private ParticleSystem system;

        internal float lineForce;

        private float startWidth;
        private LayerMask newLayers;
        private Gradient startColor;

        [SerializeField] private LineRenderer line;
        [SerializeField]
        internal EdgeCollider2D col;
        internal LaserTurret turret;
        internal float timeShooting;

        Coroutine cor;

        private void Awake()
        {
            // Width and gradient are captured once so SetThickLine and OnEnable can restore them
            // after other settings have been applied.
            startWidth = line.startWidth;

            startColor = line.colorGradient;
        }

        private void OnEnable()
        {
            // The collider stays off until FadeLine starts, so a re-enabled pooled beam pushes
            // nothing before its ray is cast.
            col.enabled = false;
            line.startWidth = startWidth;
        }

        internal void DrawLaser(LayerMask layer)
        {
            // Clearing the top bit drops layer 31 from the mask; newLayers is reused by the
            // collision callbacks for their recasts.
            newLayers = ((int)layersToHit & int.MaxValue);

            // Trigger colliders are excluded only for this cast, and the global flag is then set
            // back to true.
            Physics2D.queriesHitTriggers = false;
            var hit = Physics2D.Raycast(transform.position, transform.right, rayLenght, newLayers);
            Physics2D.queriesHitTriggers = true;

            SetLineSegments(hit);

            cor = StartCoroutine(FadeLine());
        }

        private void SetLineSegments(RaycastHit2D hit)
        {
            // Example: with no hit and rayLenght 10, t is 10; with maxSegmentLenght 3, 10 / 3
            // rounds to 3 segments of about 3.33, so points sit at 0, 3.33, 6.67 and 10.
            var t = (!hit) ? rayLenght : Vector2.Distance(transform.position, hit.point);
            var segments = Mathf.RoundToInt(t / maxSegmentLenght);
            if (segments < 1)
                segments = 1;
            var segSize = t / segments;

            Vector3[] linePoints = new Vector3[segments + 1];

            var shape = system.shape;
            // The emitter shape radius is half the beam length and the emitter is moved to that x,
            // so its spread covers 0 to t.
            shape.radius = t / 2;
            var pos = system.gameObject.transform.localPosition;
            system.gameObject.transform.localPosition = new Vector3(shape.radius, pos.y, pos.z);

            for (int i = 0; i < segments + 1; i++)
            {
                linePoints[i] = new Vector3(segSize * i, 0, 0);
            }

            line.positionCount = segments + 1;
            line.SetPositions(linePoints);

            var newPoints = col.points;
            // Only the second collider point is moved, to the beam's end; the collider needs at
            // least two points.
            newPoints[1] = linePoints[linePoints.Length - 1];
            col.points = newPoints;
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
            col.enabled = true;

            float i = 0;

            while (i < timeShooting)
            {
                SetThickLine();

                i += Time.deltaTime;
                yield return null;
            }

            yield return null;

            // Reuse also stops cor, which here is this same routine.
            Reuse();
        }

        private void Reuse()
        {
            if (cor != null)
                StopCoroutine(cor);
            turret.Shoot();
            gameObject.SetActive(false);
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            // Pushes the body along the beam direction as a single impulse.
            if (other.rigidbody != null)
                other.rigidbody.AddForce(transform.right * lineForce, ForceMode2D.Impulse);

            if (other.gameObject != null)
            {
                var hit = Physics2D.Raycast(transform.position, transform.right, rayLenght, newLayers);
                SetLineSegments(hit);
            }
        }

        private void OnCollisionExit2D(Collision2D other)
        {
            if (other.gameObject != null)
            {
                var hit = Physics2D.Raycast(transform.position, transform.right, rayLenght, newLayers);
                SetLineSegments(hit);
            }
        }
    }
}
