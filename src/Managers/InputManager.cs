/*
 * Turns the configured touch control scheme into movement, aim, jump and fire values for the
 * player. Every query reads ControlsType again, so a change in settings takes effect on the next
 * call. It then reads from either the shared dual-joystick controller or the InputSelector found
 * at Start. When disableControls is set, every query returns a neutral value: zero, false or no
 * movement.
 */
using Person;
using UnityEngine;

namespace Managers
{
    class InputManager : MonoBehaviour
    {
        /// <summary>
        /// Found once in Start; the joyAndButs and moveAndShoot schemes read their joystick and
        /// buttons from it.
        /// </summary>
        private InputSelector selector;


        public bool disableControls;

        private void Start()
        {
            selector = FindObjectOfType<InputSelector>();

        }

        /// <summary>
        /// Aim direction: the right stick in the dual-joystick schemes, and the selector's left
        /// stick in the other schemes, read without a reset.
        /// </summary>
        internal Vector2 GunJoystick()
        {
            InputType type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
            if (disableControls)
            {
                return Vector2.zero;
            }

            switch (type)
            {
                case InputType.twoJoysticks:
                case InputType.floatJoysticks:
                    return DualJoystickTouchContoller.Instance.rightJoystick.GetInputDirection();
                case InputType.joyAndButs:
                case InputType.moveAndShoot:
                    if (selector.leftJoystick != null)
                        return selector.leftJoystick.GetInputDirNotReset();
                    return Vector2.zero;
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// The Space key always triggers a jump. The jump button only counts in twoJoysticks, and
        /// the side buttons only count in their own schemes.
        /// </summary>
        internal bool Jump()
        {
            InputType type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
            if (disableControls)
            {
                return false;
            }

            if (Input.GetKeyDown(KeyCode.Space) || (DualJoystickTouchContoller.Instance.jumpButton.GetButtonDown() && type == InputType.twoJoysticks))
            {
                return true;
            }
            if (type == InputType.floatJoysticks)
            {
                // In floatJoysticks, pushing the left stick up jumps: y above 0.1 with x within
                // ±0.5. So (0.3, 0.4) jumps and (0.7, 0.4) does not.
                if (DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection().y > 0.1f && DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection().x >= -0.5f && DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection().x <= 0.5f)
                {
                    return true;
                }
            }
            switch (type)
            {
                case InputType.moveAndShoot:
                    return selector.rightSideButton.GetButton();
                case InputType.joyAndButs:
                    return selector.sideJump.GetButton();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reports through rightPressed whether the player is steering right. The arrow key only
        /// counts in the dual-joystick schemes. disableControls is applied last, so it overrides
        /// any reading.
        /// </summary>
        internal void MoveToTheRight(out bool rightPressed)
        {
            InputType type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
            rightPressed = false;            

            switch (type)
            {
                case InputType.twoJoysticks:
                case InputType.floatJoysticks:
                    if (DualJoystickTouchContoller.Instance.leftJoystick != null)
                    {
                        rightPressed = Input.GetKey(KeyCode.RightArrow) || DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection().x > 0;
                    }
                    break;
                case InputType.joyAndButs:
                case InputType.moveAndShoot:
                    if (selector.leftJoystick != null)
                        rightPressed = selector.leftJoystick.GetInputDirection().x > 0;
                    break;
            }

            if (disableControls)
            {
                rightPressed = false;
            }
        }

        /// <summary>
        /// Mirror of MoveToTheRight for the left direction, using the left arrow key and negative
        /// stick x.
        /// </summary>
        internal void MoveToTheLeft(out bool leftPressed)
        {
            InputType type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
            leftPressed = false;

            switch (type)
            {
                case InputType.twoJoysticks:
                case InputType.floatJoysticks:
                    if (DualJoystickTouchContoller.Instance.leftJoystick != null)
                    {
                        leftPressed = Input.GetKey(KeyCode.LeftArrow) || DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection().x < 0;
                    }
                    break;
                case InputType.joyAndButs:
                case InputType.moveAndShoot:
                    if (selector.leftJoystick != null)
                        leftPressed = selector.leftJoystick.GetInputDirection().x < 0;
                    break;
            }

            if (disableControls)
            {
                leftPressed = false;
            }
        }

        /// <summary>
        /// Raw horizontal stick value, usually from -1 to 1, from whichever left stick the scheme
        /// uses. Unlike the move methods, this one has no null check on the stick.
        /// </summary>
        internal float GetHorizontalMovement()
        {
            InputType type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
            if (disableControls)
            {
                return 0;
            }

            switch (type)
            {
                case InputType.twoJoysticks:
                case InputType.floatJoysticks:
                    return (DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection().x);
                case InputType.joyAndButs:
                case InputType.moveAndShoot:
                    return (selector.leftJoystick.GetInputDirection().x);
                default:
                    return 0;
            }
        }

        internal Vector2 GetJoystickMovement()
        {
            InputType type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
            if (disableControls)
            {
                return Vector2.zero;
            }

            switch (type)
            {
                case InputType.twoJoysticks:
                case InputType.floatJoysticks:
                    return (DualJoystickTouchContoller.Instance.leftJoystick.GetInputDirection());
                case InputType.joyAndButs:
                case InputType.moveAndShoot:
                    return (selector.leftJoystick.GetInputDirection());
                default:
                    return Vector2.zero;
            }
        }

        /// <summary>
        /// Fire only exists as a button in joyAndButs; every other scheme always returns false.
        /// </summary>
        internal bool FirePressed()
        {
            if (disableControls)
            {
                return false;
            }

            return (PlayerGlobalSettings.Instance.ControlsType == (int)InputType.joyAndButs && selector.sideFire.GetButton());
        }

        private bool IsEditor()
        {
            return false;
        }
    }

}
