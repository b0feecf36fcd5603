/*
 * Sends API calls to an FNClient and routes each result back to the callback given for that call.
 * invoke stores the callback under a generated id, writes the id into the parameters, and passes
 * their JSON to the client. The client's later result JSON arrives through onCallbackDefault,
 * which looks up the id, drops the entry unless keep is set, and runs the callback. Two static
 * hooks let outside code observe every invoke and every delivered callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CYRARIX
{
    /// <summary>
    /// 方法调用器
    /// </summary>
    public class FNInvoker
    {
        private FNClient _client;
        /// <summary>
        /// Pending callbacks by id. An entry stays until its result arrives without keep, or until
        /// a later keep or setCallback call for the same API replaces it.
        /// </summary>
        private Dictionary<string, InvokeItem> _backs = new Dictionary<string, InvokeItem>();
        private Random _random = new Random();

        #region observe

        public static Action<string, FNParam> ObserveOnInvoke;
        public static Action<string, int, string, string> ObserveOnCallback;

        #endregion

        public FNInvoker(FNClient client)
        {
            _client = client;
            Type type = client.GetType();
            // A client may expose a public setInvoker(FNInvoker) method, found by reflection, to
            // receive this invoker; clients without one are used as is.
            MethodInfo setInvoker = type.GetMethod("setInvoker", new Type[] { typeof(FNInvoker) });
            if (setInvoker != null)
            {
                setInvoker.Invoke(client, new Object[] { this });
            }
        }

        public bool isSupport(String apiName)
        {
            if (apiName == null || apiName == "") return false;
            return _client != null && _client.isSupport(apiName);
        }

        public String invoke(String apiName, FNParam param, FNBack callback)
        {
            if (ObserveOnInvoke != null)
            {
                // The observer sees every call, including ones rejected just below for an empty
                // name.
                ObserveOnInvoke(apiName, param);
            }

            if (apiName == null || apiName == "") return null;
            if (param == null) param = new FNParam();

            if (callback != null) // 在客户端注册返回
            {
                if (apiName.ToLower().StartsWith("setcallback") || param.get<bool>(FNParam.KEY_KEEP, false)) // 以setCallback开头的方法，或者配置keep属性为true的接口，这个接口只会剩最新的1条记录
                {
                    // Keys are copied to an array first, because removing from the dictionary
                    // while enumerating its live key collection would throw.
                    foreach (string key in _backs.Keys.ToArray())
                    {
                        if (String.Equals(apiName, _backs[key].ApiName, StringComparison.OrdinalIgnoreCase))
                        {
                            RemoveBack(key);
                        }
                    }
                }
                String id = CreateCallbackId(); // 生成回调唯一ID
                InvokeItem meta = new InvokeItem();
                meta.Callback = callback;
                meta.ApiName = apiName;
                _backs[id] = meta;
                // The id is written into param before toJson below, so the client receives it. The
                // result must carry it back for onCallbackDefault to find the callback.
                param[FNParam.KEY_ID] = id; // 透传ID
            }

            String retValue = null;
            if (_client != null)
            {
                // With no client, the callback stays registered and null is returned.
                retValue = _client.invoke(apiName, param.toJson());
            }
            return retValue;
        }

        public bool setCallbackDefault(String callbackFuncName, String callbackObjectName)
        {
            if (callbackFuncName == null || callbackFuncName == "") return false;
            if (callbackObjectName == null || callbackObjectName == "") return false;
            return _client != null && _client.setCallbackDefault(callbackFuncName, callbackObjectName);
        }

        public void onCallbackDefault(String jsonStr)
        {
            if (jsonStr == null || jsonStr == "") return;
            FNResult result = new FNResult(jsonStr);

            String id = result[FNParam.KEY_ID];
            if (id == null) return;
            FNBack back = null;
            if (_backs.ContainsKey(id))
            {
                back = _backs[id].Callback;
            }
            String keep = result[FNParam.KEY_KEEP];
            // Removal happens before the callback runs. A result with keep "true" leaves the entry
            // in place for later results with the same id.
            if (keep == null || !string.Equals(keep, "true", StringComparison.OrdinalIgnoreCase)) RemoveBack(id);  // 不是保留
            if (back != null)
            {
                if (ObserveOnCallback != null)
                {
                    String apiName = result[FNParam.KEY_API];
                    // Observers are told only about results whose id matched a registered
                    // callback, and data is cast to string just as it is for the callback.
                    ObserveOnCallback(apiName, result.code, result.msg, (string)result.data);
                }
                back(result.code, result.msg, (string)result.data);
            }
        }

        private void RemoveBack(String id)
        {
            if (_backs.ContainsKey(id))
            {
                _backs.Remove(id);
            }
        }

        private String CreateCallbackId()
        {
            // Gives the current tick count, an underscore and a number from 1000000 to 1999999, so
            // the suffix always has seven digits.
            return DateTime.Now.Ticks + "_" + (_random.Next(1000000) + 1000000);
        }

        private class InvokeItem
        {
            internal string ApiName;
            internal FNBack Callback;
        }
    }
}
