/*
 * Reports app usage and user choices to an analytics tracker through static methods that all share
 * one set of state. Callers set the app title, ID, version and screen rectangle first.
 * StartTracking then builds platform information and a tracker manager once, takes a tracker for
 * the given ID, and sends a launch event carrying the days since last use. The event helpers fix a
 * category and action and pass the label and value to SendEvent, which posts only while a tracker
 * is held. A CTGA.ini in the application directory turns on trace logging and can name a desktop
 * log file or a tracker ID, while the current user's registry keeps a generated user ID and the
 * last-used time that StopTracking writes.
 */
using System;
using System.Linq;
using System.Text;
using GoogleAnalytics.Core;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using System.Drawing;
using System.Management;

namespace Meltazo
{
    public class CTGA
    {
        /// <summary>
        /// View names, event categories, actions and labels are sent to the tracker as plain
        /// strings, and the Send*Event helpers below pair the category and action constants, so
        /// changing a value changes what is reported.
        /// </summary>
        public static string strGAViewHeadphone = "Headphones View";
        public static string strGAViewSpeaker = "Speaker View";
        public static string strGAViewMusic = "Music View";
        public static string strGAViewMovie = "Movie View";
        public static string strGAViewGame = "Game View";
        public static string strGAViewVoice = "Voice View";
        public static string strGAViewCustom = "Custom View";
        public static string strGAViewSettings = "Settings View";

        public static string strGACategoryUsage = "Usage";
        public static string strGACategoryProfileSelection = "Profile Selection";
        public static string strGACategoryStateSelection = "State Selection";

        public static string strGAActionOEMSystem = "OEM System";
        public static string strGAActionApplicationLaunch = "Application Launch";
        public static string strGAActionHeadphones = "Headphones";
        public static string strGAActionAudio = "Audio";
        public static string strGAActionReality3D = "Reality 3D";
        public static string strGAActionSpeaker = "Speaker";

        public static string strGALabelCinema3 = "Cinema3";
        public static string strGALabelReality3DOff = "Off";
        public static string strGALabelReality3DHeadphonesOn = "Reality 3D Headphones On";
        public static string strGALabelReality3DHeadphonesOff = "Reality 3D Headphones Off";
        public static string strGALabelReality3DSpeakersOn = "Reality 3D Speakers On";
        public static string strGALabelReality3DSpeakersOff = "Reality 3D Speakers Off";
        public static string strGALabelHeadphones51 = "5.1";
        public static string strGALabelHeadphones71 = "7.1";
        public static string strGALabelSpeakerBuiltIn = "BuiltIn";
        public static string strGALabelSpeakerHeadphones = "Headphones";
        public static string strGALabelSpeakerStereo = "Stereo";
        public static string strGALabelSpeaker21 = "2.1";
        public static string strGALabelSpeaker41 = "4.1";
        public static string strGALabelSpeaker51 = "5.1";
        public static string strGALabelSpeaker71 = "7.1";

        private static long lgGAResultSuccess = 0;
        private static long lgGAResultFailed = 1;
        public static int iGANormalSelection = 0;
        public static int iGALastSelection = 1;

        private static string TAG = "CTGA";
        /// <summary>
        /// Fills the ANSI buffer with the system user-agent string; size is passed by reference as
        /// the buffer capacity, which GetUserAgentString sets to 1024.
        /// </summary>
        [DllImport("urlmon.dll", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = true)]
        static extern Int32 ObtainUserAgentString
        (
            Int32 option,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder buffer,
            ref UInt32 size
        );

        /// <summary>
        /// Shared by every static method. The provider and manager are built once by StartTracking
        /// and reused by later starts until ReleaseTracker clears them, while theTracker is
        /// replaced on each successful start.
        /// </summary>
        private static TrackerManager trackerManager = null;
        private static PlatformInfoProvider platforminfoProvider = null;
        private static Tracker theTracker = null;
        /// <summary>
        /// Set only when StartTracking obtained a tracker and cleared by StopTracking; it decides
        /// whether a restart closes the previous tracker first.
        /// </summary>
        private static bool IsTracking = false;

