// Stand-in for Unity's LayerMask: a 32-bit layer bitmask over the project's fixed layer table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] Names = new string[32];

        static LayerMask()
        {
            Names[0] = "Default";
            Names[1] = "TransparentFX";
            Names[2] = "Ignore Raycast";
            Names[4] = "Water";
            Names[5] = "UI";
            Names[8] = "Player";
            Names[9] = "Target";
            Names[10] = "Track";
            Names[11] = "GunUI";
        }

        // -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < Names.Length; i++)
            {
                if (Names[i] == layerName) return i;
            }
            return -1;
        }

        // Bitmask of the named layers; unknown names are ignored.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new System.ArgumentNullException(nameof(layerNames));
            int result = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) result |= 1 << layer;
            }
            return result;
        }
    }
}
