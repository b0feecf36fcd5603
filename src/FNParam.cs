namespace CYRARIX
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 封装业务参数
    /// </summary>
    public class FNParam : FNEntity
    {
        public const string KEY_ID = "_id_";

        public const string KEY_API = "_api_";

        /// <summary>
        /// 是否保留该对象，不进行上报
        /// </summary>
        public const string KEY_KEEP = "_keep_";

        public const string KEY_RESULT = "_result_";

        /// <summary>
        /// Default permit, use func 'put' add params.
        /// </summary>
        public FNParam() { }

        /// <summary>
        /// 请使用fromJson替代本方法
        /// </summary>
        /// <param name="jsonStr"></param>
        public FNParam(string jsonStr)
        {
            fromJson(jsonStr);
        }

        public override void fromJson(string jsonStr)
        {
            if (jsonStr != null)
            {//不是json则为result
                // Text that starts with "{" and has at least two characters is parsed as JSON. Any
                // other non-null text is stored whole as the result value. Null is ignored.
                if (jsonStr.Length > 1 && jsonStr.StartsWith("{"))
                {//json
                    base.fromJson(jsonStr);
                }else{//不是json则为result
                    putResult(jsonStr);
                }
            }        
        }

        /// <summary>
        /// String of api result, it use for native call unity with json string.
        /// </summary>
        /// <param name="result">The result.</param>
        public void putResult(string result)
        {
            this[KEY_RESULT] = result;
        }

        /// <summary>
        /// Dos api result exist.
        /// </summary>
        public string getReslut()
        {
            return this[KEY_RESULT];
        }

        public T getReslut<T>(T defaultValue)
        {
            return this.get<T>(KEY_RESULT, defaultValue);
        }

        /// <summary>
        /// Object of api result, it use for unity call native object.
        /// </summary>
        /// <param name="result">The result.</param>
        public void putResultObj(object result)
        {
            putObj(KEY_RESULT, result);
        }

        /// <summary>
        /// Dos api result exist.
        /// </summary>
        public object getReslutObj()
        {
            return getObj(KEY_RESULT);
        }

        public static List<T> parseList<T>(string jsonArrStr)
        {
            return FNEntity.parseList<T>(jsonArrStr);
        }

        public static string listToString(IList list)
        {
            return FNEntity.listToString(list);
        }
        
        public static T parseValue<T>(string str, T defaultValue)
        {
            return FNEntity.parseValue<T>(str, defaultValue);
        }
        
        /// <summary>
        /// Lets an FNParam be passed wherever a JSON string is expected. A null FNParam becomes a
        /// null string.
        /// </summary>
        public static implicit operator string(FNParam source)
        {
            if (source != null)
            {
                return source.toJson();
            }
            return null;
        }

        /// <summary>
        /// Turns any string into an FNParam. Non-JSON text ends up as the KEY_RESULT entry rather
        /// than failing.
        /// </summary>
        public static implicit operator FNParam(string source)
        {
            return new FNParam(source);
        }

    }
}
