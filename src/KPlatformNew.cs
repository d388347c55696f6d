/*
 * Connects the game to Android platform services: Google Play sign-in and achievements, Google
 * Play billing, a native Java payment plugin and Unity Ads rewarded video. Callers start a request
 * through a static method that stores their callback in CallbackDic under the request's
 * ProtocolEnum. Plugin events or parsed native messages later report the outcome through the
 * static Callback, which runs the callback once and removes it. Init must run (from Start) before
 * the native purchase methods are used, because it creates _AndroidJC and registers the billing
 * and sign-in handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Weltavex
{
    public class KPlatformNew : MonoBehaviour
    {
        /// <summary>
        /// The values are not contiguous, so AchievementEnumToId matches cases by name, and any
        /// value without a case maps to null.
        /// </summary>
        [Serializable]
        public enum AchievementEnum
        {
            Void = 0,
            Tunnel = 1,
            Deepsea = 2,
            Peace = 8,

            Curtain = 9,
        }
        /// <summary>
        /// The numbers are what Callback(string) expects in the JSON "protocol" field; a number
        /// with no pending entry in CallbackDic is ignored.
        /// </summary>
        public enum ProtocolEnum
        {
            Login = 10,
            Logout = 11,

            QueryProduct = 20,
            Purchase = 21,
            RestoreProducts = 22,

            VideoAD = 30,

            LoadAchievements = 40,
            CompleteAchievement = 41,
            RevealAchievement = 42,

            UploadData = 43,
            DownloadData = 44,
        }

        /// <summary>
        /// Result codes passed to callbacks: 0 means success, 1 means a generic failure (from
        /// Convert.ToInt32(!IsSuccess)), and these constants mark the special outcomes.
        /// </summary>
        public const int PurchaseCancel = 13579;
        public const int VideoEmpty = 24680;
        public const int VideoCancel = 391215;

        private const string _YomobSceneID = "YOUR_YOMOB_SCENE_ID";

        /// <summary>
        /// Holds at most one pending callback per protocol; an entry exists from the request until
        /// its result is delivered.
        /// </summary>
        static Dictionary<ProtocolEnum, Action<int, object>> CallbackDic = new Dictionary<ProtocolEnum, Action<int, object>>();

        static AndroidJavaClass _AndroidJC;

        static KPlatformNew _Instance;

        /// <summary>
        /// Set only after a successful achievements load; while it is false, each Google Play
        /// connection result triggers another load.
        /// </summary>
        static bool _LoadAchievementsFlag;

        public static bool LoadAchievementsFlag
        {
            get { return _LoadAchievementsFlag; }
        }

        static string _UnityADGPID = "YOUR_UNITY_ADS_GOOGLE_PLAY_GAME_ID";
        static string _UnityADIOSID = "YOUR_UNITY_ADS_IOS_GAME_ID";

        /// <summary>
        /// Reads the live connection state rather than a cached flag, so it turns false as soon as
        /// the plugin reports anything other than connected.
        /// </summary>
        public static bool LoginFlag
        {
            get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; }
        }

        /// <summary>
        /// Parses a JSON message from the native side and routes it to the static Callback only if
        /// a callback is pending for its protocol. A missing "result" field is read through
        /// KUtils.ToInt, and "data" is passed on as a table.
        /// </summary>
        public void Callback(string msg)
        {
            Hashtable table = KJson.ToJsonTable(msg);
            // The protocol arrives as a string, is converted to an int and cast to the enum, so
            // unknown numbers do not throw here and are simply not found in CallbackDic.
            ProtocolEnum protocol = (ProtocolEnum)KUtils.ToInt(KUtils.GetString(table, "protocol", null));
            if (CallbackDic.ContainsKey(protocol))
            {
                int result = KUtils.ToInt(KUtils.GetString(table, "result", null));
                Callback(protocol, result, KUtils.GetTable(table, "data"));
            }
        }

        public static void CheckVideoAD()
        {
        }

        /// <summary>
        /// Does nothing if the achievement is not among the plugin's loaded achievements or is
        /// already unlocked. A hidden achievement is unlocked first and then still goes through the
        /// step or unlock logic below.
        /// </summary>
        public static void CompleteAchievement(AchievementEnum achievement, int currStep = 0)
        {
            string achId = AchievementEnumToId(achievement);
            GPAchievement ach = GooglePlayManager.Instance.GetAchievement(achId);
            if (ach == null)
                return;

            //成就已解锁则返回
            if (ach.State == GPAchievementState.STATE_UNLOCKED)
                return;

            Debug.Log(ach.Name + ": " + ach.CurrentSteps + ";" + ach.TotalSteps);

            //隐藏的成就则解锁
            if (ach.State == GPAchievementState.STATE_HIDDEN)
                GooglePlayManager.Instance.UnlockAchievementById(achId);

            //累计类型成就 增加进度
            if (ach.Type == GPAchievementType.TYPE_INCREMENTAL)
            {
                // currStep is the absolute progress target, not a delta: with 3 steps recorded and
                // currStep 5, it adds 2; with currStep 2 or the default 0, nothing is sent, so
                // progress never moves backwards.
                int stepsToAdd = currStep - ach.CurrentSteps;
                if (stepsToAdd > 0)
                    GooglePlayManager.Instance.IncrementAchievementById(achId, stepsToAdd);
            }
            //一次性
            else
            {
                GooglePlayManager.Instance.UnlockAchievementById(achId);
            }
        }
        /// <summary>
        /// Returns the app's package name, or an empty string if any JNI call throws.
        /// </summary>
        public static string GetPackageName()
        {
            string packageName = string.Empty;

            try
            {
                using(AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using(AndroidJavaObject ajo = up.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        // The getPackageName method ID is taken from ContextWrapper and then
                        // called on the current activity object.
                        IntPtr clazz = AndroidJNI.FindClass("android/content/ContextWrapper");
                        IntPtr methodID = AndroidJNIHelper.GetMethodID(clazz, "getPackageName", "()Ljava/lang/String;");
                        packageName = AndroidJNI.CallStringMethod(ajo.GetRawObject(), methodID, new jvalue[0]);
                    }
                }
            }
            catch(Exception e)
            {
                Debug.Log(e.ToString());
            }

            return packageName;
        }
        /// <summary>
        /// Builds the app's external-storage files directory by JNI, for example "&lt;external
        /// root&gt;/Android/data/&lt;package&gt;/files", and returns an empty string when the root
        /// is null or an exception is caught.
        /// </summary>
        public static string InternalGetPersistentDataPath()
        {
            string path = string.Empty;
            try
            {
                IntPtr clazz = AndroidJNI.FindClass("android.os.Environment");
                IntPtr methodID = AndroidJNIHelper.GetMethodID(clazz, "getExternalStorageDirectory", "()Ljava/io/File;", true);
                IntPtr storageDir = AndroidJNI.CallStaticObjectMethod(clazz, methodID, new jvalue[0]);
                IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
                IntPtr pathMethodID = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
                path = AndroidJNI.CallStringMethod(storageDir, pathMethodID, new jvalue[0]);
                // If GetPackageName failed, the package segment here is empty.
                if(path != null)
                    path = path + "/Android/data/" + GetPackageName() + "/files";
                else
                    path = string.Empty;
            }
            catch(Exception e)
            {
                Debug.Log(e.ToString());
            }

            return path;
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription, so repeated calls (for example
        /// one per connection) do not deliver the result several times.
        /// </summary>
        public static void LoadAchievements()
        {
            GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
            GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
            GooglePlayManager.Instance.LoadAchievements();
        }

        /// <summary>
        /// The sign-in result is delivered later by OnGooglePlayConnected. If a Login callback is
        /// still pending, the call is refused and Connect is not called.
        /// </summary>
        public static void Login(Action<int, object> callback)
        {
            if (CallbackLinkCheck(ProtocolEnum.Login, callback))
            {
                GooglePlayConnection.Instance.Connect();
            }
        }

        public static void Logout()
        {
            GooglePlayConnection.Instance.Disconnect();

        }
        public static void Purchase(string id, Action<int, object> callback)
        {
            if (CallbackLinkCheck(ProtocolEnum.Purchase, callback))
            {
                AndroidInAppPurchaseManager.Client.Purchase(id);
            }
        }
        /// <summary>
        /// Shares the Purchase slot with Purchase and PurchaseZFB, so only one purchase of any kind
        /// can be pending at a time.
        /// </summary>
        public static void PurchaseWX(string id, Action<int, object> callback)
        {
            if (CallbackLinkCheck(ProtocolEnum.Purchase, callback))
            {
                // In the editor there is no native plugin, so success (0) is reported at once and
                // the slot is freed.
                if (Application.isEditor)
                {
                    Callback(ProtocolEnum.Purchase, 0, null);
                }
                else
                {
                    _AndroidJC.CallStatic("PurchaseWX", new object[] { id });
                }
            }
        }
        public static void PurchaseZFB(string id, Action<int, object> callback)
        {
            if (CallbackLinkCheck(ProtocolEnum.Purchase, callback))
            {
                if (Application.isEditor)
                {
                    Callback(ProtocolEnum.Purchase, 0, null);
                }
                else
                {
                    _AndroidJC.CallStatic("PurchaseZFB", new object[] { id });
                }
            }
        }

        public static void RestoreProducts(Action<int, object> callback)
        {
        }

        public static void ShowAchievements()
        {
            GooglePlayManager.Instance.ShowAchievementsUI();
        }

        public static void Toast(string str)
        {
            AndroidToast.ShowToastNotification(str, 1);
        }
        /// <summary>
        /// Reports VideoEmpty at once when ads are not initialized or not ready; otherwise the
        /// result comes later through UnityADCB.
        /// </summary>
        public static void VideoAD(Action<int, object> callback)
        {
            if (CallbackLinkCheck(ProtocolEnum.VideoAD, callback))
            {
                if (Advertisement.isInitialized && Advertisement.IsReady())
                {
                    ShowOptions options = new ShowOptions();

                    options.resultCallback = UnityADCB;

                    Advertisement.Show(options);
                }
                else
                {
                    Callback(ProtocolEnum.VideoAD, VideoEmpty, null);
                }
            }
        }

        // Use this for initialization
        void Awake()
        {
            _Instance = this;
        }
        /// <summary>
        /// Init runs in Start, after every Awake, so _Instance is already set when the plugins are
        /// wired up.
        /// </summary>
        void Start()
        {
            Init();
        }
        
        static string AchievementEnumToId(AchievementEnum achEnum)
        {
            switch(achEnum)
            {
                case AchievementEnum.Void:
                    return "YOUR_ACHIEVEMENT_ID_VOID";
                case AchievementEnum.Tunnel:
                    return "YOUR_ACHIEVEMENT_ID_TUNNEL";
                case AchievementEnum.Deepsea:
                    return "YOUR_ACHIEVEMENT_ID_DEEPSEA";
                case AchievementEnum.Curtain:
                    return "YOUR_ACHIEVEMENT_ID_CURTAIN";
                case AchievementEnum.Peace:
                    return "YOUR_ACHIEVEMENT_ID_PEACE";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Runs the stored callback once and removes it, which reopens the protocol for the next
        /// request; a result with no pending callback is only logged.
        /// </summary>
        static void Callback(ProtocolEnum protocol, int result, object obj)
        {
            KLog.Log("Callback " + protocol.ToString() + ";" + result);
            if (CallbackDic.ContainsKey(protocol) && CallbackDic[protocol] != null)
            {
                CallbackDic[protocol](result, obj);
                CallbackDic.Remove(protocol);
            }
        }

        /// <summary>
        /// Returns false and logs when the protocol already has a pending callback. A null callback
        /// is not stored, so the request still proceeds but leaves no entry that would block later
        /// calls.
        /// </summary>
        static bool CallbackLinkCheck(ProtocolEnum protocol, Action<int, object> callback)
        {
            if(CallbackDic.ContainsKey(protocol))
            {
                KLog.LogError("调用冲突" + protocol);
                return false;
            }
            if(callback != null)
                CallbackDic.Add(protocol, callback);
            return true;
        }

        /// <summary>
        /// Sets up billing first, then Google Play sign-in, then ads.
        /// </summary>
        static void Init()
        {
            _AndroidJC = new AndroidJavaClass("com.weltavex.fly.PayPlugin");
            AndroidNativeSettings.Instance.base64EncodedPublicKey = "YOUR_BASE64_ENCODED_PUBLIC_KEY";

            // The product has to be registered before Connect so that it is included when product
            // details are retrieved after billing setup.
            AndroidInAppPurchaseManager.Client.AddProduct("com.weltavex.fly.zen6");

            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
            // Handlers are attached before Connect so the setup result cannot arrive before
            // anything is listening for it.
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

            // Starts the billing chain: OnBillingConnected, then RetrieveProducDetails, then
            // OnRetrieveProductsFinished.
            AndroidInAppPurchaseManager.Client.Connect();

            GooglePlayConnection.ActionConnectionResultReceived += OnGooglePlayConnected;
            GooglePlayConnection.ActionConnectionStateChanged += OnGooglePlayStateChanged;
            GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;

            // Signs in automatically at startup with no Login callback pending, so that result
            // only logs and triggers the achievements load.
            GooglePlayConnection.Instance.Connect();

            Advertisement.Initialize(_UnityADGPID);
        }

        static void OnYodo1ADCB(bool finished, string error)
        {
            if (finished)
            {
                Callback(ProtocolEnum.VideoAD, 0, null);
            }
            else
            {
                Callback(ProtocolEnum.VideoAD, 1, null);
            }
        }
        /// <summary>
        /// Finished maps to 0, and both Skipped and Failed map to 1; any other ShowResult value
        /// leaves the VideoAD callback pending.
        /// </summary>
        static void UnityADCB(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Callback(ProtocolEnum.VideoAD, 0, null);
                    break;
                case ShowResult.Skipped:
                case ShowResult.Failed:
                    Callback(ProtocolEnum.VideoAD, 1, null);
                    break;
            }
        }
        /// <summary>
        /// On failure the handler stays subscribed and the flag stays false, so the next connection
        /// result retries the load.
        /// </summary>
        static void OnAchievementsLoaded(GooglePlayResult result)
        {
            if(result.IsSucceeded)
            {
                GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
                _LoadAchievementsFlag = true;
            }
            KLog.Log("OnAchievementsLoaded: " + result.Response.ToString() + " " + result.Message);
        }
        static void OnAchievementUpdated(GP_AchievementResult result)
        {
            KLog.Log("OnAchievementUpdated: " + result.Response.ToString() + " " + result.Message);
        }
        /// <summary>
        /// Unsubscribes itself first, so it handles only the first billing setup result; product
        /// details are requested only when that setup succeeded.
        /// </summary>
        static void OnBillingConnected(BillingResult result)
        {
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
            if (result.IsSuccess)
            {
                AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
                AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            }


            KLog.Log("OnBillingConnected: " + result.Response.ToString() + " " + result.Message);
        }
        static void OnGooglePlayConnected(GooglePlayConnectionResult result)
        {
            // Maps success to 0 and failure to 1, and passes the connection code as a string in
            // the data argument.
            Callback(ProtocolEnum.Login, Convert.ToInt32(!result.IsSuccess), result.code.ToString());

            if(!_LoadAchievementsFlag)
            {
                LoadAchievements();
            }
            KLog.Log("OnGooglePlayConnected: " + result.IsSuccess + ";" + result.code.ToString());
        }
        static void OnGooglePlayStateChanged(GPConnectionState state)
        {
            KLog.Log("OnGooglePlayStateChanged: " + state.ToString());
        }
        static void OnProductConsumed(BillingResult result)
        {
            
        }
        /// <summary>
        /// A failed purchase reports 1, but a cancelled one is reported as PurchaseCancel so
        /// callers can tell it apart; the message text is passed as data.
        /// </summary>
        static void OnProductPurchased(BillingResult result)
        {
            int intResult = Convert.ToInt32(!result.IsSuccess);
            if (result.Purchase.State == GooglePurchaseState.Canceled)
                intResult = PurchaseCancel;
            Callback(ProtocolEnum.Purchase, intResult, result.Message.ToString());

            KLog.Log("OnProductPurchased: " + result.Response.ToString() + " " + result.Message);
        }
        /// <summary>
        /// One-shot handler: it unsubscribes before reading the inventory.
        /// </summary>
        static void OnRetrieveProductsFinished(BillingResult result)
        {
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;

            if (result.IsSuccess)
            {
                // Only ever sets the unlock flag to true and never clears it, so an already-owned
                // product restores the unlock at each startup.
                if (!GameManager.ZenUnlockFlag && AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased("com.weltavex.fly.zen6"))
                    GameManager.ZenUnlockFlag = true;

                // The localized price and the currency code are copied for the product's UI, and
                // this is done only when retrieval succeeded.
                ZenWidget.Price = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails("com.weltavex.fly.zen6").LocalizedPrice;
                ZenWidget.Currency = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails("com.weltavex.fly.zen6").PriceCurrencyCode;
            }
            KLog.Log("OnRetrieveProductsFinished: " + result.Response.ToString() + " " + result.Message);
        }
    }
}
