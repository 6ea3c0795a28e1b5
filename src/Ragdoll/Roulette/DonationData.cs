/*
 * ScriptableObject holding the date and time of the last donation.
 */
using System;
using UnityEngine;

namespace Ragdoll.Roulette
{
    internal class DonationData : ScriptableObject
    {
        [SerializeField] internal DateTime dateTimeOfLastDonation;
    }
}
