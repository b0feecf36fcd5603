/*
 * Keeps values under case-insensitive keys in two maps: a string map written by put or the
 * indexer, and an object map written by putObj. get reads them back and also falls back to public
 * properties of subclasses. JSON parsing and output go through FNJsonUtil, and copying between
 * entities is a JSON round trip. parseValue turns looked-up strings into typed values with a
 * default, and FillUrl appends the entity to a URL as a query string. Optional attribute types and
 * per-key parse types are stored on the entity and exposed through getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Linq;

namespace CYRARIX
{
    /// <summary>
    /// FNSDK的实体对象
    /// </summary>
    public class FNEntity
    {
        /// <summary>
        /// Attribute types chosen for general, input and output key mapping, where null means none
        /// is set. They are only stored and returned here.
        /// </summary>
        private Type _attrJsonKeyType = null;
        private Type _attrJsonKeyInType = null;
        private Type _attrJsonKeyOutType = null;
        /// <summary>
        /// Per-key types registered with setParseKeyType; lookup ignores case, like the value maps.
        /// </summary>
        private Dictionary<string, Type> _mapKeyType = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _mapStr = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, object> _mapObj = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>构造函数</summary>
        public FNEntity() { }

        /// <summary>构造函数</summary>
        /// <param name="jsonStr">json数据</param>
        public FNEntity(String jsonStr)
        {
            fromJson(jsonStr);
        }

        /// <summary>
        /// Copies through toJson and fromJson, so only what toJson emits is carried over, and the
        /// key-type map and attribute type settings of entity are not. A null entity leaves this
        /// one empty.
        /// </summary>
        public FNEntity(FNEntity entity)
        {
            if (entity != null)
            {
                fromJson(entity.toJson());
            }
        }

        /// <summary>解析json数据</summary>
        /// <param name="jsonStr">json字符串</param>
        public virtual void fromJson(String jsonStr)
        {
            FNJsonUtil.JsonStringToFNEntity(jsonStr, this);
        }

        /// <summary>自动映射成json数据，丢弃空值</summary>
        /// <returns>json字符串</returns>
        public virtual String toJson()
        {
            return FNJsonUtil.FNEntityToJsonStringWithoutNull(this);
        }

        /// <summary>映射成json数据，丢弃空值</summary>
        /// <typeparam name="T">使用指定的Key属性特性自定义实体属性名</typeparam>
        /// <returns>json字符串</returns>
        public virtual String toJson<T>() where T : BaseKeyAttribute
        {
            // Passes the chosen attribute type to the serializer, whereas toJson() passes none.
            return FNJsonUtil.FNEntityToJsonStringWithoutNull(this, typeof(T));
        }

        /// <summary>自动映射成json数据，不丢弃空值</summary>
        /// <returns>json字符串</returns>
        public String toJsonWithNull()
        {
            return FNJsonUtil.FNEntityToJsonString(this);
        }

        #region json得键值对

        /// <summary>json得键值对</summary>
        public Dictionary<string, string> getDictionary()
        {
            // Returns the live map rather than a copy, so changes made by the caller affect this
            // entity.
            return _mapStr;
        }
        /// <summary>json得键值对</summary>
        public Dictionary<string, object> getDictionaryObj()
        {
            return _mapObj;
        }
        /// <summary>设置键值对</summary>
        public FNEntity put(String key, String val)
        {
            if (key == null) return this;
            // A null value is stored as is, and an existing key that differs only in case is
            // overwritten.
            _mapStr[key] = val;
            return this;
        }
        /// <summary>从参数复制数据</summary>
        public FNEntity from(FNEntity param)
        {
            if (param != null)
            {
                // Uses the same JSON round trip as the copy constructor, but onto this existing
                // entity, and returns this for chaining.
                fromJson(param.toJson());
            }
            return this;
        }
        /// <summary>根据key获取value</summary>
        public String get(String key)
        {
            // Lookup order is string map, then a property with the exact name, then a property
            // matching case-insensitively, then the object map. A null stored value in the string
            // map is returned as null without falling through. The indexer ("Item") takes an
            // argument, so it is not read as a property.
            try
            {
                // A missing key throws KeyNotFoundException and a null key throws
                // ArgumentNullException; both are swallowed so the lookup moves on.
                return _mapStr[key];
            }
            catch (Exception) { }

            if (key != null && key.Length > 0)
            {
                PropertyInfo p = this.GetType().GetProperty(key);
                if (p != null && p.GetIndexParameters().Length == 0)
                {
                    // A property found by exact name ends the lookup even when its value is null,
                    // so the object map is not consulted for that key.
                    object obj = p.GetValue(this, null);
                    if (obj != null) return obj.ToString();
                    return null;
                }
                else
                {
                    foreach (PropertyInfo info in this.GetType().GetProperties())
                    {
                        if (info.Name != "Item" && String.Equals(info.Name, key, StringComparison.OrdinalIgnoreCase))
                        {
                            object obj = info.GetValue(this, null);
                            // Unlike the exact-name branch, a null value here keeps the search
                            // going.
                            if (obj != null) return obj.ToString();
                        }
                    }
                }
            }

            /* 通过putObj方法写入的map */
            try
            {
                // A null key throws here and is swallowed, so get(null) returns null.
                if (_mapObj.ContainsKey (key))
                {
                    Object valSet = _mapObj[key];
                    if (valSet != null)
                    {
                        // Lists are rendered as JSON array text. Any other value uses ToString,
                        // which for an FNEntity gives its JSON.
                        if (valSet is IList)
                        {
                            return listToString((IList)valSet);
                        }
                        else
                        {
                            return valSet.ToString();
                        }
                    }
                }
            }
            catch (Exception) { }

            return null;
        }
        /// <summary>根据key获取value</summary>
        public T get<T>(String key, T defaultValue)
        {
            // Example: with "5" stored under "n", get<int>("n", 0) returns 5; with "x" stored
            // instead, it returns 0.
            return parseValue<T>(get(key), defaultValue);
        }
        /// <summary>解析json数组数据</summary>
        public static List<T> parseList<T>(String jsonArrStr)
        {
            return FNJsonUtil.parseList<T>(jsonArrStr);
        }
        public static String listToString(IList list)
        {
            return FNJsonUtil.listToString(list);
        }
        /// <summary>解析类型</summary>
        public static T parseValue<T>(String str, T defaultValue)
        {
            // The default is returned when str is null, when parsing throws, or when T is none of
            // the handled types.
            Object val = defaultValue;
            if (str != null)
            {
                Type type = typeof(T);
                if (type == typeof(String))
                {
                    val = str;
                }
                else if (type == typeof(int))
                {
                    // Parse failures are swallowed and leave the default in place, and number
                    // parsing follows the current culture.
                    try { val = int.Parse(str); } catch (Exception) { }
                }
                else if (type == typeof(float))
                {
                    try { val = float.Parse(str); } catch (Exception) { }
                }
                else if (type == typeof(Double))
                {
                    try { val = Double.Parse(str); } catch (Exception) { }
                }
                else if (type == typeof(Int64))
                {
                    try { val = Int64.Parse(str); } catch (Exception) { }
                }
                else if (type == typeof(bool))
                {
                    // Any non-null string decides the result: "TRUE" or "1" give true, while "yes"
                    // or "" give false rather than the default.
                    val = String.Equals(str, "true", StringComparison.OrdinalIgnoreCase) || String.Equals(str, "1", StringComparison.OrdinalIgnoreCase);
                }
                else if (type == typeof(FNEntity) || type.IsSubclassOf(typeof(FNEntity)))
                {
                    // T needs a public parameterless constructor, and the new instance is filled
                    // from str as JSON.
                    FNEntity entity = (FNEntity)Activator.CreateInstance(type);
                    entity.fromJson(str);
                    val = entity;
                }
            }
            return (T)val;
        }
        /// <summary>设置key和value</summary>
        public FNEntity putObj(string key, object val)
        {
            if (key == null) return this;
            // Overwrites an existing key (case-insensitive), as put does.
            _mapObj[key] = val;
            return this;
        }
        /// <summary>根据key获取value</summary>
        public object getObj(string key)
        {
            Object val = null;
            try
            {
                // A missing or null key throws and is caught, so getObj returns null in both
                // cases.
                val = _mapObj[key];
            }
            catch (Exception) { }
            return val;
        }

        public String this[string key]
        {
            get { return get(key); }
            // Writes only to the string map, which get checks first, so a value set here hides a
            // property or object-map entry with the same key.
            set {  put(key, value); }
        }

        #endregion

        #region Url参数

        /// <summary>转换为Url参数（不进行编码）</summary>
        public string ToUrlQuery()
        {
            return FNUrlImpl.ToUrlQuery(this);
        }

        /// <summary>url字符串中追加参数（不进行编码）</summary>
        public string FillUrl(String url)
        {
            // A null url counts as empty.
            if (url == null) url = "";
            // Example: "a?x=1" with query "b=2" gives "a?x=1&b=2", and "a" gives "a?b=2". An empty
            // query still leaves the ? or & at the end.
            StringBuilder sb = new StringBuilder();
            sb.Append(url);
            if (!url.Contains("?"))
            {
                sb.Append('?');
            }
            else
            {
                sb.Append('&');
            }
            sb.Append(this.ToUrlQuery());
            return sb.ToString();
        }

        #endregion

        public void setParseKeyType(String key, Type type)
        {
            if (key != null)
            {
                // A null type can be stored, and getParseKeyType then returns null just as it does
                // for an unknown key.
                _mapKeyType[key] = type;
            }
        }

        public Type getParseKeyType(String key)
        {
            return _mapKeyType.ContainsKey(key) ? _mapKeyType[key] : null;
        }

        public void setCustomAttributeJsonKey<T>() where T : BaseKeyAttribute
        {
            // The generic setters accept only BaseKeyAttribute subtypes, while the internal Type
            // setters accept any Type without that check.
            _attrJsonKeyType = typeof(T);
        }

        public void setCustomAttributeJsonKeyNull()
        {
            _attrJsonKeyType = null;
        }

        internal void setCustomAttributeJsonKeyType(Type type)
        {
            _attrJsonKeyType = type;
        }

        public Type getCustomAttributeJsonKey()
        {
            return _attrJsonKeyType;
        }

        public void setCustomAttributeJsonKeyIn<T>() where T : BaseKeyAttribute
        {
            _attrJsonKeyInType = typeof(T);
        }

        public void setCustomAttributeJsonKeyInNull()
        {
            _attrJsonKeyInType = null;
        }

        internal void setCustomAttributeJsonKeyInType(Type type)
        {
            _attrJsonKeyInType = type;
        }

        public Type getCustomAttributeJsonKeyIn()
        {
            return _attrJsonKeyInType;
        }

        public void setCustomAttributeJsonKeyOut<T>() where T : BaseKeyAttribute
        {
            _attrJsonKeyOutType = typeof(T);
        }

        public void setCustomAttributeJsonKeyOutNull()
        {
            _attrJsonKeyOutType = null;
        }

        internal void setCustomAttributeJsonKeyOutType(Type type)
        {
            _attrJsonKeyOutType = type;
        }

        public Type getCustomAttributeJsonKeyOut()
        {
            return _attrJsonKeyOutType;
        }

        /// <summary>等价toJson</summary>
        public override string ToString()
        {
            return this.toJson();
        }

        public static implicit operator string(FNEntity source)
        {
            // A null entity converts to a null string rather than throwing.
            return source?.toJson();
        }

        public static implicit operator FNEntity(string source)
        {
            // Parses source as JSON into a plain FNEntity, never a subclass.
            FNEntity ret = new FNEntity();
            ret.fromJson(source);
            return ret;
        }
    }
}
