/*
 * Holds the SDK's result codes (1 success, -1 failure, -2 cancel), with exact-equality checks and
 * a short text tag for each code.
 */
namespace CYRARIX
{

    /// <summary>
    /// FNSDK的结果编码
    /// </summary>
    public class FNCode
    {
        /// <summary>成功</summary>
        public const int SUCC = 1;
        /// <summary>失败</summary>
        public const int FAIL = -1;
        /// <summary>取消</summary>
        public const int CANCEL = -2;


        public static bool isSucc(int code)
        {
            return code == SUCC;
        }

        public static bool isFail(int code)
        {
            return code == FAIL;
        }

        public static bool isCancel(int code)
        {
            return code == CANCEL;
        }

        /// <summary>
        /// Known codes map to their names, and any other code falls back to its decimal text, so 0
        /// gives "0" and 5 gives "5".
        /// </summary>
        public static string getTag(int code)
        {
            switch (code)
            {
                case SUCC: return "succ";
                case FAIL: return "fail";
                case CANCEL: return "cancel";
                default: return "" + code;
            }
        }
    }
}
