/*
 * Checks what CYRARIXApi forwards to a plug-in client and how it routes native answers back to
 * callbacks. Each client records every call it receives in its static Calls list. That lets a test
 * assert which calls reached the client and with what JSON. It also lets a test pull the callback
 * id the API placed in the last invoke's JSON and build a fake native answer for
 * onCallbackDefault. Tests that set FNInvoker's static observers clear them in finally, so no
 * other test sees them.
 */
using System.Collections.Generic;
using CYRARIX;
using Xunit;

namespace CYRARIX.Tests
{
    /// <summary>
    /// A plug-in client standing in for the native side: it supports "pay" alone and records
    /// what it is handed. CYRARIXApi keeps one invoker per client type, so each test has its own
    /// subclass, and the statics here are per subclass.
    /// </summary>
    public abstract class RecordingClient<TSelf> : FNClient
    {
        /// <summary>
        /// TSelf is not used in the body; it only makes each RecordingClient&lt;X&gt; a distinct
        /// closed generic type, and each closed type has its own copy of these static fields.
        /// </summary>
        public static List<string> Calls = new List<string>();
        public static FNInvoker Invoker;

        public static string LastId
        {
            // Splits the last recorded call at its first space only, so spaces inside the JSON
            // stay in the second part, then parses that JSON and reads its id; it is meant for use
            // right after an invoke and throws on an empty Calls list.
            get { return new FNParam(Calls[Calls.Count - 1].Split(' ', 2)[1])[FNParam.KEY_ID]; }
        }

        public void setInvoker(FNInvoker invoker)
        {
            Invoker = invoker;
        }

        public override string invoke(string apiName, string jsonStr)
        {
            Calls.Add(apiName + " " + jsonStr);
            return "ret:" + apiName;
        }

        public override bool isSupport(string apiName)
        {
            Calls.Add("isSupport " + apiName);
            return apiName == "pay";
        }

        public override bool setCallbackDefault(string callbackFuncName, string callbackObjectName)
        {
            Calls.Add("default " + callbackFuncName + " " + callbackObjectName);
            return true;
        }
    }

    public class SupportClient : RecordingClient<SupportClient> { }
    public class InvokeClient : RecordingClient<InvokeClient> { }
    public class CallbackClient : RecordingClient<CallbackClient> { }
    public class KeepClient : RecordingClient<KeepClient> { }
    public class DefaultClient : RecordingClient<DefaultClient> { }

    // One class, so that the tests that set FNInvoker's static observers never run side by side.
    public class ApiTests
    {
        [Fact]
        public void IsSupport_AsksTheClientOnlyForANamedApi()
        {
            Assert.True(CYRARIXApi<SupportClient>.isSupport("pay"));
            Assert.False(CYRARIXApi<SupportClient>.isSupport("share"));
            // null and "" are answered false without asking the client, as the expected Calls list
            // shows.
            Assert.False(CYRARIXApi<SupportClient>.isSupport(null));
            Assert.False(CYRARIXApi<SupportClient>.isSupport(""));
            Assert.Equal(new[] { "isSupport pay", "isSupport share" }, SupportClient.Calls);
        }

        [Fact]
        public void Invoke_HandsNameAndJsonToTheClientAndReturnsItsAnswer()
        {
            List<string> seen = new List<string>();
            FNInvoker.ObserveOnInvoke = (api, param) => seen.Add(api);
            try
            {
                FNParam param = new FNParam();
                param.put("amount", "6");
                Assert.Equal("ret:pay", CYRARIXApi<InvokeClient>.invoke("pay", param));
                // With no parameters the client still receives "{}" as the JSON.
                Assert.Equal("ret:login", CYRARIXApi<InvokeClient>.invoke("login"));
                // An empty name returns null and never reaches the client, yet ObserveOnInvoke is
                // still called with it.
                Assert.Null(CYRARIXApi<InvokeClient>.invoke(""));
                Assert.Equal(new[] { "pay {\"amount\":\"6\"}", "login {}" }, InvokeClient.Calls);
                Assert.Equal(new[] { "pay", "login", "" }, seen);
            }
            finally
            {
                FNInvoker.ObserveOnInvoke = null;
            }
        }

