// Stand-in for the Android Native plugin's toast (AndroidToast): the toast is printed and recorded.
using System.Collections.Generic;

public static class AndroidToast
{
    // Every toast shown, oldest first.
    public static List<string> Shown = new List<string>();

    public static void ShowToastNotification(string text, int duration)
    {
        Shown.Add(text);
        UnityEngine.Debug.Log("Toast: " + text);
    }
}
