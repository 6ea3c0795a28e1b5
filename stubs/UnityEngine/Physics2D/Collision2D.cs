// Stand-in for UnityEngine's 2D query and contact data (RaycastHit2D, ContactPoint2D, Collision2D, PhysicsMaterial2D): plain values that callers and tests fill in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform => collider is null ? null : collider.transform;
        public Rigidbody2D rigidbody => collider is null ? null : collider.attachedRigidbody;
        public static implicit operator bool(RaycastHit2D hit) => !(hit.collider is null);
    }

    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal) : this() { this.point = point; this.normal = normal; enabled = true; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get; set; }
        public Rigidbody2D otherRigidbody { get; set; }
        public bool enabled { get; set; }
    }

    public class Collision2D
    {
        Rigidbody2D body, otherBody;
        ContactPoint2D[] contactList = new ContactPoint2D[0];

        public Collision2D() { }
        public Collision2D(Collider2D collider, Collider2D otherCollider, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.contacts = contacts;
        }

        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        /// <summary>
        /// Unity's Collision2D exposes this as read-only. Here it can be set, and a body that has
        /// been set takes precedence over the collider's attachedRigidbody.
        /// </summary>
        public Rigidbody2D rigidbody { get => body ?? collider?.attachedRigidbody; set => body = value; }
        public Rigidbody2D otherRigidbody { get => otherBody ?? otherCollider?.attachedRigidbody; set => otherBody = value; }
        public Vector2 relativeVelocity { get; set; }
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The getter returns the stored array itself, so a caller's writes change this collision,
        /// whereas Unity hands out a newly allocated copy on each read. Assigning null stores an
        /// empty array.
        /// </summary>
        public ContactPoint2D[] contacts { get => contactList; set => contactList = value ?? new ContactPoint2D[0]; }
        public int contactCount => contactList.Length;

        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;

        public ContactPoint2D GetContact(int index)
        {
            if (index < 0 || index >= contactList.Length)
                throw new ArgumentOutOfRangeException(nameof(index), "Collision2D has " + contactList.Length + " contacts; index " + index + " was asked for.");
            return contactList[index];
        }
        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Math.Min(contacts.Length, contactList.Length);
            Array.Copy(contactList, contacts, n);
            return n;
        }
        public int GetContacts(List<ContactPoint2D> contacts)
        {
            contacts.Clear();
            contacts.AddRange(contactList);
            return contactList.Length;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }
}
