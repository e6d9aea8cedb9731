// Stands in for the GoogleAnalytics.Core analytics service: sends nothing and keeps nothing.
using System;
using System.Collections.Generic;

namespace GoogleAnalytics.Core
{
    public struct Dimensions
    {
        private readonly int Width, Height;     // compared when the screen resolution is set

        public Dimensions(int AWidth, int AHeight)
        {
            Width = AWidth;
            Height = AHeight;
        }
    }

    public class PlatformInfoProvider
    {
        private Dimensions _ScreenResolution;

        public event EventHandler ScreenResolutionChanged;

        public string AnonymousClientId { get; set; }
        public int? ScreenColorDepthBits { get; set; }
        public string UserAgent { get; set; }
        public string UserLanguage { get; set; }
        public Dimensions ViewPortResolution { get; set; }

        public Dimensions ScreenResolution
        {
            get { return _ScreenResolution; }
            set
            {
                bool changed = !_ScreenResolution.Equals(value);
                _ScreenResolution = value;
                if (changed && ScreenResolutionChanged != null)
                    ScreenResolutionChanged(this, EventArgs.Empty);
            }
        }
    }

    public class Tracker
    {
        internal Tracker(string ATrackingId)
        {
            TrackingId = ATrackingId;
        }

        internal string TrackingId { get; }

        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }

        /// <summary>
        /// Empty in this stub; the library's tracker sends an event hit to Google Analytics.
        /// </summary>
        public void SendEvent(string ACategory, string AAction, string ALabel, long AValue)
        {
        }

        /// <summary>
        /// Also empty here, where the library sends a screen view hit.
        /// </summary>
        public void SendView(string AScreenName)
        {
        }
    }

    public class TrackerManager
    {
        private readonly Dictionary<string, Tracker> Trackers = new Dictionary<string, Tracker>();

        /// <summary>
        /// Ignores the platform info, which the library uses in its hits.
        /// </summary>
        public TrackerManager(PlatformInfoProvider APlatformInfo)
        {
        }

        public Tracker GetTracker(string ATrackingId)
        {
            Tracker tracker;
            if (!Trackers.TryGetValue(ATrackingId, out tracker))
            {
                tracker = new Tracker(ATrackingId);
                Trackers.Add(ATrackingId, tracker);
            }
            return tracker;
        }

        public void CloseTracker(Tracker ATracker)
        {
            Trackers.Remove(ATracker.TrackingId);
        }
    }
}
