/*
 * Forwards entity and list JSON work to JsonImplWithSimpleJSON, so callers such as FNEntity go
 * through this one internal class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CYRARIX
{
    internal class FNJsonUtil
    {
        public static void JsonStringToFNEntity(string jsonStr, FNEntity obj)
        {
            JsonImplWithSimpleJSON.JsonStringToFNEntity(jsonStr, obj);
        }

        public static string FNEntityToJsonString(FNEntity obj)
        {
            // Passes true here and false in the WithoutNull variant, and only the latter forwards
            // an output attribute type.
            return JsonImplWithSimpleJSON.FNEntityToJsonString(obj, true, null);
        }

        public static string FNEntityToJsonStringWithoutNull(FNEntity obj, Type jsonOutAttrType = null)
        {
            return JsonImplWithSimpleJSON.FNEntityToJsonString(obj, false, jsonOutAttrType);
        }

        public static List<T> parseList<T>(String jsonArrStr)
        {
            return JsonImplWithSimpleJSON.parseList<T>(jsonArrStr);
        }

        public static String listToString(IList list)
        {
            return JsonImplWithSimpleJSON.listToString(list);
        }
    }
}
