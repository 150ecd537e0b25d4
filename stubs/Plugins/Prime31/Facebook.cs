// Stand-in for Prime31's Facebook plugin (FacebookCombo, Facebook, FacebookManager): the service is
// not rebuilt. A login opens a session at once and raises sessionOpenedEvent; no other event is
// ever raised.
using System;
using System.Collections.Generic;

#pragma warning disable 67 // the events but the session are never raised

namespace Prime31
{
    public static class FacebookCombo
    {
        public static void init() { }
        /// <summary>
        /// The permissions are ignored and no login dialog appears in this stub, unlike the plugin,
        /// which asks the user to grant them through Facebook.
        /// </summary>
        public static void loginWithPublishPermissions(string[] permissions)
        {
            FacebookManager.OpenSession();
        }
    }

    public class Facebook
    {
        static Facebook theInstance;

        public static Facebook instance
        {
            get
            {
                if (theInstance == null) theInstance = new Facebook();
                return theInstance;
            }
        }

        public bool debugRequests;
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<object> graphRequestCompletedEvent;
        public static event Action<P31Error> graphRequestFailedEvent;
        public static event Action<bool> facebookComposerCompletedEvent;
        public static event Action<P31Error> shareDialogFailedEvent;
        public static event Action<string> shareDialogSucceededEvent;
        public static event Action<P31Error> gameDialogFailedEvent;
        public static event Action<Dictionary<string, object>> gameDialogSucceededEvent;

        internal static void OpenSession() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
    }
}
