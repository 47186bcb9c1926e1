// Stand-in for UnityEngine's LayerMask (Unity is not available here); the layer names are Unity's built-in ones plus the project's "microgame" layer.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] Names = BuildNames();

        private int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < Names.Length ? Names[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        /// <summary>
        /// The names are fixed here; Unity reads layer names from the project's Tags and Layers
        /// settings.
        /// </summary>
        private static string[] BuildNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "microgame";
            return names;
        }
    }
}
