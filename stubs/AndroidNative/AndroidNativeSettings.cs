// Stand-in for the Android Native plugin's settings (AndroidNativeSettings).
public class AndroidNativeSettings
{
    private static AndroidNativeSettings _Instance;

    public string base64EncodedPublicKey = string.Empty;

    public static AndroidNativeSettings Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new AndroidNativeSettings();
            return _Instance;
        }
    }
}
