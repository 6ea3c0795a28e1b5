/*
 * Drives a physics-ragdoll enemy bot: it keeps the body upright and at a hover height over
 * walkable ground, walks it along grid paths, jumps, and fires or punches at its combat target.
 * Each Update picks the balance forces, and each FixedUpdate runs the ground probe, upright
 * torque, braking, get-up and speed clamp. Path requests go through PathFindCommand; the found
 * path is walked by the FollowPath coroutine, which also issues a FireCommand or MeleeCommand
 * every physics step. EventManager pickup events clear the commander's remembered item when this
 * bot takes it and stop its search when a player takes it. Death stops all coroutines and, after a
 * short delay, breaks a random set of joints based on the last damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ArtificialIntelligence.Commands;
using ArtificialIntelligence.Delegates;
using ArtificialIntelligence.Events;
using ArtificialIntelligence.Path;
using ArtificialIntelligence.Raycasting;
using ArtificialIntelligence.Sight;
using ArtificialIntelligence.Targeting;
using Person.Helpers;
using Ragdoll;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Interfaces;
using Ragdoll.Settings;
using Ragdoll.Targets;
using UnityChan;
using UnityEngine;

namespace ArtificialIntelligence
{
    /// <summary>
    /// The bot extends Health, so alive, health, bodyRB and deathEffect are used here without being
    /// declared. The balance, movement and animation interfaces are all implemented against the
    /// serialized property blocks below.
    /// </summary>
    [RequireComponent(typeof(Target))]
    [RequireComponent(typeof(RaycastObjects))]
    [RequireComponent(typeof(FieldOfView))]
    [RequireComponent(typeof(GunPosition))]
    [RequireComponent(typeof(ChildCollision))]
    [RequireComponent(typeof(TargetingSystem))]
    [RequireComponent(typeof(MainCommander))]
    [RequireComponent(typeof(MeleeCon))]
    [RequireComponent(typeof(BoostCounter))]
    internal class Bot : Health, IAnimation, IBalance, IMove, Itrampoline
    {
        /// <summary>
        /// Filled from all child colliders in Awake by SetBodyColliders.
        /// </summary>
        private List<Collider2D> bodyCol = new List<Collider2D>();
        [SerializeField] internal LegsAnimation legs;
        [SerializeField] internal IAnimationProperties iAnimation;
        [SerializeField] internal IBalanceProperties iBalance;
        [SerializeField] private IMoveProperties iMove;
        [SerializeField] internal GunPosition gunPos;
        /// <summary>
        /// Transform of the chest rigidbody, cached in Awake and read by MidAirRotationControl for
        /// the tip-over test.
        /// </summary>
        private Transform chestT;
        private Coroutine jumpCo;
        private ChildCollision[] childCol;
        /// <summary>
        /// groundHeight, diff, dist and pullM are scratch values that only GetHeight writes and
        /// reads, kept as fields between steps.
        /// </summary>
        protected float groundHeight;
        private float diff;
        private float dist;
        private float pullM;
        private RaycastHit2D groundHit;
        /// <summary>
        /// True while the bot faces left; every flip method sets it before FlipTransforms and
        /// FlipLegs read it.
        /// </summary>
        internal bool flip;
        private bool touchGround;
        private bool isPositiveMovement;
        private bool isJumping;
        private bool isWalking;
        /// <summary>
        /// Cleared for the trampoline cooldown by TrampTimer, so a trampoline can ask CanTramp
        /// before launching the bot again.
        /// </summary>
        private bool canTramp = true;
        private HingeJoint2D[] joints;
        [SerializeField] internal TargetingSystem targeting;
        [SerializeField] internal MainCommander commander;
        [SerializeField] internal FieldOfView sight;
        [SerializeField] internal RaycastObjects raycastObjects;
        [SerializeField] internal BoostCounter boostCounter;
        /// <summary>
        /// Largest random jitter added to each axis of the aim direction, in normalized-direction
        /// units.
        /// </summary>
        [SerializeField] [Range(0.0f,1.0f)] internal float targetShootingOffset;
        /// <summary>
        /// Also used by JumpTimer as the 0.2 s window during which a jump keeps isJumping set.
        /// </summary>
        private const float minPathUpdateTime = .2f;
        private const float pathUpdateMoveThreshold = .5f;
        private APath path;
        internal ArtificialIntelligence.Path.Grid grid;
        private bool followingPath;
        private bool enableStop = true;
        internal GunController botGun;
        internal bool isGravityBoost;
        internal bool isDjetBoost;
        private Vector3 startingScale;
        private float stopTimer;
        /// <summary>
        /// Per-body gravity scales keyed by rigidbody name, saved in Start so DjetPackEnd can
        /// restore them after the jetpack zeroes gravity.
        /// </summary>
        private Dictionary<string, float> gravityHash = new Dictionary<string, float>();
        [SerializeField] private BotDebug botDebug;
        /// <summary>
        /// True from the start of DoodleJump until 0.15 s after the bot is launched from the
        /// destination.
        /// </summary>
        internal bool isTeleporting;
        /// <summary>
        /// Handle of the running FollowPath coroutine, kept so a newly found path can stop the old
        /// walker before starting a new one.
        /// </summary>
        private Coroutine FollowPathRoutine;
        internal OnPathFindFailure onPathFindFailureEvent;
        /// <summary>
        /// fireRoutine and meleeRoutine are non-null while an aim coroutine runs, so a second
        /// command callback in that time is ignored.
        /// </summary>
        private Coroutine fireRoutine;
        private Coroutine meleeRoutine;

        /// <summary>
        /// JointAngleLimits2D is a struct, so a fresh value is built and assigned to each joint.
        /// Changing the min or max on a copy would not reach the joint.
        /// </summary>
        public void ChangeJointLimit(HingeJoint2D[] array, float min, float max)
        {
            if (!alive)
            {
                return;
            }
            for (int i = 0; i < array.Length; i++)
            {
                array[i].limits = new JointAngleLimits2D
                {
                    min = min,
                    max = max
                };
            }
        }

        public void FlipLegs()
        {
            if (!alive)
            {
                return;
            }
            legs.FlipLegs(flip);
        }

        /// <summary>
        /// Called from Awake to put the bot in its right-facing pose. Elbow limits are left alone
        /// when holding a gun, because LimitsSwitcher manages the elbows then.
        /// </summary>
        public void InitializeAnimation()
        {
            if (!alive)
            {
                return;
            }
            flip = false;
            if (!gunPos.hasGun)
            {
                ChangeJointLimit(iAnimation.elbowJoints, iAnimation.elbowNormalMin, iAnimation.elbownNormalMax);
            }
            ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeNormalMin, iAnimation.kneeNormalMax);
            foreach (var spriteRenderer in iAnimation.spritesToFlip)
            {
                spriteRenderer.flipX = flip;
            }
            if (flip)
            {
                FlipTransforms();
            }
            FlipLegs();
        }

        /// <summary>
        /// Sets the x scale to exactly -1 or 1 rather than multiplying it, so repeated calls in one
        /// direction give the same result. Spring stiffness is negated on every call, though, so
        /// this must only run on a real change of facing, which WalkAnimationHandler ensures by
        /// comparing against the current sprite flip.
        /// </summary>
        private void FlipTransforms()
        {
            foreach (var transform in iAnimation.transformToFlip)
            {
                var localScale = transform.localScale;
                if (flip)
                {
                    localScale.x = -1f;
                }
                else
                {
                    localScale.x = 1f;
                }
                transform.localScale = localScale;
            }
            // The spring managers are optional; without them only the transforms flip.
            if (iAnimation.springManager == null)
            {
                return;
            }
            foreach (var manager in iAnimation.springManager)
            {
                manager.stiffnessForce *= -1;
                manager.UpdateStiffnessForce();
            }
        }

        /// <summary>
        /// A two-handed gun frees the elbows so both hands can hold it. With no gun, the limits are
        /// turned back on. A one-handed gun leaves the elbows as they are. The first elbow joint
        /// stands in for the whole set, so all of them must share one useLimits state.
        /// </summary>
        public void LimitsSwitcher()
        {
            if (!alive)
            {
                return;
            }
            if (gunPos.hasGun && iAnimation.elbowJoints[0].useLimits && gunPos.twoHands)
            {
                foreach (var hingeJoint2D in iAnimation.elbowJoints)
                {
                    hingeJoint2D.useLimits = false;
                }
            }
            else
            {
                if (gunPos.hasGun || iAnimation.elbowJoints[0].useLimits)
                {
                    return;
                }
                foreach (var hingeJoint2D in iAnimation.elbowJoints)
                {
                    hingeJoint2D.useLimits = true;
                }
            }
        }

        public void MoveLegs()
        {
            if (!alive)
            {
                return;
            }
            legs.MoveLegs();
        }

        /// <summary>
        /// Mirror of MoveToTheRight using the flip-side elbow and knee limits. Both run only when
        /// the facing actually changes.
        /// </summary>
        public void MoveToTheLeft()
        {
            if (!alive)
            {
                return;
            }
            flip = true;
            if (!gunPos.hasGun)
            {
                ChangeJointLimit(iAnimation.elbowJoints, iAnimation.elbowFlipMin, iAnimation.elbowFlipMax);
            }
            ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeFlipMin, iAnimation.kneeFlipMax);
            foreach (var spriteRenderer in iAnimation.spritesToFlip)
            {
                spriteRenderer.flipX = flip;
            }
            FlipTransforms();
            FlipLegs();
        }

        public void MoveToTheRight()
        {
            if (!alive)
            {
                return;
            }
            flip = false;
            if (!gunPos.hasGun)
            {
                ChangeJointLimit(iAnimation.elbowJoints, iAnimation.elbowNormalMin, iAnimation.elbownNormalMax);
            }
            ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeNormalMin, iAnimation.kneeNormalMax);
            foreach (var spriteRenderer in iAnimation.spritesToFlip)
            {
                spriteRenderer.flipX = flip;
            }
            FlipTransforms();
            FlipLegs();
        }

        /// <summary>
        /// A zero x direction counts as leftward movement. isWalking is set true here and is only
        /// cleared when FollowPath ends. While it stays true, CharacterStop does no braking.
        /// </summary>
        private void WalkAnimationHandler(Vector2 dir)
        {
            if (!alive)
            {
                return;
            }
            if (dir.x > 0f)
            {
                isPositiveMovement = true;
                isWalking = true;
            }
            else if (dir.x <= 0f)
            {
                isPositiveMovement = false;
                isWalking = true;
            }
            // Legs only step while the ground probe hits, so the legs do not animate in the air.
            if (isWalking && iBalance.isGroundHit)
            {
                MoveLegs();
            }
            // The flip methods run only when the first sprite's flipX disagrees with the new
            // direction, which keeps FlipTransforms from negating spring stiffness twice.
            if (isPositiveMovement && iAnimation.spritesToFlip[0].flipX)
            {
                MoveToTheRight();
            }
            else if (!isPositiveMovement && !iAnimation.spritesToFlip[0].flipX)
            {
                MoveToTheLeft();
            }
            LimitsSwitcher();
        }

        /// <summary>
        /// Casts down from the root for desiredHeight units, so ground farther than that counts as
        /// airborne. When height holding is on, it pushes the chest toward groundHeight +
        /// desiredHeight, using a position predicted leadTime seconds ahead from the current
        /// vertical speed.
        /// </summary>
        public void GetHeight()
        {
            if (!alive)
            {
                return;
            }
            // Jetpacks, gravity packs and death turn checkGround off; isGroundHit is then forced
            // false so the stepping and braking that depend on it stop.
            if (!iBalance.checkGround)
            {
                iBalance.isGroundHit = false;
                return;
            }
            groundHit = Physics2D.Raycast(transform.position, Vector2.down, iBalance.desiredHeight, GlobalController.instance.gameSettings.layerMask.walkableLayer);
            iBalance.isGroundHit = groundHit;
            if (!iBalance.maintainHeight || !groundHit)
            {
                return;
            }
            groundHeight = groundHit.point.y;
            // Example: ground at y 0, desiredHeight 4, root at y 3.8, falling at 1 unit/s with
            // leadTime 0.12 predicts 3.68, so diff is 0.32 and the push is upward.
            diff = groundHeight + iBalance.desiredHeight - (transform.position.y + iBalance.chestRb.velocity.y * iBalance.leadTime);
            dist = Mathf.Abs(diff);
            // The pull grows linearly to full strength at 0.3 units of error. Here 0.32 / 0.3
            // clamps to 1, so the impulse is pullUpForce × deltaTime, or 600 × 0.02 = 12 with the
            // defaults and a 0.02 s step.
            pullM = Mathf.Clamp01(dist / 0.3f);
            iBalance.chestRb.AddForce(new Vector3(0, Mathf.Sign(diff) * iBalance.pullUpForce * pullM * Time.deltaTime, 0), ForceMode2D.Impulse);
        }

        public void KeepUpRight()
        {
            if (!alive)
            {
                return;
            }
            if (iBalance.keepUpRight)
            {
                // An upward force above the root and an equal downward force below it form a
                // couple that rotates the chest back toward upright. Only additionalUpwardForce is
                // left over as a net lift.
                iBalance.chestRb.AddForceAtPosition(new Vector3(0.0f, iBalance.uprightForce + iBalance.additionalUpwardForce, 0.0f), transform.TransformPoint(new Vector3(0.0f, iBalance.uprightOffset, 0.0f)), ForceMode2D.Force);
                iBalance.chestRb.AddForceAtPosition(new Vector3(0.0f, -iBalance.uprightForce, 0.0f), transform.TransformPoint(new Vector3(0.0f, -iBalance.uprightOffset, 0.0f)), ForceMode2D.Force);
            }
            if (iBalance.dampenAngularForce > 0f)
            {
                // Scales angular velocity down each step; if deltaTime * dampenAngularForce
                // exceeds 1 the factor stops at 0 and the spin stops.
                iBalance.chestRb.angularVelocity *= Mathf.Clamp01(1-(Time.deltaTime * iBalance.dampenAngularForce));
            }
        }

        /// <summary>
        /// keepUpRight follows maintainHeight before the alive check, so after death (both false)
        /// the upright couple stays off. Rising without ground uses weak uprightness and loose leg
        /// springs; otherwise the stiffer downward values apply.
        /// </summary>
        public void MidAirBalance()
        {
            iBalance.keepUpRight = iBalance.maintainHeight;
            if (!alive)
            {
                return;
            }
            if (iBalance.chestRb.velocity.y > 0f && !iBalance.isGroundHit)
            {
                iBalance.uprightForce = iBalance.midAirUpRightForce;
                foreach (var springJoint2D in iMove.legsSJ)
                {
                    springJoint2D.frequency = iBalance.midAirSpringFreq;
                }
            }
            else
            {
                iBalance.uprightForce = iBalance.downUpRightForce;
                foreach (var springJoint2D in iMove.legsSJ)
                {
                    springJoint2D.frequency = iBalance.downSpringFreq;
                }
            }
            // Ground contact overrides both branches with the much larger standing force, 500 by
            // default against 20 or 40.
            if (iBalance.isGroundHit)
            {
                iBalance.uprightForce = iBalance.standUpRightForce;
            }
        }

        public void MidAirRotationControl()
        {
            if (!alive)
            {
                return;
            }
            // While jumping with height holding on, the bot gives up height holding once the chest
            // tips too far. Quaternion z is sin(angle/2) for a pure z rotation, so the ±0.5 bound
            // means about 60 degrees either way. CharacterGetUp turns height holding back on once
            // a child touches walkable ground.
            if (iBalance.maintainHeight)
            {
                if (!isJumping)
                {
                    return;
                }
                if (chestT.rotation.z < -0.5f || chestT.rotation.z > 0.5f)
                {
                    iBalance.maintainHeight = false;
                }
            }
        }

        public void CharacterGetUp()
        {
            if (!alive)
            {
                return;
            }
            if (iBalance.maintainHeight)
            {
                return;
            }
            if (!touchGround)
            {
                return;
            }
            iBalance.maintainHeight = true;
        }

        /// <summary>
        /// Brakes the chest by a fixed stopVel each physics step toward zero horizontal speed. It
        /// works only on the ground, when not walking, and when AfterPunch has not paused braking.
        /// </summary>
        public void CharacterStop()
        {
            if (!alive)
            {
                return;
            }
            if (!enableStop || !iBalance.isGroundHit || isWalking || iBalance.chestRb.velocity.x == 0f)
            {
                return;
            }
            if (iBalance.chestRb.velocity.x > 0f)
            {
                iBalance.chestRb.velocity -= new Vector2(iMove.stopVel, 0f);
                return;
            }
            iBalance.chestRb.velocity += new Vector2(iMove.stopVel, 0f);
        }

        /// <summary>
        /// Counts up while braking is paused and turns it back on after the game's charStopTimer
        /// seconds.
        /// </summary>
        private void CharacterStopTimer()
        {
            if (enableStop)
            {
                return;
            }
            stopTimer += Time.deltaTime;
            if (stopTimer > GlobalController.instance.gameSettings.charStopTimer)
            {
                enableStop = true;
                stopTimer = 0f;
            }
        }

        /// <summary>
        /// Pauses braking so a punch's knockback can slide the body; CharacterStopTimer ends the
        /// pause.
        /// </summary>
        internal void AfterPunch()
        {
            stopTimer = 0f;
            enableStop = false;
        }

        public void SideMovement()
        {
        }

        public bool CanTramp()
        {
            return canTramp;
        }

        /// <summary>
        /// Marks the bot as airborne for the trampoline cooldown; TrampTimer clears isJumping when
        /// the cooldown ends.
        /// </summary>
        public void SetTrampoline()
        {
            isJumping = true;
            StartCoroutine(TrampTimer());
        }

        public Rigidbody2D ChestRB()
        {
            return iBalance.chestRb;
        }

        /// <summary>
        /// canTramp is reset to false on every frame of the cooldown loop and becomes true once the
        /// elapsed time reaches trampolineCooldown.
        /// </summary>
        private IEnumerator TrampTimer()
        {
            for (var sec = 0f; sec < GlobalController.instance.gameSettings.trampolineCooldown; sec += Time.deltaTime)
            {
                canTramp = false;
                yield return null;
            }
            canTramp = true;
            isJumping = false;
        }

        /// <summary>
        /// Teleport sequence. With all bodies kinematic, the chest is drawn toward the teleport
        /// collider's rigidbody in suckSteps equal moves. The body is then released, put to sleep
        /// and moved to the destination's x, keeping the chest's y. After that it is woken, the
        /// held gun is moved with it, and it is launched along vectorDirection.
        /// </summary>
        internal IEnumerator DoodleJump(BoxCollider2D teleportCollider, Transform destinationPoint, float forceAmount,
            Vector2 vectorDirection, float suckSteps)
        {
            if (!alive)
            {
                yield break;
            }
            isTeleporting = true;
            foreach (var rb in bodyRB)
            {
                rb.isKinematic = true;
            }
            if (vectorDirection.x > 0f)
            {
                // Example: with a distance of 6 and suckSteps 3, the step is 2, and the loop runs
                // for 0, 2 and 4, making three moves of 2 units each.
                var differences = teleportCollider.attachedRigidbody.position.x - iBalance.chestRb.position.x;
                var step = differences / suckSteps;
                for (var difference = 0f; difference < differences; difference += step)
                {
                    iBalance.chestRb.MovePosition(new Vector3(iBalance.chestRb.position.x + step,
                        iBalance.chestRb.position.y));
                    yield return Time.fixedDeltaTime;
                }
            }
            else
            {
                var differences = iBalance.chestRb.position.x - teleportCollider.attachedRigidbody.position.x;
                var step = differences / suckSteps;
                for (var difference = 0f; difference < differences; difference += step)
                {
                    iBalance.chestRb.MovePosition(new Vector3(iBalance.chestRb.position.x - step,
                        iBalance.chestRb.position.y));
                    yield return Time.fixedDeltaTime;
                }
            }
            foreach (var rb in bodyRB)
            {
                rb.isKinematic = false;
            }
            yield return Time.fixedDeltaTime;
            // Sleeping the bodies before moving the root means the physics velocities built up
            // during the pull are not carried through the jump.
            foreach (var rb in bodyRB)
            {
                rb.Sleep();
            }
            transform.position = new Vector2(destinationPoint.position.x, iBalance.chestRb.position.y);
            yield return Time.fixedDeltaTime;
            foreach (var rb in bodyRB)
            {
                rb.WakeUp();
            }
            // The gun has its own rigidbody, so it is moved to the bot's new position separately.
            if (gunPos.hasGun)
            {
                gunPos.gunRB.Sleep();
                gunPos.gunRB.transform.position = transform.position;
                gunPos.gunRB.WakeUp();
            }
            ChestRB().AddForce(vectorDirection * forceAmount);
            // Keeps isTeleporting true briefly so the launch can begin before other code sees the
            // bot as done teleporting.
            yield return new WaitForSeconds(0.15f);
            isTeleporting = false;
        }

        /// <summary>
        /// Must run after chestRb is assigned. childCol feeds CheckForPlatform each physics step.
        /// </summary>
        private void SetBodyColliders()
        {
            chestT = iBalance.chestRb.transform;
            bodyCol.AddRange(GetComponentsInChildren<Collider2D>());
            childCol = GetComponentsInChildren<ChildCollision>();
        }

        /// <summary>
        /// touchGround becomes true as soon as any child collision reports walkable contact, and
        /// that also ends the jump. With no child collisions the previous value is kept.
        /// </summary>
        private void CheckForPlatform()
        {
            foreach (var t in childCol)
            {
                if (!t.touchWalkable)
                {
                    touchGround = false;
                    continue;
                }
                touchGround = true;
                isJumping = false;
                break;
            }
        }

        /// <summary>
        /// Limits horizontal chest speed to ±maxVelX (10 by default) after all other forces of the
        /// step, including the path-walking force.
        /// </summary>
        private void ClampHorizontalVelocity()
        {
            var newClamp = Mathf.Clamp(iBalance.chestRb.velocity.x, -iMove.maxVelX, iMove.maxVelX);
            iBalance.chestRb.velocity = new Vector2(newClamp, iBalance.chestRb.velocity.y);
        }

        /// <summary>
        /// Editor-time wiring of the sibling components that RequireComponent guarantees.
        /// boostCounter is only looked up when it is unset.
        /// </summary>
        public override void OnValidate()
        {
            base.OnValidate();
            gunPos = GetComponent<GunPosition>();
            targeting = GetComponent<TargetingSystem>();
            commander = GetComponent<MainCommander>();
            sight = GetComponent<FieldOfView>();
            raycastObjects = GetComponent<RaycastObjects>();
            if (boostCounter == null)
            {
                boostCounter = gameObject.GetComponent<BoostCounter>();
            }
        }

        private void OnDrawGizmos()
        {
            if (botDebug.showPathGizmos && path != null)
                path.DrawWithGizmos();
        }

        /// <summary>
        /// Runs before Start. legs must be initialized before InitializeAnimation calls FlipLegs,
        /// and InitParticle needs deathEffect to be assigned.
        /// </summary>
        private void Awake()
        {
            legs.InitializeLegs();
            InitializeAnimation();
            SetBodyColliders();
            startingScale = transform.lossyScale;
            joints = GetComponentsInChildren<HingeJoint2D>();
            if (boostCounter == null)
            {
                boostCounter = GetComponent<BoostCounter>();
            }
            InitParticle();
        }

        /// <summary>
        /// HashGravityes uses Dictionary.Add, so two body rigidbodies with the same name would make
        /// Start throw. Start also hides the child Mark and finds the path grid before subscribing
        /// to pickup events.
        /// </summary>
        private void Start()
        {
            HashGravityes();
            startHealth = health;
            bot = this;
            GetComponentInChildren<Mark>().gameObject.SetActive(false);
            grid = FindObjectOfType<ArtificialIntelligence.Path.Grid>();
            Subscription();
        }

        /// <summary>
        /// Removes the static event handlers so a destroyed bot is not called by later pickups.
        /// </summary>
        private void OnDestroy()
        {
            Unsubscription();
        }

        private void Update()
        {
            // While unparented, the bot snaps back to the scale it had in Awake if something
            // changed its world scale.
            if (transform.parent == null && transform.lossyScale != startingScale)
            {
                transform.localScale = startingScale;
            }
            MidAirBalance();
            MidAirRotationControl();
        }

        /// <summary>
        /// Order matters. GetHeight sets isGroundHit, which CharacterStop reads. The stop timer
        /// runs before the brake, so braking resumes the same step the timer ends. CharacterGetUp
        /// reads the touchGround left by the previous step's CheckForPlatform, and the speed clamp
        /// comes last.
        /// </summary>
        private void FixedUpdate()
        {
            GetHeight();
            KeepUpRight();
            CharacterStopTimer();
            CharacterStop();
            CharacterGetUp();
            CheckForPlatform();
            ClampHorizontalVelocity();
        }

        private void Subscription()
        {
            EventManager.onTargetGetGunEvent += Gun;
            EventManager.onRaisedBoostEvent += Boost;
            EventManager.onRaisedShieldEvent += Shield;
            EventManager.onRaisedFirstAidEvent += FirstAidKit;
        }

        private void Unsubscription()
        {
            EventManager.onTargetGetGunEvent -= Gun;
            EventManager.onRaisedBoostEvent -= Boost;
            EventManager.onRaisedShieldEvent -= Shield;
            EventManager.onRaisedFirstAidEvent -= FirstAidKit;
        }

        /// <summary>
        /// When this bot picks up a gun, a matching remembered gun is forgotten and the gun becomes
        /// botGun. When a player takes the exact gun the commander is searching for, the search is
        /// stopped, but only once the game is running or a custom setup is active.
        /// </summary>
        private void Gun(GunController gun, Target target)
        {
            if (target == null || gun == null)
            {
                return;
            }
            if (target.type == TargetType.Bot && target.bot != null && target.bot == this)
            {
                if (commander.hashedGun == gun)
                {
                    commander.hashedGun = null;
                }
                botGun = gun;
            }
            if (target.type != TargetType.Player || target.player == null || commander.commandType != Command.GunSearch ||
                commander.hashedGun == null || commander.hashedGun != gun)
            {
                return;
            }
            if (commander.useCustomSetup || commander.useCustomSecondSetup || StaticSettings.IsGameStarted)
            {
                commander.WeaponGopStop(target);
            }
        }

        /// <summary>
        /// Same pattern as Gun for boosts: this bot's pickup clears the remembered boost, and a
        /// player's pickup of the sought boost ends the BoostSearch command.
        /// </summary>
        private void Boost(Boost boost, Target target)
        {
            if (boost == null || target == null)
            {
                return;
            }
            if (target.type == TargetType.Bot && target.bot != null && target.bot == this &&
                commander.hashedBoost == boost)
            {
                commander.hashedBoost = null;
            }
            if (target.type != TargetType.Player || target.player == null ||
                commander.commandType != Command.BoostSearch ||
                commander.hashedBoost == null || commander.hashedBoost != boost)
            {
                return;
            }
            if (commander.useCustomSetup || commander.useCustomSecondSetup || StaticSettings.IsGameStarted)
            {
                commander.BoostGopStop();
            }
        }

        /// <summary>
        /// Shield pickups follow the same rules, against hashedShield and the ShieldSearch command.
        /// </summary>
        private void Shield(Shield shield, Target target)
        {
            if (shield == null || target == null)
            {
                return;
            }
            if (target.type == TargetType.Bot && target.bot != null && target.bot == this &&
                commander.hashedShield == shield)
            {
                commander.hashedShield = null;
            }
            if (target.type != TargetType.Player || target.player == null ||
                commander.commandType != Command.ShieldSearch || commander.hashedShield == null ||
                commander.hashedShield != shield)
            {
                return;
            }
            if (commander.useCustomSetup || commander.useCustomSecondSetup || StaticSettings.IsGameStarted)
            {
                commander.ShieldGopStop();
            }
        }

        /// <summary>
        /// First-aid pickups follow the same rules, against hashedFirstAidKit and the
        /// FirstAidKitSearch command.
        /// </summary>
        private void FirstAidKit(FirstAid firstAid, Target target)
        {
            if (firstAid == null || target == null)
            {
                return;
            }
            if (target.type == TargetType.Bot && target.bot != null && target.bot == this &&
                commander.hashedFirstAidKit == firstAid)
            {
                commander.hashedFirstAidKit = null;
            }
            if (target.type != TargetType.Player || target.player == null ||
                commander.commandType != Command.FirstAidKitSearch || commander.hashedFirstAidKit == null ||
                commander.hashedFirstAidKit != firstAid)
            {
                return;
            }
            if (commander.useCustomSetup || commander.useCustomSecondSetup || StaticSettings.IsGameStarted)
            {
                commander.FirstAidKitGopStop();
            }
        }

        /// <summary>
        /// The damage sound is skipped while the thorns sound plays. At zero health or less, the
        /// first contact point and normal of the collision shape the death push; without a
        /// collision, Death receives zero vectors.
        /// </summary>
        public override void TakeDamage(float damageTaken, Collision2D col, float deathForce)
        {
            base.TakeDamage(damageTaken, col, deathForce);
            if (!AudioManager.instance.isThornsPlaying)
            {
                AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.damageAudio);
            }
            if (GetHealth() > 0f)
            {
                return;
            }
            if (col != null)
            {
                Death(col.GetContact(0).point, col.GetContact(0).normal, deathForce);
                return;
            }
            Death(Vector2.zero, Vector2.zero, deathForce);
        }

        /// <summary>
        /// The alive flag makes death run once. All coroutines stop, balancing is turned off so the
        /// body goes limp, and the gun is dropped.
        /// </summary>
        private void Death(Vector2 point, Vector2 normal, float deathForce)
        {
            if (!alive)
            {
                return;
            }
            alive = false;
            StopAllCoroutines();
            DisableShields();
            if (deathEffect != null)
            {
                deathEffect.GetComponent<ParticleSystem>().Play();
            }
            AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.deathAudio);
            iBalance.checkGround = false;
            iBalance.maintainHeight = false;
            iBalance.keepUpRight = false;
            if (gunPos.hasGun)
            {
                gunPos.DropGun();
            }
            gunPos.enabled = false;
            // Zero vectors mean no collision, so the push follows the chest's current direction of
            // travel instead. A chest at rest gets no push, because its normalized velocity is
            // zero.
            if (point != Vector2.zero && normal != Vector2.zero)
            {
                iBalance.chestRb.AddForceAtPosition(-normal * deathForce, point, ForceMode2D.Impulse);
            }
            else
            {
                iBalance.chestRb.AddForce(iBalance.chestRb.velocity.normalized * deathForce, ForceMode2D.Impulse);
            }
            // The call is made by method name, so renaming Dissect would silently stop the joints
            // from breaking. The 0.1 s delay lets the death impulse act before the body comes
            // apart.
            Invoke("Dissect", 0.1f);
            GlobalController.instance.screenshot.TakeScreenshot();
        }

        /// <summary>
        /// Shuffles the joint array in place; Random.Range with ints never returns its upper bound,
        /// so each slot swaps with itself or a later one. The number of joints broken depends on
        /// the last damage: 15 damage breaks 4 joints, 10 or less breaks 2, and anything over 20,
        /// zero or negative breaks them all.
        /// </summary>
        private void Dissect()
        {
            for (var index = 0; index < joints.Length; index++)
            {
                var hingeJoint2D = joints[index];
                var random = UnityEngine.Random.Range(index, joints.Length);
                joints[index] = joints[random];
                joints[random] = hingeJoint2D;
            }
            if (GetLastDamage() > 0f && GetLastDamage() <= 10f)
            {
                BreakJoints(2);
            }
            else if (GetLastDamage() > 10f && GetLastDamage() <= 20f)
            {
                BreakJoints(4);
            }
            else
            {
                BreakJoints(joints.Length);
            }
        }

        /// <summary>
        /// Breaks the first amount joints of the shuffled array and always disables every leg
        /// spring, so the legs go loose even in a partial break.
        /// </summary>
        private void BreakJoints(int amount)
        {
            for (var index = 0; index < amount; index++)
            {
                joints[index].enabled = false;
            }
            foreach (var springJoint2D in iMove.legsSJ)
            {
                springJoint2D.enabled = false;
            }
        }

        /// <summary>
        /// A successful search replaces the path and restarts the walker. Otherwise the failure
        /// handler runs.
        /// </summary>
        private void OnPathFound(Vector3[] wayPoints, bool pathSuccessfull)
        {
            if (pathSuccessfull)
            {
                path = new APath(wayPoints, transform.position, 2f, 25f);
                if (FollowPathRoutine != null)
                {
                    StopCoroutine(FollowPathRoutine);
                }
                FollowPathRoutine = StartCoroutine(FollowPath());
                return;
            }
            FindPathFailure();
        }

        /// <summary>
        /// The command object gets this bot, the goal and both callbacks; results only come back
        /// through OnPathFound or FindPathFailure.
        /// </summary>
        internal void FindPathToPoint(Vector3 targetPosition)
        {
            if (!alive)
            {
                return;
            }
            new PathFindCommand(this, targetPosition, OnPathFound, FindPathFailure);
        }

        /// <summary>
        /// Listeners on onPathFindFailureEvent are told of the failure, for example so they can
        /// choose another goal.
        /// </summary>
        private void FindPathFailure()
        {
            if (botDebug.showDebugMessages)
            {
                MonoDebug.LogError("Path not found!", true);
            }
            if (onPathFindFailureEvent != null)
            {
                onPathFindFailureEvent();
            }
        }

        /// <summary>
        /// Runs once per physics step. It moves to the next look point when the bot crosses the
        /// current turn boundary and stops after crossing the finish line. Each step it also steers
        /// and issues a fire command when holding a gun, or a melee command otherwise.
        /// </summary>
        private IEnumerator FollowPath()
        {
            followingPath = true;
            var pathIndex = 0;
            while (true)
            {
                if (!followingPath || !alive)
                {
                    yield break;
                }
                var position = new Vector2(transform.position.x, transform.position.y);
                if (path.turnBoundaries[pathIndex].HasCrossedLine(position))
                {
                    if (pathIndex == path.finishLineIndex)
                    {
                        break;
                    }
                    if (!alive)
                    {
                        break;
                    }
                    ++pathIndex;
                }
                MoveToPoint(path.lookPoints, pathIndex);
                if (IsBotHasGun())
                {
                    CommandFire(gunPos);
                }
                else
                {
                    CommandMelee(gunPos);
                }
                yield return new WaitForFixedUpdate();
            }
            // Reached only on arriving. isWalking is cleared here so CharacterStop can brake the
            // bot again. Exits through yield break leave both flags as they were.
            followingPath = false;
            isWalking = false;
        }

        /// <summary>
        /// Movement waits until the game starts unless a custom setup is active; the check groups
        /// as !alive || (no setup and game not started).
        /// </summary>
        private void MoveToPoint(Vector3[] path, int pathIndex)
        {
            if (!alive || !commander.useCustomSetup && !commander.useCustomSecondSetup && !StaticSettings.IsGameStarted)
            {
                return;
            }
            var toPoint = path[pathIndex] - transform.position;
            var magnitude = toPoint.magnitude;
            var normalized = toPoint / magnitude;
            MovementSide(normalized, path[pathIndex]);
            if (!botDebug.showPathGizmos)
            {
                return;
            }
            Debug.DrawLine(transform.position, path[pathIndex], Color.blue);
        }

        /// <summary>
        /// Without a jetpack or gravity pack, the push is horizontal only, so the bot walks and
        /// leaves climbing to jumps.
        /// </summary>
        private void MovementSide(Vector2 direction, Vector2 point)
        {
            var moveDirection = direction;
            if (!isDjetBoost && !isGravityBoost)
            {
                moveDirection = new Vector2(direction.x, 0f);
            }
            iBalance.chestRb.AddForce(moveDirection*iMove.horSpeed);
            WalkAnimationHandler(moveDirection);
            var obstacleAhead = false;
            raycastObjects.Check(out obstacleAhead, moveDirection.x);
            // When not already jumping, the bot jumps if the path points upward by at least
            // y_directionCheck or an obstacle is ahead. Example with 0.5: a direction of (0.6,
            // 0.8) jumps, and (0.97, 0.24) jumps only when an obstacle is ahead. While jumping it
            // never starts another jump.
            if ((direction.y < iMove.y_directionCheck || isJumping) && (!obstacleAhead || isJumping))
            {
                return;
            }
            // A jetpack can already move vertically, so it never jumps.
            if (isDjetBoost)
            {
                return;
            }
            Jump(direction);
        }

        /// <summary>
        /// jumpCo guards against overlapping jumps; a second call while JumpTimer runs does
        /// nothing, including the sound.
        /// </summary>
        public void Jump(Vector2 direction)
        {
            if (jumpCo != null)
            {
                return;
            }
            AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.jumpAudio);
            jumpCo = StartCoroutine(JumpTimer(direction));
        }

        /// <summary>
        /// Sets the chest velocity directly rather than adding force, then keeps isJumping true for
        /// 0.2 s so MovementSide does not start another jump.
        /// </summary>
        public IEnumerator JumpTimer(Vector2 direction)
        {
            iBalance.chestRb.velocity = new Vector2(direction.x * iMove.horSpeed, iMove.jumpForce);
            for (var sec = 0f; sec < minPathUpdateTime; sec += Time.deltaTime)
            {
                isJumping = true;
                yield return new WaitForFixedUpdate();
            }
            jumpCo = null;
        }

        internal float HealthAmount()
        {
            return GetHealth();
        }

        internal bool IsBotJumping()
        {
            return isJumping;
        }

        internal bool IsPathFollow()
        {
            return followingPath;
        }

        internal bool IsBotHasGun()
        {
            return gunPos.hasGun;
        }

        private void HashGravityes()
        {
            foreach (var rb in bodyRB)
            {
                gravityHash.Add(rb.name, rb.gravityScale);
            }
        }

        /// <summary>
        /// Only turns off ground probing and allows vertical steering; gravity scales are left
        /// unchanged.
        /// </summary>
        internal void GravityPack()
        {
            isGravityBoost = true;
            iBalance.checkGround = false;
        }

        internal void GravityPackEnd()
        {
            isGravityBoost = false;
            iBalance.checkGround = true;
        }

        /// <summary>
        /// Removes gravity from every body and sets very strong angular damping. With 250 and a
        /// 0.02 s step, the KeepUpRight factor clamps to 0, so spin stops every step.
        /// </summary>
        internal void DjetPack()
        {
            if (!alive)
            {
                return;
            }
            iBalance.checkGround = false;
            isDjetBoost = true;
            isJumping = true;
            iBalance.dampenAngularForce = 250f;
            foreach (var rb in bodyRB)
            {
                rb.gravityScale = 0f;
            }
        }

        /// <summary>
        /// Restores each body's gravity by name from gravityHash. A body not saved there gets 0,
        /// because FirstOrDefault yields a default pair.
        /// </summary>
        internal void DjetPackEnd()
        {
            isJumping = false;
            isDjetBoost = false;
            iBalance.checkGround = true;
            iBalance.dampenAngularForce = 0f;
            foreach (var rb in bodyRB)
            {
                rb.gravityScale = gravityHash.FirstOrDefault(a => a.Key == rb.name).Value;
            }
        }

        /// <summary>
        /// The local callbacks ignore the arguments FireCommand passes and use
        /// commander.targetForCombat and gunPos as they are when called.
        /// </summary>
        private void CommandFire(GunPosition gunPosition)
        {
            if ((!commander.useCustomSetup && !commander.useCustomSecondSetup && !StaticSettings.IsGameStarted) ||
                !alive)
            {
                return;
            }
            void Callback(Target t, GunPosition gp) => FireCallback(commander.targetForCombat, gunPos);
            void FalseCallback() => FalseFireCallback();
            new FireCommand(this, commander.targetForCombat, Callback, FalseCallback);
        }

        private void FireCallback(Target t, GunPosition gp)
        {
            if (fireRoutine != null)
            {
                return;
            }
            fireRoutine = StartCoroutine(AimFireOffset(t, gp));
        }

        /// <summary>
        /// Waits the asset's aim time, or the gun's fire rate when the aim time is 0, then points
        /// the gun joystick at the target plus random jitter. After ten games the jitter range
        /// comes from the asset instead of the serialized value.
        /// </summary>
        private IEnumerator AimFireOffset(Target target, GunPosition gunPosition)
        {
            if (commander.assetManager.asset.aimRateInSeconds == 0f)
            {
                yield return new WaitForSeconds(botGun.asset.fireRate);
            }
            else
            {
                yield return new WaitForSeconds(commander.assetManager.asset.aimRateInSeconds);
            }
            if (!alive)
            {
                fireRoutine = null;
                yield break;
            }
            if (commander.MoreThenTenGames())
            {
                targetShootingOffset = commander.assetManager.asset.targetShootingOffset;
            }
            gunPosition.BotJoystick(sight.NormalizedDirection(target.transform) +
                                 new Vector2(UnityEngine.Random.Range(-targetShootingOffset, targetShootingOffset), UnityEngine.Random.Range(-targetShootingOffset, targetShootingOffset)));
            yield return new WaitForFixedUpdate();
            // Release depends on weapon type. A machine gun keeps the joystick held for continuous
            // fire. A laser waits until the gun can shoot again, then releases. Every other type
            // releases after one physics step.
            if (botGun.asset.weaponType == WeaponType.MachineGun)
            {
                yield return null;
            }
            else if (botGun.asset.weaponType == WeaponType.LaserGun)
            {
                yield return new WaitWhile(() => !botGun.canShoot);
                gunPosition.BotJoystick(Vector2.zero);
            }
            else
            {
                gunPosition.BotJoystick(Vector2.zero);
                yield return null;
            }
            fireRoutine = null;
        }

        /// <summary>
        /// Centers the joystick when FireCommand decides not to fire.
        /// </summary>
        private void FalseFireCallback()
        {
            gunPos.BotJoystick(Vector2.zero);
        }

        /// <summary>
        /// Also skipped when the asset does not allow melee; the callbacks read the current target
        /// and gunPos, as in CommandFire.
        /// </summary>
        private void CommandMelee(GunPosition gunPosition)
        {
            if ((!commander.useCustomSetup && !commander.useCustomSecondSetup && !StaticSettings.IsGameStarted) ||
                !alive || !commander.assetManager.asset.canAttackMelee)
            {
                return;
            }
            void Callback(Target t, GunPosition gp) => MeleeCallback(commander.targetForCombat, gunPos);
            void FalseCallback() => FalseMeleeCallback();
            new MeleeCommand(this, commander.targetForCombat, Callback, FalseCallback);
        }

        private void MeleeCallback(Target t, GunPosition gp)
        {
            if (meleeRoutine != null || !alive)
            {
                return;
            }
            meleeRoutine = StartCoroutine(AimMeleeOffset(t, gp));
        }

        /// <summary>
        /// Waits the punch rate, or one physics step when it is 0, then points the joystick at the
        /// target. Centering is left to FalseMeleeCallback.
        /// </summary>
        private IEnumerator AimMeleeOffset(Target target, GunPosition gunPosition)
        {
            if (commander.assetManager.asset.meleePunchRate == 0f)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return new WaitForSeconds(commander.assetManager.asset.meleePunchRate);
            }
            gunPosition.BotJoystick(sight.NormalizedDirection(target.transform));
            meleeRoutine = null;
        }

        private void FalseMeleeCallback()
        {
            gunPos.BotJoystick(Vector2.zero);
        }

        /// <summary>
        /// Sets a fixed grey start colour on any particle system on the bot and on every particle
        /// system under deathEffect.
        /// </summary>
        private void InitParticle()
        {
            if (GetComponent<ParticleSystem>())
            {
                GetComponent<ParticleSystem>().startColor = new Color(0.5754f, 0.5754f, 0.5754f, 1f);
            }
            foreach (var particleSystem in deathEffect.transform.GetComponentsInChildren<ParticleSystem>())
            {
                particleSystem.startColor = new Color(0.5754f, 0.5754f, 0.5754f, 1f);
            }
        }

        /// <summary>
        /// Serialized animation settings. The Normal limits apply when facing right and the Flip
        /// limits when facing left, for the elbows and the knees.
        /// </summary>
        [Serializable]
        internal class IAnimationProperties
        {
            [SerializeField] internal SpriteRenderer[] spritesToFlip;
            [SerializeField] internal Transform[] transformToFlip;
            [SerializeField] internal SpringManager[] springManager;
            [SerializeField] internal HingeJoint2D[] elbowJoints;
            [SerializeField] internal HingeJoint2D[] kneeJoints;
            [SerializeField] internal float elbowNormalMin = -150;
            [SerializeField] internal float elbownNormalMax;
            [SerializeField] internal float elbowFlipMin;
            [SerializeField] internal float elbowFlipMax = 150;
            [SerializeField] internal float kneeNormalMin;
            [SerializeField] internal float kneeNormalMax = 100;
            [SerializeField] internal float kneeFlipMin = -100;
            [SerializeField] internal float kneeFlipMax;
        }

        /// <summary>
        /// Serialized balance settings shared by the hover, upright and mid-air logic. isGroundHit
        /// is written every physics step by GetHeight, and checkGround is switched by the boosts
        /// and by death.
        /// </summary>
        [Serializable]
        internal class IBalanceProperties
        {
            [SerializeField] internal Rigidbody2D chestRb;
            [SerializeField] internal float desiredHeight = 4f;
            [SerializeField] internal float pullUpForce = 600f;
            [SerializeField] internal float leadTime = .12f;
            [SerializeField] internal bool maintainHeight = true;
            internal bool checkGround = true;
            [SerializeField] internal bool isGroundHit;
            [SerializeField] internal bool keepUpRight = true;
            [SerializeField] internal float uprightForce = 5f;
            [SerializeField] internal float uprightOffset = 2f;
            [SerializeField] internal float midAirUpRightForce = 20f;
            [SerializeField] internal float downUpRightForce = 40f;
            [SerializeField] internal float standUpRightForce = 500f;
            [SerializeField] internal float additionalUpwardForce;
            [SerializeField] internal float midAirSpringFreq = 1f;
            [SerializeField] internal float downSpringFreq = 5f;
            [SerializeField] internal float dampenAngularForce = 0f;//Dampen = Смягчать.
        }

        /// <summary>
        /// Serialized movement settings. legsSJ springs get their frequency from MidAirBalance and
        /// are disabled when joints break; y_directionCheck is the upward path component that
        /// triggers a jump.
        /// </summary>
        [Serializable]
        internal class IMoveProperties
        {
            [SerializeField] internal SpringJoint2D[] legsSJ;
            [SerializeField] internal float stopVel = .3f;
            [SerializeField] internal float sideJumpVel = 45f;
            [SerializeField] internal float horSpeed = 60f;
            [SerializeField] internal float maxVelX = 10f;
            [SerializeField] internal float jumpForce = 80f;
            [SerializeField] [Range(0.1f, 1)] internal float y_directionCheck = 0.5f;
        }

        /// <summary>
        /// Inspector switches for path gizmos, path debug lines and path-failure logging.
        /// </summary>
        [Serializable]
        private class BotDebug
        {
            [SerializeField] internal bool showPathGizmos;
            [SerializeField] internal bool showDebugMessages;
        }

        /// <summary>
        /// Signature of the handler stored in onPathFindFailureEvent, called with no arguments when
        /// a path search fails.
        /// </summary>
        internal delegate void OnPathFindFailure();
    }
}