        [Fact]
        public void Callback_IsCalledOnceWithTheResult()
        {
            List<string> got = new List<string>();
            List<string> seen = new List<string>();
            FNInvoker.ObserveOnCallback = (api, code, msg, data) => seen.Add(api + " " + code + " " + msg + " " + data);
            try
            {
                CYRARIXApi<CallbackClient>.invoke("pay", new FNParam(), (code, msg, data) => got.Add(code + " " + msg + " " + data));
                // A fake native answer addressed to the id the API sent along with the invoke.
                string answer = "{\"_id_\":\"" + CallbackClient.LastId + "\",\"_api_\":\"pay\",\"code\":1,\"msg\":\"ok\",\"data\":{\"order\":\"7\"}}";
                CYRARIXApi<CallbackClient>.onCallbackDefault(answer);
                // The repeated answer and the null and empty ones must neither call the callback
                // again nor throw, so the callback fires exactly once.
                CYRARIXApi<CallbackClient>.onCallbackDefault(answer);
                CYRARIXApi<CallbackClient>.onCallbackDefault(null);
                CYRARIXApi<CallbackClient>.onCallbackDefault("");
                Assert.Equal(new[] { "1 ok {\"order\":\"7\"}" }, got);
                Assert.Equal(new[] { "pay 1 ok {\"order\":\"7\"}" }, seen);
            }
            finally
            {
                FNInvoker.ObserveOnCallback = null;
            }
        }

        [Fact]
        public void Callback_KeepHoldsItAndSetCallbackOrKeepParamDropsOlderOnes()
        {
            List<string> got = new List<string>();
            CYRARIXApi<KeepClient>.invoke("pay", (code, msg, data) => got.Add("pay"));
            // An answer with keep set to "true" leaves the pay callback registered, so both
            // deliveries reach it.
            string kept = "{\"_id_\":\"" + KeepClient.LastId + "\",\"_keep_\":\"true\"}";
            CYRARIXApi<KeepClient>.onCallbackDefault(kept);
            CYRARIXApi<KeepClient>.onCallbackDefault(kept);

            CYRARIXApi<KeepClient>.invoke("setCallbackLogin", (code, msg, data) => got.Add("older login"));
            string older = KeepClient.LastId;
            // A second setCallbackLogin, differing only in case, replaces the first, so the older
            // id no longer reaches any callback.
            CYRARIXApi<KeepClient>.invoke("SETCALLBACKLOGIN", (code, msg, data) => got.Add("newer login"));
            string newer = KeepClient.LastId;
            FNParam keep = new FNParam();
            keep.put(FNParam.KEY_KEEP, "true");
            CYRARIXApi<KeepClient>.invoke("share", (code, msg, data) => got.Add("older share"));
            string olderShare = KeepClient.LastId;
            // Passing the keep key in the param makes this second "share" drop the first one as
            // well.
            CYRARIXApi<KeepClient>.invoke("share", keep, (code, msg, data) => got.Add("newer share"));
            string newerShare = KeepClient.LastId;
            foreach (string id in new[] { older, newer, olderShare, newerShare })
            {
                CYRARIXApi<KeepClient>.onCallbackDefault("{\"_id_\":\"" + id + "\"}");
            }
            Assert.Equal(new[] { "pay", "pay", "newer login", "newer share" }, got);
        }

        [Fact]
        public void SetCallbackDefault_HandsMethodAndObjectNamesToTheClient()
        {
            // The client receives the method group's name, OnNativeAnswer, rather than a delegate.
            Assert.True(CYRARIXApi<DefaultClient>.setCallbackDefault(OnNativeAnswer, "GameRoot"));
            // An empty object name gives false and is never handed to the client.
            Assert.False(CYRARIXApi<DefaultClient>.setCallbackDefault(OnNativeAnswer, ""));
            Assert.Equal(new[] { "default OnNativeAnswer GameRoot" }, DefaultClient.Calls);
            // By this point the API has handed the client an invoker.
            Assert.NotNull(DefaultClient.Invoker);
        }

        private static void OnNativeAnswer(string jsonStr)
        {
        }
    }
}
