namespace Weltavex
{
    /// <summary>
    /// What a timer hands its callback: the bundle given to WTimerManager.AddTimer, or null when
    /// none was given. The game's callbacks carry no data in it.
    /// </summary>
    public class WSimpleBundle
    {
    }
}
