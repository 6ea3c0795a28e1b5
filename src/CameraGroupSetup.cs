/*
 * Steers a Cinemachine target group that frames the local player and their opponents.
 * SetCameraPosition adds a transform at zero weight. The "allTargets" message sets the opponent
 * target and adds the other players, then fades in the weight of every target except the first.
 * When checkDistance is set, Update adds the opponent target while it is within distance of the
 * local player and removes it when it is farther away. newTargets is the list every change
 * rebuilds m_Targets from.
 */
using Cinemachine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraGroupSetup : MonoBehaviour
{
    public float localPlayerWeight;
    CinemachineTargetGroup group;
    public bool checkDistance;
    public float distance;
    CinemachineTargetGroup.Target otherTarget;
    CinemachineTargetGroup.Target[] startTargets;
    Managers.HealthDamageManager hdm;
    public bool addAllPlayers = true;
    List<CinemachineTargetGroup.Target> newTargets = new List<CinemachineTargetGroup.Target>();

    private void Awake()
    {
        if (group == null)
        {
            group = GetComponent<CinemachineTargetGroup>();
        }
        if (startTargets != null)
        {
            startTargets = group.m_Targets;
        }
    }

    void Start()
    {
        hdm = FindObjectOfType<Managers.HealthDamageManager>();
    }

    internal void SetCameraPosition(Transform tr)
    {
        group = GetComponent<CinemachineTargetGroup>();
        startTargets = group.m_Targets;
        // Added at zero weight, so it has no effect on framing until its weight is raised.
        CinemachineTargetGroup.Target addTarget = new CinemachineTargetGroup.Target
        {
            target = tr,
            weight = 0,
            radius = 0,
        };

        newTargets.AddRange(startTargets);
        newTargets.Add(addTarget);
        group.m_Targets = newTargets.ToArray();
    }

    void SetOtherTarget()
    {
        // The opponent keeps a fixed weight of 1; while checkDistance is on, it joins the group
        // only through Update.
        otherTarget.target = hdm.FindOtherTarget();
        otherTarget.weight = 1;
        otherTarget.radius = 0;

        // Every health-tracked player other than the local one is added at zero weight, so it
        // fades in through the loop below.
        if (addAllPlayers)
        {
            foreach (var item in hdm.healthDict.Keys)
            {
                if (item.gameObject != Person.Player.LocalPlayerInstance)
                {
                    CinemachineTargetGroup.Target addTarget = new CinemachineTargetGroup.Target
                    {
                        target = item.transform,
                        weight = 0,
                        radius = 0,
                    };
                    newTargets.Add(addTarget);
                    group.m_Targets = newTargets.ToArray();
                }
            }
        }

        // Index 0 is skipped; the local player fades to localPlayerWeight and every other target
        // to 1.
        for (int i = 0; i < group.m_Targets.Length; i++)
        {
            if (i != 0)
            {
                if (group.m_Targets[i].target == Person.Player.LocalPlayerInstance.transform)
                {
                    StartCoroutine(AddTargetWeight(i, localPlayerWeight));
                }
                else
                {
                    StartCoroutine(AddTargetWeight(i, 1));
                }
            }
        }
    }

    void Update()
    {
        // Does nothing until SetOtherTarget has set a target and a local player exists.
        if (checkDistance && Person.Player.LocalPlayerInstance != null & otherTarget.target != null)
        {
            if (Vector2.Distance(Person.Player.LocalPlayerInstance.transform.position, otherTarget.target.position) <= distance)
            {
                // Target is a struct, so Contains and Remove compare all its fields, and
                // otherTarget matches its own stored copy.
                if (!newTargets.Contains(otherTarget))
                {
                    newTargets.Add(otherTarget);
                    group.m_Targets = newTargets.ToArray();
                }
            }
            else
            {
                if (newTargets.Contains(otherTarget))
                {
                    newTargets.Remove(otherTarget);
                    group.m_Targets = newTargets.ToArray();
                }
            }
        }
    }

    IEnumerator AddTargetWeight(int index, float weight)
    {
        var percent = 0f;
        var duration = 0.5f;
        while (percent < 1)
        {
            percent += Time.deltaTime / duration;
            // Lerp clamps percent, so the weight ends exactly at the goal; after 0.25 seconds of
            // the 0.5 second ramp it is half the goal.
            group.m_Targets[index].weight = Mathf.Lerp(0, weight, percent);
            // newTargets keeps the ramped weight too, since the distance check rebuilds m_Targets
            // from it.
            if (index < newTargets.Count) newTargets[index] = group.m_Targets[index];
            yield return null;
        }
    }
     
    void OnEnable()
    {
        // The listener is removed in OnDisable, so a disabled setup does not react to
        // "allTargets".
        Messenger.AddListener("allTargets", SetOtherTarget);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("allTargets", SetOtherTarget);
    }
}
