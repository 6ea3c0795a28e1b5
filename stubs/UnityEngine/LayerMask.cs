// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with names from a table the host may fill.
namespace UnityEngine
{
    /// <summary>
    /// Layer bit mask. Only Default, TransparentFX, Ignore Raycast, Water and UI are named until
    /// the host fills more slots.
    /// </summary>
    public struct LayerMask
    {
        internal static readonly string[] layerNames = new string[32];
        internal static void ResetNames()
        {
            for (int i = 0; i < 32; i++) layerNames[i] = null;
            layerNames[0] = "Default"; layerNames[1] = "TransparentFX"; layerNames[2] = "Ignore Raycast"; layerNames[4] = "Water"; layerNames[5] = "UI";
        }
        static LayerMask() => ResetNames();

        [SerializeField] int m_Bits;
        public int value { get => m_Bits; set => m_Bits = value; }
        public static implicit operator int(LayerMask m) => m.m_Bits;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Bits = i };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(layerNames, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