        /// <summary>
        /// Title, ID and version are copied into the tracker when StartTracking creates it, so
        /// their setters must run before it to take effect; m_AppLanguage keeps en-US unless
        /// assigned directly.
        /// </summary>
        public static string m_AppTitle = "";
        public static string m_AppID = "";
        public static string m_AppLanguage = "en-US";
        public static string m_AppVersion = "0.0.0";
        public static string m_CodecId = "";
        public static int m_AppWidth = 0;
        public static int m_AppHeight = 0;
        /// <summary>
        /// Turned on by GetDebugOutputFile whenever CTGA.ini exists; DebugPrint writes nothing
        /// while it is false.
        /// </summary>
        private static bool m_bDebug = false;
        /// <summary>
        /// Left as the default empty rectangle, it makes the platform info report a 0 by 0 screen
        /// resolution unless SetScreenRect runs first.
        /// </summary>
        private static System.Drawing.Rectangle m_ScreenRect;

        /// <summary>
        /// Reads one INI value as UTF-16 into the buffer passed as lpReturnString, falling back to
        /// lpDefault when the key is absent.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);
        private const string ProjectIniFile = "CTGA.ini";

        public static void StartTracking(string ATrackID)
        {
            // Reading the output name also sets m_bDebug, so it must happen before the first
            // DebugPrint.
            string outputfile = GetDebugOutputFile();

            if (!String.IsNullOrEmpty(outputfile) && Trace.Listeners[outputfile] == null)     // once: a second start keeps the open file
            {
                // The log goes to the desktop under %userprofile%, and Append keeps the lines from
                // earlier runs.
                string desktopFilename = Environment.ExpandEnvironmentVariables("%userprofile%") + "\\Desktop\\" + outputfile;
                FileStream fs = new FileStream(desktopFilename, FileMode.Append, FileAccess.Write);

                // The listener is named after the file so the lookup above finds it on the next
                // call.
                Trace.Listeners.Add(new TextWriterTraceListener(fs, outputfile));
            }

            DebugPrint("\n\r\n\r[" + DateTime.Now.ToString() + " " + m_AppTitle + "]");
            Trace.Flush();

            // A restart closes the current tracker first. StopTracking also stamps LastUsed, so
            // the launch event sent below measures from this moment.
            if (IsTracking)
                StopTracking();

            // With no ID, nothing is built and no launch event is sent.
            if (String.IsNullOrEmpty(ATrackID))
                return;

            try {
                if (platforminfoProvider == null)
                {
                    // The field is assigned only after every initializer succeeds, so a failure
                    // here leaves the provider null and it is rebuilt on the next call; one such
                    // failure is having no WPF main window yet. The viewport is the main window's
                    // size converted to int.
                    platforminfoProvider = new PlatformInfoProvider {
                        AnonymousClientId = GetUniqueTrackerUserID(),
                        ScreenColorDepthBits = GetScreenColorDepthBits(),
                        ScreenResolution = new Dimensions(m_ScreenRect.Width, m_ScreenRect.Height),
                        UserAgent = GetUserAgentString(),
                        UserLanguage = m_AppLanguage,
                        ViewPortResolution = new Dimensions(System.Convert.ToInt32(System.Windows.Application.Current.MainWindow.Width), System.Convert.ToInt32(System.Windows.Application.Current.MainWindow.Height))
                    };

                    // The handler only logs the event arguments.
                    platforminfoProvider.ScreenResolutionChanged += OnScreenResolutionChanged;
                }

                if (trackerManager == null)
                {
                    trackerManager = new TrackerManager(platforminfoProvider);
                }

                // Title, ID and version are copied now, so later calls to the setters do not reach
                // this tracker.
                theTracker = trackerManager.GetTracker(ATrackID);
                theTracker.AppName = m_AppTitle;
                theTracker.AppId = m_AppID;
                theTracker.AppVersion = m_AppVersion;

                DebugPrint("Start Tracking: " + ATrackID);
                Trace.Flush();
                IsTracking = (theTracker != null);
            }
            catch (Exception e)
            {
                // The failure is only logged; IsTracking stays false because the assignment above
                // was never reached.
                DebugPrint("Start Tracking Error: " + e.ToString());
                Trace.Flush();
            }

            // The launch event is attempted even after a failure, and SendEvent does nothing if
            // theTracker is null.
            Util.PrintDebug("Start Tracking", TAG);
            SendDailyAppUsageEvent();
        }

