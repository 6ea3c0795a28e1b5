/*
 * Drives a networked 2D ragdoll player: Update reads input and sends facing changes, and
 * FixedUpdate applies the physics, both only for the Photon owner or when offline. Balance comes
 * from a downward raycast that pulls the chest toward a target height, plus a pair of opposite
 * forces on the chest that turn it upright; a steep mid-jump tilt switches both off until the
 * player moves while on the ground. Facing is kept in sync by RPCs that flip sprites, joint
 * limits, transform scales and spring stiffness signs together. Damage runs through the overridden
 * TakeDamage methods into Death, which makes the body go limp and later breaks a random set of
 * hinge joints. Jetpack and gravity boosts, trampolines and the teleport coroutine change
 * checkGround, gravity and the movement mode while they last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using Photon.Pun;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Interfaces;
using Ragdoll.Targets;
using UnityChan;
using UnityEngine;
using Utility;

namespace Person
{
    /// <summary>
    /// BoostCounter is required so that OnValidate and Awake can fetch it when the inspector field
    /// is left empty.
    /// </summary>
    [RequireComponent(typeof(BoostCounter))]
    class Player : Health, IAnimation, IBalance, IMove, Itrampoline
    {
        /// <summary>
        /// Set in MultiplayerSetup for the owned view when online, or in Awake for a non-bot player
        /// offline; the last player to assign it wins.
        /// </summary>
        public static GameObject LocalPlayerInstance;

        /// <summary>
        /// Set up by InitializeLegs in Start, then mirrored by FlipLegs and stepped by MoveLegs
        /// while walking on ground.
        /// </summary>
        [Header("Character Legs Animation")]
        [SerializeField] internal Helpers.LegsAnimation legs;

        //Inspector
        #region IAnimationProperties 
        [Header("Character Animation")]
        [SerializeField] internal IAnimationProperties iAnimation;

        /// <summary>
        /// Holds one min/max limit pair per facing for elbows and knees; the elbow pair is skipped
        /// while a gun is held.
        /// </summary>
        [Serializable] internal class IAnimationProperties
        {
            [SerializeField] internal SpriteRenderer[] spritesToFlip;
            [SerializeField] internal Transform[] transformToFlip;
            [SerializeField] internal SpringManager[] springManager;
            [SerializeField] internal HingeJoint2D[] elbowJoints;
            [SerializeField] internal HingeJoint2D[] kneeJoints;
            [SerializeField] internal float elbowNormalMin, elbownNormalMax;
            [SerializeField] internal float elbowFlipMin, elbowFlipMax;
            [SerializeField] internal float kneeNormalMin, kneeNormalMax;
            [SerializeField] internal float kneeFlipMin, kneeFlipMax;
        }
        #endregion

        #region IBalanceProperties
        [Header("Balance")]
        [SerializeField] internal IBalanceProperties iBalance;

        [Serializable] internal class IBalanceProperties
        {
            /// <summary>
            /// The chest body takes every balance, movement, jump, teleport and death force in this
            /// class.
            /// </summary>
            [SerializeField] internal Rigidbody2D chestRb;

            /// <summary>
            /// Written by GetHeight each physics step and forced false while checkGround is off, so
            /// ground-based logic treats boosts and death as airborne.
            /// </summary>
            [SerializeField] internal bool isGroundHit;

            [SerializeField] internal float dampenAngularForce;
            [SerializeField] internal float midAirUpRightForce;
            [SerializeField] internal float downUpRightForce;
            [SerializeField] internal float standUpRightForce;
            [SerializeField] internal float midAirSpringFreq;
            [SerializeField] internal float downSpringFreq;

            /// <summary>
            /// Used both as the raycast length and as the target gap, so ground farther below than
            /// this is not detected and gets no height correction.
            /// </summary>
            [SerializeField] internal float desiredHeight = 1;
            [SerializeField] internal float pullUpForce = 10;
            /// <summary>
            /// Seconds of current vertical speed added to the chest height, so the pull reacts to
            /// where the chest is heading and not only where it is.
            /// </summary>
            [SerializeField] internal float leadTime = 0.3f;
            //Boolean for the allowance of maintaining height
            [SerializeField] internal bool maintainHeight = true;
            /// <summary>
            /// Not serialized; cleared by Death and by both boosts, and turned back on when a boost
            /// ends.
            /// </summary>
            internal bool checkGround = true;
            [SerializeField] internal bool keepUpRight = true;
            /// <summary>
            /// MidAirBalance overwrites this every frame, so the inspector value only lasts until
            /// the first Update.
            /// </summary>
            [SerializeField] internal float uprightForce = 10;
            //Register how far above is the object from the center
            [SerializeField] internal float uprightOffset = 1.45f;
            /// <summary>
            /// Added only to the upper force in KeepUpRight, so it gives a net lift on top of the
            /// righting torque.
            /// </summary>
            [SerializeField] internal float additionalUpwardForce = 10;
        }
        #endregion

        #region IMoveProperties 
        [Header("Player")]
        [SerializeField] internal IMoveProperties iMove;

        [Serializable] internal class IMoveProperties
        {
            /// <summary>
            /// Passed into Jump on every physics step.
            /// </summary>
            internal Vector2 directionNull = Vector2.zero;
            [SerializeField] internal SpringJoint2D[] legsSJ;
            /// <summary>
            /// Per-step velocity change used both to brake in CharacterStop and to pull speed back
            /// in ClampHorizontalVelocity.
            /// </summary>
            [SerializeField] internal float stopVel;
            [SerializeField] internal float horSpeed;
            /// <summary>
            /// A soft limit: speed above it is reduced by stopVel per step, not cut off at once.
            /// </summary>
            [SerializeField] internal float maxVelX;
            [SerializeField] internal float jumpForce;
            [SerializeField] internal float sideJumpVel;
        }
        #endregion

        //Other Inspector Elements
        [Header("Other Settings")]
        [SerializeField] internal InputManager inputManager;

        #region Scripts
        /// <summary>
        /// Found in Start; SetCurrentPlayer does nothing if none exists in the scene.
        /// </summary>
        internal HealthDamageManager hm;
        #endregion

        #region Bool
        public GunPosition gunPos;
        /// <summary>
        /// False while TrampTimer runs its cooldown, so CanTramp reports the player as unavailable.
        /// </summary>
        private bool canTramp = true;

        private Transform chestT;
        [SerializeField] internal bool flip;
        /// <summary>
        /// enableStop is cleared by AfterPunch and set again by CharacterStopTimer; while it is
        /// false, CharacterStop does no braking.
        /// </summary>
        private bool touchGround, jumping, enableStop = true;
        /// <summary>
        /// jumpPressed is latched in Update and only cleared when Jump or SideCheckJump uses it, so
        /// a press survives frames with no physics step.
        /// </summary>
        internal bool leftPressed, rightPressed, jumpPressed;
        /// <summary>
        /// True while a child collider reports a side contact; it blocks the normal Jump.
        /// </summary>
        private bool touchSide;
        /// <summary>
        /// True for the whole DoodleJump coroutine, including the final 0.15 second wait.
        /// </summary>
        internal bool isTeleporting;
        #endregion

        #region Collision arrays
        private Collider2D[] bodyCol;
        private ChildCollision[] childCol;
        #endregion

        #region Coroutines
        /// <summary>
        /// Kept so that a new jump can stop the running JumpTimer before it starts another.
        /// </summary>
        Coroutine jumpCo;
        #endregion

        #region Math
        //Get the height in general
        protected float groundHeight;
        /// <summary>
        /// diff, dist and pullM hold the results of the last GetHeight step.
        /// </summary>
        private float diff;
        private float dist;
        private float pullM;
        private RaycastHit2D groundHit;
        #endregion

        #region Joints
        /// <summary>
        /// Shuffled in place by Dissect, so after a death the order no longer matches the
        /// hierarchy.
        /// </summary>
        private HingeJoint2D[] joints;
        [SerializeField] internal BoostCounter boostCounter;
        #endregion

        #region Boosts
        internal bool isGravityBoost;
        internal bool isDjetBoost;

        /// <summary>
        /// World scale taken in Start, restored by Update whenever the player has no parent.
        /// </summary>
        private Vector3 startScale;
        /// <summary>
        /// Seconds since the last AfterPunch, counted only while braking is off.
        /// </summary>
        private float stopTimer;
        /// <summary>
        /// Maps each body rigidbody name to its starting gravity scale so DjetPackEnd can restore
        /// it.
        /// </summary>
        Dictionary<string, float> gravityHash = new Dictionary<string, float>();
        #endregion

        //Method for changing limits on Joint2D
        public void ChangeJointLimit(HingeJoint2D[] array, float min, float max)
        {
            // An empty array leaves the joints untouched.
            foreach (HingeJoint2D joint in array)
            {
                // JointAngleLimits2D is a struct, so the limits must be copied, changed and
                // assigned back for the joint to see them.
                JointAngleLimits2D limit = joint.limits;
                limit.min = min;
                limit.max = max;
                joint.limits = limit;

                // Limits are turned on as a side effect, which also undoes an earlier
                // UseLimits(false) on these joints.
                if (!joint.useLimits)
                {
                    joint.useLimits = true;
                }
            }
        }

        //Method for character's feet flip
        public void FlipLegs()
        {
            legs.FlipLegs(flip);
        }

        //Method for starting character's point of view
        public void InitializeAnimation()
        {
            // With a gun held, the elbow limits are left to LimitsSwitcher so the arms can follow
            // the weapon.
            if (!gunPos.hasGun)
            {
                ChangeJointLimit(iAnimation.elbowJoints, flip ? iAnimation.elbowFlipMin : iAnimation.elbowNormalMin, flip ? iAnimation.elbowFlipMax : iAnimation.elbownNormalMax);
            }

            if (!flip)
            {
                ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeNormalMin, iAnimation.kneeNormalMax);
            }
            else
            {
                ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeFlipMin, iAnimation.kneeFlipMax);
            }

            foreach (SpriteRenderer sprite in iAnimation.spritesToFlip)
            {
                sprite.flipX = flip;
            }

            // FlipTransforms negates the spring stiffness on each call, so it runs only when
            // starting flipped; an unflipped start keeps the stiffness signs as authored.
            if (flip)
            {
                FlipTransforms();
            }

            FlipLegs();
        }

        public void LimitsSwitcher()
        {
            // Dead players keep whatever elbow limit state they had at death.
            if (!alive)
            {
                return;
            }

            // The first elbow joint stands for all of them, so the RPC is sent only when the state
            // actually needs to change: off for a two-handed gun, on again once no gun is held.
            if (gunPos.hasGun && iAnimation.elbowJoints[0].useLimits && gunPos.twoHands)
            {
                if (!PhotonNetwork.IsConnected)
                {
                    UseLimits(false);
                }
                else
                {
                    // RpcTarget.All runs the change on the sender too, so each client applies the
                    // same limit state.
                    photonView.RPC("UseLimits", RpcTarget.All, false);
                }
            }
            else if (!gunPos.hasGun && !iAnimation.elbowJoints[0].useLimits)
            {
                if (!PhotonNetwork.IsConnected)
                {
                    UseLimits(true);
                }
                else
                {
                    photonView.RPC("UseLimits", RpcTarget.All, true);
                }
            }
        }

        [PunRPC]
        private void UseLimits(bool b)
        {
            // Only joints whose state differs are changed.
            foreach (HingeJoint2D item in iAnimation.elbowJoints)
            {
                if (item.useLimits != b)
                {
                    item.useLimits = b;
                }
            }
        }

        public void MoveLegs()
        {
            legs.MoveLegs();
        }

        [PunRPC]
        public void MoveToTheLeft()
        {
            // Sets the flag first, because FlipTransforms and FlipLegs read flip to decide the new
            // direction.
            flip = true;
            if (!gunPos.hasGun)
            {
                ChangeJointLimit(iAnimation.elbowJoints, iAnimation.elbowFlipMin, iAnimation.elbowFlipMax);
            }
            ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeFlipMin, iAnimation.kneeFlipMax);

            foreach (SpriteRenderer sprite in iAnimation.spritesToFlip)
            {
                sprite.flipX = flip;
            }

            FlipTransforms();
            FlipLegs();
        }

        [PunRPC]
        public void MoveToTheRight()
        {
            flip = false;
            if (!gunPos.hasGun)
            {
                ChangeJointLimit(iAnimation.elbowJoints, iAnimation.elbowNormalMin, iAnimation.elbownNormalMax);
            }
            ChangeJointLimit(iAnimation.kneeJoints, iAnimation.kneeNormalMin, iAnimation.kneeNormalMax);

            foreach (SpriteRenderer sprite in iAnimation.spritesToFlip)
            {
                sprite.flipX = flip;
            }

            FlipTransforms();
            FlipLegs();
        }

        /// <summary>
        /// Each call negates the spring stiffness, so it must only run when flip has actually
        /// changed; InputHandler makes sure of that by checking the current sprite facing first.
        /// </summary>
        [PunRPC]
        private void FlipTransforms()
        {
            foreach (Transform trans in iAnimation.transformToFlip)
            {
                Vector3 scale = trans.localScale;
                // Scale x is set to exactly -1 or 1, whatever its magnitude was before.
                if (flip)
                {
                    scale.x = -1;
                }
                else
                {
                    scale.x = 1;
                }
                trans.localScale = scale;
            }

            if (iAnimation.springManager != null)
            {
                foreach (SpringManager springItem in iAnimation.springManager)
                {
                    // The sign is flipped once a flip, whatever the count of transforms.
                    springItem.stiffnessForce = springItem.stiffnessForce * -1;
                    springItem.UpdateStiffnessForce();
                }
            }
        }

        //Method for input handling
        private void InputHandler()
        {
            // Left and right are read again every frame, while jump only ever sets the latch here
            // and never clears it.
            inputManager.MoveToTheLeft(out leftPressed);
            inputManager.MoveToTheRight(out rightPressed);
            if (inputManager.Jump()) jumpPressed = true;

            //Disable inputs after death
            if (!alive)
            {
                leftPressed = false;
                rightPressed = false;
                jumpPressed = false;
            }

            // The first sprite's flipX is taken as the current facing, so a direction RPC goes out
            // only on a change and not every frame a key is held.
            if (leftPressed && !iAnimation.spritesToFlip[0].flipX)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("MoveToTheLeft", RpcTarget.All);
                }
                else MoveToTheLeft();
            }
            else if (rightPressed && iAnimation.spritesToFlip[0].flipX)
            {
                if (PhotonNetwork.IsConnected)
                {
                    photonView.RPC("MoveToTheRight", RpcTarget.All);
                }
                else MoveToTheRight();
            }
            // Runs every frame so picking up or dropping a gun changes the elbow limits without a
            // separate call.
            LimitsSwitcher();
        }

        private void WalkAnimationHandler()
        {
            // Legs only step when a direction is held and the ground ray hits, so there is no
            // walking animation in the air.
            if (leftPressed || rightPressed)
            {
                if (iBalance.isGroundHit)
                {
                    MoveLegs();
                }
            }
        }

        //Getting the height / hypotenuse to the walkable layer
        public void GetHeight()
        {
            // While checking is off, isGroundHit is forced false, which MidAirBalance,
            // WalkAnimationHandler and CharacterStop all read as being airborne.
            if (!iBalance.checkGround)
            {
                iBalance.isGroundHit = false;
                return;
            }
            
            // When dead, groundHit and isGroundHit keep their last values.
            if (alive)
            {
                //Raycasting to the walkable layer
                //Only colliders from this layer can be used to get back up
                groundHit = Physics2D.Raycast(transform.position, Vector2.down, iBalance.desiredHeight, (int)GlobalController.instance.gameSettings.layerMask.walkableLayer);

                iBalance.isGroundHit = groundHit;

                if (iBalance.maintainHeight && groundHit)
                {
                    groundHeight = groundHit.point.y;

                    // The gap is measured against a predicted chest height. Example: ground at y
                    // 0, desiredHeight 1, position y 0.8, vertical speed -1, leadTime 0.3 give a
                    // prediction of 0.5 and a diff of 0.5.
                    diff = (groundHeight + iBalance.desiredHeight) - (transform.position.y + (iBalance.chestRb.velocity.y * iBalance.leadTime));

                    dist = Mathf.Abs(diff);

                    // The pull grows linearly up to full strength at a 0.3 unit error: a 0.15
                    // error gives 0.5, and the 0.5 error above gives 1.
                    pullM = Mathf.Clamp01(dist / 0.3f);

                    // Only the sign of the error and the ramp factor set the impulse, scaled by
                    // deltaTime so it does not depend on the step length; a negative diff pulls
                    // down.
                    iBalance.chestRb.AddForce(new Vector3(0, (Mathf.Sign(diff) * iBalance.pullUpForce) * pullM * Time.deltaTime), ForceMode2D.Impulse);
                }
            }
        }

        //Setting up the bodyparts rigidbody2D so they can get uprigth
        public void KeepUpRight()
        {
            if (alive)
            {
                // The upper force is uprightForce plus additionalUpwardForce, applied at
                // uprightOffset above the root; the lower one is -uprightForce at the same
                // distance below.
                if (iBalance.keepUpRight)
                {
                    //Adding forces to the rigidbody of the chest
                    //First force is upwards
                    //Second force is the downwards
                    //Pushing character after his flip, so it goes up until 0 angle
                    iBalance.chestRb.AddForceAtPosition(new Vector3(0, iBalance.uprightForce + iBalance.additionalUpwardForce, 0), transform.TransformPoint(new Vector3(0, iBalance.uprightOffset, 0)), ForceMode2D.Force);
                    // With uprightForce 10, extra 10 and offset 1.45, +20 at +1.45 and -10 at
                    // -1.45 give a net lift of 10 and a torque that turns a tilted body back to
                    // vertical.
                    iBalance.chestRb.AddForceAtPosition(new Vector3(0, -iBalance.uprightForce, 0), transform.TransformPoint(new Vector3(0, -iBalance.uprightOffset, 0)), ForceMode2D.Force);
                }

                // Zero or negative values turn damping off; DjetPackEnd sets it back to 0.
                if (iBalance.dampenAngularForce > 0)
                {
                    // This is per-step damping. The factor stops at 0 when deltaTime * dampenAngularForce
                    // goes above 1 (DjetPack sets 250), so the spin is stopped, not reversed.
                    iBalance.chestRb.angularVelocity *= Mathf.Clamp01(1 - (Time.deltaTime * iBalance.dampenAngularForce));
                }
            }
        }

        //Adjusting character forces while on the midair
        public void MidAirBalance()
        {
            if (!alive) return;

            // Falling or a ground hit selects the down settings. Example: a rising chest with no
            // ground hit gets the mid-air force and spring frequency instead.
            if (iBalance.chestRb.velocity.y <= 0 || iBalance.isGroundHit)
            {
                iBalance.uprightForce = iBalance.downUpRightForce;

                foreach (SpringJoint2D item in iMove.legsSJ)
                {
                    item.frequency = iBalance.downSpringFreq;
                }
            }
            else
            {
                iBalance.uprightForce = iBalance.midAirUpRightForce;

                foreach (SpringJoint2D item in iMove.legsSJ)
                {
                    item.frequency = iBalance.midAirSpringFreq;
                }
            }

            // On the ground the standing force replaces the down force, while the legs keep the
            // down spring frequency.
            if (iBalance.isGroundHit)
            {
                iBalance.uprightForce = iBalance.standUpRightForce;
            }
        }

        //Turning off/on character's get up after his flip
        public void MidAirRotationControl()
        {
            if (alive)
            {
                if (iBalance.maintainHeight && jumping)
                {
                    // rotation.z is the quaternion component, so ±0.5 means a tilt of about 60
                    // degrees; past that, the height and upright forces are switched off, because
                    // Update copies maintainHeight into keepUpRight.
                    if (chestT.rotation.z < -0.5f || chestT.rotation.z > 0.5f)
                    {
                        iBalance.maintainHeight = false;
                    }
                }
            }
        }

        //Adjusting character after click on keyboard
        //Ragdoll structural configurations
        public void CharacterGetUp()
        {
            if (alive)
            {
                if (leftPressed || rightPressed)
                {
                    // The balance forces come back only when the player presses a direction while
                    // touching walkable ground.
                    if (!iBalance.maintainHeight && touchGround)
                    {
                        iBalance.maintainHeight = true;
                    }
                }
            }
        }

        //Adjusting character for stoping
        public void CharacterStop()
        {
            // Braking only happens on the ground with no direction held, once the post-punch pause
            // has ended and while the chest is still moving sideways.
            if (!alive || !enableStop || !iBalance.isGroundHit || leftPressed || rightPressed || iBalance.chestRb.velocity.x == 0) return;

            if (iBalance.chestRb.velocity.x > 0)
            {
                // Example: vx 0.3 with stopVel 0.5 would go past zero, so the chest stops; vx 2
                // drops to 1.5 this step.
                if (iBalance.chestRb.velocity.x - iMove.stopVel < 0)
                {
                    // Stopping clears the vertical speed as well, not only the horizontal.
                    iBalance.chestRb.velocity = new Vector2(0, 0);
                }
                else
                {
                    iBalance.chestRb.velocity -= new Vector2(iMove.stopVel, 0);
                }
            }
            else
            {
                if (iBalance.chestRb.velocity.x + iMove.stopVel > 0)
                {
                    iBalance.chestRb.velocity = new Vector2(0, 0);
                }
                else
                {
                    iBalance.chestRb.velocity += new Vector2(iMove.stopVel, 0);
                }
            }
        }

        private void CharacterStopTimer()
        {
            // Example: with charStopTimer 0.5, braking comes back on the first physics step after
            // half a second has passed since AfterPunch.
            if (!enableStop)
            {
                stopTimer += Time.deltaTime;
                if (stopTimer > GlobalController.instance.gameSettings.charStopTimer)
                {
                    enableStop = true;
                    stopTimer = 0;
                }
            }
        }

        internal void AfterPunch()
        {
            // Restarting the timer here makes each new call extend the pause to a full
            // charStopTimer.
            stopTimer = 0;
            enableStop = false;
        }

        //Side movement
        public void SideMovement()
        {
            if (!alive) return;

            // Without a boost, only horizontal force is applied; during either boost the full 2D
            // joystick vector steers the chest.
            if (!isDjetBoost && !isGravityBoost)
            {
                // In the editor the discrete flags are used, so holding both keys adds forces that
                // cancel out.
                if (Extensions.IsEditor())
                {
                    if (rightPressed)
                    {
                        iBalance.chestRb.AddForce(Vector2.right * iMove.horSpeed);
                    }
                    if (leftPressed)
                    {
                        iBalance.chestRb.AddForce(Vector2.left * iMove.horSpeed);
                    }
                }
                else if (rightPressed || leftPressed)
                {
                    // Outside the editor the analog axis sets the size of the force, but only
                    // while one of the direction flags is set.
                    iBalance.chestRb.AddForce(new Vector2(inputManager.GetHorizontalMovement(), 0) * iMove.horSpeed);
                }
            }
            else
            {
                iBalance.chestRb.AddForce(inputManager.GetJoystickMovement() * iMove.horSpeed);
                // With gravity at zero during the jetpack, clearing the velocity when the stick is
                // idle makes the player hover in place.
                if (isDjetBoost && inputManager.GetJoystickMovement() == Vector2.zero)
                {
                    iBalance.chestRb.velocity = Vector2.zero;
                }
            }
        }

        //Upwards Jump
        public void Jump(Vector2 direction)
        {
            // A latched press is dropped without effect if it comes while touching a side, so
            // SideCheckJump can use it instead.
            if (!jumpPressed || !alive || touchSide) return;

            if (!jumping)
            {
                AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.jumpAudio);
                // Vertical speed is replaced, not added to, so each jump starts from the same
                // upward speed whatever the fall speed was.
                iBalance.chestRb.velocity = new Vector2(iBalance.chestRb.velocity.x, iMove.jumpForce);
                jumping = true;
                // Stopping the old timer keeps only one coroutine rewriting jumping.
                if (jumpCo != null) StopCoroutine(jumpCo);
                jumpCo = StartCoroutine(JumpTimer(direction));
            }
            // Presses made while already jumping are thrown away, not queued.
            jumpPressed = false;
        }

        //If touching side - jump up
        private void SideCheckJump()
        {
            // Stops at the first side contact; touchSide is only cleared when every child reports
            // no side contact, and an empty list leaves it unchanged.
            for (int i = 0; i < childCol.Length; i++)
            {
                if (childCol[i].touchSide)
                {
                    touchSide = true;

                    if (jumpPressed && alive)
                    {
                        // Without a stored collision the press is still used up and jumping is
                        // set, but no velocity is applied.
                        if (childCol[i].collision != null)
                        {
                            // Example: axis 1 and sideJumpVel 5 give a velocity of (5, 5), a
                            // 45-degree jump away along the held direction.
                            iBalance.chestRb.velocity = new Vector2(inputManager.GetHorizontalMovement(), 1) * iMove.sideJumpVel;
                            AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.jumpAudio);
                        }
                        jumpPressed = false;
                        jumping = true;
                    }
                    break;
                }
                else touchSide = false;
            }
        }

        //SimpleDoodleJump
        internal IEnumerator DoodleJump(BoxCollider2D teleportCollider, Transform destinationPoint, float forceAmount, Vector2 vectorDirection, float suckSteps)
        {
            // Dead players never start a teleport, so isTeleporting stays false.
            if (!alive) yield break;

            isTeleporting = true;

            // Making every body kinematic stops gravity and joint forces from fighting the
            // scripted slide.
            foreach (Rigidbody2D item in bodyRB)
            {
                item.isKinematic = true;
            }

            float differences;
            float step;
            // The chest slides along x to the teleporter's rigidbody in suckSteps equal steps.
            // Example: a gap of 3 with suckSteps 6 gives steps of 0.5 over 6 iterations.
            if (vectorDirection.x > 0)
            {
                differences = (teleportCollider.attachedRigidbody.position.x - iBalance.chestRb.position.x);
                step = differences / suckSteps;

                for (float i = 0; i < differences; i += step)
                {
                    iBalance.chestRb.MovePosition(new Vector3(iBalance.chestRb.position.x + step, iBalance.chestRb.position.y));

                    // Yielding a float waits one frame; the value is not read as a duration.
                    yield return Time.fixedDeltaTime;
                }
            }
            else
            {
                step = (iBalance.chestRb.position.x - teleportCollider.attachedRigidbody.position.x);
                differences = (step / suckSteps);

                for (float i = 0; i < step; i += differences)
                {
                    iBalance.chestRb.MovePosition(new Vector3(iBalance.chestRb.position.x - differences, iBalance.chestRb.position.y));

                    yield return Time.fixedDeltaTime;
                }
            }

            // Physics is switched back on, then all bodies sleep for a frame so the jump to the
            // destination does not carry old velocity.
            foreach (Rigidbody2D item in bodyRB)
            {
                item.isKinematic = false;
            }

            yield return Time.fixedDeltaTime;

            foreach (Rigidbody2D item in bodyRB)
            {
                item.Sleep();
            }

            // The whole root moves to the destination x and keeps the chest height.
            transform.position = new Vector2(destinationPoint.position.x, iBalance.chestRb.position.y);

            yield return Time.fixedDeltaTime;

            foreach (Rigidbody2D item in bodyRB)
            {
                item.WakeUp();
            }
            
            // A held gun is moved to the new root position so it is not left behind at the old
            // place.
            if (gunPos.hasGun)
            {
                gunPos.gunRB.Sleep();
                gunPos.gunRB.transform.position = transform.position;
                gunPos.gunRB.WakeUp();
            }

            // The launch force along vectorDirection is applied after the bodies wake, so it acts
            // on the moved ragdoll.
            ChestRB().AddForce(vectorDirection * forceAmount);

            yield return new WaitForSeconds(0.15f);

            isTeleporting = false;
        }

        //For the Trampoline
        public bool CanTramp()
        {
            return canTramp;
        }

        //For the Trampoline
        public void SetTrampoline()
        {
            // Marking the player as jumping keeps the ground check from clearing the state until
            // the player lands again.
            jumping = true;
            StartCoroutine(TrampTimer());
        }

        //For the Trampoline
        public Rigidbody2D ChestRB()
        {
            return iBalance.chestRb;
        }

        //Checking if any valid ground is touched
        private void CheckForPlatform()
        {
            // Any child on walkable ground counts as grounded and ends the jump; an empty list
            // leaves touchGround unchanged.
            for (int i = 0; i < childCol.Length; i++)
            {
                if (childCol[i].touchWalkable)
                {
                    touchGround = true;
                    jumping = false;
                    break;
                }
                else touchGround = false;
            }
        }

        //Slowing the character down when his horizontal speed goes beyond the maximum
        private void ClampHorizontalVelocity()
        {
            // Example: maxVelX 5, vx 5.2, stopVel 0.5 gives 4.7 after one step; each step corrects
            // by at most stopVel.
            if (iBalance.chestRb.velocity.x < -iMove.maxVelX)
            {
                iBalance.chestRb.velocity += new Vector2(iMove.stopVel, 0);
            }
            else if (iBalance.chestRb.velocity.x > iMove.maxVelX)
            {
                iBalance.chestRb.velocity -= new Vector2(iMove.stopVel, 0);
            }
        }

        //Coroutine for jump
        public IEnumerator JumpTimer(Vector2 direction)
        {
            // Holds jumping true for at least 0.1 seconds, because CheckForPlatform runs right
            // after Jump and would otherwise clear it while the feet are still on the ground.
            float t = 0;

            WaitForEndOfFrame wait = new WaitForEndOfFrame();

            while (t < 0.1f)
            {
                // Setting the flag again after each frame overrides any clear that
                // CheckForPlatform made in between.
                jumping = true;
                t += Time.deltaTime;
                yield return wait;
            }
            jumpCo = null;
        }

        //Coroutine for the trampoline
        private IEnumerator TrampTimer()
        {
            // Cooldown length is read from GlobalController each frame, so a change to the setting
            // applies at once.
            float t = 0;

            //Wait for the time specified on the global controller to be able to use the trampoline
            while (t < GlobalController.instance.gameSettings.trampolineCooldown)
            {
                canTramp = false;
                t += Time.deltaTime;
                yield return null;
            }

            canTramp = true;
        }

        //Take damage method
        public override void TakeDamage(float damageTaken, Collision2D col, float deathForce)
        {
            // The base class changes health first, so the check below sees the health after this
            // hit.
            base.TakeDamage(damageTaken, col, deathForce);

            // The damage sound is skipped while the thorns sound plays.
            if (!AudioManager.instance.isThornsPlaying)
            {
                AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.damageAudio);
            }

            //Check status
            if (GetHealth() <= 0)
            {
                // Only the first contact point is used for the death push; without a collision,
                // zero vectors make Death push along the current velocity.
                if (col != null)
                {
                    Death(col.GetContact(0).point, col.GetContact(0).normal, deathForce);
                }
                else
                {
                    Death(Vector2.zero, Vector2.zero, deathForce);
                }
            }
        }

        [PunRPC]
        public override void TakeDamageNetwork(float damageTaken, Vector2 hitPoint, Vector2 normal, float deathForce, int bodyRBid)
        {
            // The network path passes no collision to the base and uses the hit point and normal
            // from the RPC for the death push instead.
            base.TakeDamage(damageTaken, null, deathForce);

            if (!AudioManager.instance.isThornsPlaying)
            {
                AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.damageAudio);
            }

            //Check status
            if (GetHealth() <= 0)
            {
                Death(hitPoint, normal, deathForce);
            }
        }

        //Method for Death features
        private void Death(Vector2 point, Vector2 normal, float deathForce)
        {
            // Running again after death does nothing, so later hits do not repeat the effects,
            // push or dissection.
            if (alive)
            {
                // Turning synchronization off stops this view from sending its state after death.
                photonView.Synchronization = ViewSynchronization.Off;

                //Disabling player shields on death
                DisableShields();

                if (deathEffect != null)
                {
                    deathEffect.GetComponent<ParticleSystem>().Play();
                }

                // Disabling the ground check, height and upright forces lets the body fall limp.
                iBalance.checkGround = false;
                iBalance.maintainHeight = false;
                iBalance.keepUpRight = false;

                inputManager.enabled = false;

                AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.deathAudio);

                if (gunPos.hasGun)
                {
                    gunPos.DropGun();
                }
                gunPos.enabled = false;
                // alive is cleared before the push, so every input, movement and balance method
                // stops from the next frame.
                alive = false;

                // A real contact pushes at the contact point against its normal; otherwise the
                // push follows the current velocity, which is zero if the chest is at rest.
                if (point != Vector2.zero && normal != Vector2.zero)
                {
                    iBalance.chestRb.AddForceAtPosition(-normal * deathForce, point, ForceMode2D.Impulse);
                }
                else
                {
                    iBalance.chestRb.AddForce(iBalance.chestRb.velocity.normalized * deathForce, ForceMode2D.Impulse);
                }

                // In a tutorial the body stays whole and no screenshot is taken.
                if (!hm.tutorial)
                {
                    Invoke(nameof(Dissect), 0.1f);
                    GlobalController.instance.screenshot.TakeScreenshot();
                }
            }
        }

        //Method to dissect the character from all the joints that holds it
        private void Dissect()
        {
            // Fisher-Yates shuffle: Random.Range with int bounds leaves out the upper bound, so
            // each position swaps with itself or a later one.
            for (int i = 0; i < joints.Length; i++)
            {
                HingeJoint2D temp = joints[i];
                int random = UnityEngine.Random.Range(i, joints.Length);
                joints[i] = joints[random];
                joints[random] = temp;
            }

            // Example: a last hit of 8 breaks 2 joints, 15 breaks 4, and 25, 0 or a negative value
            // falls to the else branch and breaks every joint.
            if (GetLastDamage() > 0 && GetLastDamage() <= 10)
            {
                BreakJoints(2);
            }
            else if (GetLastDamage() > 10 && GetLastDamage() <= 20)
            {
                BreakJoints(4);
            }
            else
            {
                BreakJoints(joints.Length);
            }
        }

        //Auxiliary method for the Dissect method
        //More breaks in joints, more unbalanced the character is
        private void BreakJoints(int amount)
        {
            // Uses the first amount entries of the shuffled array, so the broken joints differ on
            // each death.
            for (int i = 0; i < amount; i++)
            {
                joints[i].enabled = false;
            }

            // Leg springs are always disabled, whatever the amount.
            foreach (SpringJoint2D legSJ in iMove.legsSJ)
            {
                legSJ.enabled = false;
            }
        }

        //Method for getting generic references from bodyparts
        private void SetBodyColliders()
        {
            // Must run before the first FixedUpdate, as SideCheckJump and CheckForPlatform loop
            // over childCol.
            chestT = iBalance.chestRb.transform;

            bodyCol = GetComponentsInChildren<Collider2D>();
            childCol = GetComponentsInChildren<ChildCollision>();
        }

        private void SetCurrentPlayer()
        {
            // Offline, the player becomes the health manager's current target only for Player-type
            // targets.
            if (hm != null && current.type == TargetType.Player)
                hm.currentPlayerTarg = current;
        }

        public override void OnValidate()
        {
            // Fills the reference in the editor so the inspector shows it before play.
            if (boostCounter == null)
            {
                boostCounter = gameObject.GetComponent<BoostCounter>();
            }
        }

        private void Awake()
        {
            //getting photonview reference and assigning local if view is own
            photonView = PhotonView.Get(this);
            // Runs before the camera check so the observed components and LocalPlayerInstance are
            // set first.
            MultiplayerSetup();

            // The camera follows the owned player online, or any non-bot player offline.
            if ((PhotonNetwork.IsConnected && photonView.IsMine) || (!PhotonNetwork.IsConnected && current.type != TargetType.Bot))
            {
                FindObjectOfType<CameraGroupSetup>()?.SetCameraPosition(transform);
            }
            if (!PhotonNetwork.IsConnected && current.type != TargetType.Bot)
            {
                LocalPlayerInstance = gameObject;
            }

            if (boostCounter == null)
            {
                boostCounter = GetComponent<BoostCounter>();
            }
        }

        //Initialize method
        private void Start()
        {
            // bodyRB is filled here, and HashGravityes, DoodleJump and both boosts loop over it,
            // so this must happen before any of them runs.
            pl = this;

            //Adding a support that helps while network
            bodyRB = GetComponentsInChildren<Rigidbody2D>();

            //Setting starting scale transform for when the game starts
            startScale = transform.lossyScale;

            // The starting health is taken from whatever the inspector or base class set before
            // Start.
            startHealth = health;

            legs.InitializeLegs();
            // Leg setup runs before the animation so FlipLegs acts on initialized legs.
            InitializeAnimation();

            SetBodyColliders();

            // Every child hinge is collected, not only the elbows and knees, so Dissect can break
            // any of them.
            joints = GetComponentsInChildren<HingeJoint2D>();

            hm = FindObjectOfType<HealthDamageManager>();

            // Online, the HUD and physics layers are set from the owner's actor number; offline,
            // only the current target is set.
            if (PhotonNetwork.IsConnected)
            {
                MpHudLayerSetup();
            }
            else
            {
                SetCurrentPlayer();
            }

            // Gravity scales are stored after bodyRB is filled and before any boost can set them
            // to zero.
            HashGravityes();

            InitParticle();
        }

        //Updation Method
        private void Update()
        {
            // During the jetpack, keepUpRight is left alone, so the upright forces keep running
            // even with maintainHeight off.
            if (!isDjetBoost)
            {
                iBalance.keepUpRight = iBalance.maintainHeight;
            }

            //Restore the starting scale when not parented to anything
            if (transform.parent == null && transform.lossyScale != startScale)
            {
                // With no parent, lossyScale equals localScale, so the stored world scale can be
                // assigned back directly.
                transform.localScale = startScale;
            }

            // Balance tuning runs on every client, not just the owner, so remote copies keep
            // matching forces and spring frequencies.
            MidAirBalance();
            MidAirRotationControl();

            if (photonView.IsMine || !PhotonNetwork.IsConnected)
            {
                InputHandler();
            }
        }

        //Fixed Updation Method
        private void FixedUpdate()
        {
            // Only the owner, or the offline game, simulates; remote copies follow their Photon
            // rigidbody views.
            if (photonView.IsMine || !PhotonNetwork.IsConnected)
            {
                WalkAnimationHandler();
                GetHeight();
                KeepUpRight();
                CharacterStopTimer();
                CharacterStop();
                SideMovement();
                // SideCheckJump runs before Jump so a side contact takes the latched press first,
                // and CheckForPlatform runs last so landing clears jumping only after this step's
                // jump.
                SideCheckJump();
                CharacterGetUp();
                Jump(iMove.directionNull);
                CheckForPlatform();

                if (alive)
                {
                    // Speed is only limited while alive, so the death push is never trimmed.
                    ClampHorizontalVelocity();
                }
            }
        }

        //Public method to catch the health
        internal float HealthAmount()
        {
            return GetHealth();
        }

        //Method for accepting to garantee the connection of Photon Network
        private void MultiplayerSetup()
        {
            if (PhotonNetwork.IsConnected)
            {
                // The observed list is rebuilt from the child rigidbody views plus the gun,
                // replacing anything set in the inspector.
                photonView.ObservedComponents.Clear();
                photonView.ObservedComponents.AddRange(GetComponentsInChildren<PhotonRigidbody2DView>());
                photonView.ObservedComponents.Add(gunPos);

                if (photonView.IsMine)
                {
                    LocalPlayerInstance = gameObject;
                }
            }
            else
            {
                // Offline, the rigidbody views are disabled so they do not act on local physics.
                foreach (PhotonRigidbody2DView item in GetComponentsInChildren<PhotonRigidbody2DView>())
                {
                    item.enabled = false;
                }
            }
        }

        //Health-HUD setup method
        private void MpHudLayerSetup()
        {
            HealthStruct healthStruct = new HealthStruct();

            healthStruct.heathClass = this;

            //Deciding some things through the photonView Id
            if (photonView.OwnerActorNr == 1)
            {
                // Actor 1 gets the left health bar and the body layer; every other actor gets the
                // first right bar and the enemy layer on all child transforms.
                healthStruct.healthUI = hm.leftHealth;

                foreach (Transform trans in GetComponentsInChildren<Transform>())
                {
                    trans.gameObject.layer = GlobalController.instance.gameSettings.layerMask.bodyLayer;
                }
            }
            else
            {
                healthStruct.healthUI = hm.rightHealths[0];

                foreach (Transform trans in GetComponentsInChildren<Transform>())
                {
                    trans.gameObject.layer = GlobalController.instance.gameSettings.layerMask.enemyBodyLayer;
                }
            }

            healthStruct.healthUI.fillImage.enabled = true;
            healthStruct.healthUI.healthIcon.enabled = true;

            // The first win icon shows a win when the match data holds a count above zero for this
            // actor.
            if (PlayerGlobalSettings.Instance.matchData.ContainsKey(photonView.OwnerActorNr) && PlayerGlobalSettings.Instance.matchData[photonView.OwnerActorNr] > 0)
            {
                healthStruct.healthUI.win1Icon.sprite = hm.winImage;
            }
            else healthStruct.healthUI.win1Icon.sprite = hm.notWinImage;

            healthStruct.healthUI.EnableImages();

            if (photonView.IsMine)
            {
                hm.currentPlayerTarg = current;
            }

            healthStruct.healthUI.healthIcon.sprite = UIImage;

            hm.FillDamageDict(current);
            // Dictionary.Add throws on a repeated key, so this must run only once per target.
            hm.healthDict.Add(current, healthStruct);
        }

        //Storing the gravity settings so they can be restored at the end of the jetpack boost
        private void HashGravityes()
        {
            // Dictionary.Add throws on a repeated key, so body rigidbody names must be unique.
            foreach (Rigidbody2D item in bodyRB)
            {
                gravityHash.Add(item.name, item.gravityScale);
            }
        }

        internal void GravityPack()
        {
            // Only the ground check and movement mode change; gravity scales are left as they are.
            iBalance.checkGround = false;
            isGravityBoost = true;
        }

        internal void GravityPackEnd()
        {
            isGravityBoost = false;
            iBalance.checkGround = true;
        }

        internal void DjetPack()
        {
            iBalance.checkGround = false;
            isDjetBoost = true;
            jumping = true;
            // Heavy angular damping stops spin almost at once while the joystick steers.
            iBalance.dampenAngularForce = 250;

            foreach (Rigidbody2D item in bodyRB)
            {
                // With gravity at zero, the body only moves by the joystick force and the hover
                // stop in SideMovement.
                item.gravityScale = 0;
            }
        }

        internal void DjetPackEnd()
        {
            // Marking the player as jumping keeps it airborne in state until CheckForPlatform sees
            // the ground.
            jumping = true;
            isDjetBoost = false;
            iBalance.checkGround = true;
            iBalance.dampenAngularForce = 0;

            foreach (Rigidbody2D item in bodyRB)
            {
                // A rigidbody whose name was never stored gets the default pair, so its gravity
                // scale becomes 0.
                item.gravityScale = gravityHash.FirstOrDefault((a) => { return a.Key == item.name; }).Value;
            }
        }

        //Method for starting the particle effects
        private void InitParticle()
        {
            // Sets an equal-channel grey start color on this object's particle system, if it has
            // one.
            if (GetComponent<ParticleSystem>())
                GetComponent<ParticleSystem>().startColor = new Color(0.5754f, 0.5754f, 0.5754f, 1);

            // Uses deathEffect without a null check here, unlike Death, so it must be assigned
            // before Start runs.
            foreach (ParticleSystem part in deathEffect.transform.GetComponentsInChildren<ParticleSystem>())
            {
                part.startColor = new Color(0.5754f, 0.5754f, 0.5754f, 1);
            }
        }
    }
}
