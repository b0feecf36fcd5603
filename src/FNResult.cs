/*
 * Carries a callback's outcome as an FNParam with added code, msg and data properties, where code
 * is compared against SUCC, FAIL and CANCEL. Conversions to and from string go through toJson and
 * fromJson, so a string that does not start with '{' is stored as the result instead of being
 * parsed into fields.
 */
namespace CYRARIX
{
    /// <summary>
    /// 封装回调参数，继承自FNParam,和FNParam采用同样的键值对模式（也可直接当做普通FNParam进行操作）
    /// 可通过catch获得相关的值。
    /// </summary>
    public class FNResult : FNParam
    {
        /// <summary>
        /// 回调code为：成功
        /// </summary>
        public const int SUCC = 1;

        /// <summary>
        /// 回调code：失败
        /// </summary>
        public const int FAIL = -1;

        /// <summary>
        /// 回调code：取消
        /// </summary>
        public const int CANCEL = -2;

        public int code { get; set; }

        public string msg { get; set; }

        public FNParam data { get; set; }

        public FNResult() { }

        public FNResult(string jsonStr)
        {
            fromJson(jsonStr);
        }

        /// <summary>
        /// A null FNResult converts to a null string rather than to an empty JSON object.
        /// </summary>
        public static implicit operator string(FNResult source)
        {
            if (source != null)
            {
                return source.toJson();
            }
            return null;
        }

        public static implicit operator FNResult(string source)
        {
            FNResult result = new FNResult();
            result.fromJson(source);
            return result;
        }

    }
}
