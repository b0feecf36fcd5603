/*
 * Runs the CYRARIX API against DemoClient, which supports "pay" alone. When the JSON handed to its
 * invoke carries a callback id, it stamps a successful FNResult with that id and the api name and
 * passes the result's JSON to the invoker's default callback before returning, so setInvoker must
 * have run before such a call. Main also registers OnNativeMessage to forward native answers to
 * onCallbackDefault, then round-trips a Player through JSON and a URL query.
 */
using System;
using CYRARIX;

namespace CYRARIX.Example
{
    /// <summary>
    /// Stands in for the native side of a plug-in: it knows "pay", reads the parameters that it is
    /// handed and answers a call that carries a callback id through the invoker, as the native
    /// side does.
    /// </summary>
    public class DemoClient : FNClient
    {
        private FNInvoker _invoker;

        public void setInvoker(FNInvoker invoker)
        {
            _invoker = invoker;
        }

        public override bool isSupport(string apiName)
        {
            return apiName == "pay";
        }

        public override string invoke(string apiName, string jsonStr)
        {
            FNParam param = new FNParam(jsonStr);
            string amount = param["amount"];
            // Only a call whose JSON carries an id is answered through the invoker; without one,
            // the returned string is the whole reply.
            string id = param[FNParam.KEY_ID];
            if (id != null)
            {
                FNResult result = new FNResult();
                result.code = FNCode.SUCC;
                result.msg = "paid " + amount;
                result.data = new FNParam();
                result.data.put("order", "A-" + amount);
                // Putting the id and api name on the result is what lets onCallbackDefault find
                // the callback waiting under that id.
                result[FNParam.KEY_ID] = id;
                result[FNParam.KEY_API] = apiName;
                _invoker.onCallbackDefault(result.toJson());
            }
            return "accepted " + amount;
        }

        public override bool setCallbackDefault(string callbackFuncName, string callbackObjectName)
        {
            Console.WriteLine("native side will call " + callbackObjectName + "." + callbackFuncName);
            return true;
        }
    }

    public class Player : FNEntity
    {
        [JsonKey("uid|userId")]
        public long Id { get; set; }
        public string Name { get; set; }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("isSupport(pay): " + CYRARIXApi<DemoClient>.isSupport("pay"));

            FNParam param = new FNParam();
            param.put("amount", "6");
            string ret = CYRARIXApi<DemoClient>.invoke("pay", param, (code, msg, data) =>
                Console.WriteLine("callback: " + FNCode.getTag(code) + ", " + msg + ", " + data));
            Console.WriteLine("invoke returned: " + ret);
            Console.WriteLine("setCallbackDefault: " + CYRARIXApi<DemoClient>.setCallbackDefault(OnNativeMessage, "GameRoot"));

            Player player = new Player();
            // "userId" is Id's second alias, and "name" differs from Name only in case; "level"
            // has no property, so it is kept and read back through the indexer.
            player.fromJson("{\"userId\":42,\"name\":\"Ann\",\"level\":\"7\"}");
            Console.WriteLine("fromJson: " + player.Id + " " + player.Name + ", level " + player["level"]);
            Console.WriteLine("toJson: " + player.toJson());
            Console.WriteLine("ToUrlQuery: " + player.ToUrlQuery());
        }

        // The default callback: the native side calls the method of this name on the named object.
        public static void OnNativeMessage(string jsonStr)
        {
            CYRARIXApi<DemoClient>.onCallbackDefault(jsonStr);
        }
    }
}
