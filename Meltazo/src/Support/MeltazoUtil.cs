using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace Meltazo
{
    // Helpers of the application: resources, settings in the registry, message box, themes.
    // The helpers that work on the device are in MeltazoUtilControl.cs.
    public static partial class MeltazoUtil
    {
        public const string MalThemeDelta = "Delta";
        public const string MalThemeAxx = "Axx";

        private const string CmdInternalTest = "/InternalTest";

        // Speaker configuration flags beside the speaker position bits
        private const uint SpkCfgHeadphone = 0x80000000;    // DSP only, no loudspeakers (as CTSpeakers)
        private const uint SpkCfgBuiltIn = 0x40000000;      // the device's built-in speakers

        /// <summary>
        /// Both stay false until the Set methods run. SetThemeTest reads InternalTest, so
        /// SetInternalTest must run first.
        /// </summary>
        private static bool InternalTest = false;
        private static bool ThemeTest = false;

        #region Product and test modes

        public static bool SupportUIGeneration2()
        {
            return false;
        }

        // The MORB card is added to the products of a Recon3D control panel when its installer says so.
        public static bool AddMeltazoMORBCard()
        {
            return GetHKLMAppRegistryKey("AddMORBCard") == "1";
        }

        // Internal test: started with /InternalTest, the panel runs without a supported device.
        public static void SetInternalTest()
        {
            // Only a whole argument matches, in any case; "/internaltest" counts, "/InternalTest2"
            // does not.
            InternalTest = Environment.GetCommandLineArgs().Any(s => String.Equals(s, CmdInternalTest, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsInternalTest()
        {
            return InternalTest;
        }

        // Theme test: an internal test with a custom theme Skins\ThemeCustom.xaml beside the exe (MainWindow.LoadTheme).
        public static void SetThemeTest()
        {
            ThemeTest = InternalTest && File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Skins\ThemeCustom.xaml"));
        }

        public static bool IsThemeTest()
        {
            return ThemeTest;
        }

        #endregion

        #region Resources

        public static string GetResourceString(string AResName)
        {
            // A missing resource or a non-string one gives "" instead of null, so callers can
            // concatenate the result.
            return Application.Current.TryFindResource(AResName) as string ?? "";
        }

        public static ImageSource GetResourceImageBrush(string AResName)
        {
            return Application.Current.TryFindResource(AResName) as ImageSource;
        }

        public static Style GetResourceStyle(string AResName)
        {
            return Application.Current.TryFindResource(AResName) as Style;
        }

        public static double GetResourceDouble(string AResName)
        {
            object value = Application.Current.TryFindResource(AResName);
            // A missing resource gives 0, and so does a boxed int, because only a boxed double
            // passes the test.
            return (value is double) ? (double)value : 0;
        }

        public static string GetCustomPresetName()
        {
            return GetResourceString("resStrCustom");
        }

        public static SolidColorBrush GetMainPageFontColor()
        {
            return Brushes.White;
        }

        public static SolidColorBrush GetMainPageHighlightFontColor()
        {
            return Brushes.Orange;
        }

        public static SolidColorBrush GetComboboxTextColor()
        {
            return Brushes.Black;
        }

        public static SolidColorBrush GetAlertTextColor()
        {
            return Brushes.Red;
        }

        #endregion

        #region Speaker configuration

        public static bool IsBuiltInSpeakers(uint ASpeakerConfig)
        {
            return (ASpeakerConfig & SpkCfgBuiltIn) != 0;
        }

        // Name of a speaker configuration as the device reports it (the speaker bits twice, e.g. 5.1 = 0x3F03F); "" for one the panel does not offer.
        public static string GetSpeakerConfigStr(uint ASpeakerConfig)
        {
            // Tested before built-in, so a value with both bits set is named as headphones.
            if ((ASpeakerConfig & SpkCfgHeadphone) != 0) return GetResourceString("resStrHeadphones");
            if (IsBuiltInSpeakers(ASpeakerConfig)) return GetResourceString("resStrBuildInSpeakers");
            // Exact match only: any extra bit beyond these patterns gives "".
            switch (ASpeakerConfig)
            {
                case 0x3003: return GetResourceString("resStrStereo");         // FL FR
                case 0x33033: return GetResourceString("resStrQuadraphonic");  // FL FR RL RR
                case 0x3F03F: return GetResourceString("resStr51Surround");    // FL FR FC LF RL RR
                case 0x63F63F: return GetResourceString("resStr71Surround");   // FL FR FC LF RL RR SL SR
                default: return "";
            }
        }

        #endregion

        #region Registry

        // Settings of the application are kept under one key, in HKCU for the user and in HKLM from the installer.
        private static string GetAppRegistryKey(string ASubKey)
        {
            // The key depends on App.AppID, which LoadProductInfo sets; products that share an
            // AppID share these settings.
            string sKey = @"Software\Creative Tech\" + App.AppID;
            return (ASubKey == "") ? sKey : sKey + @"\" + ASubKey;
        }

        public static string GetCurrentUserRegistryKey(string ASubKey, string AName, string ADefault)
        {
            return Convert.ToString(Util.GetRegistryValue(Registry.CurrentUser, GetAppRegistryKey(ASubKey), AName, ADefault));
        }

        public static long GetCurrentUserRegistryKey(string ASubKey, string AName, long ADefault)
        {
            // Convert.ToInt64 throws when the stored value is text that is not a number.
            return Convert.ToInt64(Util.GetRegistryValue(Registry.CurrentUser, GetAppRegistryKey(ASubKey), AName, ADefault));
        }

        public static void SetCurrentUserRegistryKey(string ASubKey, string AName, string AValue)
        {
            SetCurrentUserRegistryValue(ASubKey, AName, AValue, RegistryValueKind.String);
        }

        public static void SetCurrentUserRegistryKey(string ASubKey, string AName, long AValue)
        {
            // Stored as QWord so that the full long range survives a read back.
            SetCurrentUserRegistryValue(ASubKey, AName, AValue, RegistryValueKind.QWord);
        }

        private static void SetCurrentUserRegistryValue(string ASubKey, string AName, object AValue, RegistryValueKind AKind)
        {
            // CreateSubKey opens the key or creates it; using releases the handle even when
            // SetValue throws.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetAppRegistryKey(ASubKey)))
            {
                key.SetValue(AName, AValue, AKind);
            }
        }

        public static string GetHKLMAppRegistryKey(string AName)
        {
            return Util.GetHKLMRegistryKey(GetAppRegistryKey(""), AName);
        }

        #endregion

        #region Shell and dialogs

        public static void ProcessStart(string AFileName, string AArguments = "")
        {
            try
            {
                // Failures are only logged, and the caller gets no sign of them.
                Process.Start(AFileName, AArguments);
            }
            catch (Exception e)
            {
                Util.PrintDebug("ProcessStart " + AFileName + ": " + e.Message);
            }
        }

        // Shows the application's message box on the UI thread (callers may be on a download thread).
        public static MessageBoxResult ShowMessageBox(string AMessageBoxText, string ACaption, MessageBoxButton AButton)
        {
            // Invoke blocks the calling thread until the box is closed, then returns the user's
            // answer.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                CustomMessageBox msgBox = new CustomMessageBox();
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                    msgBox.Owner = Application.Current.MainWindow;
                return msgBox.ShowDialogWith(AMessageBoxText, ACaption, AButton);
            });
        }

        #endregion
    }
}