        /// <summary>
        /// Closes the tracker but keeps theTracker set. It also stores the current local time, as
        /// DateTime.ToBinary, in the LastUsed value that SendDailyAppUsageEvent reads on the next
        /// start.
        /// </summary>
        public static void StopTracking()
        {
            IsTracking = false;
            if (trackerManager != null && theTracker != null)
                trackerManager.CloseTracker(theTracker);
            MeltazoUtil.SetCurrentUserRegistryKey("", "LastUsed", System.DateTime.Now.ToBinary());
        }

        /// <summary>
        /// Drops all three references without closing anything, so the next StartTracking builds a
        /// new provider and manager and reads the screen, user agent and window size again.
        /// </summary>
        public static void ReleaseTracker()
        {
            theTracker = null;
            trackerManager = null;
            platforminfoProvider = null;
        }

        /// <summary>
        /// Returns null when the primary screen cannot be read, and the nullable value is handed to
        /// the platform info as it is.
        /// </summary>
        private static int? GetScreenColorDepthBits()
        {
            int? depth = null;
            try
            {
                depth = Screen.PrimaryScreen.BitsPerPixel;
            }
            catch (Exception e)
            {
                DebugPrint("Error when getting primary screen bits per pixel: " + e.ToString());
            }

            return depth;
        }

        private static void OnScreenResolutionChanged(object sender, EventArgs e)
        {
            DebugPrint(e.ToString());
        }

        public static void SetAppTitle(string title)
        {
            DebugPrint("App Title: " + title);
            m_AppTitle = title;
        }

        public static void SetAppID(string softwareID)
        {
            DebugPrint("App ID: " + softwareID);
            m_AppID = softwareID;
        }

        public static void SetAppVersion(string version)
        {
            DebugPrint("App Version: " + version);
            m_AppVersion = version;
        }

        /// <summary>
        /// Also updates a provider that already exists, so this may be called before or after
        /// StartTracking.
        /// </summary>
        public static void SetScreenRect(System.Drawing.Rectangle AScreenRect)
        {
            DebugPrint("ScreenRect: " + AScreenRect.ToString());
            m_ScreenRect = AScreenRect;

            if (platforminfoProvider != null)
                platforminfoProvider.ScreenResolution = new Dimensions(m_ScreenRect.Width, m_ScreenRect.Height);
        }

        /// <summary>
        /// The codec ID becomes the suffix of the OEM usage label.
        /// </summary>
        public static void SetCodecID(string codecID)
        {
            m_CodecId = codecID;
            DebugPrint("Codec ID: " + codecID);
        }

        public static void SetAppDimension(int width, int height)
        {
            m_AppWidth = width;
            m_AppHeight = height;
        }

        /// <summary>
        /// The ID is a GUID stored under the current user's registry as UserID. It is created on
        /// the first call, or whenever the stored value is empty, and reused afterwards, so it
        /// stays the same across runs.
        /// </summary>
        private static string GetUniqueTrackerUserID()
        {
            String keyName = "UserID";
            
            String userID = MeltazoUtil.GetCurrentUserRegistryKey("", keyName, "");
            if (String.IsNullOrEmpty(userID)) 
            {
                userID = Guid.NewGuid().ToString();
                MeltazoUtil.SetCurrentUserRegistryKey("", keyName, userID);
            }
            return userID;
        }

