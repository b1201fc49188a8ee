/*
 * Bundles vertex, UV and color arrays with a vertex count and the generating MeshGenerator.
 */
using UnityEngine;

namespace Spine.Unity
{
    public struct MeshGeneratorBuffers
    {
        public int vertexCount;
        public Vector3[] vertexBuffer;
        public Vector2[] uvBuffer;
        public Color32[] colorBuffer;
        public MeshGenerator meshGenerator;
    }
}
