/*
 * Thin wrappers over Newtonsoft.Json that serialize objects or lists as indented JSON and turn
 * JSON text back into T or List<T>. Only IOException is caught. The serializers then print it and
 * return "Eorr", while the readers rethrow, and other errors such as malformed JSON reach the
 * caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DalviTec
{
    public class TxtToJson
    {
        public static string GetJson<T>(T obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, Formatting.Indented);
            }
            catch (System.IO.IOException ex)
            {
                Console.WriteLine(ex.ToString());
                return "Eorr";
            }
        }

        public static T GetModel<T>(string strjson)
        {
            try
            {
                // Uses the non-generic overload and casts, so the runtime type produced is exactly
                // typeof(T).
                return (T)JsonConvert.DeserializeObject(strjson, typeof(T));
            }
            catch (System.IO.IOException ex)
            {
                throw ex;
            }
        }

        public static string GetListJson<T>(List<T> obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, Formatting.Indented);
            }
            catch (System.IO.IOException ex)
            {
                Console.WriteLine(ex.ToString());
                return "Eorr";
            }
        }

        public static List<T> GetListModel<T>(string strjson)
        {
            try
            {
                // A JSON "null" input returns null rather than an empty list.
                return JsonConvert.DeserializeObject<List<T>>(strjson);
            }
            catch (System.IO.IOException ex)
            {
                throw ex;
            }
        }

    }
}
