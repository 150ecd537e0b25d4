// Stand-in for Prime31's PlayHaven plugin (Playhaven, PlayhavenManager, PlayhavenLogLevel): the ad
// service is not rebuilt. Requests do nothing and no event is ever raised, as if no content came.
using System;
using System.Collections.Generic;

#pragma warning disable 67 // the events are never raised

namespace Prime31
{
    public enum PlayhavenLogLevel
    {
        Debug
    }

    public static class Playhaven
    {
        public static void init(string token, string secret) { }
        public static void setLogLevel(PlayhavenLogLevel level) { }
        public static void requestAppOpen() { }
        public static void preloadContentRequest(string placement) { }
        public static void sendContentRequest(string placement, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, string> customParameters) { }
    }

    public static class PlayhavenManager
    {
        public static event Action<Dictionary<string, object>> openRequestSucceededEvent;
        public static event Action<string> openRequestFailedEvent;
        public static event Action<string> contentWillDisplayEvent;
        public static event Action<string> contentDidDisplayEvent;
        public static event Action<string> contentRequestLoadedEvent;
        public static event Action<string, string> contentRequestFailedEvent;
        public static event Action<string> contentPreloadSucceededEvent;
        public static event Action<string, string> contentPreloadFailedEvent;
    }
}
