/*
 * Converts between JSON text and FNEntity objects through SimpleJSON nodes and reflection. Reading
 * parses the text to a JSONObject and matches each key to a public property by its attribute
 * aliases or its name, ignoring case; the value is converted by JSONNodeToBaseType, or failing
 * that by JSONNodeToList. Keys that no property takes are kept in the entity's dynamic string or
 * object storage. Writing walks the properties, picks each output key by attribute priority, emits
 * values through BaseTypeAddToJSONNode or ListAddToJSONNode and then appends the dynamic entries.
 * Problems are logged through LogErr rather than thrown.
 */
namespace CYRARIX
{
    using SimpleJSON;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Text;
    using System;
    using UnityEngine;

    /**
     * json实现
     */
    class JsonImplWithSimpleJSON
    {
        /// <summary>
        /// Logs at Unity's normal log level; conversion problems are reported here and processing
        /// continues.
        /// </summary>
        private static void LogErr(string str)
        {
            Debug.Log(str);
        }

        /// <summary>
        /// with <see cref="JsonImplWithSimpleJSON.JSONObjectAll"/>
        /// </summary>
        /// <returns></returns>
        internal static string listToString(IList list)
        {
            // Each element is wrapped in JSONObjectAll, which writes the element's own ToString()
            // (numbers in the invariant culture) verbatim, and a null element as null. An element
            // is therefore emitted as raw JSON only if its ToString() already yields JSON. A null
            // list gives "[]".
            JSONArray json = new JSONArray();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // The index i always equals the array's current count, and SimpleJSON appends
                    // when an out-of-range index is set.
                    json[i] = new JSONObjectAll(list[i]);
                }
            }
            return json.ToString();
        }

        internal static List<T> parseList<T>(string jsonArrStr)
        {
            Type type = typeof(T);
            List<T> list = new List<T>();
            JSONArray json = null;
            try
            {
                // Parsing is wrapped so malformed text gives an empty list; a root that is valid
                // JSON but not an array makes AsArray null, which also gives an empty list.
                json = JSON.Parse(jsonArrStr).AsArray;
            }
            catch (Exception)
            {
                return list;
            }
            if (json == null)
            {
                return list;
            }

            MethodInfo method = typeof(List<>).MakeGenericType(type).GetMethod("Add");

            // Element entities are built with Activator.CreateInstance, so T needs a public
            // parameterless constructor.
            if (type.IsSubclassOf(typeof(FNEntity)) || type == typeof(FNEntity))
            {
                foreach (JSONNode jsonNode in json)
                {
                    FNEntity obj = (FNEntity)Activator.CreateInstance(type);
                    // An element may be either a JSON string holding serialized JSON or an inline
                    // object. An empty Value means it is an object, so that object is
                    // re-serialized before being handed to fromJson; a null element gives an
                    // empty entity.
                    string jsonStr = jsonNode.Value;
                    if (jsonStr == null || jsonStr == "")
                    {
                        jsonStr = jsonNode.AsObject?.ToString();
                    }
                    obj.fromJson(jsonStr);
                    method.Invoke(list, new object[] { obj });
                }
            }
            else
            {
                // Elements whose type JSONNodeToBaseType cannot handle are dropped silently, so
                // parseList<DateTime> always returns an empty list.
                foreach (JSONNode jsonNode in json)
                {
                    //obj: Value or String or FNEntity
                    object obj = new object();
                    if (JSONNodeToBaseType(jsonNode, type, ref obj))
                    {
                        method.Invoke(list, new object[] { obj });
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Text shorter than two characters is ignored. A root that parses to something other than
        /// an object makes the "as JSONObject" cast null, so "[]" leaves the entity unchanged.
        /// </summary>
        internal static void JsonStringToFNEntity(string jsonStr, FNEntity obj)
        {
            if (jsonStr == null || jsonStr.Length < 2)
            {
                return;
            }
            JSONObjectToFNEntity(JSON.Parse(jsonStr) as JSONObject, obj);
        }

        /// <summary>
        /// withNull decides whether null values are written as JSON null or left out;
        /// jsonOutAttrType, when set, names an attribute type whose key outranks every other key
        /// attribute.
        /// </summary>
        internal static string FNEntityToJsonString(FNEntity obj, bool withNull, Type jsonOutAttrType)
        {
            return FNEntityToJSONObject(obj, withNull, jsonOutAttrType).ToString();
        }

        /// <summary>
        /// with: <see cref= "JsonImplWithSimpleJSON.JSONNodeToList"/>
        ///       <see cref= "JsonImplWithSimpleJSON.JSONNodeToBaseType"/>
        /// </summary>
        private static void JSONObjectToFNEntity(JSONObject json, FNEntity obj)
        {
            // Fills obj in place; a null object or entity does nothing, and properties that no key
            // matches keep their current values.
            if (json == null || obj == null)
            {
                return;
            }
            IEnumerator enumerator = json.GetEnumerator();
            // The property list is read once and scanned for every JSON key, so the work grows
            // with keys times properties.
            PropertyInfo[] properties = obj.GetType().GetProperties();
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, JSONNode> current = (KeyValuePair<string, JSONNode>)enumerator.Current;
                if (current.Value == null)
                {
                    continue;
                }
                // hasSet marks a key taken by a property, and hasIgnore marks a key that names an
                // ignored property; either one keeps the key out of the dynamic storage.
                bool hasSet = false;
                bool hasIgnore = false;

                #region foreach
                foreach (PropertyInfo info in properties)
                {
                    #region start
                    string name = info.Name;
                    if (name == "Item")
                    {
                        continue;
                    }
                    //获取类型
                    Type infoType = obj.getParseKeyType(name);
                    if (infoType == null)
                    {
                        //对UDP的特殊处理, 因这是根据反射对JsonKey声明的类型，而本方法只能从外部进行识别
                        infoType = info.PropertyType;
                    }
                    else if (!(info.PropertyType.IsAssignableFrom(infoType)))
                    {
                        infoType = info.PropertyType;
                    }
                    #endregion

                    #region 取属性的key
                    //取属性注解
                    object[] customAttrs = info.GetCustomAttributes(false);
                    // Holds the aliases from all key attributes of one property; more than 100 in
                    // total would overrun this array.
                    string[] attrKey = new string[100];
                    int keyCnt = 0;
                    bool isIgnore = false;
                    // Every '|'-separated alias is accepted on input, so Key "uid|userId" matches
                    // either name, while the writers use only the first.
                    Action<object> pickKeyFunc = delegate (object o) {
                        string[] keyArr = (o as BaseKeyAttribute).Key.Split('|');
                        foreach (string key in keyArr)
                        {
                            attrKey[keyCnt++] = key;
                        }
                    };
                    if (customAttrs != null && customAttrs.Length > 0)
                    {
                        foreach (object attr in customAttrs)
                        {
                            Type attrType = attr.GetType();
                            // An ignore attribute skips this property; see isIgnore below.
                            if (attrType == typeof(JsonKeyIgnoreAttribute) || attrType == typeof(JsonKeyInIgnoreAttribute))
                            {
                                isIgnore = true;
                                break;
                            }
                            else if (attrType == typeof(JsonKeyAttribute))
                            {
                                pickKeyFunc(attr);
                            }
                            else if (attrType == typeof(JsonKeyInAttribute))
                            {
                                pickKeyFunc(attr);
                            }
                            else if ((obj.getCustomAttributeJsonKey() != null) && (attrType == obj.getCustomAttributeJsonKey()))
                            {
                                pickKeyFunc(attr);
                            }
                            else if ((obj.getCustomAttributeJsonKeyIn() != null) && (attrType == obj.getCustomAttributeJsonKeyIn()))
                            {
                                pickKeyFunc(attr);
                            }
                        }
                    }
                    #endregion

                    
                    //判断key
                    bool checkKey = false;
                    string jsonKey = current.Key;
                    // Aliases are compared ignoring case, and if none match, the property name
                    // itself is tried. A property Name marked [JsonKey("n")] therefore accepts
                    // "n", "N", "name" and "NAME".
                    if (keyCnt > 0)
                    {
                        for (int nKey = 0; nKey < keyCnt; nKey++)
                        {
                            if (string.Equals(attrKey[nKey], jsonKey, StringComparison.OrdinalIgnoreCase))
                            {
                                checkKey = true;
                                break;
                            }
                        }
                    }
                    if (!checkKey)
                    {
                        checkKey = string.Equals(name, current.Key, StringComparison.OrdinalIgnoreCase);
                    }
                    // An ignored property takes no value, and a key that names it is not kept on
                    // the entity either.
                    if (isIgnore)
                    {
                        if (checkKey) hasIgnore = true;
                        continue;
                    }
                    #region 开始赋值
                    if(checkKey)
                    {   //赋值
                        //to baseType
                        object outObj = new object();
                        // Scalars, enums and nested entities are tried first and List<T> second.
                        // The first property in reflection order that converts the value takes the
                        // key, and the break below stops any later property from also receiving
                        // it.
                        bool isBase = JSONNodeToBaseType(current.Value, infoType, ref outObj);
                        //to list
                        if (!isBase)
                        {
                            isBase = JSONNodeToList(current.Value, infoType, ref outObj);
                        }
                        //add
                        if (isBase)
                        {
                            try
                            {
                                info.SetValue(obj, outObj, null);
                            }
                            catch (Exception ex)
                            {
                                LogErr("FNJson SetValue(" + (string)obj + ", " + outObj + ") err: " + ex.Message);
                            }
                            // hasSet is set even when SetValue failed, so a rejected value is
                            // logged and then dropped rather than kept as a dynamic entry.
                            hasSet = true;
                            break;
                        }
                        else
                        {
                            // Only logged; later properties may still match, and if none takes the
                            // key it falls through to dynamic storage.
                            LogErr("FNJson not surpport type: " + infoType);
                        }
                    }//if end
                    #endregion
                }//for end
                #endregion

                // Keys no property took are stored dynamically, and their form depends on the
                // node's type.
                if(!hasIgnore && !hasSet)
                {
                    Type nodeType = current.Value.GetType();
                    //简单类型
                    if (nodeType == typeof(string) || nodeType == typeof(int)
                     || nodeType == typeof(float)  || nodeType == typeof(double)
                     || nodeType == typeof(long) || nodeType == typeof(bool))
                    {
                        obj.put(current.Key, (string)current.Value ?? "");
                    }
                    //一个json对象
                    else if (nodeType == typeof(JSONObject))
                    {
                        // A nested object is kept as an FNParam rebuilt from the object's JSON
                        // text.
                        FNParam param = new FNParam(current.Value.ToString());
                        obj.putObj(current.Key, param);
                    }
                    //jsonArr
                    else if(nodeType == typeof(JSONArray))
                    {
                        JSONArray arr = current.Value.AsArray;
                        // Empty arrays are not stored. The list's element type is taken from the
                        // first element only: [1, 2.5] builds a List<int> and [2.5, 1] builds a
                        // List<double>. If the first element is none of the kinds below, list
                        // stays null and a null value is stored under the key.
                        if (arr.Count > 0)
                        {
                            nodeType = arr[0].GetType();
                            IList list = null;
                            //解析jsonArray
                            if (nodeType == typeof(JSONString))
                            {
                                list = new List<string>();
                                foreach (JSONNode jsonNode in arr)
                                {
                                    list.Add(jsonNode.Value);
                                }
                            }
                            else if (nodeType == typeof(JSONNumber))
                            {
                                //int 与 double, long暂未实现
                                if (arr[0].Value.Contains("."))
                                {
                                    list = new List<double>();
                                    foreach (JSONNode jsonNode in arr)
                                    {
                                        list.Add(jsonNode.AsDouble);
                                    }
                                }
                                else
                                {
                                    list = new List<int>();
                                    foreach (JSONNode jsonNode in arr)
                                    {
                                        list.Add(jsonNode.AsInt);
                                    }
                                }
                            }
                            else if (nodeType == typeof(JSONBool))
                            {
                                list = new List<bool>();
                                {
                                    foreach (JSONNode jsonNode in arr)
                                    {
                                        list.Add(jsonNode.AsBool);
                                    }
                                }
                            }
                            else if (nodeType == typeof(JSONObject))
                            {
                                list = new List<FNParam>();
                                foreach (JSONNode jsonNode in arr)
                                {
                                    // The implicit string-to-FNParam conversion parses each
                                    // element's JSON text.
                                    FNParam param = jsonNode.ToString();
                                    list.Add(param);
                                }
                            }
                            obj.putObj(current.Key, list);
                        }
                    }
                    else
                    {
                        // Any other node is stored under the key as its string conversion, with ""
                        // in place of null.
                        obj.put(current.Key, (string)current.Value ?? "");
                    }
                }
            }            
        }

        //json转 ListType, return is good
        private static bool JSONNodeToList(JSONNode jsonNode, Type type, ref object outObj)
        {
            // isList becomes true for any List<T> target even when the node is not an array;
            // outObj is then left as the caller passed it.
            bool isList = false;
            Type genType = null;
            try
            {
                // Non-generic types make GetGenericTypeDefinition throw; the exception is
                // swallowed and genType stays null, so the type is reported as not a list.
                genType = type.GetGenericTypeDefinition();
            }
            catch (Exception)
            {
            }

            // Only List<T> itself matches; arrays, IList<T> and other collection types are not
            // handled.
            if ((genType != null) && (genType == typeof(List<>).GetGenericTypeDefinition()))
            {
                isList = true;
                if (jsonNode != null)
                {
                    JSONArray arr = jsonNode.AsArray;
                    if (arr != null)
                    {
                        Type childType = type.GetGenericArguments()[0];
                        Type listType = typeof(List<>).MakeGenericType(childType);
                        object list = Activator.CreateInstance(listType);
                        MethodInfo method = listType.GetMethod("Add");

                        //FNEntity[]
                        if (childType.IsSubclassOf(typeof(FNEntity)))
                        {
                            // Each child is read with JSONObjectToFNEntity; a child that is not an
                            // object has a null AsObject, which leaves a default-constructed
                            // entity in the list.
                            foreach (JSONNode childNode in arr)
                            {
                                FNEntity obj = (FNEntity)Activator.CreateInstance(childType);
                                JSONObjectToFNEntity(childNode.AsObject, obj);
                                method.Invoke(list, new object[] { obj });
                            }
                        }
                        //base type
                        else
                        {
                            // Children that fail conversion are skipped, so the list can be
                            // shorter than the JSON array.
                            foreach (JSONNode childNode in arr)
                            {
                                object obj = new object();
                                if (JSONNodeToBaseType(childNode, childType, ref obj))
                                {
                                    method.Invoke(list, new object[] { obj });
                                }
                            }
                        }
                        outObj = list;
                    }
                }//if end
            }//if type end
            return isList;
        }

        //json转 基本类型, return is good
        private static bool JSONNodeToBaseType(JSONNode jsonNode, Type type, ref object outObj)
        {
            // outObj is assigned only for handled types; false tells the caller to try list
            // conversion instead.
            bool outIsBase = true;
            if (type == typeof(string))
            {
                // A string target fed an object node gets that object's JSON text, so a property
                // can keep a nested object raw.
                if (jsonNode.GetType() == typeof(JSONObject))
                {
                    JSONObject json = jsonNode.AsObject;
                    if (json != null)
                    {
                        outObj = json.ToString();
                    }
                    else
                    {
                        outObj = jsonNode.Value.ToString();
                    }
                }
                else
                {
                    outObj = jsonNode.Value.ToString();
                }
            }
            else if (type == typeof(int))
            {
                // int, float and double use SimpleJSON's As* conversions, which do not throw on
                // unparsable input.
                outObj = jsonNode.AsInt;
            }
            else if (type == typeof(float))
            {
                outObj = jsonNode.AsFloat;
            }
            else if (type == typeof(double))
            {
                outObj = jsonNode.AsDouble;
            }
            else if (type == typeof(long))
            {
                // long is parsed from the node's text and falls back to 0 on failure; "12.0"
                // throws a FormatException and gives 0.
                try
                {
                    outObj = long.Parse(jsonNode.Value ?? "");
                }
                catch (Exception)
                {
                    outObj = 0L;
                }
            }
            else if (type == typeof(bool))
            {
                // String nodes are true only for "1" or "true" in any case, so "yes" gives false;
                // numeric nodes are true only when their int value is 1, so 2 gives false.
                if (jsonNode.IsString)
                {
                    if (string.Equals(jsonNode.Value, "1", StringComparison.OrdinalIgnoreCase) || string.Equals(jsonNode.Value, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        outObj = true;
                    }
                    else
                    {
                        outObj = false;
                    }
                }
                else if (jsonNode.IsNumber)
                {
                    if (jsonNode.AsInt == 1)
                    {
                        outObj = true;
                    }
                    else
                    {
                        outObj = false;
                    }
                }
                else
                {
                    outObj = jsonNode.AsBool;
                }
            }
            else if (type.IsSubclassOf(typeof(FNEntity)))
            {
                outObj = Activator.CreateInstance(type);
                JSONObject jsonSub = jsonNode.AsObject;
                string jsonStr = "";
                if(jsonSub == null)
                {
                    jsonStr = jsonNode.Value;
                }
                else
                {
                    jsonStr = jsonSub.ToString();
                }
                ((FNEntity)outObj).fromJson(jsonStr);
            }
            else if (type.IsSubclassOf(typeof(Enum)))
            {   //enum to int
                // Enum text is matched against the enum's names ignoring case; if no name matches,
                // it is parsed as an int, and if that also fails the value stays the int 0. For
                // example, "red" gives the Red member and "2" gives 2.
                outObj = 0;
                if (jsonNode.Value.GetType() == typeof(string))
                {
                    string str = jsonNode.Value;
                    bool isParse = false;
                    foreach(string n in Enum.GetNames(type))
                    {
                        if (string.Equals(str, n, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                outObj = Enum.Parse(type, n);
                                isParse = true;
                            }
                            catch(Exception)
                            {
                                continue;
                            }
                            break;
                        }
                    }
                    if (!isParse)
                    {
                        try
                        {
                            outObj = int.Parse(str);
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    outObj = jsonNode.AsInt;
                }
            }
            else
            {
                // Any other type, including List<T>, is reported as unhandled so the caller can
                // try JSONNodeToList.
                outIsBase = false;
            }
            return outIsBase;
        }

        /// <summary>
        /// <seealso cref="FNEntityToJSONObject"/>
        /// </summary>
        /// <param name="json">目标实体</param>
        /// <param name="type">该键的类型</param>
        /// <param name="key">该键的String名称</param>
        /// <param name="val">具体的值</param>
        /// <param name="withNull">是否加入空值</param>
        /// <param name="jsonOutAttrType">除JsonKey之外解析Key属性使用的类, 之前的版本中不存在, 为null或FNUDP.CustomJsonKeyAttribute</param>
        /// <returns></returns>
        private static bool BaseTypeAddToJSONNode(JSONNode json, Type type, string key, object val, bool withNull, Type jsonOutAttrType)
        {//基础类型
            // Writes one value under key, chosen by the declared type. A null value becomes JSON
            // null only when withNull is set and is otherwise left out; false is returned only for
            // types not handled here.
            bool isGood = true;
            if (type == typeof(string))
            {
                if (val == null)
                {
                    if (withNull)
                    {
                        json.Add(key, new JSONNull());
                    }
                }
                else
                {
                    json.Add(key, new JSONString((string)val));
                }
            }
            else if (type == typeof(int) || type == typeof(double) || type == typeof(float) || type == typeof(long))
            {
                if (val == null)
                {
                    if (withNull)
                    {
                        json.Add(key, new JSONNull());
                    }
                }
                else
                {
                    // Numbers are written in the invariant culture, as JSON needs a '.' decimal
                    // point whatever the current culture.
                    json.Add(key, new JSONNumber(Convert.ToString(val, CultureInfo.InvariantCulture)));
                }
            }
            else if (type == typeof(bool))
            {
                if (val == null)
                {
                    if (withNull)
                    {
                        json.Add(key, new JSONNull());
                    }
                }
                else
                {
                    json.Add(key, new JSONBool(val.ToString()));
                }
            }
            //Fn实体
            else if (type == typeof(FNEntity) || type.IsSubclassOf(typeof(FNEntity)))
            {
                FNEntity objIn = (FNEntity)val;
                if (objIn == null)
                {
                    if (withNull)
                    {
                        json.Add(key, new JSONNull());
                    }
                }
                else
                {
                    // A nested entity is written recursively with the same withNull and
                    // jsonOutAttrType settings.
                    JSONObject jsonIn = FNEntityToJSONObject(objIn, withNull, jsonOutAttrType);
                    if (jsonIn == null)
                    {
                        if (withNull)
                        {
                            json.Add(key, new JSONNull());
                        }
                    }
                    else
                    {
                        json.Add(key, jsonIn);
                    }
                }
            }
            //Enum
            else if (type == typeof(Enum) || type.IsSubclassOf(typeof(Enum)))
            {
                //val转为int
                json.Add(key, new JSONNumber((int)val));
            }
            else
            {
                // Types not handled here, such as List<T>, report false so the caller can try
                // ListAddToJSONNode.
                isGood = false;
            }
            return isGood;
        }

        //List to json
        private static bool ListAddToJSONNode(JSONNode json, Type type, string key, object val, bool withNull, Type jsonOutAttrType)
        {
            // Returns true for every List<T> type, including a null list, which becomes JSON null
            // or is left out depending on withNull.
            bool isGood = false;
            Type genType = null;
            try
            {
                genType = type.GetGenericTypeDefinition();
            }
            catch (Exception)
            {
            }

            if ((genType != null) && (genType == typeof(List<>).GetGenericTypeDefinition()))
            {
                isGood = true;
                //简单列表
                if (val == null)
                {
                    if(withNull)
                        json.Add(key, new JSONNull());
                }
                else
                {
                    Type childType = type.GetGenericArguments()[0];
                    JSONArray jArr = new JSONArray();
                    foreach (object childVal in (IEnumerable)val)
                    {
                        // Adding to a JSONArray appends and ignores the key. Null elements without
                        // withNull, and elements of unhandled types such as nested lists, are
                        // dropped silently because the return value is not checked.
                        BaseTypeAddToJSONNode(jArr, childType, key, childVal, withNull, jsonOutAttrType);
                    }
                    json.Add(key, jArr);
                }
            }
            return isGood;
        }

        /// <param name="jsonOutAttrType">除JsonKey之外解析Key属性使用的类, 之前的版本中不存在, 为null或FNUDP.CustomJsonKeyAttribute</param>
        private static JSONObject FNEntityToJSONObject(FNEntity obj, bool withNull, Type jsonOutAttrType)
        {
            JSONObject json = new JSONObject();
            // A null entity gives an empty JSON object, never null.
            if (obj == null)
            {
                return json;
            }

            PropertyInfo[] properties = obj.GetType().GetProperties();
            //可变对象
            foreach (PropertyInfo info in properties)
            {
                if (info.Name == "Item")
                {
                    continue;
                }
                object val = info.GetValue(obj, null);
                string jsonKey = info.Name;
                //获取最低级的key
                object[] customAttrs = info.GetCustomAttributes(false);
                if(customAttrs != null)
                {
                    string uDJsonKey = null;
                    string uDJsonKeyOut = null;
                    string jsonKeyLow = null;
                    string jsonKeyOutLow = null;
                    string udpJsonKeyOut = null;
                    bool hasIgnore = false;

                    // On output the ignore attributes are JsonKeyIgnore and JsonKeyOutIgnore, and
                    // the In variants do not apply.
                    foreach (object attr in customAttrs)
                    {
                        Type attrClz = attr.GetType();
                        //获取最低key
                        if (jsonOutAttrType != null && attrClz == jsonOutAttrType)
                        {
                            udpJsonKeyOut = ((BaseKeyAttribute)attr).Key.Split('|')[0];
                        }
                        else if (obj.getCustomAttributeJsonKeyOut() != null && attrClz == obj.getCustomAttributeJsonKeyOut())
                        {
                            uDJsonKeyOut = ((BaseKeyAttribute)attr).Key.Split('|')[0];
                        }
                        else if (obj.getCustomAttributeJsonKey() != null && attrClz == obj.getCustomAttributeJsonKey())
                        {
                            uDJsonKey = ((BaseKeyAttribute)attr).Key.Split('|')[0];
                        }
                        //ignore
                        else if (attrClz == typeof(JsonKeyIgnoreAttribute) || attrClz == typeof(JsonKeyOutIgnoreAttribute))
                        {
                            hasIgnore = true;
                            break;
                        }
                        //normal
                        else if (attrClz == typeof(JsonKeyAttribute))
                        {
                            jsonKeyLow = ((JsonKeyAttribute)attr).Key.Split('|')[0];
                        }
                        else if (attrClz == typeof(JsonKeyOutAttribute))
                        {
                            jsonKeyOutLow = ((JsonKeyOutAttribute)attr).Key.Split('|')[0];
                            break;
                        }
                    }//for end

                    if (hasIgnore)
                    {
                        continue;
                    }

                    // Output key priority is jsonOutAttrType, the entity's custom out-key, the
                    // entity's custom key, JsonKeyOut, JsonKey and then the property name, each
                    // using only its first alias. For example, UserId marked
                    // [JsonKey("uid|user_id")] is written as "uid", and adding [JsonKeyOut("u")]
                    // writes it as "u".
                    if (udpJsonKeyOut != null && udpJsonKeyOut.Length > 0)
                    {
                        jsonKey = udpJsonKeyOut;
                    }
                    else if (uDJsonKeyOut != null && uDJsonKeyOut.Length > 0)
                    {
                        jsonKey = uDJsonKeyOut;
                    }
                    else if (uDJsonKey != null && uDJsonKey.Length > 0)
                    {
                        jsonKey = uDJsonKey;
                    }
                    else if (jsonKeyOutLow != null && jsonKeyOutLow.Length > 0)
                    {
                        jsonKey = jsonKeyOutLow;
                    }
                    else if (jsonKeyLow != null && jsonKeyLow.Length > 0)
                    {
                        jsonKey = jsonKeyLow;
                    }
                }//end

                // Conversion follows the declared property type, not the runtime value's type, so
                // a property declared as object is logged as unsupported and left out.
                Type type = info.PropertyType;

                //基础类型添加
                bool isGood = BaseTypeAddToJSONNode(json, type, jsonKey, val, withNull, jsonOutAttrType);
                if (!isGood)
                {
                    isGood = ListAddToJSONNode(json, type, jsonKey, val, withNull, jsonOutAttrType);
                }
                if (!isGood)
                {
                    LogErr("FNJson not surpport type: " + type);
                }
            }//for each

            //动态添加的键
            Dictionary<string, string> dic = obj.getDictionary();
            // Dynamic entries are written after the properties; SimpleJSON's Add replaces an
            // existing key, so a dynamic entry overwrites a property written under the same key.
            foreach (KeyValuePair<string, string> keyValue in dic)
            {
                string key = keyValue.Key;
                object val = keyValue.Value;
                // Every dynamic string entry is written as a JSON string, so a stored "5" comes
                // out as "5" in quotes, not as the number 5.
                Type type = typeof(string);
                if (val == null)
                {
                    if (withNull)
                    {
                        json.Add(key, new JSONNull());
                    }
                }
                else
                {
                    BaseTypeAddToJSONNode(json, type, key, val, withNull, jsonOutAttrType);
                }
            }
            Dictionary<string, object> dicObj = obj.getDictionaryObj();
            foreach (KeyValuePair<string, object> keyValue in dicObj)
            {
                string key = keyValue.Key;
                object val = keyValue.Value;
                if (val == null)
                {
                    if (withNull)
                    {
                        json.Add(key, new JSONNull());
                    }
                }
                else
                {
                    // Object entries use the value's runtime type, so a stored List<int> becomes
                    // an array and a stored FNParam becomes a nested object; anything else is
                    // logged and left out.
                    Type type = val.GetType();
                    bool isGood = BaseTypeAddToJSONNode(json, type, key, val, withNull, jsonOutAttrType);
                    if (!isGood)
                    {
                        isGood = ListAddToJSONNode(json, type, key, val, withNull, jsonOutAttrType);
                    }
                    if (!isGood)
                    {
                        LogErr("\nFNJson not surpport type: " + type);
                    }
                }

            }
            return json;
        }

        //with JsonImplWithSimpleJSON
        internal class JSONObjectAll : JSONNode
        {
            /// <summary>
            /// A node that serializes as the wrapped object's ToString() in the invariant culture,
            /// or as null. Value returns the same text, and the Tag reports Object so SimpleJSON
            /// treats it as a container.
            /// </summary>
            private object m_Data;

            public JSONObjectAll(object entity)
            {
                m_Data = entity;
            }

            /// <summary>
            /// Reporting Object makes SimpleJSON treat the node as a container when writing the
            /// array.
            /// </summary>
            public override JSONNodeType Tag
            {
                get
                {
                    return JSONNodeType.Object;
                }
            }

            public override string Value
            {
                get
                {
                    return this.m_Data == null ? "null" : Convert.ToString(this.m_Data, CultureInfo.InvariantCulture);
                }
                set
                {
                    // The setter stores the string itself, so a later Value read returns that same
                    // text.
                    this.m_Data = value;
                }
            }

            internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
            {
                // Value is appended with no quoting or escaping, and indent and mode are ignored,
                // so the number 1.5 is written as 1.5 and the string abc as bare abc.
                aSB.Append(Value);
            }
        }
    }
}
