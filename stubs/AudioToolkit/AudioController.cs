// Stand-in for Audio Toolkit's AudioController: plays a named sound, here recorded instead of heard.
using System.Collections.Generic;

public static class AudioController
{
    // Names of the sounds played, oldest first.
    public static List<string> Played = new List<string>();

    public static void Play(string audioID)
    {
        Played.Add(audioID);
    }

    public static void Play(string audioID, float volume)
    {
        Play(audioID);
    }
}