        /// <summary>
        /// Returns an empty string if the OS version cannot be read.
        /// </summary>
        private static string GetOperatingSystemVersion()
        {
            string osVerString = "";
            try
            {
                osVerString = System.Environment.OSVersion.ToString();
            }
            catch (Exception e)
            {
                DebugPrint("Error when getting OS version: " + e.ToString());
            }

            return osVerString;
        }

        /// <summary>
        /// The buffer holds 1024 characters, and the call's result code is not checked. An
        /// exception, such as urlmon failing to load, is logged and an empty string is returned,
        /// and every "Tablet PC" substring is removed from the result.
        /// </summary>
        private static string GetUserAgentString()
        {
            UInt32 Size = 1024;
            StringBuilder UserAgent = new StringBuilder((int)Size);
            try
            {
                ObtainUserAgentString(0, UserAgent, ref Size);
                UserAgent.Replace("Tablet PC", "");
            }
            catch (Exception e)
            {
                DebugPrint("Error when getting user agent: " + e.ToString());
            }

            return UserAgent.ToString();
        }

        private static string mTrackerID = "UA-XXXXXXXX-1";
        private static string mTestTrackerID = "UA-XXXXXXXX-2";
        
        /// <summary>
        /// An existing CTGA.ini overrides the built-in ID with its Debug/TrackerID value. Because
        /// the default passed is empty, an INI without that key yields "" rather than the built-in
        /// ID.
        /// </summary>
        public static string GetDebugTrackerID()
        {
            string strTrackerID = "";

            if (GetProjectIniFlag("Debug", "TrackerID", "", ref strTrackerID) )
            {
                return strTrackerID;
            }

            return mTrackerID;
        }

        /// <summary>
        /// GetProjectIniFlag returns true whenever CTGA.ini exists, so debug tracing turns on even
        /// when Output is missing; the caller then gets "" and no file listener is added.
        /// </summary>
        public static string GetDebugOutputFile()
        {
            string strOutputFile = "";

            if (GetProjectIniFlag("Debug", "Output", "", ref strOutputFile) )
            {
                m_bDebug = true;
                return strOutputFile;
            }
            return "";
        }


