// Stand-in for Prime31's shared helpers: P31Error (an error a plugin reports; the stand-ins never
// report one) and Utils.logObject, which writes an object to the log.
using UnityEngine;

namespace Prime31
{
    public class P31Error
    {
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj);
        }
    }
}
