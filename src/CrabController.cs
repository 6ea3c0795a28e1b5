/*
 * Drives a crawling projectile along terrain: each physics step two downward rays find the ground,
 * the body tilts toward their averaged normal by a capped angle, and it walks toward the target's
 * x position. Movement and trigger detonation run only offline or on the master client, which
 * sends the death-and-explode call to all clients by RPC. On enable it resets its animation state,
 * starts the end animation shortly before the explosion time, and arms its trigger after the start
 * damage delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

public class CrabController : MonoBehaviour
{
    public MovementRayProperties horizontalRayProperties;
    public MovementRayProperties downRayProperties;
    public float maxRotationDegrees; // Максимальный углы отклонения для поворрота в сторону нормали поверхности

    public LayerMask defaultTerrainLayerMask; // Маска поверхностей, двигаясь по которым робот находится на земле (по умолчанию)
    public ExplosionCon colCon;
    public Rigidbody2D rb;
    public float horSpeed;
    public Animator endAnim;
    public Animator moveAnim;
    private bool touchedGround = false;
    private ProjectileRotation projectileRotation;
    private bool stopped = false;
    public Collider2D trigger;
    private TrailRenderer tr;
    private PhotonView photonView;

    private void Awake()
    {
        // Replaces any inspector value with the ExplosionCon on this object; its target, speed
        // bonus and timings are read throughout.
        colCon = GetComponent<ExplosionCon>();
        photonView = GetComponent<PhotonView>();
        tr = GetComponent<TrailRenderer>();
        projectileRotation = GetComponent<ProjectileRotation>();
    }
    private void OnEnable()
    {
        // Reset because the same object can be enabled again; clearing the trail stops a streak
        // from its last position.
        tr.Clear();
        trigger.enabled = false;
        endAnim.enabled = false;
        moveAnim.enabled = true;
        touchedGround = false;
        projectileRotation.enabled = true;
        stopped = false;
        StartCoroutine(TimerDeathAnim());
        StartCoroutine(EnableTrigger());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        tr.Clear();
    }
    private void Movement()
    {
        if (!PhotonNetwork.IsConnected || PhotonNetwork.IsMasterClient)
        {
            Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);
            // Speed is horSpeed plus the bonus, signed toward the target, e.g. 2 + 0.5 gives -2.5
            // when the target is to the left.
            float dir = colCon.targetTransform.position.x < transform.position.x ? -(horSpeed + colCon.crabSpeedMod) : (horSpeed + colCon.crabSpeedMod);
            // When the body's up does not point above the horizon, local x is flipped so it still
            // heads toward the target in world space.
            dir = localVelocity.x = Vector2.Dot(transform.up, Vector2.up) > 0 ? dir : -dir;
            // A constant local downward speed of 1 keeps it pressed onto the surface it walks on.
            localVelocity.y = -1;
            rb.velocity = transform.TransformDirection(localVelocity);
        }
    }
    
    private bool DoubleRaycastDown(MovementRayProperties movementRay, out RaycastHit2D leftHit, out RaycastHit2D rightHit)
    {
        Vector2 rayLeftPosition = (Vector2)(transform.position + movementRay.originOffsetY * transform.up + movementRay.distanceFromCenter * transform.right);
        Vector2 rayRightPosition = (Vector2)(transform.position + movementRay.originOffsetY * transform.up - movementRay.distanceFromCenter * transform.right);
        leftHit = Physics2D.Raycast(rayLeftPosition, (Vector2)(-transform.up), movementRay.rayLength, defaultTerrainLayerMask);
        rightHit = Physics2D.Raycast(rayRightPosition, (Vector2)(-transform.up), movementRay.rayLength, defaultTerrainLayerMask);
        // While moving against transform.right a LeftRay hit replaces leftHit, otherwise a
        // RightRay hit replaces rightHit, so a wall ahead adds its normal to the tilt.
        if (rb.velocity.sqrMagnitude > 0)
        {
            if (Vector2.Dot(rb.velocity.normalized, (Vector2)transform.right.normalized) < 0)
            {
                if (LeftRay())
                {
                    leftHit = LeftRay();
                }
            }
            else
            {
                if (RightRay())
                {
                    rightHit = RightRay();
                }
            }
        }
        // RaycastHit2D converts to true only when it hit a collider, so both sides must find
        // terrain.
        return leftHit && rightHit;
    }
    private RaycastHit2D RightRay()
    {
        return Physics2D.Raycast((Vector2)(transform.position + horizontalRayProperties.originOffsetY * transform.up+ transform.right*horizontalRayProperties.distanceFromCenter), (Vector2)transform.right, horizontalRayProperties.rayLength, defaultTerrainLayerMask);
    }
    private RaycastHit2D LeftRay()
    {
        return Physics2D.Raycast((Vector2)(transform.position + horizontalRayProperties.originOffsetY * transform.up - transform.right * horizontalRayProperties.distanceFromCenter), (Vector2)(-transform.right), horizontalRayProperties.rayLength, defaultTerrainLayerMask);
    }
    private void PositionOnTerrain(RaycastHit2D leftHitInfo, RaycastHit2D rightHitInfo, float maxRotationDegrees)
    {
        // Example: flat ground (0,1) and a wall (1,0) average to (0.5,0.5), a 45 degree tilt
        // reached at most maxRotationDegrees per call.
        Vector3 interpolatedNormal = (Vector3)((leftHitInfo.normal + rightHitInfo.normal) / 2f);
        Quaternion newRotation = Quaternion.FromToRotation(Vector3.up, interpolatedNormal);
        Quaternion newRotationUsingMaxDegreedDelta = Quaternion.RotateTowards(transform.rotation, newRotation, maxRotationDegrees);
        rb.MoveRotation(newRotationUsingMaxDegreedDelta.eulerAngles.z);
        // Once stopped by the end animation it keeps aligning to the ground but no longer sets
        // velocity.
        if (!stopped)
        {
            Movement();
        }
        
    }
    private void FixedUpdate()
    {
        if (DoubleRaycastDown(downRayProperties, out RaycastHit2D leftHitResult, out RaycastHit2D rightHitResult))
        {
            // The turn cap grows with speed, e.g. horSpeed 2 and no bonus allow 6 degrees per
            // step.
            PositionOnTerrain(leftHitResult, rightHitResult, (horSpeed + colCon.crabSpeedMod)*3f);
            if (projectileRotation.enabled)
                DisableRotation();
        }
        // In-flight rotation switches off on the first ground or wall contact; only OnEnable turns
        // it back on.
        if (projectileRotation.enabled)
        {
            if (RightRay() || LeftRay())
            {
                DisableRotation();
            }
        }
    }
    private void DisableRotation()
    {
        projectileRotation.enabled = false;
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only offline play or the master client decides detonation.
        if (PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient)
        {
            return;
        }

        LayerMask bodyMask = GlobalController.instance.gameSettings.layerMask.bodyLayerMask;
        if (bodyMask == (bodyMask | (1 << other.gameObject.layer)))
        {
            if (PhotonNetwork.IsConnected)
            {
                photonView.RPC("ShowDeathAndExplode", RpcTarget.All);
            }
            else
            {
                ShowDeathAndExplode();
            }
        }
    }

    void DeathAnim()
    {
        stopped = true;
        endAnim.enabled = true;
        moveAnim.enabled = false;
    }
    IEnumerator TimerDeathAnim()
    {
        // The end animation starts 0.35 s before the explosion time, e.g. 3 + 0 - 0.35 = 2.65 s
        // after enabling.
        yield return new WaitForSeconds(colCon.timeToExplosion + colCon.lifeTimeMod - 0.35f);
        DeathAnim();
    }
    [PunRPC]
    void ShowDeathAndExplode()
    {
        // Guards an RPC arriving on an inactive object, where a coroutine cannot be started.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(_ShowDeathAndExplode());
        }
    }
    IEnumerator _ShowDeathAndExplode()
    {
        DeathAnim();
        yield return new WaitForSeconds(0.4f);
        // Explodes after 0.4 s unless the explosion collider is already enabled.
        if (!colCon.explosionCol.enabled)
        {
            colCon.ExplosionWithEffect();
        }
    }
    IEnumerator EnableTrigger()
    {
        // The trigger waits for the same start delay as colCon's damage.
        yield return new WaitForSeconds(colCon.startDamageDelay);
        trigger.enabled = true;
    }
    private void OnDrawGizmos()
    {
        MovementRayProperties movementRay = downRayProperties;
        Vector2 rayLeftPosition = (Vector2)(transform.position + movementRay.originOffsetY * transform.up + movementRay.distanceFromCenter * transform.right);
        Vector2 rayRightPosition = (Vector2)(transform.position + movementRay.originOffsetY * transform.up - movementRay.distanceFromCenter * transform.right);
        Gizmos.DrawRay(rayLeftPosition, -transform.up * movementRay.rayLength);
        Gizmos.DrawRay(rayRightPosition, -transform.up * movementRay.rayLength);
        Gizmos.DrawRay(transform.position + horizontalRayProperties.originOffsetY * transform.up + (transform.right * horizontalRayProperties.distanceFromCenter), transform.right * horizontalRayProperties.rayLength);
        Gizmos.DrawRay(transform.position + horizontalRayProperties.originOffsetY * transform.up - (transform.right * horizontalRayProperties.distanceFromCenter), -transform.right * horizontalRayProperties.rayLength);
    }
}
