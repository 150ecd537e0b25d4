// Stand-in for Prime31's shared helpers: P31Error (an error a plugin reports) and Utils.logObject,
// which writes an object to the log.
using System.Collections;
using UnityEngine;

namespace Prime31
{
    public class P31Error
    {
        public string message = "";

        public override string ToString()
        {
            return message;
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(Describe(obj));
        }

        static string Describe(object obj)
        {
            if (obj == null) return "null";
            if (obj is string) return (string)obj;
            if (obj is IDictionary)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("{");
                foreach (DictionaryEntry e in (IDictionary)obj)
                    sb.Append(sb.Length > 1 ? ", " : "").Append(e.Key).Append(": ").Append(Describe(e.Value));
                return sb.Append("}").ToString();
            }
            if (obj is IEnumerable)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("[");
                foreach (object o in (IEnumerable)obj)
                    sb.Append(sb.Length > 1 ? ", " : "").Append(Describe(o));
                return sb.Append("]").ToString();
            }
            return obj.ToString();
        }
    }
}
