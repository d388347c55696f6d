using UnityEngine;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// The test scripts: Test moving its object, and Test1 with the CanvasGroup whose first child
    /// its tween sequence moves.
    /// </summary>
    public static class TestScene
    {
        public static void Build()
        {
            Kit.MainCamera(Kit.Root("Main Camera"));

            Kit.Root("Test").AddComponent<Test>();

            GameObject test1 = Kit.Root("Test1");
            GameObject cg = Kit.Child(test1, "CG");
            CanvasGroup group = Kit.Group(cg, true);
            Kit.Image(cg, "Box");
            test1.AddComponent<Test1>().cg = group;
        }
    }
}
