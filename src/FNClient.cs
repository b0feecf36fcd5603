namespace CYRARIX
{
    /// <summary>
    /// 插件客户端
    /// <para>
    /// 完成的接口调用，core作为中转站，不关注具体的接口。
    /// 
    /// 调用流程为 CYRARIX.invoke -> FNInvoker.invoke -> FNClient.invoke
    /// </para>
    /// </summary>
    public abstract class FNClient
    {
        /// <summary>
        /// Receives the API name and parameters already serialized to JSON; the returned string
        /// goes straight back to the caller of FNInvoker.invoke.
        /// </summary>
        public abstract string invoke(string apiName, string jsonStr);
        public abstract bool isSupport(string apiName);
        public abstract bool setCallbackDefault(string callbackFuncName, string callbackObjectName);
    }
}
