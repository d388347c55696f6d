// Stand-in for the engine's renderers: nothing is drawn, the materials are kept.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized]
        private bool _ownMaterial;

        // The renderer's own copy of its shared material, made on first use, as the engine does.
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
