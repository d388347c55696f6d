// Stand-in for the engine's Android bridge: no Java VM runs, so JNI calls throw, except the game's payment plugin,
// which answers unpaid through KPlatformNew.Callback as its Java side would.
#pragma warning disable CS8981
using System;

namespace UnityEngine
{
    public struct jvalue
    {
    }

    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        // PurchaseWX and PurchaseZFB answer "failed" (protocol 21 Purchase, result 1) to the object named
        // KPlatformNew; everything else needs the Java VM.
        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName != "PurchaseWX" && methodName != "PurchaseZFB")
            {
                throw NoVM(methodName);
            }
            GameObject receiver = GameObject.Find("KPlatformNew");
            if (receiver != null)
            {
                receiver.SendMessage("Callback", "{\"protocol\":21,\"result\":1}");
            }
        }

        public T GetStatic<T>(string fieldName)
        {
            throw NoVM(fieldName);
        }

        public IntPtr GetRawObject()
        {
            throw NoVM("GetRawObject");
        }

        public void Dispose()
        {
        }

        private Exception NoVM(string member)
        {
            return AndroidJNI.NoVM(_className + "." + member);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        internal static Exception NoVM(string what)
        {
            return new Exception("No Java VM: " + what);
        }

        public static IntPtr FindClass(string name)
        {
            throw NoVM(name);
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            throw NoVM("CallStringMethod");
        }

        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            throw NoVM("CallStaticObjectMethod");
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature, bool isStatic = false)
        {
            throw AndroidJNI.NoVM(methodName);
        }
    }
}
