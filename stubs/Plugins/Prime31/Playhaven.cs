// Stand-in for Prime31's PlayHaven plugin (Playhaven, PlayhavenManager, PlayhavenLogLevel): the ad
// service is not rebuilt. An app-open request succeeds on the next frame, as a service answers
// later; preloads are kept by placement; a content request is only logged, and no content ever comes.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 67 // the events but the app-open success are never raised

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
        public static readonly List<string> preloaded = new List<string>();
        public static void requestAppOpen()
        {
            GameObject go = new GameObject("~PlayhavenAnswer");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<AppOpenAnswer>();
        }
        public static void preloadContentRequest(string placement) { preloaded.Add(placement); }
        public static void sendContentRequest(string placement, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, string> customParameters) { Debug.Log("Playhaven: content request " + placement); }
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

        internal static void AppOpened() { if (openRequestSucceededEvent != null) openRequestSucceededEvent(new Dictionary<string, object>()); }
    }

    /// <summary>The app-open answer: raised on its first frame, then gone.</summary>
    class AppOpenAnswer : MonoBehaviour
    {
        void Update() { PlayhavenManager.AppOpened(); Destroy(gameObject); }
    }
}
