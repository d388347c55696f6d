// Stand-in for the FxPro camera effect (bloom): holds its settings, draws nothing.
using System;
using UnityEngine;

public class FxPro : MonoBehaviour
{
    [Serializable]
    public class BloomHelperParams
    {
        public Color BloomTint = Color.white;
    }

    public BloomHelperParams BloomParams = new BloomHelperParams();

    // Applies the parameters to the effect; nothing is drawn here, so there is nothing to rebuild.
    public void Init(bool searchForNonDepthmapAlphaObjects)
    {
    }
}