        /// <summary>
        /// The result says whether the INI file exists, not whether the key does. value receives
        /// the entry, or defaultvalue when the entry is empty, and is left untouched when the file
        /// is absent.
        /// </summary>
        private static bool GetProjectIniFlag(string category, string key, string defaultvalue, ref string value)
        {
            string strIniFile = GetProjectIniFilename();
            if (System.IO.File.Exists(strIniFile))
            {
                string strFlagValue = GetIniFileString(strIniFile, category, key, defaultvalue);
                if (strFlagValue != "")
                {
                    value = strFlagValue;
                }
                else value = defaultvalue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// CTGA.ini is looked up in the application's base directory, not the working directory.
        /// </summary>
        private static string GetProjectIniFilename()
        {
            return System.IO.Path.Combine(
               System.AppDomain.CurrentDomain.BaseDirectory,
               ProjectIniFile);
        }

        /// <summary>
        /// The value ends at the first null character, so splitting there drops the terminator and
        /// the padding after it; values longer than the 1024-character buffer come back cut off.
        /// </summary>
        private static string GetIniFileString(string iniFile, string category, string key, string defaultValue)
        {
            string sBuffer = new string(' ', 1024);

            GetPrivateProfileString(category, key, defaultValue, sBuffer, 1024, iniFile);

            return sBuffer.Split('\0')[0];
        }

        /// <summary>
        /// Does nothing while theTracker is null, that is before a successful StartTracking or
        /// after ReleaseTracker. Each event that is sent is logged and flushed.
        /// </summary>
        public static void SendEvent(string ACategory, string AAction, string ALabel, long AValue)
        {
            if (theTracker != null)
            {
                theTracker.SendEvent(ACategory, AAction, ALabel, AValue);

                DebugPrint(String.Format("Send Event: \"{0}\" \"{1}\" \"{2}\" \"{3}\"", ACategory, AAction, ALabel, AValue));

                Trace.Flush();
            }
        }

        public static void SendView(string AScreenName)
        {
            if (theTracker != null)
            {
                theTracker.SendView(AScreenName);
                DebugPrint("Send View: " + AScreenName);
                Trace.Flush();
            }
        }

        /// <summary>
        /// The label joins the WMI model name, with trailing spaces trimmed, and the codec ID:
        /// model "Model A  " and codec "X1" give "Model A_X1".
        /// </summary>
        public static void SendOEMUsageEvent()
        {
            SendEvent(strGACategoryUsage,
                        strGAActionOEMSystem,
                        GetSystemModel().TrimEnd() + "_" + m_CodecId,
                        1);
        }

        /// <summary>
        /// The value is whole days since LastUsed, rounded up: 0 if no value is stored, 1 for 0.3
        /// days, 3 for 2.1 days.
        /// </summary>
        public static void SendDailyAppUsageEvent()
        {
            long lgLastUsed = MeltazoUtil.GetCurrentUserRegistryKey("", "LastUsed", 0L);            
            double daysSinceLastUsed = 0;
            long lLastUsedDaysAgo = 0;
            // A stored value that DateTime.FromBinary rejects is swallowed by the empty catch, and
            // the event then reports 0.
            try
            {
                if (lgLastUsed == 0)
                    daysSinceLastUsed = 0;
                else
                {
                    DateTime dtLastUsed = DateTime.FromBinary(lgLastUsed);
                    daysSinceLastUsed = Math.Ceiling((DateTime.Now - dtLastUsed).TotalDays);

                    lLastUsedDaysAgo = System.Convert.ToInt64(daysSinceLastUsed);
                }
                DebugPrint("Last used since " + lLastUsedDaysAgo.ToString() + " days ago");
            }
            catch
            {
            }
            SendEvent(strGACategoryUsage,
                        strGAActionApplicationLaunch,
                        strGALabelCinema3,
                        lLastUsedDaysAgo);
        }

        /// <summary>
        /// Profile choices use the Profile Selection category, while headphone and speaker
        /// configurations and Reality 3D states use State Selection; the Headphones action appears
        /// under both and is told apart by its category.
        /// </summary>
        public static void SendHeadphoneProfileEvent(string profileName, int value)
        {
            SendEvent(strGACategoryProfileSelection,
                        strGAActionHeadphones,
                        profileName,
                        value);
        }

        public static void SendAudioProfileEvent(string profileName, int value)
        {
            SendEvent(strGACategoryProfileSelection,
                        strGAActionAudio,
                        profileName,
                        value);
        }

        public static void SendReality3DEvent(string stateName, int value)
        {
            SendEvent(strGACategoryStateSelection,
                        strGAActionReality3D,
                        stateName,
                        value);
        }

        public static void SendHeadphoneConfigEvent(string configName, int value)
        {
            SendEvent(strGACategoryStateSelection,
                        strGAActionHeadphones,
                        configName,
                        value);
        }

        public static void SendSpeakerConfigEvent(string configName, int value)
        {
            SendEvent(strGACategoryStateSelection,
                        strGAActionSpeaker,
                        configName,
                        value);
        }

        /// <summary>
        /// Writes under the category "CTGA" to every Trace listener, including the desktop file
        /// when one was added, and only while m_bDebug is set.
        /// </summary>
        private static void DebugPrint(string dbgMsg)
        {
            Trace.WriteLineIf(m_bDebug, dbgMsg, TAG);
        }

        /// <summary>
        /// Returns the Model property of the first Win32_ComputerSystem instance that has one. A
        /// null property throws in ToString, is swallowed, and the loop moves on; each instance is
        /// disposed in finally, and "Unknown" is returned when none yields a model.
        /// </summary>
        private static string GetSystemModel()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem"))
            using (ManagementObjectCollection queryObjs = searcher.Get())
            foreach (ManagementObject queryObj in queryObjs)
            {
                try
                {
                    return queryObj.GetPropertyValue("Model").ToString();
                }
                catch
                {
                    
                }
                finally
                {
                    queryObj.Dispose();
                }
            }
            return "Unknown";
        }
    }
}
