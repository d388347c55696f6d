// Stand-in for UnityEngine.iOS: the device generations the scripts name.
namespace UnityEngine.iOS
{
    /// <summary>
    /// Numeric values differ from Unity's enum, which lists more generations.
    /// </summary>
    public enum DeviceGeneration
    {
        Unknown,
        iPhone4S,
        iPhone5,
        iPhone5C,
        iPhone5S,
        iPhone6,
        iPhone6Plus,
        iPhone6S,
        iPhone6SPlus,
        iPhoneSE1Gen,
        iPhoneUnknown,
        iPad2Gen,
        iPad3Gen,
        iPad4Gen,
        iPadMini1Gen,
        iPadMini2Gen,
        iPadMini3Gen,
        iPadMini4Gen,
        iPadAir1,
        iPadAir2,
        iPadPro1Gen,
        iPadPro10Inch1Gen,
        iPadUnknown,
        iPodTouch5Gen,
        iPodTouchUnknown
    }
}
