/*
 * Holds a shared layer name and a numeric layer id.
 */
using UnityEngine;

namespace Defs {
    public static class Layer {
       public static readonly string Overlay = "Overlay";
        public static readonly int GUILayer1Id = 22;
    }
}
