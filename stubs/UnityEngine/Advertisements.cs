// Stand-in for UnityEngine.Advertisements (the ad service is not on this machine): always ready; an ad "shown" reports that it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isShowing { get; private set; }

        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }

        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            isShowing = true;
            try { showOptions?.resultCallback?.Invoke(ShowResult.Finished); }
            finally { isShowing = false; }
        }
    }
}
