// Stand-in for the Android Native plugin's Google Play Games sign-in (GooglePlayConnection): connecting always signs in a local player.
using System;

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTED,
}

public enum GP_ConnectionResultCode
{
    SUCCESS,
}

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;

    public bool IsSuccess
    {
        get { return code == GP_ConnectionResultCode.SUCCESS; }
    }
}

public class GooglePlayConnection
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
    public static event Action<GPConnectionState> ActionConnectionStateChanged = delegate { };

    private static GooglePlayConnection _Instance;
    private static GPConnectionState _State = GPConnectionState.STATE_DISCONNECTED;

    public static GooglePlayConnection Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new GooglePlayConnection();
            return _Instance;
        }
    }

    public static GPConnectionState State
    {
        get { return _State; }
    }

    // Signs in at once; a second call while connected does nothing.
    public void Connect()
    {
        if (_State == GPConnectionState.STATE_CONNECTED)
            return;
        _State = GPConnectionState.STATE_CONNECTED;
        UnityEngine.Debug.Log("Google Play: signed in as the local player");
        ActionConnectionStateChanged(_State);
        GooglePlayConnectionResult result = new GooglePlayConnectionResult();
        result.code = GP_ConnectionResultCode.SUCCESS;
        ActionConnectionResultReceived(result);
    }

    public void Disconnect()
    {
        if (_State == GPConnectionState.STATE_DISCONNECTED)
            return;
        _State = GPConnectionState.STATE_DISCONNECTED;
        ActionConnectionStateChanged(_State);
    }
}
