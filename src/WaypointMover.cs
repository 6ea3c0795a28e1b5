using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using System;

/// <summary>
/// Moves platform along myWaypoints after the "startSpawn" message. It runs only on the master
/// client or offline. Buttons can gate the movement.
/// </summary>
public class WaypointMover : MonoBehaviour
{
    public GameObject platform;
    public GameObject platformToDestroy;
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
    Rigidbody2D rb;
    Transform _transform;
    int _myWaypointIndex;
    float _moveTime;
    bool _moving = true;

    bool movingBack;
    bool startMove;

    bool hasRb;

    /// <summary>
    /// SetThereAndBack runs last, so the return leg mirrors the waypoint order after any reversal.
    /// </summary>
    void Start()
    {
        photonView = GetComponent<PhotonView>();

        rb = platform.GetComponent<Rigidbody2D>();
        if (rb != null) { hasRb = true; }

        //Initial setup here
        _transform = platform.transform;
        _moveTime = 0;

        //if there are buttons, start not moving, if not, start moving
        if (buttons.Length > 0)
            _moving = false;
        else
            _moving = true;

        #region RANDOM

        // Online, the master picks the index and sends it to every client so they share it.
        // Offline, the roll applies locally.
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

        // Range(0, 2) with ints gives 0 or 1, and 1 reverses the list. The fixed reverse flag is
        // used only when randomReverse is off.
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
    /// In thereAndBack mode, appends the list reversed, minus its last entry. A,B,C becomes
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
            if(i != 0)
            {
                myWaypoints.Add(tempList[i]);
            }   
        }
    }

    /// <summary>
    /// Snaps the platform to waypoint i and makes it the current target. i must be between 0 and
    /// Count-1.
    /// </summary>
    [PunRPC]
    void SetRandomWP(int i)
    {
        platform.transform.position = myWaypoints[i].transform.position;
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
    /// Other connected clients never move the platform here. _moveTime holds movement during the
    /// pause at each waypoint. While platformToDestroy is set, movement waits until it is inactive.
    /// </summary>
    private void FixedUpdate()
    {
        if (startMove == false || _transform == null)
            return;

        if (PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient)
            return;

        CheckButtons();

        if (Time.time >= _moveTime)
        {
            if (platformToDestroy != null)
            {
                if (platformToDestroy.activeInHierarchy == false || platformToDestroy == null)
                    Movement();
            }
            else
            {
                Movement();
            }
        }
    }

    /// <summary>
    /// Both paths step moveSpeed * fixedDeltaTime per tick. For example, speed 5 with a 0.02 s step
    /// moves 0.1 units. MoveTowards never passes the target, on either path.
    /// </summary>
    void Movement()
    {
        //Only move if I should be moving and if there are waypoints
        if (myWaypoints.Count == 0 || _moving == false)
            return;

        if (!hasRb)
        {
            //Move the platform in the direction of the current waypoint
            _transform.position = Vector3.MoveTowards(_transform.position, myWaypoints[_myWaypointIndex].position, moveSpeed * Time.fixedDeltaTime);
        }
        else
        {
            //Move the platform in the direction of the current waypoint
            Vector2 targetVelocity = Vector2.MoveTowards(rb.position, myWaypoints[_myWaypointIndex].position, moveSpeed * Time.fixedDeltaTime) - rb.position;
            rb.MovePosition(rb.position + targetVelocity);
        }

        //Detect when I'm close to waypoint and go to the next one either forwards or backwards
        if (Vector3.Distance(myWaypoints[_myWaypointIndex].position, _transform.position) <= 0.1f)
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

        if (mode != MoveMode.pingPong)
        {
            // Past the last waypoint: moveBackOnStart loops to 0. thereAndBack stops at index 0.
            // thereAndTeleport jumps to waypoint 0 and stops. thereAndDisable stops, then hides
            // offline or network-destroys on the master. After a stop, only a button can set
            // _moving again.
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
                    _transform.position = myWaypoints[_myWaypointIndex].position;
                    _moving = false;
                }
                else if (mode == MoveMode.thereAndDisable)
                {
                    _moving = false;
                    if (!PhotonNetwork.IsConnected)
                    {
                        _transform.gameObject.SetActive(false);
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
            // pingPong visits 0,1,2,1,0,1 and so on. Going past the end moves to Count-2, and
            // going below zero moves to 1. It needs at least two waypoints.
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
    /// One button on is enough. With moveWhilePressed, the platform moves only while a button is
    /// on, so never when there are no buttons. Otherwise a button only starts movement, and
    /// switching it off does not stop it.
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
    /// Movement starts only after "startSpawn". The listener is registered only while this
    /// component is enabled.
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
