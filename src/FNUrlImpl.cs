/*
 * Turns an FNEntity into a URL query string of escaped key=value pairs joined by '&'. Public
 * properties come first, each named by the same attribute priority the JSON writer uses, then the
 * entity's dynamic string entries, then its dynamic object entries. Pairs with a null value or an
 * empty key are left out entirely, and a null entity gives an empty string.
 */
namespace CYRARIX
{
    using System.Reflection;
    using System.Text;
    using UnityEngine;

    class FNUrlImpl
    {
        private static string UrlEncode(string str)
        {
            if (str != null)
            {
                return WWW.EscapeURL(str);
            }
            return "";
        }

        public static string ToUrlQuery(FNEntity obj)
        {
            StringBuilder sb = new StringBuilder();
            if (obj == null){
                return "";
            }

            // True once the first pair has been written. It puts "&" before each later pair, for
            // example "a=1&b=2".
            bool hasPair = false;
            // C# exposes an indexer as a property named "Item", so it is skipped here; reading it
            // through GetValue without an index argument would fail.
            foreach (PropertyInfo info in obj.GetType().GetProperties())
            {
                if (info.Name == "Item"){
                    continue;
                }
                object val = info.GetValue(obj, null);
                string jsonKey = info.Name;
                //获取最低级的key
                object[] customAttrs = info.GetCustomAttributes(false);
                if (customAttrs != null)
                {
                    string uDJsonKey = null;
                    string uDJsonKeyOut = null;
                    string jsonKeyLow = null;
                    string jsonKeyOutLow = null;
                    bool hasIgnore = false;

                    foreach (object attr in customAttrs)
                    {
                        //获取最低key
                        System.Type attrClz = attr.GetType();
                        // Unlike the JSON writer, only JsonKeyIgnoreAttribute removes a property
                        // from the query; JsonKeyOutIgnoreAttribute is not checked here.
                        if (attrClz == typeof(JsonKeyIgnoreAttribute))
                        {
                            hasIgnore = true;
                            break;
                        }
                        if(obj.getCustomAttributeJsonKey() != null && attrClz == obj.getCustomAttributeJsonKey())
                        {
                            // As in the JSON writer, only the first of the "|" aliases is used.
                            uDJsonKey = ((BaseKeyAttribute)attr).Key.Split('|')[0];
                        }
                        else if (obj.getCustomAttributeJsonKeyOut() != null && attrClz == obj.getCustomAttributeJsonKeyOut())
                        {
                            uDJsonKeyOut = ((BaseKeyAttribute)attr).Key.Split('|')[0];
                        }
                        else if (attrClz == typeof(JsonKeyAttribute))
                        {
                            jsonKeyLow = ((JsonKeyAttribute)attr).Key.Split('|')[0];
                        }
                        else if (attrClz == typeof(JsonKeyOutAttribute))
                        {
                            jsonKeyOutLow = ((JsonKeyOutAttribute)attr).Key.Split('|')[0];
                        }
                    }//for end
                    if (hasIgnore){
                        continue;
                    }
                    // Key priority is the entity's own out-key attribute, then its own key
                    // attribute, then JsonKeyOut, then JsonKey, and finally the property name; an
                    // empty key falls through to the next. For example, a property Foo marked
                    // [JsonKey("a|b")] and [JsonKeyOut("c")] is written as "c=...", and with only
                    // the JsonKey it is written as "a=...".
                    if (uDJsonKeyOut != null && uDJsonKeyOut.Length > 0) {
                        jsonKey = uDJsonKeyOut;
                    } else if (uDJsonKey != null && uDJsonKey.Length > 0) {
                        jsonKey = uDJsonKey;
                    } else if (jsonKeyOutLow != null && jsonKeyOutLow.Length > 0) {
                        jsonKey = jsonKeyOutLow;
                    } else if (jsonKeyLow != null && jsonKeyLow.Length > 0) {
                        jsonKey = jsonKeyLow;
                    }
                }//取属性key, end

                // Keys and values are escaped separately, and the value is written with its
                // ToString() text.
                if (jsonKey != null && jsonKey.Length > 0 && val != null)
                {
                    if (hasPair)
                        sb.Append('&');
                    sb.Append(UrlEncode(jsonKey));
                    sb.Append("=");
                    sb.Append(val == null ? "" : UrlEncode(val.ToString()));
                    hasPair = true;
                }
            }//for each
             //动态添加的键
            System.Collections.Generic.Dictionary<string, string> dic = obj.getDictionary();
            foreach (System.Collections.Generic.KeyValuePair<string, string> keyValue in dic)
            {
                string key = keyValue.Key;
                object val = keyValue.Value;
                if (key != null && key.Length > 0 && val != null)
                {
                    if (hasPair)
                        sb.Append('&');
                    sb.Append(UrlEncode(key));
                    sb.Append("=");
                    sb.Append(val == null ? "" : UrlEncode(val.ToString()));
                    hasPair = true;
                }
            }
            // Object entries are written with their ToString() text, so a list or nested entity is
            // not expanded into further pairs.
            System.Collections.Generic.Dictionary<string, object> dicObj = obj.getDictionaryObj();
            foreach (System.Collections.Generic.KeyValuePair<string, object> keyValue in dicObj)
            {
                string key = keyValue.Key;
                object val = keyValue.Value;
                if (key != null && key.Length > 0 && val != null)
                {
                    if (hasPair)
                        sb.Append('&');
                    sb.Append(UrlEncode(key));
                    sb.Append("=");
                    sb.Append(val == null ? "" : UrlEncode(val.ToString()));
                    hasPair = true;
                }
            }

            return sb.ToString();
        }
    }
}
