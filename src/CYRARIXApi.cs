namespace CYRARIX
{
    using System;
    /// <summary>
    /// Client api interface for functions, using a client name
    /// in `FNClient` as a generic juge. You can regist a new client
    /// in `FNClient` and call you's api here.
    /// </summary>
    public class CYRARIXApi<T> where T : FNClient, new() 
    {
        public const string VERSION_CORE = "3.1.3.2";

        public static bool isSupport(string apiName)
        {
            return _invoker.isSupport(apiName);
        }
        
        public static string invoke(string apiName)
        {
            return invoke(apiName, null, null);
        }
        
        public static string invoke(string apiName, FNParam param)
        {
            return invoke(apiName, param, null);
        }
        
        public static string invoke(string apiName, FNBack callback)
        {
            return invoke(apiName, null, callback);
        }
        
        public static string invoke(string apiName, FNParam param, FNBack callback)
        {
            return _invoker.invoke(apiName, param, callback);
        }

        public static bool setCallbackDefault(Action<string> callbackFunc, String callbackObjectName)
        {
            // Only the method's name is passed on, so the callback must be a named method on the
            // object named by callbackObjectName. A lambda's generated name would not resolve
            // there.
            string callbackFuncName = callbackFunc.Method.Name;
            return _invoker.setCallbackDefault(callbackFuncName, callbackObjectName);
        }

        public static void onCallbackDefault(string jsonStr)
        {
            _invoker.onCallbackDefault(jsonStr);
        }

        /// <summary>
        /// One invoker exists per client type T, created once when CYRARIXApi&lt;T&gt; is first
        /// used. All static calls for that T share it.
        /// </summary>
        static FNInvoker _invoker = new FNInvoker(new T());
    }
}
