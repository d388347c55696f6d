namespace Fly
{
    /// <summary>
    /// The Fly scene: the world, then the canvas; every root is activated once all fields are set.
    /// </summary>
    public static class FlyScene
    {
        public static void Build()
        {
            FlyWorld.Build();
            FlyUI.Build();
            Kit.ActivateRoots();
        }
    }
}
