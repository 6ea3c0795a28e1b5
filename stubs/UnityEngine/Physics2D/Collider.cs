// Stand-in for UnityEngine.Collider (3D): only a type for OnTriggerEnter(Collider) message methods; no 3D physics.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
}
