// Stand-in for Prime31's Facebook plugin (FacebookCombo, Facebook, FacebookManager): the service is
// not rebuilt. Calls do nothing and no event is ever raised, as if the player never signs in.
using System;
using System.Collections.Generic;

#pragma warning disable 67 // the events are never raised

namespace Prime31
{
    public static class FacebookCombo
    {
        public static void init() { }
        public static void loginWithPublishPermissions(string[] permissions) { }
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
    }
}
