using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using System;

/// <summary>
/// Version of WaypointMover that moves platform through its Rigidbody2D with MovePosition. It has
/// the same modes, the same start sequence and the same master-only driving.
/// </summary>
public class WayPointPhysicsMover : MonoBehaviour
{
    public Rigidbody2D platform;
    public Rigidbody2D platformToDestroy;
    public OnOffButton[] buttons;
    public bool moveWhilePressed;
    public float moveSpeed = 5f;
    public float waitAtWaypointTime = 1f;
    public List<Transform> myWaypoints;
    public MoveMode mode;
    public bool reverse;
    public bool randomReverse;
    public bool startAtRandomWP;

    PhotonView photonView;
    int _myWaypointIndex;
    float _moveTime;
    bool _moving = true;

    bool movingBack;
    bool startMove;

    /// <summary>
    /// SetThereAndBack runs last, so the mirrored return leg follows any reversal.
    /// </summary>
    void Start()
    {
        photonView = GetComponent<PhotonView>();

        //Initial setup here
        _moveTime = 0;

        //if there are buttons, start not moving, if not, start moving
        if (buttons.Length > 0)
            _moving = false;
        else
            _moving = true;

        #region RANDOM

        // Online, the master picks the index and sends it to every client. Offline, it applies
        // locally.
        if (startAtRandomWP)
        {
            int rnd = UnityEngine.Random.Range(0, myWaypoints.Count);

            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("SetRandomWP", RpcTarget.All, rnd);
            }
            else if (!PhotonNetwork.IsConnected)
            {
                SetRandomWP(rnd);
            }
        }

        // Range(0, 2) gives 0 or 1, and 1 reverses the list. The fixed reverse flag is used only
        // when randomReverse is off.
        if (randomReverse)
        {
            //randomReverse
            int rnd = UnityEngine.Random.Range(0, 2);


            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
            {
                photonView.RPC("SetRandomReverse", RpcTarget.All, rnd);
            }
            else if (!PhotonNetwork.IsConnected)
            {
                SetRandomReverse(rnd);
            }
        }
        else
        {
            if (reverse)
            {
                //reverse waypoints
                myWaypoints.Reverse();
            }
        }
        #endregion

        SetThereAndBack();
    }

    /// <summary>
    /// In thereAndBack mode, appends the waypoints in reverse without the last one. A,B,C becomes
    /// A,B,C,B,A.
    /// </summary>
    void SetThereAndBack()
    {
        if (mode != MoveMode.thereAndBack)
        {
            return;
        }

        List<Transform> tempList = new List<Transform>();
        tempList.AddRange(myWaypoints);

        tempList.Reverse();

        for (int i = 0; i < tempList.Count; i++)
        {
            if (i != 0)
            {
                myWaypoints.Add(tempList[i]);
            }
        }
    }

    /// <summary>
    /// Only sets the target index. The platform is not moved there and travels from where it
    /// stands.
    /// </summary>
    [PunRPC]
    void SetRandomWP(int i)
    {
        _myWaypointIndex = i;
    }

    [PunRPC]
    void SetRandomReverse(int i)
    {
        if (i == 1)
        {
            myWaypoints.Reverse();
        }
    }



    /// <summary>
    /// Only the master client, or an offline game, drives movement. While platformToDestroy is set,
    /// the platform waits until it is inactive. _moveTime holds the pause at each waypoint.
    /// </summary>
    private void FixedUpdate()
    {
        if (startMove == false || platform == null)
            return;

        if (PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient)
            return;

        CheckButtons();

        if (Time.time >= _moveTime)
        {
            if (platformToDestroy != null)
            {
                if (platformToDestroy.gameObject.activeInHierarchy == false || platformToDestroy == null)
                    Movement();
            }
            else
            {
                Movement();
            }
        }
    }

    /// <summary>
    /// MoveTowards caps each step at moveSpeed * fixedDeltaTime and never passes the target. For
    /// example, 5 * 0.02 is 0.1 units per physics step. MovePosition is applied in the next physics
    /// step, so the distance check below sees the earlier position.
    /// </summary>
    void Movement()
    {        
        //Only move if I should be moving and if there are waypoints
        if (myWaypoints.Count == 0 || _moving == false)
            return;

        //Move the platform in the direction of the current waypoint
        Vector2 newPos = Vector2.MoveTowards(platform.position, myWaypoints[_myWaypointIndex].position, moveSpeed * Time.fixedDeltaTime);
        platform.MovePosition(newPos);

        //Detect when I'm close to waypoint and go to the next one either forwards or backwards
        if (Vector3.Distance(myWaypoints[_myWaypointIndex].position, platform.position) <= 0.1f)
        {
            if (mode != MoveMode.pingPong)
            {
                _myWaypointIndex++;
            }
            else
            {
                if (movingBack)
                    _myWaypointIndex--;
                else
                    _myWaypointIndex++;
            }
            _moveTime = Time.time + waitAtWaypointTime;
        }

        // Past the end: moveBackOnStart loops. thereAndBack stops at index 0. thereAndTeleport
        // jumps to waypoint 0 and stops. thereAndDisable hides offline or network-destroys on the
        // master.
        if (mode != MoveMode.pingPong)
        {
            if (_myWaypointIndex >= myWaypoints.Count)
            {
                //restart from the beginning once we hit the end of all wayponts if we are on the move back mode
                if (mode == MoveMode.moveBackOnStart)
                    _myWaypointIndex = 0;
                else if (mode == MoveMode.thereAndBack)
                {
                    _myWaypointIndex = 0;
                    _moving = false;
                }
                else if (mode == MoveMode.thereAndTeleport)
                {
                    _myWaypointIndex = 0;
                    platform.position = myWaypoints[_myWaypointIndex].position;
                    _moving = false;
                }
                else if (mode == MoveMode.thereAndDisable)
                {
                    _moving = false;
                    if (!PhotonNetwork.IsConnected)
                    {
                        platform.gameObject.SetActive(false);
                        this.enabled = false;
                    }
                    else if (PhotonNetwork.IsMasterClient)
                    {
                        PhotonNetwork.Destroy(gameObject);
                    }
                }
            }
        }
        else
        {
            // pingPong turns at Count-2 and at 1, so it needs at least two waypoints.
            if (_myWaypointIndex >= myWaypoints.Count)
            {
                //back down when we are at the end of the waypoints
                _myWaypointIndex = myWaypoints.Count - 2;
                movingBack = true;
            }
            else if (_myWaypointIndex <= -1)
            {
                //restart from the beggining, if we are moving back and hit the start of the waypoints
                _myWaypointIndex = 1;
                movingBack = false;
            }
        }
    }

    /// <summary>
    /// Any button on counts as on. With moveWhilePressed, movement follows the buttons. Otherwise a
    /// button only starts it.
    /// </summary>
    void CheckButtons()
    {
        bool buttonIsOn = false;

        if (buttons.Length > 0)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                //If at least one button is on, Set bool and exit
                if (buttons[i].isOn)
                {
                    buttonIsOn = true;
                    break;
                }
                else
                {
                    buttonIsOn = false;
                }
            }
        }

        //Toggle move and stop with buttons
        if (moveWhilePressed)
        {
            _moving = buttonIsOn;
        }
        else
        {
            if (buttonIsOn)
            {
                _moving = true;
            }
        }
    }

    /// <summary>
    /// Movement waits for the "startSpawn" message, which is only listened for while this component
    /// is enabled.
    /// </summary>
    void OnStart()
    {
        startMove = true;
    }

    private void OnEnable()
    {
        Messenger.AddListener("startSpawn", OnStart);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("startSpawn", OnStart);
    }

}
