namespace Fly
{
    /// <summary>
    /// The Fly scene: the world, then the canvas, whose widgets look up the world's roots.
    /// </summary>
    public static class FlyScene
    {
        public static void Build()
        {
            FlyWorld.Build();
            FlyUI.Build();
        }
    }
}
