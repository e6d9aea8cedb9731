/*
 * Runs the application's main WPF window: it finds the last-used playback and recording endpoints,
 * binds them to MeltazoControl, loads a matching theme and builds feature pages, then keeps the UI
 * in step with callbacks from the native audio libraries. Native callbacks are queued onto the
 * dispatcher with BeginInvoke before they touch any control. Two layouts exist: a generation-2
 * layout driven by main buttons and separate speaker and microphone feature lists, and a v1 layout
 * driven by one feature list and a profile manager. A mini view with five profile images, an EQ
 * timer and a speaker calibration page sits alongside them. Pages are created lazily in an array
 * indexed by feature ID and are reset or updated when the device state changes. User choices such
 * as topmost, EQ, profile slot and speaker distances persist as current-user registry values.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Windows.Controls.Primitives;
using Meltazo;
using Size = System.Windows.Size;
using Forms = System.Windows.Forms;

namespace Meltazo
{
    public partial class MainWindow : Window
    {
        
        /// <summary>
        /// Registry value names used with MeltazoUtil's registry helpers. The startup opt-out is
        /// read as "1" or "0"; any other text makes CheckDoNotRunAtStartupFromRegistry fall back to
        /// the machine-wide value.
        /// </summary>
        private const string RegKeyDoNotRunAtStartup = "DoNotRunAtStartup";
        private const string RegKeyEnableEQ = "EnableEQ";
        private const string RegKeyShowEQ = "ShowEQ";
        private const string RegKeyIsTopmost = "IsTopmost";
        private const string RegKeyProfileIndex = "ProfileIndex";
        private const string RegKeyStopDisplayTutorial = "StopDisplayTutorial";
        /// <summary>
        /// The eight distance values from here down are written only by ShowRestoreDefault, and all
        /// of them get m_dDefaultDistanceValue.
        /// </summary>
        private const string RegKeyLongestDistance = "LongestDistance";
        private const string RegKeyFrontLeftDistance = "FLDistance";
        private const string RegKeyFrontRightDistance = "FRDistance";
        private const string RegKeyFrontCenterDistance = "FCtrDistance";
        private const string RegKeySideLeftDistance = "SLDistance";
        private const string RegKeySideRightDistance = "SRDistance";
        private const string RegKeyRearLeftDistance = "RLDistance";
        private const string RegKeyRearRightDistance = "RRDistance";
        public const int ModeEQ = 0;
        /// <summary>
        /// Distance written for every speaker on restore. It is formatted with the invariant
        /// culture, so the stored text is "2" whatever decimal separator the user's locale uses.
        /// </summary>
        static private Double m_dDefaultDistanceValue = 2; 

        /// <summary>
        /// Blocks the calling thread until the handle is signalled. HandleMeltazoCallback passes
        /// INFINITE, so the wait has no timeout.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, ExactSpelling = true)]
        internal static extern UInt32 WaitForSingleObject(IntPtr handle, UInt32 milliseconds);
        /// <summary>
        /// The Win32 value for "wait forever", passed as the timeout to WaitForSingleObject.
        /// </summary>
        private const uint INFINITE = 0xFFFFFFFF;


        #region Native_Methods
        /// <summary>
        /// Creates the named event that Window_Loaded stores in MalCallbackObjectHandle; SetEvent
        /// signals it again after each handled callback.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset,
                bool bInitialState, string lpName);
        [DllImport("kernel32.dll")]
        private static extern bool SetEvent(IntPtr hEvent);
        /// <summary>
        /// Milliseconds since boot as a 64-bit count, so it does not wrap the way the 32-bit tick
        /// count does. Used to measure the gap between clicks on the mini master on/off button.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern Int64 GetTickCount64();
        #endregion

        // For debugging
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// Set once InitializeDevice has passed endpoint validation and starts binding;
        /// ResetDeviceInfo clears it. While it is false, ShowApp runs device init again instead of
        /// only reclaiming control.
        /// </summary>
        private bool HasInitialized = false;

        /// <summary>
        /// The theme dictionary currently merged into the application resources. LoadTheme compares
        /// its Source to skip a reload and removes it after merging the replacement.
        /// </summary>
        private ResourceDictionary CurrentSkin = null;
        /// <summary>
        /// Profile manager created only in the v1 branch of Window_Loaded; in the generation-2
        /// branch it stays null, which is why most uses check it first.
        /// </summary>
        private MeltazoProfile ProfileMgr = null;
        
        /// <summary>
        /// Speaker and microphone hardware-profile managers, created only in the generation-2
        /// branch. Both report to one handler, which tells them apart by reference.
        /// </summary>
        private MeltazoHWProfile SpkHWProfileMgr = null;
        private MeltazoHWProfile MicHWProfileMgr = null;

        /// <summary>
        /// Feature lists taken from ObjectDataProvider resources: the all-features list for v1, the
        /// playback and recording lists for generation 2. The lists not used by the current layout
        /// remain null.
        /// </summary>
        private MeltazoFeaturesList MeltazoFtList = null;
        private MeltazoFeaturesList MeltazoSpkFtList = null;
        private MeltazoFeaturesList MeltazoMicFtList = null;

        /// <summary>
        /// Main buttons of the generation-2 layout, filled once in a fixed order (speaker,
        /// microphone, mixer, advanced). ResetToFirstPage uses that order when it falls back to the
        /// first visible button.
        /// </summary>
        private List<CTProfileButton> MeltazoMainButtonList = new List<CTProfileButton>(); 

        /// <summary>
        /// The feature list box whose selection decides the page, or null while a main button is
        /// selected. SelectMainButton and listboxFeatures_SelectionChanged keep the two mutually
        /// exclusive.
        /// </summary>
        private ListBox CurrentSelectedListBox = null;
        private CTProfileButton CurrentMainButton = null;
        
        /// <summary>
        /// ID of the page shown in MainFrame. It is also the index into MeltazoPageList, and the
        /// reset and update methods compare against it to tell each page whether it is the visible
        /// one.
        /// </summary>
        private MeltazoFeaturesID CurrentPageID = MeltazoFeaturesID.THXTruStudioPro;

        /// <summary>
        /// IsPageAnimated chooses animated navigation. IsPageAnimating is set before the hide
        /// storyboard starts and cleared in FrameContentRendered, so the zoom-in storyboard starts
        /// once per navigation.
        /// </summary>
        private bool IsPageAnimated = true;
        private bool IsPageAnimating = false;

        /// <summary>
        /// While false, closing the window only hides it because Window_Closing cancels the close;
        /// AppExit sets it true to allow a real close.
        /// </summary>
        private bool CanCloseApp = true;

        /// <summary>
        /// DelayDeviceInit postpones device init while the window is hidden or minimized, and
        /// OnWindowStateChanged or ShowApp performs it later. ForceInitDevice lets InitializeDevice
        /// rebind even when the endpoint pair is unchanged.
        /// </summary>
        private bool DelayDeviceInit = false;
        private bool ForceInitDevice = false;

        /// <summary>
        /// Track which monitor the window is on and that monitor's bounds (ScreenRect), so display
        /// changes can force the window to lay itself out again.
        /// </summary>
        private bool ScreenDeviceChanged = false;
        private int ScreenCount = 1;
        private string ScreenDeviceName = "";

        /// <summary>
        /// Set when a resume or display change happens while the window is hidden. ShowApp consumes
        /// both flags and shows the window through a minimize and restore cycle.
        /// </summary>
        private bool PowerModeResumeWhenInSystray = false;
        private bool DisplaySettingsHasChanged = false;
        /// <summary>
        /// Lets winMain_Activated run the software-update check only on the first activation.
        /// </summary>
        private bool CheckSoftwareUpdate = true;
        /// <summary>
        /// Raised while code writes the volume slider, so sldrMasterVolume_ValueChanged does not
        /// send the same value back to Windows.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// True while the unsupported-device prompt is open; ShowApp then only activates the window
        /// and does not start device init again.
        /// </summary>
        private bool bWaitingForUserResponse = false;

        /// <summary>
        /// True for products that use MiniviewSelectionPage, false for the product that uses
        /// ApolloEightPage. InitControls and the mini-view refresh in InitializeDevice run only
        /// when it is true.
        /// </summary>
        private bool IsTruStudioMiniWindow = true;
        public CTSpeakers ctSpeakers = new CTSpeakers();
        /// <summary>
        /// Mini-view profile slot: 0 to 3 are the standard profile images and 4 is the custom
        /// profile, which is exported to disk on changes. ProfileMgr is given this index plus one.
        /// </summary>
        int ProfileIndex = 0;
        /// <summary>
        /// Debounce timer for saving the custom profile. InitControls attaches its tick handler,
        /// and OnTHXStatusChangedByUI restarts it with a 2000 ms interval.
        /// </summary>
        DispatcherTimer TimerSaveProfile = new DispatcherTimer();
        /// <summary>
        /// Set at the end of Window_Loaded. UpdateTHXFeatureStatus and the mini-view refresh in
        /// InitializeDevice do nothing before then, because the mini page is not wired yet.
        /// </summary>
        private bool IsWindowInitialized = false;

        public bool isSpeakerSettingMode = false;
        /// <summary>
        /// Local copy of the Windows playback mute state. It picks the mute button images and
        /// decides which way the next click toggles.
        /// </summary>
        private bool MasterVolumeIsMute = false;

        /// <summary>
        /// Handle of the named auto-reset event that serialises handling of control-library
        /// callbacks; it stays zero until Window_Loaded creates it.
        /// </summary>
        private IntPtr MalCallbackObjectHandle = IntPtr.Zero;

        /// <summary>
        /// Device and library work waits for Window_Loaded; the constructor only hooks system power
        /// and display events, which Window_Closed unhooks, and prepares a 2-second device timer.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Routes the Close command to Close, which passes through Window_Closing and may only
            // hide the window.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
            (sender, args) => this.Close()));

            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            DeviceTimer = new DispatcherTimer();
            DeviceTimer.Tick += new EventHandler(DeviceTimer_Tick);
            DeviceTimer.Interval = new TimeSpan(0,0,2);

            // Mute is handled by the separate imgBtnMute image, so the slider's own mute button is
            // hidden.
            sldrMasterVolume.MuteButton.Visibility = Visibility.Collapsed;

            // Each tooltip is an upper-cased copy of a localized resource string.
            BtnMiniApTHXOnOff.ToolTip = MeltazoUtil.GetResourceString("resStrSBXMasterOnOffToolTip").ToUpper();
            imgMusic.ToolTip = MeltazoUtil.GetResourceString("resStrProfileMusic").ToUpper();
            imgMovie.ToolTip = MeltazoUtil.GetResourceString("resStrProfileMovie").ToUpper();
            imgGame.ToolTip = MeltazoUtil.GetResourceString("resStrProfileGame").ToUpper();
            imgVoice.ToolTip = MeltazoUtil.GetResourceString("resStrProfileVoice").ToUpper();
            imgCustom.ToolTip = MeltazoUtil.GetResourceString("resStrProfileCustom").ToUpper();
            imgSettings.ToolTip = MeltazoUtil.GetResourceString("resStrAdvancedSettings").ToUpper();

            this.StateChanged += winMain_StateChanged;
        }

        // There is nothing for trigger EQ timer stop and setup when the window minimized from taskbar. 
        // So we need this for detecting the window state change to do that.
        void winMain_StateChanged(object sender, EventArgs e)
        {
            // Restoring from minimized restarts the EQ display timer only when EQ is enabled.
            // Minimizing does the same cleanup as btnMinimize_Click: stop the speaker test, reset
            // the play button, then leave speaker-config mode or stop the EQ timer.
            if (winMain.WindowState != System.Windows.WindowState.Minimized)
            {
                if (winMain.MiniSelectionPage != null && winMain.MiniSelectionPage.EQEnabled)
                {
                    winMain.MiniSelectionPage.ShowEQOnTimer();
                }
            }
            else
            {
                ctSpeakers.StopSpeakersTest();
                if (MiniSelectionPage == null) return;     // Apollo 8 has no mini view
                MiniSelectionPage.MiniTHXPage.isPlaying = false;
                MiniSelectionPage.MiniTHXPage.imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
                // In speaker-config mode the page returns to the last mode it showed; otherwise
                // only the EQ timer is stopped.
                if (MiniSelectionPage.CurrentMode == THXEffectControl.THXEffectMode.THXEffectSpkConfig)
                {
                    MiniSelectionPage.ShowFeature(MiniSelectionPage.LastMode);
                }
                else
                {
                    MiniSelectionPage.EQTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Falls back to the product's default theme. If even that fails, the window has no skin to
        /// render, so the user is told and the application shuts down.
        /// </summary>
        private void LoadDefaultTheme()
        {
            if (!this.LoadTheme(ProductInfo.GetDefaultTheme()))
            {
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrMissingComp"), App.AppTitle);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Replaces the merged theme dictionary. Returns true when the theme is already loaded or
        /// has just been loaded; otherwise returns whether an earlier theme is still in place.
        /// </summary>
        private bool LoadTheme(string AThemeName)
{
    // Use file path to load Theme if we are internal test (used for theme testing)
    Uri mergedDictionaryUri;
    string filePath;

    // Check the internal test and load the custom theme
    if (MeltazoUtil.IsThemeTest())
    {
        // Theme testing loads a loose XAML file next to the executable through an absolute URI.
        filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Skins\\ThemeCustom.xaml");
        mergedDictionaryUri = new Uri(filePath, UriKind.Absolute);
    }
    else
    {
        // Normal builds use a packaged XAML through a relative URI; for example, the theme name
        // "Dark" gives "Theme/ThemeDark.xaml".
        filePath = "Theme/Theme" + AThemeName + ".xaml";
        mergedDictionaryUri = new Uri(filePath, UriKind.Relative);
    }

    // Check if we are trying to reload the same skin
    if (CurrentSkin != null)
    {
        // The same source URI means the dictionary is already merged, so it returns early instead
        // of merging it twice.
        if (CurrentSkin.Source == mergedDictionaryUri)
        {
            return true;
        }
    }

    // Check if the theme exists
    string dllPath = "SBT" + AThemeName + ".dll";
    // The check looks for an assembly named "SBT" + theme + ".dll" next to the executable; for
    // example, "Dark" looks for SBTDark.dll. The XAML path itself is not checked here.
    dllPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllPath);

    if (File.Exists(dllPath))
    {
        // Create and load the new theme
        ResourceDictionary mergedDictionary = new ResourceDictionary();
        // Setting Source is what loads the dictionary's content.
        mergedDictionary.Source = mergedDictionaryUri;

        if (mergedDictionary != null)
        {
            // Update the skin in the resource collection
            var rs = System.Windows.Application.Current.Resources.MergedDictionaries;
            
            // Add the new theme, then remove the previous theme
            rs.Add(mergedDictionary);
            // The new dictionary is added before the old one is removed, so a theme is merged at
            // all times. On the first load CurrentSkin is null, and Remove finds nothing to
            // remove.
            rs.Remove(CurrentSkin);

            // Update reference
            CurrentSkin = mergedDictionary;
            return true;
        }
    }

    // If dllPath doesn't exist or if theme loading failed, fallback to default behavior
    return CurrentSkin != null;
}



        #region Power_Mode_Handler

        /// <summary>
        /// On resume, a visible window reclaims device control at once, while a hidden one leaves
        /// that to ShowApp through PowerModeResumeWhenInSystray. On suspend, every media player is
        /// paused.
        /// </summary>
        void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                if (this.IsVisible)
                {
                    UpdateDeviceControlPermissionState(true);
                }
                else
                {
                    PowerModeResumeWhenInSystray = true;
                    Util.PrintDebug("Resume when in systray");
                }
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                CTSingleMediaPlayerMgr.PauseAllLordaVios();
            }
        }
        #endregion

        #region Screen_Location_Handler

        /// <summary>
        /// Recomputes the screen count. When the window is visible, a change of monitor or a screen
        /// now smaller than the stored bounds makes it cycle WindowState so the window lays itself
        /// out again. When hidden, it only sets DisplaySettingsHasChanged for ShowApp.
        /// </summary>
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            ScreenCount = System.Windows.Forms.Screen.AllScreens.Length;
            if (this.IsVisible)
            {
                bool bScreenSizeChanged = false;
                // If Window_LocationChanged has already flagged a monitor change, this block is
                // skipped and that flag alone triggers the cycle below.
                if (!ScreenDeviceChanged)
                {
                    IntPtr myHandle = new WindowInteropHelper(this).Handle;
                    Forms.Screen windowScreen = Forms.Screen.FromHandle(myHandle);
                    if (windowScreen.DeviceName != ScreenDeviceName) { ScreenDeviceChanged = true; ScreenDeviceName = windowScreen.DeviceName; }

                    // Only shrinking triggers a relayout. Example: stored bounds 1920x1080 and new
                    // bounds 1280x1024 force it because 1920 > 1280; a larger screen does not.
                    if (ScreenRect.Width > windowScreen.Bounds.Width || ScreenRect.Height > windowScreen.Bounds.Height)
                    {
                        //We need to force a window size chnage event
                        bScreenSizeChanged = true;
                    }
                    ScreenRect = windowScreen.Bounds;
                }

                if (ScreenDeviceChanged || bScreenSizeChanged)
                {
                    Util.PrintDebug("ScreenDeviceChanged: " + ScreenDeviceChanged);
                    Util.PrintDebug("ScreenSizeChanged: " + bScreenSizeChanged);
                    // The flags are cleared before the state cycle so the next settings change
                    // starts fresh.
                    ScreenDeviceChanged = false;
                    bScreenSizeChanged = false;

                    if (WindowState != System.Windows.WindowState.Minimized)
                    {
                        // Minimizing and restoring makes the window fit itself to the new display.
                        // A window that is already minimized is left as it is.
                        WindowState = System.Windows.WindowState.Minimized;
                        WindowState = System.Windows.WindowState.Normal;
                    }
                }
            }
            else
            {
                Util.PrintDebug("Display settings has changed");
                DisplaySettingsHasChanged = true;
            }
        }
        #endregion


        /// <summary>
        /// Tears down in order: save the custom profile if slot 4 is active, unhook the static
        /// system events, unload pages, close the media window, drop the encoder callback, shut
        /// down the audio library and finally release endpoints.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (ProfileIndex == 4)
            {
                SaveCustomProfile();
            }
            // Removing with a new delegate instance works because delegate equality compares the
            // target and the method.
            Microsoft.Win32.SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);

            UnloadAllPages();

            CTSingleMediaPlayerMgr.CloseLordaVioWindow();

            EncoderMgr.UnregisterEncoderChangeCallback();

            if (CTAudLib != null) CTAudLib.ShutDown();
            if (MeltazoCtrl != null) 
            {
                // Device-control permission is given up only if it is held, and then every bound
                // endpoint is cleared.
                if (MeltazoCtrl.GetDeviceControlPermitted()) MeltazoCtrl.SetDeviceControlPermissionState(false);
                MeltazoCtrl.ClearAllEndpoints();
            }
        }

        /// <summary>
        /// While CanCloseApp is false, a close stops page activity, media and the speaker test,
        /// hides the window and cancels the close, so the app keeps running in the tray. An
        /// exception before e.Cancel is set lets the close go ahead.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!CanCloseApp)
            {
                //Test fix for blue screen crash
                try
                {
                    StopCurrentPageActivities();
                    CTSingleMediaPlayerMgr.StopAllLordaVios();
                    // The speaker index goes back to the first speaker before the test is stopped.
                    ctSpeakers.CurrentSpkIndex = 0;
                    ctSpeakers.StopSpeakersTest();
                    this.Hide();
                    e.Cancel = true;
                }
                catch 
                { }
            }
        }

        #region Window_Init

        /// <summary>
        /// Startup order matters. Test flags and product variables come first because
        /// DefineUIGeneration and later branches read them. The control and audio libraries come
        /// before the pages and managers that take them, and the feature lists before
        /// MeltazoPageList is sized. After that come device init, screen tracking, the callback
        /// gate event and the mini-view controls.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MeltazoUtil.SetInternalTest();
            MeltazoUtil.SetThemeTest();

            ProductInfo.SetApplicationVariables();

            DefineUIGeneration();
            lblSoftwareTitle.Content = App.AppID;

            // The window handle and HwndSource are kept for native dialogs that need a parent
            // window, such as the about box and the language selector.
            mainWindowPtr = new WindowInteropHelper(this).Handle;
            mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);

            Title = App.AppTitle;
            // Starts the click timer at load time, so the first master on/off click is measured
            // from here.
            LastClickTime = GetTickCount64();
            // Disable ToggleButton On Apollo 8 Product
            btnToggleView.Visibility = ProductInfo.CanToggleToMiniView() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            // Change notifications from the control library reach OnMeltazoCallback, which queues
            // them onto the UI thread.
            MeltazoCtrl = new MeltazoControl();
            MeltazoCtrl.MeltazoCallback += new MeltazoCallbackHandler(OnMeltazoCallback);
            MeltazoUtil.SetMeltazoControl(MeltazoCtrl);
            // The native callbacks are kept in fields, so the garbage collector cannot collect
            // them while native code may still call them.
            AudLibMasterVolumeCallback = new AudioLibMasterVolumeCallbackHandle(OnAudLibMasterVolumeCallback);
            AudLibDeviceNotifyCallback = new AudioLibDeviceNotifyCallbackHandle(OnAudLibDeviceNotifyCallback);
            RecordingEndpointChangedProc = new RecordingEndpointChangedNotify(OnRecordingEndpointChangedNotify);

            CTAudLib = new CTAudioLibrary();
            CTAudLib.RegisterDeviceNotifyCallback(AudLibDeviceNotifyCallback);
            // The volume strip is shown only if the master-volume callback registered; otherwise
            // UpdateMasterVolumeControls hides it, except in internal test.
            if (CTAudLib.RegisterPlaybackMasterVolumeCallback(AudLibMasterVolumeCallback))
            {
                UpdateMasterVolumeControls(true);
            }
            else UpdateMasterVolumeControls(false);

            EncoderMgr = new EncoderManager();

            // Generation 2 sets up the main buttons, two hardware-profile managers feeding one
            // handler, and separate playback and recording feature lists. Their hide and show
            // events refresh the matching list boxes. The start page is the speaker hardware
            // profile.
            if (ProductInfo.IsUIGeneration2())
            {
                // Initialize
                InitializeMeltazoMainButtonList();

                SpkHWProfileMgr = new MeltazoHWProfile();
                SpkHWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler<MeltazoHWProfileStatusID>(OnMeltazoHWProfileStatusChanged);

                MicHWProfileMgr = new MeltazoHWProfile();
                MicHWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler<MeltazoHWProfileStatusID>(OnMeltazoHWProfileStatusChanged);

                // Data is the MeltazoFeaturesList object created by the XAML ObjectDataProvider
                // resource; it is tagged here with the list type it serves.
                MeltazoSpkFtList = ((App.Current.Resources["MalPlaybackFeatureList"] as ObjectDataProvider).Data as MeltazoFeaturesList);
                MeltazoSpkFtList.FeaturesListType = MeltazoFeaturesListType.PlaybackFeaturesList;
                MeltazoSpkFtList.OnHideFeature += new HideFeatureEventHandler(HandleHideFeatureEvent);
                MeltazoSpkFtList.OnShowFeature += new HideFeatureEventHandler(HandleShowFeatureEvent);

                MeltazoMicFtList = ((App.Current.Resources["MalRecordingFeatureList"] as ObjectDataProvider).Data as MeltazoFeaturesList);
                MeltazoMicFtList.FeaturesListType = MeltazoFeaturesListType.RecordingFeaturesList;
                MeltazoMicFtList.OnHideFeature += new HideFeatureEventHandler(HandleHideFeatureEvent);
                MeltazoMicFtList.OnShowFeature += new HideFeatureEventHandler(HandleShowFeatureEvent);

                CurrentPageID = MeltazoFeaturesID.HWSpkProfile;
            }
            else  // v1 UI
            {
                // v1 uses a single profile manager that holds the control, audio and encoder
                // objects, and one feature list with every feature.
                CurrentPageID = MeltazoFeaturesID.THXTruStudioPro;

                // Initialize
                ProfileMgr = new MeltazoProfile(MeltazoCtrl, CTAudLib, EncoderMgr);
                ProfileMgr.MeltazoProfileStatusChanged += new MeltazoProfileStatusChangedEventHandler<MeltazoProfileStatusID>(OnMeltazoProfileStatusChanged);

                MeltazoFtList = ((App.Current.Resources["MalFeatureList"] as ObjectDataProvider).Data as MeltazoFeaturesList);
                MeltazoFtList.FeaturesListType = MeltazoFeaturesListType.AllFeaturesList;
            }
            // One slot per feature page, indexed by (int)MeltazoFeaturesID; GetMeltazoPage fills
            // the slots on demand.
            MeltazoPageList = new Page[MeltazoFeaturesList.TotalMeltazoFeaturesPage];

            //MiniUI
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8)
            {
                // This product gets ApolloEightPage in the mini frame and never creates a
                // MiniviewSelectionPage, so MiniSelectionPage stays null on this path.
                IsTruStudioMiniWindow = false;

                OpenApolloEight();
                aplEightPage = new ApolloEightPage(MeltazoCtrl);
                MiniSelectionFrame.Navigate(aplEightPage);
                // Init gird demo visibility
                gridDemo.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                // The mini EQ menu item is hidden when the machine-wide ShowEQ value is "0".
                if (!GetShowEQ()) miEnableEQMini.Visibility = System.Windows.Visibility.Collapsed;
                IsTruStudioMiniWindow = true;

                OpenNormalMiniview();

                // The mini selection page gets the volume slider, its background grid and the
                // toggle image, so it can drive them directly.
                MiniSelectionPage = new MiniviewSelectionPage(MeltazoCtrl, ProfileMgr, ctSpeakers, gridColorBackgroundSlider, sldrMasterVolume, imgBtnOpenCloseSlider, this);

                MiniSelectionFrame.Navigate(MiniSelectionPage);
                // Tells the mini page which context mode is active at startup.
                MiniviewSelectionPage.SetMiniviewContextProperty(MiniSelectionPage, MeltazoCtrl.GetCurrentModeID());

                // Init gird demo visibility
                gridDemo.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The resource string is a format template filled with the app title; the mini menu
            // copies the header.
            miRunAtStartup.Header = string.Format(GetResourceString("resStrRunAtStartup"), App.AppTitle);
            miRunAtStartupMini.Header = miRunAtStartup.Header;
            miRunAtStartup.IsChecked = GetRunAtStartup();
            // Update menus are enabled only when the update SDK check succeeds.
            miUpdate.IsEnabled = CTSWUpdateLibrary.CheckSoftwareUpdateSDK();
            miUpdateMini.IsEnabled = miUpdate.IsEnabled;
            miAbout.Header = String.Format(GetResourceString("resStrAbtAppTitle"), App.AppTitle);
            miAboutMini.Header = miAbout.Header;

            // The product decides whether the full or the mini grid is shown first.
            if (ProductInfo.StartAppWithMiniView())
            {
                this.gridMainWin.Visibility = Visibility.Collapsed;
                this.gridMiniWin.Visibility = Visibility.Visible;
            }
            else
            {
                this.gridMainWin.Visibility = Visibility.Visible;
                this.gridMiniWin.Visibility = Visibility.Collapsed;
            }
            
            // Only an ini value of exactly 1 allows a real close. A missing file, an empty value
            // or an unparsable one (-1) keep the hide-to-tray behaviour.
            CanCloseApp = (GetDoNotRunAtSystemTrayWhenCloseFromIni() == 1);

            // The media window is created before device init because InitializeDevice hands it the
            // playback endpoint through UpdateLordaVioEndpoint.
            CTSingleMediaPlayerMgr.CreateLordaVioWindow(this);

            // With the forced prompt, a missing or invalid endpoint asks the user to pick a device
            // even if nothing changed since the last run.
            TryInitializeDevice(true);

            // Check the active screen the window start from
            ScreenCount = System.Windows.Forms.Screen.AllScreens.Length;
            // Records the monitor the window started on, so the display and move handlers can
            // detect a switch.
            Forms.Screen windowScreen = Forms.Screen.FromHandle(mainWindowPtr);
            ScreenDeviceName = windowScreen.DeviceName;
            ScreenRect = windowScreen.Bounds;

            // Callback Check here to make sure callback won't corrupt during launch.
            IntPtr hEvent = IntPtr.Zero;
            bool bManualReset = false;
            bool bInitialState = true;
            string callbackString = "Callback " + ProductInfo.GetAppGUID();
            // An auto-reset event that starts signalled, named after the app GUID. The first
            // callback's wait passes at once and resets it, and SetEvent after handling lets the
            // next one through.
            MalCallbackObjectHandle = CreateEvent(hEvent, bManualReset, bInitialState, callbackString);
            
            if (IsTruStudioMiniWindow)
            {
                // Mini-view wiring runs only where MiniSelectionPage exists, because InitControls
                // uses it directly.
                InitControls();
            }

            // From here on, UpdateTHXFeatureStatus and the mini refresh in InitializeDevice are
            // active.
            IsWindowInitialized = true;

            //Test fix for blue screen crash
            if (ThreadMonitor.TryEnter(5000))
            {
                ThreadMonitor.Exit();
            }
            // The tutorial is shown on every start until the user value reads "1".
            if (MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyStopDisplayTutorial, "") != "1")
            {
                tutorialPageOne = new TutorialPageOne(TutorialFrame);
                TutorialFrame.Navigate(tutorialPageOne);
            }

            // Check the master volume is muted or not, update the UI
            if (CTAudLib.GetWindowsPlaybackMute()) 
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolMuteNormal");
                MasterVolumeIsMute = true;
            }
            else
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolNormal");
                MasterVolumeIsMute = false;
            }

            // Check the settings button from server/endpoint change
            if (ProductInfo.AllowEndpointFollowWindowsDefault())
            {
                // The settings image is disabled when the playback endpoint is an S/PDIF
                // interface. InitializeDevice and the device-notify handler repeat the same test.
                if (MalLgcyLib.IsEndpointInfo(CTAudLib.PlaybackEndpointID, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_SPDIFInterface))
                {
                    imgSettings.IsEnabled = false;
                    imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingDisabled");
                }
                else
                {
                    imgSettings.IsEnabled = true;
                    imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
                }
            }

            // Initial Speaker Calibration Page
            speakerCalibrationPage = new SpeakerCalibrationPage(MeltazoCtrl, MiniSelectionPage, ctSpeakers, MiniSelectionFrame, imgSettings, this);
        }

        public delegate void HideSecondSplashDelegate();

        /// <summary>
        /// Invoke blocks this worker thread until HideSecondSplash has run on the UI thread; then
        /// HideSecondSplashThread is aborted.
        /// </summary>
        public void HideSecondSplashThreadRun()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new HideSecondSplashDelegate(HideSecondSplash));
            HideSecondSplashThread.Abort();
        }

        private void HideSecondSplash()
        {
        }

        /// <summary>
        /// The order here decides which visible button ResetToFirstPage picks when it falls back to
        /// the first one.
        /// </summary>
        private void InitializeMeltazoMainButtonList()
        {
            MeltazoMainButtonList.Add(btnSpkSettings);
            MeltazoMainButtonList.Add(btnMicSettings);
            MeltazoMainButtonList.Add(btnMixer);
            MeltazoMainButtonList.Add(btnAdvSettings);
        }

        /// <summary>
        /// Overwrites one application resource with another's localized text. GetResourceString
        /// gives "" for a missing key, and any exception from the indexer is swallowed.
        /// </summary>
        public void  ReplaceResourceString(string OriginalResName, string NewResName)
        {
            //Replace this xxx with original resource
            try
            {
                Application.Current.Resources[OriginalResName] = GetResourceString(NewResName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows exactly one of the two feature grids. When the product's branding flag is set,
        /// generation 2 also replaces four title and tooltip strings with their alternate-brand
        /// texts.
        /// </summary>
        private void DefineUIGeneration() 
        {
            if (ProductInfo.IsUIGeneration2())
            {
                //Force this to UIGeneration2 requirement
                gridFeatureV2.Visibility = Visibility.Visible;
                gridFeatureV1.Visibility = Visibility.Collapsed;

                if (ProductInfo.ShowXFiBrand())
                {
                    ReplaceResourceString("resStrFtTHXTruStudioPro", "resStrFtSBXProStudio");

                    ReplaceResourceString("resStrTHXMasterOnOffToolTip", "resStrSBXMasterOnOffToolTip");

                    ReplaceResourceString("resStrFtTitleTHXTruStudioPro", "resStrFtTitleSBXProStudio");

                    ReplaceResourceString("resStrTHXAudioSettings", "resStrSBXAudioSettings");
                }
            }
            else
            {
                // v1 UI
                gridFeatureV1.Visibility = Visibility.Visible;
                gridFeatureV2.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called by MicLineInPage when the recording endpoint changes. It rebinds through
        /// SetRecordingEndpointID. Only when the ID really differs from the old one does it pass
        /// the endpoint to the legacy library for the capture data flow and rebuild the
        /// recording-side profiles and pages.
        /// </summary>
        private void OnRecordingEndpointChangedNotify(string ARecEndpointID)
        {
            // The old ID is read before SetRecordingEndpointID overwrites
            // CTAudLib.RecordingEndpointID, so the later comparison sees the previous value.
            string sRecEndp = CTAudLib.RecordingEndpointID;
            string sRecEndpID = "";
            // An empty ID keeps the CLSID empty, so SetRecordingEndpointID removes the old
            // endpoint without binding a new one.
            if (ARecEndpointID != "") sRecEndpID = MalLgcyLib.GetMeltazoCLSID(ARecEndpointID);
            // Success is also returned when the ID is unchanged; the inner check then skips the
            // work.
            if (SetRecordingEndpointID(sRecEndpID, ARecEndpointID) == MalCtrlInitResult.Success)
            {
                if (sRecEndp != ARecEndpointID)
                {
                    MeltazoLegacy.CSCTSetAudioEndpoint(ARecEndpointID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, App.AppID);

                    if (ProductInfo.IsUIGeneration2())
                    {
                        // Initialize
                        if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                        if (MeltazoMicFtList != null)
                        {
                            ResetMeltazoPages(MeltazoMicFtList.FeaturesList);
                        }
                        ResetMeltazoPages(MeltazoFeaturesID.HWMicProfile);
                    }
                    else
                    {
                        //v1 UI
                        ResetMeltazoPages(MeltazoFeaturesID.MicLineIn);
                    }
                }
            }
        }

        #endregion

        #region Device_Init

        /// <summary>
        /// Any exception from device init is shown to the user and the device state is cleared, so
        /// the UI ends disabled rather than half-bound.
        /// </summary>
        private void TryInitializeDevice(bool AForcePrompt)
        {
            try
            {
                InitializeDevice(AForcePrompt);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.AppTitle);
                ResetDeviceInfo();
            }
        }

        /// <summary>
        /// When the window returns to normal, an active media player gets
        /// SetWindowSizeToZero(true), the counterpart of the false call in btnMinimize_Click. Any
        /// device init deferred while minimized then runs.
        /// </summary>
        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                LordaVioWindow pMediaPlayerWindow = CTSingleMediaPlayerMgr.GetLordaVioWindow();
                if (pMediaPlayerWindow != null && pMediaPlayerWindow.IsPlayerActive)
                {
                    pMediaPlayerWindow.SetWindowSizeToZero(true);
                }
                if (DelayDeviceInit) TryInitializeDevice(true);
            }
        }

        /// <summary>
        /// Binds the last-used endpoints and rebuilds everything that depends on them. It returns
        /// true when the device is bound or already was, and false when no valid endpoint exists,
        /// after clearing state and possibly prompting. Order: validate IDs, resolve CLSIDs, stop
        /// early on an unchanged pair, rebind playback, set up encoder and recording, then theme,
        /// permission, profiles, feature lists and pages.
        /// </summary>
        public bool InitializeDevice(bool AForcePrompt)
        {
            // The deferral flag is cleared first, so a deferred init is not repeated.
            DelayDeviceInit = false;
            string sPbEndpt = "";
            string sRecEndpt = "";
            string sAdaptName = "";

            bool bNewEndpt;
            // Validate endpoint
            if (!GetLastEndpointID(ref sPbEndpt, ref sRecEndpt, ref sAdaptName))
            {
                // Disable THX settings button if no hardware is detected.
                imgSettings.IsEnabled = false;
                // Internal test carries on with the playback ID "test" and skips the failure path.
                if (MeltazoUtil.IsInternalTest())
                {
                    sPbEndpt = "test";
                }
                else
                {
                    Util.PrintDebug("Error: Invalid Endpoint ID");
                    // The prompt appears only when forced or when the stored pair differs from
                    // what is bound, so repeated notices for the same missing device stay quiet.
                    // Example: with AForcePrompt false and both stored and bound IDs "", there is
                    // no prompt.
                    bNewEndpt = (AForcePrompt || (sPbEndpt != CTAudLib.PlaybackEndpointID || sRecEndpt != CTAudLib.RecordingEndpointID));
                    CTAudLib.PlaybackEndpointID = sPbEndpt;
                    CTAudLib.RecordingEndpointID = sRecEndpt;
                    ctSpeakers.SpeakerEndpointID = CTAudLib.PlaybackEndpointID;
                    ResetDeviceInfo();
                    // Prompt for HW selection
                    if (bNewEndpt) PromptToSelectDevice();
                    return false;
                }
            }

            string sServerObjectGUID = "";
            // The playback CLSID is resolved only for a non-empty ID; otherwise it stays "", and
            // outside internal test that fails the check below.
            if (sPbEndpt != "") sServerObjectGUID = MalLgcyLib.GetMeltazoCLSID(sPbEndpt);
            
            // Handle more than one pb/rec endpoint installed
            if (ProductInfo.AllowEndpointFollowWindowsDefault())
            {
                if (MalLgcyLib.IsEndpointInfo(sPbEndpt, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_SPDIFInterface))
                {
                    imgSettings.IsEnabled = false;
                    imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingDisabled");
                }
                else
                {
                    imgSettings.IsEnabled = true;
                    imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
                }
            }

            string sRecClassGUID = "";
            if (sRecEndpt != "") sRecClassGUID = MalLgcyLib.GetMeltazoCLSID(sRecEndpt);

            // Same failure path as above: record the IDs, clear device state and prompt only for a
            // forced or changed pair.
            if (sServerObjectGUID == "" && !MeltazoUtil.IsInternalTest())
            {
                Util.PrintDebug("Error: Invalid Playback CLSID");
                bNewEndpt = (AForcePrompt || (sPbEndpt != CTAudLib.PlaybackEndpointID || sRecEndpt != CTAudLib.RecordingEndpointID));
                CTAudLib.PlaybackEndpointID = sPbEndpt;
                CTAudLib.RecordingEndpointID = sRecEndpt;
                ctSpeakers.SpeakerEndpointID = CTAudLib.PlaybackEndpointID;
                ResetDeviceInfo();
                // Prompt for HW selection
                if (bNewEndpt) PromptToSelectDevice();
                return false;
            }

            // When the same pair is already bound it returns true at once, unless ForceInitDevice
            // is set.
            if (sPbEndpt == CTAudLib.PlaybackEndpointID && sRecEndpt == CTAudLib.RecordingEndpointID)
            {
                Util.PrintDebug("Same endpoints");
                if (!ForceInitDevice) return true;  // Already initialize previously
                ForceInitDevice = true;
                Util.PrintDebug("Force Init Device");
            }

                HasInitialized = true;
                // Starts as Unknown; it becomes the bind result, or Success when the playback
                // endpoint is unchanged.
                MalCtrlInitResult malInitRet = MalCtrlInitResult.Unknown;

                // Switch endpoint
                if (CTAudLib.PlaybackEndpointID != sPbEndpt)
                {
                    // The old endpoint is removed before the new one is bound. When the ID or
                    // CLSID is empty nothing is bound, yet CTAudLib still records the new ID.
                    MeltazoCtrl.RemovePlaybackEndpoint(CTAudLib.PlaybackEndpointID);
                    if (sServerObjectGUID != "" && sPbEndpt != "")
                    {
                        malInitRet = MeltazoCtrl.BindPlaybackEndpoint(sServerObjectGUID, sPbEndpt);
                        // Only an endpoint that bound successfully is selected.
                        if (malInitRet == MalCtrlInitResult.Success) MeltazoCtrl.SelectPlaybackEndpoint(sPbEndpt);
                    }
                    CTAudLib.PlaybackEndpointID = sPbEndpt;
                    ctSpeakers.SpeakerEndpointID = CTAudLib.PlaybackEndpointID;
                }
                else malInitRet = MalCtrlInitResult.Success;
                
                CTAudLib.AdapterName = sAdaptName;

                // The hardware ID drives encoder setup, the theme choice and the last-profile
                // lookup below.
                string sHWID = MalLgcyLib.GetHardwareID(CTAudLib.PlaybackEndpointID);

                EncoderMgr.InitializeEncoder(CTAudLib.AdapterName, sHWID);

                // Recording rebinding follows playback, using the same remove, bind and select
                // steps.
                SetRecordingEndpointID(sRecClassGUID, sRecEndpt);

                // Set playback endpoint ID in the status indicator popup window
                UpdateLordaVioEndpoint(CTAudLib.PlaybackEndpointID);

                // Tries the theme mapped to this hardware, then the default theme; if the default
                // also fails, the application shuts down.
                if (!LoadTheme(MeltazoUtil.GetTheme(sHWID))) LoadDefaultTheme();

                // Requests device control; a failure only shows a message, and
                // EnableDeviceControls below reflects the real permission state.
                CheckDeviceControlPermissionState();

                // Hardware-profile lists are rebuilt from the newly bound soundcore objects, and
                // v1 loads the last profile for this hardware and endpoint.
                if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                if (ProfileMgr != null) ProfileMgr.LoadLastProfile(sHWID, CTAudLib.PlaybackEndpointID);

                // GetContextFail can only come from the playback bind. It is reported, but the
                // device is still treated as initialised.
                if (malInitRet == MalCtrlInitResult.GetContextFail)
                    MessageBox.Show(GetResourceString("resStrErrUnsupportedDeviceMode"), App.AppTitle);

                EnableDeviceControls(MeltazoCtrl.GetDeviceControlPermitted());

                // Each generation-2 list starts visible only if its main button currently owns
                // settings mode.
                if (MeltazoFtList != null) MeltazoFtList.InitializeFeatures(Visibility.Visible);
                UpdateModeButton(true);
                if (MeltazoSpkFtList != null)
                {
                    MeltazoSpkFtList.InitializeFeatures(btnSpkSettings.SettingsSelected ? Visibility.Visible : Visibility.Collapsed);
                }
                if (MeltazoMicFtList != null)
                {
                    MeltazoMicFtList.InitializeFeatures(btnMicSettings.SettingsSelected ? Visibility.Visible : Visibility.Collapsed);
                }
                // Shows the page that was current, or the first one available on the new device.
                ResetToFirstPage();

                if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8)
                {
                    // Update Apollo 8 THX feature if apollo 8 do not have MiniView.
                    if (aplEightPage != null)
                        aplEightPage.InitializeTHXLightFeature();
                }

                if (IsWindowInitialized && IsTruStudioMiniWindow)
                {
                    // LoadLastProfile emptied the profile list: the mini view's, as InitProfileComboBox built it
                    if (ProfileMgr != null)
                    {
                        // Re-reads the profiles from the default folder and restores the
                        // standard-before-custom order that the combo box positions rely on.
                        ProfileMgr.SetProfileSaveFolder(String.Empty);
                        ProfileMgr.GetProfileList().Sort(ProfileComparisonFunction);
                    }
                    // Then refreshes the mini on/off states, the last feature shown and the EQ
                    // timer for the new device.
                    UpdateTHXFeatureStatus();
                    MiniSelectionPage.ShowLastSelectFeature();
                    MiniSelectionPage.ShowEQOnTimer();
                }
                return true;
            
        }

        /// <summary>
        /// AReinstate true asks for control; false revokes it and leaves the new state false.
        /// Nothing more happens unless the state actually changed. Example: a resume while control
        /// is already held gives old true and new true and returns early. Otherwise profiles,
        /// buttons, lists and pages are rebuilt for the new state.
        /// </summary>
        private void UpdateDeviceControlPermissionState(bool AReinstate)
        {
            bool bOldState = MeltazoCtrl.GetDeviceControlPermitted();
            bool bNewState = false;
            // Get permit state
            if (AReinstate)
            {
                bNewState = MeltazoCtrl.SetDeviceControlPermissionState(true);
            }
            else
            {
                MeltazoCtrl.RevokeDeviceControlPermissionState();
            }

            if (bOldState == bNewState) return;

            if (bNewState)
            {
                if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
            }
            else
            {
                // On loss of control, audio activity is stopped and the profile lists are emptied
                // before the pages reset.
                StopCurrentPageActivities();
                CTSingleMediaPlayerMgr.StopAllLordaVios();
                if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(null);
                if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(null);
            }

            InitializeMainButtonFeatures();

            if (MeltazoSpkFtList != null)
            {
                MeltazoSpkFtList.RefreshList(btnSpkSettings.SettingsSelected ? Visibility.Visible : Visibility.Collapsed);
                listboxSpkFeatures.Items.Refresh();
            }
            if (MeltazoMicFtList != null)
            {
                MeltazoMicFtList.RefreshList(btnMicSettings.SettingsSelected ? Visibility.Visible : Visibility.Collapsed);
                listboxMicFeatures.Items.Refresh();
            }

            ResetMeltazoPages();
            ResetToFirstPage();            
            EnableDeviceControls(bNewState);
            // The failure message is shown only for a visible window, so a change while in the
            // tray stays silent.
            if (!bNewState && this.IsVisible)
                MessageBox.Show(String.Format(MeltazoUtil.GetResourceString("resStrErrFailToConnect"), App.AppTitle, CTAudLib.AdapterName), App.AppTitle);
        }

        /// <summary>
        /// Unlike UpdateDeviceControlPermissionState, this does not compare with the old state or
        /// touch the pages; it only warns when the request fails.
        /// </summary>
        private void CheckDeviceControlPermissionState()
        {
            if (!MeltazoCtrl.SetDeviceControlPermissionState(true)) 
                MessageBox.Show(String.Format(MeltazoUtil.GetResourceString("resStrErrFailToConnect"), App.AppTitle, CTAudLib.AdapterName), App.AppTitle);
        }

        /// <summary>
        /// Each main button is shown only when its feature page exists for the bound device.
        /// </summary>
        private void InitializeMainButtonFeatures()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].Visibility = MeltazoUtil.HasFeaturesPage(MeltazoMainButtonList[i].FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides every main button, whatever the device supports.
        /// </summary>
        private void ResetMainButtonFeatures()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enables or disables the main buttons together, without changing their visibility.
        /// </summary>
        private void EnableMainButtonFeatures(bool AEnable)
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].IsEnabled = AEnable;
            }
        }

        /// <summary>
        /// Chooses the page to show after a device or permission change. Generation 2 keeps the
        /// current page if it is in the selected list box, else its main button, else the first
        /// visible main button, else a blank frame. v1 uses the current page's position in
        /// listboxFeatures, or position 0.
        /// </summary>
        private void ResetToFirstPage()
        {
            if (ProductInfo.IsUIGeneration2())
            {
                // If no main button is visible and the device list is empty, the frame is cleared.
                if (btnSpkSettings.Visibility == Visibility.Visible || btnMicSettings.Visibility == Visibility.Visible || btnMixer.Visibility == Visibility.Visible || btnAdvSettings.Visibility == Visibility.Visible || listboxDeviceFeatures.Items.Count > 0)
                {
                    // Select Main Button first
                    bool bFound = false;
                    if (CurrentSelectedListBox != null)
                    {
                        // Check if it is contained in THX related feature lists
                        for (int i = 0; i < CurrentSelectedListBox.Items.Count; i++)
                        {
                            // List items are expected to be MeltazoFeaturesObject entries carrying
                            // a feature ID.
                            if (((MeltazoFeaturesObject)CurrentSelectedListBox.Items[i]).ID == CurrentPageID)
                            {
                                bFound = true;
                                SelectMeltazoPage(CurrentPageID);
                                CurrentSelectedListBox.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    if (!bFound)
                    {
                        // Check if it is contained in main button features
                        for (int i = 0; i < MeltazoMainButtonList.Count; i++)
                        {
                            if (MeltazoMainButtonList[i].FeaturesID == CurrentPageID)
                            {
                                if (MeltazoMainButtonList[i].Visibility == Visibility.Visible)
                                {
                                    // Reloads the page even if this button was already current,
                                    // and without animation.
                                    SelectMainButton(MeltazoMainButtonList[i], true, false);
                                    bFound = true;
                                }
                                // Stops at the first matching ID even when that button is hidden;
                                // a hidden button falls through to the first-visible search.
                                break;
                            }
                        }
                        // Select the first existing main button
                        if (!bFound)
                        {
                            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
                            {
                                if (MeltazoMainButtonList[i].Visibility == Visibility.Visible)
                                {
                                    SelectMainButton(MeltazoMainButtonList[i], true, false);
                                    bFound = true;
                                    break;
                                }
                            }
                        }
                        if (!bFound) MainFrame.Navigate(null);
                    }
                }
                else MainFrame.Navigate(null);
            }
            else
            {
                // Select the first existing item
                if (listboxFeatures.Items.Count > 0)
                {
                    // Example: if CurrentPageID is not in the list, index stays 0, the first
                    // feature is shown, and SelectMeltazoPage makes it the current page.
                    int index = 0;

                    for (int i = 0; i < listboxFeatures.Items.Count; i++)
                    {
                        if (((MeltazoFeaturesObject)(listboxFeatures.Items[i])).ID == CurrentPageID)
                        {
                            index = i;
                            break;
                        }
                    }

                    SelectMeltazoPage(((MeltazoFeaturesObject)(listboxFeatures.Items[index])).ID);
                    listboxFeatures.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Rebinds the recording endpoint only when the ID differs. It returns Success when nothing
        /// changed, the bind result otherwise, and Unknown when the ID or CLSID is empty, in which
        /// case the old endpoint is just removed.
        /// </summary>
        private MalCtrlInitResult SetRecordingEndpointID(string ACLSID, string AEndpointID)
        {
            MalCtrlInitResult malInitRet = MalCtrlInitResult.Unknown;
            if (CTAudLib.RecordingEndpointID != AEndpointID)
            {
                MeltazoCtrl.RemoveRecordingEndpoint(CTAudLib.RecordingEndpointID);
                if (ACLSID != "" && AEndpointID != "")
                {
                    malInitRet = MeltazoCtrl.BindRecordingEndpoint(ACLSID, AEndpointID);
                    if (malInitRet == MalCtrlInitResult.Success) MeltazoCtrl.SelectRecordingEndpoint(AEndpointID);
                }
                CTAudLib.RecordingEndpointID = AEndpointID;
            }
            else malInitRet = MalCtrlInitResult.Success;
            return malInitRet;
        }

        /// <summary>
        /// Puts the window into the no-device state: default theme, media stopped, endpoints and
        /// feature lists cleared, blank frame, empty profiles and disabled controls. Clearing
        /// HasInitialized makes ShowApp try device init again.
        /// </summary>
        private void ResetDeviceInfo()
        {
            HasInitialized = false;
            LoadDefaultTheme();
            CTSingleMediaPlayerMgr.StopAllLordaVios();
            MeltazoCtrl.ClearAllEndpoints();
            if (MeltazoFtList != null) MeltazoFtList.ClearAllFeatures();
            if (MeltazoSpkFtList != null) MeltazoSpkFtList.ClearAllFeatures();
            if (MeltazoMicFtList != null) MeltazoMicFtList.ClearAllFeatures();

            MainFrame.Navigate(null);

            if (SpkHWProfileMgr != null) SpkHWProfileMgr.InitializeProfileList(null);
            if (MicHWProfileMgr != null) MicHWProfileMgr.InitializeProfileList(null);

            // Reset THX Effect Feature
            UpdateTHXFeatureStatus();
            EnableDeviceControls(false);
        }

        /// <summary>
        /// Forwards to the legacy library using this app's ID; a false return is treated by callers
        /// as "no usable endpoint".
        /// </summary>
        public bool GetLastEndpointID(ref string APlaybackEndptID, ref string ARecordingEndptID, ref string AAdapterName)
        {
            return MalLgcyLib.GetLastEndpointID(App.AppID, ref APlaybackEndptID, ref ARecordingEndptID, ref AAdapterName);
        }

        /// <summary>
        /// Modal yes/no prompt; Yes opens device selection, which may run device init. The flag
        /// keeps ShowApp from re-entering while the dialog is open.
        /// </summary>
        private void PromptToSelectDevice()
        {
            bWaitingForUserResponse = true;
            if (MessageBox.Show(this, GetResourceString("resStrErrDeviceNotSup"), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes) ShowDeviceSelection();
            bWaitingForUserResponse = false;
        }

        /// <summary>
        /// Enables or disables every device-bound control together. The profile button also needs
        /// ProfileMgr.ProfileSupported. When enabled and allowed, the title shows the endpoint
        /// names, for example "Speakers / Microphone".
        /// </summary>
        private void EnableDeviceControls(bool AEnable)
        {
            listboxFeatures.IsEnabled = AEnable;
            listboxSpkFeatures.IsEnabled = AEnable;
            listboxMicFeatures.IsEnabled = AEnable;
            listboxDeviceFeatures.IsEnabled = AEnable;

            gridMain.IsEnabled = AEnable;
            if(ProfileMgr != null) btnProfile.IsEnabled = AEnable && ProfileMgr.ProfileSupported;
            EnableMainButtonFeatures(AEnable);
            miRestore.IsEnabled = AEnable;

            // For Apollo 8
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8)
            {
                // Update Apollo 8 THX feature if apollo 8 do not have MiniView.
                if (aplEightPage != null)
                    aplEightPage.EnableControls(AEnable);
            }

            if (AEnable && ProductInfo.ShowMainWindowTitle())
            {
                lblMainTitle.Content = MalLgcyLib.GetEndpointName(CTAudLib.PlaybackEndpointID);
                if (CTAudLib.RecordingEndpointID != "") lblMainTitle.Content += " / " + MalLgcyLib.GetEndpointName(CTAudLib.RecordingEndpointID);
            }
            else lblMainTitle.Content = "";
        }

        /// <summary>
        /// bUpdateUI stops the slider write from reaching Windows again. In internal test the strip
        /// stays visible even without a volume callback.
        /// </summary>
        public void UpdateMasterVolumeControls(bool AEnable)
        {
            bUpdateUI = true;
            if (AEnable)
            {
                gridVolume.Visibility = Visibility.Visible;
                sldrMasterVolume.VolumeValue = CTAudLib.GetWindowsPlaybackVolume();
            }
            else if (!MeltazoUtil.IsInternalTest()) gridVolume.Visibility = Visibility.Collapsed;
            bUpdateUI = false;
        }
        #endregion

        /// <summary>
        /// Mini-view layout for the product that uses ApolloEightPage: no profile grid, combo box,
        /// EQ or topmost items, and no master on/off button.
        /// </summary>
        private void OpenApolloEight()
        {
            GridUserProfile.Visibility = Visibility.Collapsed;
            GridMiniviewBottomLight.Visibility = Visibility.Visible;
            BtnNormalView.Visibility = Visibility.Visible;
            cboxProfile.Visibility = Visibility.Collapsed;
            miEnableEQMini.Visibility = Visibility.Collapsed;
            miIsTopmost.Visibility = Visibility.Collapsed;

            BtnMiniApTHXOnOff.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Standard mini layout; the button back to the normal view is hidden when the product
        /// starts in the mini view.
        /// </summary>
        private void OpenNormalMiniview()
        {
            GridUserProfile.Visibility = Visibility.Visible;
            GridMiniviewBottomLight.Visibility = Visibility.Collapsed;
            BtnNormalView.Visibility = ProductInfo.StartAppWithMiniView() ? Visibility.Collapsed : Visibility.Visible;
            BtnMiniApTHXOnOff.Visibility = Visibility.Visible;
            miOptionsMini.Visibility = Visibility.Collapsed;
            txtProfileName.Visibility = Visibility.Collapsed;
        }

        #region System_Tray_Registry_Query_&_Modification

        #region Run_at_startup_registry_key

        /// <summary>
        /// Reports run-at-startup only when the per-user opt-out is not "1" and the machine Run
        /// entry for this app starts this executable with a "/r" argument. Example: an entry
        /// "App.exe /r" where the running file is App.exe returns true.
        /// </summary>
        private bool GetRunAtStartup()
        {
            bool bRetVal = false;
            
            //Check if in "DoNotRunAtStartup" is specified
            if (CheckDoNotRunAtStartupFromRegistry() != "1")
            {
                string strStartupKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                string regstrStartup = Util.GetHKLMRegistryKey(strStartupKeyPath, App.AppID);
                if (regstrStartup != null && regstrStartup != "")
                {
                    string[] cmdLine = Util.ParseCmdlineStr(regstrStartup);
                    if (cmdLine.Length > 0)
                    {
                        string exeName = System.IO.Path.GetFileName(Assembly.GetExecutingAssembly().Location);
                        // The file names are compared case-insensitively with folders stripped, so
                        // any install location matches.
                        if (System.IO.Path.GetFileName(cmdLine[0]).ToLower() == exeName.ToLower())
                        {
                            foreach (string strCmd in cmdLine)
                            {
                                // The switch must be exactly "/r"; the comparison is
                                // case-sensitive.
                                if (strCmd == "/r")
                                {
                                    bRetVal = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The per-user value wins when it is "1" or "0"; anything else, including "", falls back
        /// to the machine-wide value.
        /// </summary>
        public static string CheckDoNotRunAtStartupFromRegistry()
        {
            string strRetVal = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyDoNotRunAtStartup, "");
            if (strRetVal != "1" && strRetVal != "0")
            {
                strRetVal = MeltazoUtil.GetHKLMAppRegistryKey(RegKeyDoNotRunAtStartup);
            }
            return strRetVal;
        }

        /// <summary>
        /// Writes only the per-user opt-out. The Run entry is not touched, so GetRunAtStartup still
        /// needs the machine entry to report true.
        /// </summary>
        public void SetRunAtStartup(bool bEnable)
        {
            if (bEnable)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyDoNotRunAtStartup, "0");
            else                
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyDoNotRunAtStartup, "1");
        }
                
        /// <summary>
        /// Returns the ini integer, or -1 when the file or key is missing or the text does not
        /// parse. Example: "1" gives 1, "yes" gives -1.
        /// </summary>
        private int GetDoNotRunAtSystemTrayWhenCloseFromIni()
        {
            int iRetVal = -1;
            string iniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Meltazo.ini");
            if (File.Exists(iniPath))
            {
                string dfltVal = "";
                string strVal = Util.GetIniFileString(iniPath, "Settings", "DoNotRunAtSystemTrayWhenClose", dfltVal);
                if (strVal != "")
                {
                    try
                    {
                        return Convert.ToInt32(strVal);
                    }
                    catch (Exception)
                    {
                        return iRetVal;
                    }
                }
                else return iRetVal;
            }
            else return iRetVal;
        }

        #endregion

        #endregion

        /// <summary>
        /// All four statuses refresh the profile name in both text blocks, with a tooltip only when
        /// the text is trimmed. Setting changes and restores also sync the mini master on/off.
        /// </summary>
        private void OnMeltazoProfileStatusChanged(MeltazoProfileStatusID AID)
        {
            if (ProfileMgr == null) return;
            
            switch (AID)
            {
                case MeltazoProfileStatusID.ProfileChanged:
                case MeltazoProfileStatusID.ProfileListChanged:
                case MeltazoProfileStatusID.ProfileSettingChanged:
                case MeltazoProfileStatusID.ProfileRestoreDefault:
                    txtProfile.Text = ProfileMgr.GetProfileDisplayName();
                    if (Util.IsTextTrimming(txtProfile)) txtProfile.ToolTip = txtProfile.Text;
                    else txtProfile.ToolTip = null;

                    txtProfileName.Text = txtProfile.Text;
                    if (Util.IsTextTrimming(txtProfileName)) txtProfileName.ToolTip = txtProfileName.Text;
                    else txtProfileName.ToolTip = null;

                    if ((AID == MeltazoProfileStatusID.ProfileSettingChanged || AID == MeltazoProfileStatusID.ProfileRestoreDefault)
                       && IsTruStudioMiniWindow)
                    {
                        OnTHXStatusChanged(AID);
                    }

                    break;
            }  
        }

        /// <summary>
        /// The sender decides which main button shows the profile name and avatar; events from any
        /// other sender are ignored.
        /// </summary>
        private void OnMeltazoHWProfileStatusChanged(object Sender, MeltazoHWProfileStatusID AID, int AProfileIndex)
        {
            CTProfileButton MainButton;
            
            if (Sender == SpkHWProfileMgr)
            {
                MainButton = btnSpkSettings;
            }
            else if (Sender == MicHWProfileMgr)
            {
                MainButton = btnMicSettings;
            }
            else return;

            switch (AID)
            {
                case MeltazoHWProfileStatusID.ProfileNameChanged:
                    MainButton.ProfileSubTitle = (Sender as MeltazoHWProfile).CurrentHWProfileName;
                    break;
                case MeltazoHWProfileStatusID.ProfileAvatarChanged:
                    MainButton.ProfileAvatar = (Sender as MeltazoHWProfile).CurrentHWProfileAvatar;
                    break;
                case MeltazoHWProfileStatusID.ProfileSelectedChanged:
                    MainButton.ProfileSubTitle = (Sender as MeltazoHWProfile).CurrentHWProfileName;
                    MainButton.ProfileAvatar = (Sender as MeltazoHWProfile).CurrentHWProfileAvatar;
                    break;
            }
        }

        //For pausing update of the profile names
        private void OnTempPauseProfileUpdate(bool AEnable)
        {
            // Passed to SpeakerHeadphonePage as a handler that pauses or resumes profile updates
            // in both managers.
            if (ProfileMgr != null) ProfileMgr.PauseUpdateForTHXSurround(AEnable);
            if (SpkHWProfileMgr != null) SpkHWProfileMgr.PauseUpdateForTHXSurround(AEnable);
        }

        #region Page_Animations

        /// <summary>
        /// DragMove needs the left button held down; callers pass only single clicks.
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Second half of animated navigation: once the new page has rendered, the zoom-fade
        /// storyboard starts, once.
        /// </summary>
        private void FrameContentRendered(object sender, EventArgs e)
        {
            if (IsPageAnimating)
            {
                IsPageAnimating = false;
                Storyboard storyboard = (Storyboard)this.Resources["ZoomFadeStoryboard"];
                storyboard.Begin(this);
            }
        }

        /// <summary>
        /// The hide animation has finished, so the frame navigates to the page for CurrentPageID,
        /// creating it if needed.
        /// </summary>
        private void HideMainFrameStoryboard_Completed(object sender, EventArgs e)
        {
            MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }

        /// <summary>
        /// The navigator is re-enabled only after the whole transition has finished.
        /// </summary>
        private void ZoomFadeStoryboard_Completed(object sender, EventArgs e)
        {
            EnablePageNavigator(true);
        }

        /// <summary>
        /// Lists and main buttons are disabled during a transition, so a second navigation cannot
        /// start halfway through.
        /// </summary>
        private void EnablePageNavigator(bool AEnable)
        {
            listboxFeatures.IsEnabled = AEnable;
            listboxSpkFeatures.IsEnabled = AEnable;
            listboxMicFeatures.IsEnabled = AEnable;
            listboxDeviceFeatures.IsEnabled = AEnable;

            EnableMainButtonFeatures(AEnable);
        }
        #endregion

        /// <summary>
        /// FindResource throws for a missing key, and the cast throws for a non-string resource;
        /// both give "".
        /// </summary>
        public string GetResourceString(string ResName)
        {
            string ResStr = "";
            try
            {
                ResStr = (string)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }
            return ResStr;
        }

        #region Cmdline_Msg_Management
        /// <summary>
        /// Brings the app forward from the tray. While the device prompt is open it only activates.
        /// Otherwise device init runs if it was deferred or never done, or else control is
        /// reclaimed. After a hidden resume or display change, the window is shown minimized and
        /// off the taskbar, then restored.
        /// </summary>
        public void ShowApp()
        {
            if (bWaitingForUserResponse)
            {
                this.Activate();
                return;
            }
            if (DelayDeviceInit || !HasInitialized) TryInitializeDevice(true); else UpdateDeviceControlPermissionState(true);
            if (PowerModeResumeWhenInSystray || DisplaySettingsHasChanged)
            {
                PowerModeResumeWhenInSystray = false;
                DisplaySettingsHasChanged = false;
                Util.PrintDebug("Solution for PowerModeResumeWhenInSystray and DisplaySettingsHasChanged");
                this.ShowInTaskbar = false;
                this.WindowState = System.Windows.WindowState.Minimized;
                this.Show();
                this.WindowState = System.Windows.WindowState.Normal;
                this.ShowInTaskbar = true;
                this.Activate();
            }
            else
            {
                this.Show();
                if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
                this.Activate();
            }
        }

        public void AppExit()
        {
            // Allows a real close, so Window_Closing will not cancel it.
            CanCloseApp = true;
            this.Close();
        }

        #endregion

        /// <summary>
        /// Only when the context refresh reports a change are the mode button text, the v1 feature
        /// list and every page updated.
        /// </summary>
        private void RefreshModeChange()
        {
            if (MeltazoCtrl.RefreshContext())
            {
                UpdateModeButton(false);
                if (MeltazoFtList != null) MeltazoFtList.RefreshList(Visibility.Visible);
                listboxFeatures.Items.Refresh();
                ResetMeltazoPages();
            }
        }

        /// <summary>
        /// Matches the endpoint to the playback or recording side, then refreshes that side's
        /// context, feature list, list box, pages, main button visibility and hardware-profile
        /// page.
        /// </summary>
        private void HandleFeatureRequery(string AEndpointID)
        {
            if (MeltazoCtrl.GetCurrentPlaybackEndpointID() == AEndpointID) // Playback
            {
                if (MeltazoSpkFtList != null)
                {
                    MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                    MeltazoSpkFtList.RefreshList(btnSpkSettings.SettingsSelected ? Visibility.Visible : Visibility.Collapsed);
                    listboxSpkFeatures.Items.Refresh();
                    ResetMeltazoPages(MeltazoSpkFtList.FeaturesList);

                    btnSpkSettings.Visibility = MeltazoUtil.HasFeaturesPage(btnSpkSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
                    ResetMeltazoPages(MeltazoFeaturesID.HWSpkProfile);
                    btnAdvSettings.Visibility = MeltazoUtil.HasFeaturesPage(btnAdvSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
                    ResetMeltazoPages(MeltazoFeaturesID.AdvanceFeatures);
                }
            }
            else if (MeltazoCtrl.GetCurrentRecordingEndpointID() == AEndpointID) // Recording
            {
                if (MeltazoMicFtList != null)
                {
                    MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    MeltazoMicFtList.RefreshList(btnMicSettings.SettingsSelected ? Visibility.Visible : Visibility.Collapsed);
                    listboxMicFeatures.Items.Refresh();
                    ResetMeltazoPages(MeltazoMicFtList.FeaturesList);

                    btnMicSettings.Visibility = MeltazoUtil.HasFeaturesPage(btnMicSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
                    ResetMeltazoPages(MeltazoFeaturesID.HWMicProfile);
                }
            }
        }

        /// <summary>
        /// Stops audio activity only on pages that have it, and only pages that already exist; the
        /// nullable lookup never creates one.
        /// </summary>
        private void StopCurrentPageActivities()
        {
            Page pPage;
            switch (CurrentPageID)
            {
                case MeltazoFeaturesID.MicLineIn:
                    pPage = GetMeltazoPage(CurrentPageID, true); 
                    if (pPage != null) (pPage as MicLineInPage).StopActivities();
                    break;
                case MeltazoFeaturesID.SpeakerHeadphone:
                    pPage = GetMeltazoPage(CurrentPageID, true);
                    if (pPage != null) (pPage as SpeakerHeadphonePage).StopActivities();
                    break;
                case MeltazoFeaturesID.THXDemoPage:
                    pPage = GetMeltazoPage(MeltazoFeaturesID.THXDemoPage, true); 
                    if (pPage != null) (pPage as THXDemoPage).StopActivities();
                    break;
                case MeltazoFeaturesID.ScoutMode:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unloads only pages that were created; slots still null are skipped.
        /// </summary>
        private void UnloadAllPages()
        {
            Page pPage;
            pPage = GetMeltazoPage(MeltazoFeaturesID.MicLineIn, true);
            if (pPage != null) (pPage as MicLineInPage).UnloadPage();
            pPage = GetMeltazoPage(MeltazoFeaturesID.Mixer, true);
            if (pPage != null) (pPage as MixerPage).UnloadPage();
            pPage = GetMeltazoPage(MeltazoFeaturesID.SpeakerHeadphone, true);
            if (pPage != null) (pPage as SpeakerHeadphonePage).UnloadPage();
            pPage = GetMeltazoPage(MeltazoFeaturesID.CrystalVoiceDemoPage, true);
            if (pPage != null) (pPage as CrystalVoiceDemoPage).UnloadPage();
            pPage = GetMeltazoPage(MeltazoFeaturesID.THXDemoPage, true);
            if (pPage != null) (pPage as THXDemoPage).UnloadPage();
        }

        /// <summary>
        /// Every created page is reset, and only the one whose index equals CurrentPageID is told
        /// it is visible.
        /// </summary>
        private void ResetMeltazoPages()
        {
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page pPage = MeltazoPageList[i];
                if (pPage != null) (pPage as MeltazoPage).ResetPage(i == (int)CurrentPageID);
            }
        }

        private void ResetMeltazoPages(MeltazoFeaturesID[] FeaturesIDList)
        {
            for (int i = 0; i < FeaturesIDList.Length; i++)
            {
                Page pPage = GetMeltazoPage(FeaturesIDList[i], true);
                if (pPage != null) (pPage as MeltazoPage).ResetPage(FeaturesIDList[i] == CurrentPageID);
            }
        }

        private void ResetMeltazoPages(MeltazoFeaturesID AFeatureID)
        {
            Page pPage = GetMeltazoPage(AFeatureID, true);
            if (pPage != null) (pPage as MeltazoPage).ResetPage(AFeatureID == CurrentPageID);
        }

        private void UpdateMeltazoPageFeature(MeltazoControlID AID)
        {
            // The group is the control ID divided by 100 with integer division; for example, ID
            // 305 gives group 3. Every created page gets the update, then the product-specific
            // mini page is refreshed.
            MeltazoGroupID GroupID = (MeltazoGroupID)((int)AID / 100);
            Page pPage;
            
            // THXTruStudio PRO & Priority Pack
            pPage = GetMeltazoPage(MeltazoFeaturesID.THXTruStudioPro, true);
            if (pPage != null) (pPage as THXTruStudioProPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.THXTruStudioPro == CurrentPageID);
            
            // Microphone
            pPage = GetMeltazoPage(MeltazoFeaturesID.MicLineIn, true);
            if (pPage != null) (pPage as MicLineInPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.MicLineIn == CurrentPageID);
            
            // Scout Mode
            pPage = GetMeltazoPage(MeltazoFeaturesID.ScoutMode, true);
            if (pPage != null) (pPage as ScoutModePage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.ScoutMode == CurrentPageID);
            
            // Speaker/Headphone
            pPage = GetMeltazoPage(MeltazoFeaturesID.SpeakerHeadphone, true);
            if (pPage != null) (pPage as SpeakerHeadphonePage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.SpeakerHeadphone == CurrentPageID);
            
            // Cinematic
            pPage = GetMeltazoPage(MeltazoFeaturesID.Cinematic, true);
            if (pPage != null) (pPage as CinematicPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.Cinematic == CurrentPageID);
            
            // Mixer
            pPage = GetMeltazoPage(MeltazoFeaturesID.Mixer, true);
            if (pPage != null) (pPage as MixerPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.Mixer == CurrentPageID);
            
            // Equalizer
            pPage = GetMeltazoPage(MeltazoFeaturesID.Equalizer, true);
            if (pPage != null) (pPage as EqualizerPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.Equalizer == CurrentPageID);
            
            // Karaoke
            pPage = GetMeltazoPage(MeltazoFeaturesID.Karaoke, true);
            if (pPage != null) (pPage as KaraokePage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.Karaoke == CurrentPageID);

            // Jack Settings
            pPage = GetMeltazoPage(MeltazoFeaturesID.JackSetup, true);
            if (pPage != null) (pPage as JackSetupPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.JackSetup == CurrentPageID);
            
            // EAX Reverb
            pPage = GetMeltazoPage(MeltazoFeaturesID.EAXReverb, true);
            if (pPage != null) (pPage as EAXReverbPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.EAXReverb == CurrentPageID);
            
            // Advance Features
            pPage = GetMeltazoPage(MeltazoFeaturesID.AdvanceFeatures, true);
            if (pPage != null) (pPage as AdvanceFeaturesPage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.AdvanceFeatures == CurrentPageID);

            // HW Profile
            pPage = GetMeltazoPage(MeltazoFeaturesID.HWSpkProfile, true);
            if (pPage != null) (pPage as HWProfilePage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.HWSpkProfile == CurrentPageID);
            pPage = GetMeltazoPage(MeltazoFeaturesID.HWMicProfile, true);
            if (pPage != null) (pPage as HWProfilePage).UpdateFeature(GroupID, AID, MeltazoFeaturesID.HWMicProfile == CurrentPageID);

            // Apollo 8 MiniView Only 
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8)
            {
                switch (GroupID)
                {
                    case MeltazoGroupID.THXTruStudioPro:
                        aplEightPage.RefreshApolloEightPage(AID);
                        break;
                    case MeltazoGroupID.SpeakerHeadphone:
                        aplEightPage.RefreshApolloEightPage(AID);
                        break;
                    case MeltazoGroupID.Mixer:
                        break;
                    case MeltazoGroupID.MicrophoneLineIn:
                        break;
                    case MeltazoGroupID.Equalizer:
                        aplEightPage.RefreshApolloEightPage(AID);
                        break;
                    case MeltazoGroupID.SimpleSurround:
                        aplEightPage.RefreshApolloEightPage(AID);
                        break;
                    default:
                        break;
                }
            }
            else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo18)
            {
                switch (GroupID)
                {
                    case MeltazoGroupID.THXTruStudioPro:
                        // For this product only the master-feature group refreshes the mini page.
                        MiniSelectionPage.RefreshTHXPage(AID);

                        break;
                    default:
                        break;
                }
            }
            else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.SBC2 || ProductInfo.GetMeltazoProductID() == MeltazoProductID.Meltazo)
            {
                switch (GroupID)
                {
                    case MeltazoGroupID.THXTruStudioPro:

                        MiniSelectionPage.RefreshTHXPage(AID);
                        break;

                    case MeltazoGroupID.SpeakerCalibration:
                        MiniSelectionPage.RefreshTHXPage(AID);
                        break;

                    case MeltazoGroupID.SpeakerHeadphone:
                        MiniSelectionPage.RefreshTHXPage(AID);
                        break;

                    default:
                        break;
                }
            }
        }

        private Page GetMeltazoPage(MeltazoFeaturesID AID, bool ANullable)
        {
            // With ANullable true the slot is returned as it is, possibly null. Otherwise a
            // missing page is created and cached. IDs without a case below stay null even then.
            if (MeltazoPageList[(int)AID] != null || ANullable)
                return MeltazoPageList[(int)AID];
            else
            {
                switch (AID)
                {
                    case MeltazoFeaturesID.THXTruStudioPro:
                        MeltazoPageList[(int)AID] = new THXTruStudioProPage(MeltazoCtrl);
                        break;
                    case MeltazoFeaturesID.MicLineIn:
                        MeltazoPageList[(int)AID] = new MicLineInPage(MeltazoCtrl, CTAudLib, RecordingEndpointChangedProc);
                        break;
                    case MeltazoFeaturesID.ScoutMode:
                        MeltazoPageList[(int)AID] = new ScoutModePage(MeltazoCtrl);
                        break;
                    case MeltazoFeaturesID.SpeakerHeadphone:
                        MeltazoPageList[(int)AID] = new SpeakerHeadphonePage(MeltazoCtrl, CTAudLib, new PauseProfileUpdateHandler(OnTempPauseProfileUpdate));
                        break;
                    case MeltazoFeaturesID.Cinematic:
                        MeltazoPageList[(int)AID] = new CinematicPage(MeltazoCtrl, EncoderMgr);
                        break;
                    case MeltazoFeaturesID.Mixer:
                        MeltazoPageList[(int)AID] = new MixerPage(MeltazoCtrl, CTAudLib);
                        break;
                    case MeltazoFeaturesID.Equalizer:
                        MeltazoPageList[(int)AID] = new EqualizerPage(MeltazoCtrl);
                        break;
                    case MeltazoFeaturesID.Karaoke:
                        MeltazoPageList[(int)AID] = new KaraokePage(MeltazoCtrl);
                        break;
                    case MeltazoFeaturesID.JackSetup:
                        MeltazoPageList[(int)AID] = new JackSetupPage(MeltazoCtrl);
                        break;
                    case MeltazoFeaturesID.EAXReverb:
                        MeltazoPageList[(int)AID] = new EAXReverbPage(MeltazoCtrl);
                        break;
                    case MeltazoFeaturesID.AdvanceFeatures:
                        MeltazoPageList[(int)AID] = new AdvanceFeaturesPage(MeltazoCtrl, CTAudLib);
                        break;
                    case MeltazoFeaturesID.SBUpgradePage:
                        MeltazoPageList[(int)AID] = new SBUpgradeDemoPage();
                        break;
                    case MeltazoFeaturesID.SBGamingPage:
                        MeltazoPageList[(int)AID] = new SBGamingDemoPage();
                        break;
                    case MeltazoFeaturesID.THXDemoPage:
                        MeltazoPageList[(int)AID] = new THXDemoPage(CTAudLib);
                        break;
                    case MeltazoFeaturesID.CrystalVoiceDemoPage:
                        MeltazoPageList[(int)AID] = new CrystalVoiceDemoPage(CTAudLib);
                        break;
                    case MeltazoFeaturesID.Profile:
                        MeltazoPageList[(int)AID] = new ProfilePage(ProfileMgr);
                        break;
                    case MeltazoFeaturesID.HWSpkProfile:
                        MeltazoPageList[(int)AID] = new HWProfilePage(SpkHWProfileMgr);
                        break;
                    case MeltazoFeaturesID.HWMicProfile:
                        MeltazoPageList[(int)AID] = new HWProfilePage(MicHWProfileMgr);
                        break;
                }
                return MeltazoPageList[(int)AID];
            }
        }

        private void SelectMeltazoPage(MeltazoFeaturesID AID)
        {
            CurrentPageID = AID;
            // Navigates without animation; used for resets and main-button loads.
            MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }

        private void AnimateToMeltazoPage(MeltazoFeaturesID AID)
        {
            // Already on that page: nothing to do.
            if (CurrentPageID == AID) return;

            int oldID = (int)CurrentPageID;

            CurrentPageID = AID;

            if (IsPageAnimated)
            {
                IsPageAnimating = true;
                EnablePageNavigator(false);
                // A VisualBrush snapshot of the old page covers the transition grid while the hide
                // storyboard runs; its Completed handler then navigates.
                gridTransition.Background = new VisualBrush(MeltazoPageList[oldID]);

                Storyboard storyboard = (Storyboard)this.Resources["HideMainFrameStoryboard"];
                storyboard.Begin(this);
            }
            else MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }

        #region Playback_Mode_Functions

        private Button CreateModeSelectButton(string AButtonText, CTSoundCore._etContext AContextID)
        {
            Button pButton = new Button();
            // The Tag carries the context ID that btnSelectMode_Click reads back.
            pButton.Style = (Style)pButton.FindResource("PopupModeButtonStyle");
            pButton.Content = AButtonText;
            pButton.Tag = AContextID;
            pButton.Click += new RoutedEventHandler(btnSelectMode_Click);
            return pButton;
        }

        /// <summary>
        /// Works only while the v1 grid is visible. When asked, it rebuilds the popup with one
        /// button per supported mode; the mode button is enabled only when there is more than one
        /// mode. It then labels the button with the current mode, two contexts sharing one label.
        /// </summary>
        private void UpdateModeButton(bool ARefreshAvailableMode)
        {
            // Temp fix for 'App crash when switch THX modes'.
            if (gridFeatureV1.Visibility != Visibility.Visible) return;

            if (ARefreshAvailableMode)
            {
                spnlModes.Children.Clear();
                int iModeCount = 0;
                // A null list disables the mode button and leaves its label as it was.
                List<CTSoundCore._etContext> modeIDList = MeltazoCtrl.GetModeList();
                if (modeIDList == null)
                {
                    btnMode.IsEnabled = false;
                    return;
                }

                for (int i = 0; i < modeIDList.Count; i++)
                {
                    switch (modeIDList[i])
                    {
                        case CTSoundCore._etContext.CONTEXT_TRUSTUDIO:
                            spnlModes.Children.Add(CreateModeSelectButton(GetResourceString("resStrModeTruStudio"), CTSoundCore._etContext.CONTEXT_TRUSTUDIO));
                            iModeCount++;
                            break;
                        case CTSoundCore._etContext.CONTEXT_DVD:
                            spnlModes.Children.Add(CreateModeSelectButton(GetResourceString("resStrModeDVD"), CTSoundCore._etContext.CONTEXT_DVD));
                            iModeCount++;
                            break;
                        case CTSoundCore._etContext.CONTEXT_KARAOKE:
                            spnlModes.Children.Add(CreateModeSelectButton(GetResourceString("resStrModeKaraoke"), CTSoundCore._etContext.CONTEXT_KARAOKE));
                            iModeCount++;
                            break;
                        case CTSoundCore._etContext.CONTEXT_THX:
                            spnlModes.Children.Add(CreateModeSelectButton(GetResourceString("resStrModeTruStudio"), CTSoundCore._etContext.CONTEXT_THX));
                            iModeCount++;
                            break;
                        case CTSoundCore._etContext.CONTEXT_SCOUT_MODE:
                        default:
                            break;
                    }
                }

                btnMode.IsEnabled = iModeCount > 1;
            }

            switch (MeltazoCtrl.GetCurrentModeID())
            {
                case CTSoundCore._etContext.CONTEXT_TRUSTUDIO:
                    btnMode.Content = GetResourceString("resStrModeTruStudio");
                    break;
                case CTSoundCore._etContext.CONTEXT_DVD:
                    btnMode.Content = GetResourceString("resStrModeDVD");
                    break;
                case CTSoundCore._etContext.CONTEXT_KARAOKE:
                    btnMode.Content = GetResourceString("resStrModeKaraoke");
                    break;
                case CTSoundCore._etContext.CONTEXT_THX:
                    btnMode.Content = GetResourceString("resStrModeTruStudio");
                    break;
                case CTSoundCore._etContext.CONTEXT_SCOUT_MODE:                    
                default:
                    break;
            }
        }

        #endregion

        #region LIBRARY_CALLBACK
        // For Core Library Callback. Have to use dispatcher here since it comes from other thread.
        public delegate void MeltazoCallbackFunction(CTSoundCore._etEventMask	AEventMask, MeltazoControlID AID, uint AParam, string AEndpointID);

        private void OnMeltazoCallback(CTSoundCore._etEventMask	AEventMask,	MeltazoControlID AID, uint AParam, string AEndpointID)
        {
            // Runs on a native thread, so it only queues the work; BeginInvoke returns at once and
            // the handlers run in order on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new MeltazoCallbackFunction(HandleMeltazoCallback), AEventMask, AID, AParam, AEndpointID);
        }

        private void HandleMeltazoCallback(CTSoundCore._etEventMask	AEventMask,	MeltazoControlID AID, uint AParam, string AEndpointID)
        {
            // A permission-state notice revokes control through
            // UpdateDeviceControlPermissionState, and the gate event is not used on that path.
            if (AID == MeltazoControlID.DeviceControlPermissionState)
            {
                UpdateDeviceControlPermissionState(false);
            }
            else
            {
                // Blocks the UI thread until the gate event is signalled; the auto-reset event is
                // reset by the wait and signalled again after handling.
                WaitForSingleObject(MalCallbackObjectHandle, INFINITE);
                
                Util.PrintDebug("Start Handle Callback: " + AID);

                switch (AEventMask)
                {
                    case CTSoundCore._etEventMask.malEventFeatureRequery:
                        // HW Profile uses notification to handle content update
                        if (SpkHWProfileMgr != null) SpkHWProfileMgr.HandleFeatureRequery(AEndpointID);
                        if (MicHWProfileMgr != null) MicHWProfileMgr.HandleFeatureRequery(AEndpointID);
                        HandleFeatureRequery(AEndpointID);
                        break;
                    case CTSoundCore._etEventMask.malEventModeChange:
                        RefreshModeChange();
                        break;
                    case CTSoundCore._etEventMask.malEventLiveFlagsBooleanChange:
                    case CTSoundCore._etEventMask.malEventLiveFlagsFloatChange:
                    case CTSoundCore._etEventMask.malEventRangeQueryChange:
                        // Live-flag and range changes with an invalid ID are ignored.
                        if (AID != MeltazoControlID.Invalid)
                        {
                            UpdateMeltazoPageFeature(AID);
                            // The profile manager checks whether this control change makes the
                            // current profile differ from its saved settings.
                            if (ProfileMgr != null) ProfileMgr.CheckModified(AID); // Check all dll features if the profile is changed.
                            // HW Profile uses notification to handle content update
                            if (SpkHWProfileMgr != null) SpkHWProfileMgr.UpdateHWProfileInfo(AID, AParam, AEndpointID);
                            if (MicHWProfileMgr != null) MicHWProfileMgr.UpdateHWProfileInfo(AID, AParam, AEndpointID);
                        }
                        break;
                    case CTSoundCore._etEventMask.malEventControlModified:
                            break;
                    default:
                        break;

                }

                Util.PrintDebug("Finish Handle Callback: " + AID);
                SetEvent(MalCallbackObjectHandle);
            }
        }
        #endregion

        #region CTAudioLibrary_Callbacks

        private delegate void AudioLibMasterVolumeCallbackFunction(double AVolume, bool AMute);

        private void OnAudLibMasterVolumeCallback(double AVolume, bool AMute)
        {
            // Volume changes from the audio library are queued onto the UI thread before the
            // slider is touched.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AudioLibMasterVolumeCallbackFunction(HandleAudLibMasterVolumeCallback), AVolume, AMute);
        }

        private void OnAudLibDeviceNotifyCallback(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData)
        {
            // Device notices are likewise queued onto the UI thread for
            // HandleAudLibDeviceNotifyCallback.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AudioLibDeviceNotifyCallbackHandle(HandleAudLibDeviceNotifyCallback), ADeviceNotify, AData);
        }

        private void HandleAudLibMasterVolumeCallback(double AVolume, bool AMute)
        {
            // bUpdateUI stops the slider's ValueChanged handler from writing this value back. The
            // mute image follows a fresh query of Windows, not AMute.
            bUpdateUI = true;
            sldrMasterVolume.VolumeValue = AVolume;
            sldrMasterVolume.IsMute = AMute;
            if (CTAudLib.GetWindowsPlaybackMute())
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolMuteNormal");
                MasterVolumeIsMute = true;
            }
            else
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolNormal");
                MasterVolumeIsMute = false;
            }

            Util.PrintDebug("Playback Master Volume Changed: " + AVolume + "Is Muted: " + AMute);
            bUpdateUI = false;
        }

        private void HandleAudLibDeviceNotifyCallback(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData)
        {
            // Property-value and unknown notices are ignored.
            if (ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_PropertyValueChanged ||
                ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_Unknown) 
            {
                return;
            }

            bool bReinitDevice = false;
            bool bUpdateVolume = false;
            bool bUpdateMic = false;
            bool bStateChanged = false;
            bool bDefaultDeviceChanged = false;
            bool bFirstDevice = false;

            string sEndpointID = AData.lpcwszAudEndpointID;
            MeltazoLegacy.CTAUDENDPOINTPROPKEY propkey = AData.propkeyAudEndpoint;

            switch (ADeviceNotify)
            {
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged:
                    if (AData.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render)
                    {
                        // A render default change triggers re-init only if it differs from the
                        // bound endpoint and the product follows the Windows default. Volume
                        // refresh happens only for the console role.
                        bReinitDevice = CTAudLib.PlaybackEndpointID != sEndpointID && ProductInfo.AllowEndpointFollowWindowsDefault();
                        bUpdateVolume = AData.roleAudEndpoint == MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console;
                    }
                    else
                    {
                        // A capture default change only updates the Windows recording endpoint
                        // used by the microphone page.
                        bUpdateMic = true;
                    }

                    // Check the settings button from server/endpoint change
                    if (ProductInfo.AllowEndpointFollowWindowsDefault())
                    {
                        if (MalLgcyLib.IsEndpointInfo(sEndpointID, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_SPDIFInterface))
                        {
                            imgSettings.IsEnabled = false;
                            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingDisabled");
                        }
                        else
                        {
                            imgSettings.IsEnabled = true;
                            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
                        }
                    }

                    bDefaultDeviceChanged = true;
                    Util.PrintDebug("Default Device Changed :" + sEndpointID);
                    // A console default change also returns the mini view from speaker settings to
                    // the profile view.
                    if (bUpdateVolume) RetrievePreviousProfile();
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceAdded:
                    // An added device re-inits when no playback is bound. Otherwise, for non-card
                    // products, it re-inits when no recording endpoint is bound.
                    if (CTAudLib.PlaybackEndpointID == "")
                    {
                        bReinitDevice = true;
                    }
                    else if (!ProductInfo.IsMeltazoCardProduct())
                    {
                        bReinitDevice = CTAudLib.RecordingEndpointID == "";
                    }

                    Util.PrintDebug("Device Added :" + sEndpointID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceRemoved:
                    // A removed device re-inits only if it was the bound playback or recording
                    // endpoint.
                    bReinitDevice = (CTAudLib.PlaybackEndpointID == sEndpointID || CTAudLib.RecordingEndpointID == sEndpointID);
                    
                    Util.PrintDebug("Device Removed :" + sEndpointID);
                    break;
                // Worked example for non-card products, with playback "A" and recording "B" bound:
                // a change on "C" gives !(true && true && true) || false, no re-init; a change on
                // "A" gives true. Card products re-init for their own playback endpoint or when
                // none is bound.
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceStateChanged:
                    // Process the last removed endpoint under MeltazoCard product.
                    if (ProductInfo.IsMeltazoCardProduct())
                        bReinitDevice = CTAudLib.PlaybackEndpointID == "" || CTAudLib.PlaybackEndpointID == sEndpointID;
                    else
                        bReinitDevice = (!(CTAudLib.PlaybackEndpointID != "" 
                            && CTAudLib.RecordingEndpointID != "" 
                            && CTAudLib.PlaybackEndpointID != sEndpointID) 
                            || CTAudLib.RecordingEndpointID == sEndpointID);
                    bStateChanged = true;
                    // Add the delay for in-box docking device is pretty slow.
                    if (CTAudLib.PlaybackEndpointID == sEndpointID && ProductInfo.IsMeltazoCardProduct())
                    {
                        // When the bound playback endpoint of a card product reports not present,
                        // the re-init timer uses 10 seconds instead of 2.
                        if (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent)
                            bFirstDevice = true;
                        Util.PrintDebug("Current Playback Endpoint State: " + AData.stateAudEndpoint);
                    }
                    Util.PrintDebug("Device State Changed :" + sEndpointID);
                    // Check the settings button from server/endpoint change
                    if (ProductInfo.AllowEndpointFollowWindowsDefault())
                    {
                        if (MalLgcyLib.IsEndpointInfo(sEndpointID, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_SPDIFInterface))
                        {
                            imgSettings.IsEnabled = false;
                            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingDisabled");
                        }
                        else
                        {
                            imgSettings.IsEnabled = true;
                            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
                        }
                    }

                    if (bUpdateVolume) RetrievePreviousProfile();
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_PropertyValueChanged:
                    // Call ResetEQ before startup first update eq will break the graph immediately. Disable it.  
                    if (CTAudLib.PlaybackEndpointID == sEndpointID)
                    {
                        if(propkey == MeltazoLegacy.CTAUDENDPOINTPROPKEY.CTAUDENDPOINTPROPKEY_PhysicalSpeakers ||
                            propkey == MeltazoLegacy.CTAUDENDPOINTPROPKEY.CTAUDENDPOINTPROPKEY_FullRangeSpeakers)
                            Util.PrintDebug("PropertyValueChanged - ResetEQ");
                    }
                    break;
                default:
                    break;
            }
            
            if (bReinitDevice)
            {
                // Re-init is deferred while the window is minimized or hidden. Card products
                // restart DeviceTimer so a burst of notices leads to one init; other products init
                // at once without forcing a prompt.
                if ((this.WindowState == WindowState.Minimized) || (!this.IsVisible)) // For speed
                {
                    DelayDeviceInit = true;
                }
                else
                {
                    // Add the delay for in-box docking device
                    if (ProductInfo.IsMeltazoCardProduct())
                    {
                        Util.PrintDebug("Device Timer Start :" + DateTime.Now);
                        DeviceTimer.Stop();
                        if (bFirstDevice)
                            DeviceTimer.Interval = new TimeSpan(0, 0, 10);
                        else
                            DeviceTimer.Interval = new TimeSpan(0, 0, 2);
                        DeviceTimer.Start();
                    }
                    else
                        TryInitializeDevice(false);
                }
            }

            if (bUpdateVolume)
            {
                bool bVolumeAvail = false; 
                // Volume tracking moves to the new default endpoint, and the strip is shown only
                // if that endpoint has volume control.
                if(CTAudLib.UpdateWindowsPlaybackEndptID(sEndpointID, ref bVolumeAvail)) {
                    UpdateMasterVolumeControls(bVolumeAvail);
                }

            }

            if (bUpdateMic)
            {
                // When the recording default really changed, the microphone page's Windows-default
                // control is refreshed.
                if (CTAudLib.UpdateWindowsRecordingEndptID(sEndpointID, AData.roleAudEndpoint))
                {
                    UpdateMeltazoPageFeature(MeltazoControlID.MicWindowsDefault);
                }
            }

            if (ProductInfo.IsCreativeProduct())
            {          
                if (bStateChanged)
                {
                    // For this product family, a state change on a capture endpoint of the bound
                    // adapter refreshes the VIP source selection.
                    if (MalLgcyLib.IsEndpointInfo(sEndpointID, CTAudLib.AdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture))
                    {
                        UpdateMeltazoPageFeature(MeltazoControlID.MicVIPSourceSelect);
                    }
                }
            }
            else
            {
                // Only single line in devices - VIP source always check line-in even not plugged
                if (!bDefaultDeviceChanged && CheckIfSameAdapterName(sEndpointID)) UpdateMeltazoPageFeature(MeltazoControlID.MicVIPSourceSelect);
            }
        }

        #endregion

        /// <summary>
        /// DeviceTimer runs once per start: the tick stops it before initialising.
        /// </summary>
        DispatcherTimer DeviceTimer;
        private void DeviceTimer_Tick(object sender, EventArgs e)
        {
            DeviceTimer.Stop();
            Util.PrintDebug("Device Timer Execute :" + DateTime.Now);
            TryInitializeDevice(false);
        }

        private bool CheckIfSameAdapterName(string AEndpointID)
        {
            // True when the endpoint belongs to the bound adapter, compared by adapter name.
            return CTAudLib.AdapterName == MalLgcyLib.GetEndpointAdapterName(AEndpointID);
        }

        private void UpdateLordaVioEndpoint(string AEndpointID)
        {
            LordaVioWindow pMediaPlayerWindow = CTSingleMediaPlayerMgr.GetLordaVioWindow();
            // The media window receives the playback endpoint only if it exists.
            if (pMediaPlayerWindow != null) pMediaPlayerWindow.SetEndpointID(AEndpointID);
        }

        /// <summary>
        /// Native callback delegates kept as fields, plus the pages and libraries shared across
        /// handlers.
        /// </summary>
        private AudioLibMasterVolumeCallbackHandle AudLibMasterVolumeCallback;
        public AudioLibDeviceNotifyCallbackHandle AudLibDeviceNotifyCallback;
        private RecordingEndpointChangedNotify RecordingEndpointChangedProc;
        public SpeakerCalibrationPage speakerCalibrationPage;
        public MiniviewSelectionPage MiniSelectionPage;
        public ApolloEightPage aplEightPage;
        public System.Threading.Thread HideSecondSplashThread;
        private long LastClickTime;
        private IntPtr mainWindowPtr;
        private HwndSource mainWindowSrc;
        private MeltazoControl MeltazoCtrl;
        private CTAudioLibrary CTAudLib;
        private EncoderManager EncoderMgr;
        private Page[] MeltazoPageList;
        private System.Drawing.Rectangle ScreenRect;

        #region System_Tray_Context_Menu_Functions

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            LordaVioWindow pMediaPlayerWindow = CTSingleMediaPlayerMgr.GetLordaVioWindow();
            
            // Keeps a visible media player window positioned with the main window.
            if (pMediaPlayerWindow != null && pMediaPlayerWindow.Visibility == System.Windows.Visibility.Visible) pMediaPlayerWindow.UpdatePosition();

            // Check the active screen the window start from
            if (ScreenCount > 1)
            {
                IntPtr myHandle = new WindowInteropHelper(this).Handle;
                Forms.Screen windowScreen = Forms.Screen.FromHandle(myHandle);
                string NewScreenDeviceName = windowScreen.DeviceName;
                if (NewScreenDeviceName != ScreenDeviceName) { ScreenDeviceChanged = true; ScreenDeviceName = NewScreenDeviceName; }
                else { ScreenDeviceChanged = false; }
            }

        }
        #endregion

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks drag the window; double clicks are left alone.
            if (e.ClickCount <= 1) DragWindow(sender, e);
        }

        #region Playback_Mode_Controls_Functions

        private void btnMode_Click(object sender, RoutedEventArgs e)
        {
            if (!popupModes.IsOpen)
            {              
                // Opens the mode popup only if it is closed.
                popupModes.IsOpen = true;
            }
        }

        private void btnSelectMode_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                // Need to set mode on other feature id page
                try
                {
                    // Reads back the context ID from the Tag; a failed cast or change is
                    // swallowed, and the popup closes either way. The mode label updates later
                    // through the mode-change callback.
                    CTSoundCore._etContext tContextID = (CTSoundCore._etContext)((sender as Button).Tag);
                    MeltazoCtrl.ChangeContext(tContextID, false);   // Changed to not update mode status immediately
                }
                catch
                { }
            }

            popupModes.IsOpen = false;
        }

        #endregion

        #region Feature_Page_Navigation_Functions

        /// <summary>
        /// Shared by all four feature list boxes. A cleared selection (-1), which also happens when
        /// code clears another list, is ignored. Picking from a new list box clears the old one's
        /// selection. Choosing the current page does nothing; otherwise the main button is
        /// deselected, settings ownership is marked and the page is animated in.
        /// </summary>
        private void listboxFeatures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox listbox = sender as ListBox;
                if (listbox.SelectedIndex == -1)
                {
                    return;
                }
                if (CurrentSelectedListBox != listbox)
                {
                    if (CurrentSelectedListBox != null) CurrentSelectedListBox.SelectedIndex = -1;
                    CurrentSelectedListBox = listbox;
                }

                if (CurrentPageID == ((MeltazoFeaturesObject)listbox.SelectedItem).ID) return;

                btnProfile.IsChecked = false;
                SelectMainButton(null, false, false);
                btnSpkSettings.SettingsSelected = (sender == listboxSpkFeatures);
                btnMicSettings.SettingsSelected = (sender == listboxMicFeatures);

                AnimateToMeltazoPage(((MeltazoFeaturesObject)(listbox.SelectedItem)).ID);
            }
        }

        /// <summary>
        /// Selecting the current button only reloads its page when forced. Otherwise the old button
        /// loses both flags, the list box selection is cleared, the new button gets both flags, the
        /// previous settings list is hidden and the page is shown. Passing null simply deselects.
        /// </summary>
        private void SelectMainButton(CTProfileButton AMainButton, bool AForceLoadPage, bool AAnimatePage)
        {
            if (CurrentMainButton == AMainButton)
            {
                if (AForceLoadPage) SelectMeltazoPage(AMainButton.FeaturesID);
            }
            else
            {
                // Captured before the old button is cleared, so HideFeaturesListBox can collapse
                // the list of the button that owned settings mode.
                CTProfileButton SettingsMainButton = GetSettingsSelectedMainButton();
                if (CurrentMainButton != null)
                {
                    CurrentMainButton.SettingsSelected = false;
                    CurrentMainButton.CurrentSelected = false;
                }
                CurrentMainButton = AMainButton;

                if (AMainButton != null)
                {
                    if (CurrentSelectedListBox != null)
                    {
                        CurrentSelectedListBox.SelectedIndex = -1;
                        CurrentSelectedListBox = null;
                    }

                    AMainButton.CurrentSelected = true;
                    AMainButton.SettingsSelected = true;
                    HideFeaturesListBox(SettingsMainButton);
                    
                    if (AAnimatePage) AnimateToMeltazoPage(AMainButton.FeaturesID);
                    else SelectMeltazoPage(AMainButton.FeaturesID);
                }
            }
        }

        private CTProfileButton GetSettingsSelectedMainButton()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                // The first button in list order that owns settings mode, or null.
                if (MeltazoMainButtonList[i].SettingsSelected) return MeltazoMainButtonList[i];
            }
            return null;
        }

        /// <summary>
        /// Shrinks an active media player, minimizes, and then does the same mini-view cleanup as
        /// winMain_StateChanged.
        /// </summary>
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            LordaVioWindow pMediaPlayerWindow = CTSingleMediaPlayerMgr.GetLordaVioWindow();
            
            if (pMediaPlayerWindow != null && pMediaPlayerWindow.IsPlayerActive)
            {
                pMediaPlayerWindow.SetWindowSizeToZero(false);
            }
            this.WindowState = System.Windows.WindowState.Minimized;
            ctSpeakers.StopSpeakersTest();
            if (MiniSelectionPage == null) return;     // Apollo 8 has no mini view
            MiniSelectionPage.MiniTHXPage.isPlaying = false;
            MiniSelectionPage.MiniTHXPage.imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
            if (MiniSelectionPage.CurrentMode == THXEffectControl.THXEffectMode.THXEffectSpkConfig)
            {
                MiniSelectionPage.ShowFeature(MiniSelectionPage.LastMode);
            }
            else
            {
                MiniSelectionPage.EQTimer.Stop();
            }
        }
        #endregion

        private void cmboxOptions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) cmboxOptions.IsDropDownOpen = true;
        }

        #region Menu_Button_Functions

        private void ShowDeviceSelection()
        {
            // Result 1 means a device was chosen and init runs without forcing a prompt; 0 shows a
            // no-device message; other values are ignored.
            switch(MalLgcyLib.ShowEndpointSelection(App.AppID, App.AppTitle, GetResourceString("resStrDeviceSelectionMsg")))
            {
                case 1:
                    TryInitializeDevice(false);
                    break;
                case 0:
                    MessageBox.Show(GetResourceString("resStrErrNoAudioDevice"), App.AppTitle);
                    break;
                default:
                    break;
            }
        }

        private void ShowLanguageSelection()
        {
            int ret = 0;
            // A non-negative result means the selector ran; when ret comes back as 1 a restart
            // notice is shown.
            if (CTLoadRsLibrary.CTLaunchResourceLanguageSelector(mainWindowSrc.Handle, null, App.AppTitle, null, null, ref ret) >= 0)
            {
                if (ret == 1) MessageBox.Show(GetResourceString("resStrResetAppLangByRestart"), App.AppTitle);
            }
        }

        public void ShowRestoreDefault()
        {
            // Products with the SW20 ID get a confirmation that names the adapter; all others get
            // the generic text.
            string ADoubleCheckMsg = ProductInfo.GetMeltazoProductID() == MeltazoProductID.SW20 
                ? String.Format(GetResourceString("resStrConfirmToRestoreWithProfile"),CTAudLib.AdapterName)
                : GetResourceString("resStrConfirmToRestore");

            if (MessageBox.Show(ADoubleCheckMsg, App.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // On OK: master on/off flag set, profile and control defaults restored, all eight
                // distances written, and the calibration page reset. Then either speaker config
                // stays open with slot 0 stored, or the Music profile is selected.
                GlobalTHXOnOff = true;
                if (ProfileMgr != null) ProfileMgr.RestoreDefault();
                MeltazoCtrl.RestoreDefault();

                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLongestDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearLeftDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearRightDistance, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));

                speakerCalibrationPage.SetDefaultSpeakerDistanceValue();

                if (isSpeakerSettingMode)
                {
                    speakerCalibrationPage.GoToSpeakerConfigurationPage();
                    speakerCalibrationPage.ReloopSpeakerSelectionWhenRestoreDefault();
                    // Only the stored slot is set here; MusicProfileSelected does the full switch
                    // on the other path.
                    SetCurrentProfileIndex(0);
                }
                else
                {
                    MusicProfileSelected();
                }

                // The bass frequency is set to a fixed 80, and the calibration slider is moved to
                // match when it is showing.
                MeltazoCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, 80);

                if (isSpeakerSettingMode)
                {
                    speakerCalibrationPage.sliderFreq.Value = 80;
                }

                 // The mini page returns to the surround view and the EQ timer restarts.
                 MiniSelectionPage.ShowFeature(THXEffectControl.THXEffectMode.THXEffectSurround);
                MiniSelectionPage.ShowEQOnTimer();
            }
        }

        private void CloseCmbBox(object sender)
        {
            // Finds the combo box that hosts a menu item, or the sender itself, and closes its
            // drop-down; any other sender is ignored.
            ComboBox ComboCtrl = null;
            if (sender is MenuItem)
            {
                if ((sender as MenuItem).Parent is ComboBox) ComboCtrl = ((sender as MenuItem).Parent as ComboBox);
            }
            else if (sender is ComboBox)
            {
                ComboCtrl = (sender as ComboBox);
            }
            if (ComboCtrl != null)
            {
                ComboCtrl.IsDropDownOpen = false;
            }
        }

        private void MenuItemAboutClick(object sender, RoutedEventArgs e)
        {
                // With Shift held, the managed about form opens; otherwise the native about box
                // opens, parented to this window.
                if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    AboutBoxForm AboutBox = new AboutBoxForm();
                    AboutBox.ShowDialog();
                }
                else CTHWAboutLibrary.ShowAboutBox(mainWindowSrc.Handle);
        }

        private void MenuItemDeviceClick(object sender, RoutedEventArgs e)
        {
            ShowDeviceSelection();
        }

        private void MenuItemLanguageClick(object sender, RoutedEventArgs e)
        {
            ShowLanguageSelection();
        }

        private void MenuItemRestoreClick(object sender, RoutedEventArgs e)
        {
            ShowRestoreDefault();
        }

        private void MenuItemUpdateClick(object sender, RoutedEventArgs e)
        {
            CTSWUpdateLibrary.ActivateSoftwareUpdate();
        }

        private void miRunAtStartup_Click(object sender, RoutedEventArgs e)
        {
            // Writes the opposite opt-out, then re-reads the actual state. Because GetRunAtStartup
            // also needs the machine Run entry, the checkmark may stay off.
            SetRunAtStartup(!miRunAtStartup.IsChecked);
            miRunAtStartup.IsChecked = GetRunAtStartup();
            CloseCmbBox(sender);
        }
        #endregion

        #region Volume_Control_Slider_Functions

        private void sldrMasterVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips changes made by code while bUpdateUI is set.
            if (bUpdateUI) return;
            if (sender is CTVolumeSlider)
            {
                CTAudLib.SetWindowsPlaybackVolume(((CTVolumeSlider)sender).VolumeValue);
            }
        }

        private void btnVolMute_Click(object sender, RoutedEventArgs e)
        {
            // Writes the slider's current volume value to Windows.
            if (sender is CTVolumeSlider)
            {
                CTAudLib.SetWindowsPlaybackVolume(((CTVolumeSlider)sender).VolumeValue);
            }
        }
        #endregion

        #region Social_Buttons_Functions

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed web page through MeltazoUtil.ProcessStart.
            string gotoURL = "http://www.facebook.com/ExampleAudioPage";
            MeltazoUtil.ProcessStart(gotoURL);
        }

        private void btnSoundBlaster_Click(object sender, RoutedEventArgs e)
        {
            // Opens another fixed web page the same way.
            string gotoURL = "http://www.audio-vendor.example/soundcard/";
            MeltazoUtil.ProcessStart(gotoURL);
        }
        #endregion

        #region Analytics_Blackbox

        private void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            // Clears the v1 list selection before animating to the profile page.
            listboxFeatures.SelectedIndex = -1;
            AnimateToMeltazoPage(MeltazoFeaturesID.Profile);
        }
        #endregion

        private void miOptions_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from showing the options dialog is swallowed.
            OptionDialog dialog = new OptionDialog();
            try
            {
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();
            }
            catch
            { }
        }

        private void winMain_Activated(object sender, EventArgs e)
        {
            // Check SW Version
            if (CheckSoftwareUpdate)
            {
                // Runs once: cleared before the check so later activations skip it.
                CheckSoftwareUpdate = false;
                if (CTSWUpdateLibrary.CheckSoftwareUpdate())
                {
                    CTSWUpdateLibrary.ActivateSoftwareUpdate();
                }
            }
        }

        private void BtnNormalView_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void GridStaticTop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount <= 1) DragWindow(sender, e);
        }

        private void btnToggleView_Click(object sender, RoutedEventArgs e)
        {
            Storyboard Ani = (Storyboard)this.FindResource("MainToMiniview");

                // To reset the status of mini speaker calibration page(since main page may activated the status at background)
                if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.Apollo8)
                {
                    // Resets the mini page before the switch, except for the product that has no
                    // MiniviewSelectionPage.
                    MiniSelectionPage.ResetPage();
                }

                // Removing before adding keeps repeated clicks from stacking Completed handlers.
                Ani.Completed -= new EventHandler(OnAnimationToMiniViewCompleted);
                Ani.Completed += new EventHandler(OnAnimationToMiniViewCompleted);
                Ani.Begin(this);
        }

        private void BtnNormalView_Click(object sender, RoutedEventArgs e)
        {
            Storyboard Ani = (Storyboard)this.FindResource("MiniviewToMain");

            Ani.Completed -= new EventHandler(OnAnimationToMainViewCompleted);
            Ani.Completed += new EventHandler(OnAnimationToMainViewCompleted);

            // To inform THX page of different behaviour between main and mini view switching & to retain current UI
            if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.Apollo8)
            {
                // Tells the mini page it is going back to the main view, and clears its first-time
                // flag after the first switch.
                MiniviewSelectionPage.SetBackToMainProperty(MiniSelectionPage, true); // true = back to main
                // To set First time flag to false after first time going back to the main view (to allow smooth switching between views)
                MiniviewSelectionPage.SetFirstTimeProperty(MiniSelectionPage, false);
            }

            Ani.Begin(this);
        }

        private void OnAnimationToMainViewCompleted(object sender, EventArgs e)
        {
            // Creates the main feature page if needed and resets it once the animation finishes.
            Page pPage = GetMeltazoPage(MeltazoFeaturesID.THXTruStudioPro, false);
            (pPage as THXTruStudioProPage).ResetPage(MeltazoFeaturesID.THXTruStudioPro == CurrentPageID);
        }

        private void OnAnimationToMiniViewCompleted(object sender, EventArgs e)
        {
        }

        private void rbtnDemoFeatures_Click(object sender, RoutedEventArgs e)
        {
            // Demo radio buttons are told apart by name; an unknown name does nothing.
            RadioButton rbtn = e.Source as RadioButton;
            if (rbtn != null)
            {
                listboxFeatures.SelectedIndex = -1;
                
                switch (rbtn.Name)
                {
                    case "rbtnDemoTHX":
                        AnimateToMeltazoPage(MeltazoFeaturesID.THXDemoPage);
                        break;
                    case "rbtnDemoCrystalVoice":
                        AnimateToMeltazoPage(MeltazoFeaturesID.CrystalVoiceDemoPage);
                        break;
                    case "rbtnDemoSBGaming":
                        AnimateToMeltazoPage(MeltazoFeaturesID.SBGamingPage);
                        break;
                    default:
                        break;
                }
            }
        }

        public void UpdateShowJackSetup()
        {
            // Updates the jack page only if it has already been created.
            JackSetupPage pJack = GetMeltazoPage(MeltazoFeaturesID.JackSetup, true) as JackSetupPage;
            if (pJack != null)
            {
                pJack.UpdateShowJackConfigDlg();
            }
        }

        #region Functions_For_Align_All_Pages

        private void HideFeaturesListBox(CTProfileButton AMainButton)
        {
            // Nothing to hide when the button is the current one. For the speaker or microphone
            // button, settings mode is dropped and its list's hide animation starts; the hide
            // event's done flag then shows the lists of whichever buttons own settings. Any other
            // button shows those lists at once.
            if (AMainButton == CurrentMainButton) return;
            if (AMainButton == btnSpkSettings)
            {
                AMainButton.SettingsSelected = false;
                MeltazoSpkFtList.HideAllFeatures();
            }
            else if (AMainButton == btnMicSettings)
            {
                AMainButton.SettingsSelected = false;
                MeltazoMicFtList.HideAllFeatures();
            }
            else ShowFeaturesListBox();
        }

        private void ShowFeaturesListBox()
        {
            if (btnSpkSettings.SettingsSelected) MeltazoSpkFtList.ShowAllFeatures();
            if (btnMicSettings.SettingsSelected) MeltazoMicFtList.ShowAllFeatures();
        }

        public void HandleHideFeatureEvent(object sender, bool done)
        {
            // Refreshes the list box bound to the list that raised the event; when the hide is
            // done, the lists of selected buttons are shown.
            if (sender == MeltazoSpkFtList) listboxSpkFeatures.Items.Refresh();
            if (sender == MeltazoMicFtList) listboxMicFeatures.Items.Refresh();
            if (done) ShowFeaturesListBox();
        }

        public void HandleShowFeatureEvent(object sender, bool done)
        {
            if (sender == MeltazoSpkFtList) listboxSpkFeatures.Items.Refresh();
            if (sender == MeltazoMicFtList) listboxMicFeatures.Items.Refresh();
        }

        #endregion

        private void MainFeatureButtonClick(object sender, RoutedEventArgs e)
        {
            // Main buttons select with animation and without forcing a reload.
            if (sender is CTProfileButton) SelectMainButton(sender as CTProfileButton, false, true);
        }

        private void miEnableEQMini_Click(object sender, RoutedEventArgs e)
        {
            // Toggles EQ and shows the change at once.
            SetEnableEQ(!miEnableEQMini.IsChecked, true);
            CloseCmbBox(sender);
        }

        private void miIsTopmost_Click(object sender, RoutedEventArgs e)
        {
            // Toggles topmost, saves it and closes the menu.
            SetIsTopmost(!miIsTopmost.IsChecked);
            CloseCmbBox(sender);
        }

        private void BtnMiniApTHXOnOff_Click(object sender, RoutedEventArgs e)
        {
            // Clicks more than 800 ms apart toggle the master on/off and record the time. A
            // quicker second click only resyncs the button with the device state.
            Int64 nTimeSinceLastClick = GetTickCount64() - LastClickTime;

            if (nTimeSinceLastClick > 800)
            {
                MiniSelectionPage.THXOnOff(BtnMiniApTHXOnOff.IsChecked);
                LastClickTime = GetTickCount64();

                GlobalTHXOnOff = BtnMiniApTHXOnOff.IsChecked == true;

            }
            else        // Double check for bypass(since thx has been bypassed when retrieve the state when double click(ie first click))
            {
                MiniSelectionPage.UpdateMasterOnOff(BtnMiniApTHXOnOff);
            }
        }

        /// <summary>
        /// Set on toggles and restores; read elsewhere for the master on/off state.
        /// </summary>
        public bool GlobalTHXOnOff = true;  // prevent this global variable from updating along the way

        // For updating master on/off of mini THX context in the UI(from callback)
        public void OnTHXStatusChanged(MeltazoProfileStatusID AID)
        {
            // On a restore, the master is turned on and slot 0 selected. If the combo already
            // shows 0, no SelectionChanged fires, so the profile manager is set to 1 directly.
            if (AID == MeltazoProfileStatusID.ProfileRestoreDefault)
            {
                if (BtnMiniApTHXOnOff.IsChecked == false)
                {
                    BtnMiniApTHXOnOff.IsChecked = true;
                    MiniSelectionPage.THXOnOff(true);
                }
                // Force to refresh when the restore default click(but be in the same index 0)
                if (cboxProfile.SelectedIndex != 0)
                {
                    cboxProfile.SelectedIndex = 0;
                }
                else
                {
                    ProfileMgr.SetProfileIndex(0+1);//profilemanager starts from 0
                }
            }
        }

        public void OnTHXStatusChangedByUI()
        {
            // Only the custom slot is saved. Each UI change restarts a 2000 ms countdown, so a
            // burst of changes leads to a single save.
            if (ProfileIndex == 4)
            {
                TimerSaveProfile.Stop();
                TimerSaveProfile.Interval = new TimeSpan(0, 0, 0, 0, 2000);
                TimerSaveProfile.Start();
            }
        }

        void TimerSaveProfile_Tick(object sender, EventArgs e)
        {
            SaveCustomProfile();
        }

        void SaveCustomProfile()
        {
            // The timer is stopped first so a pending tick cannot save again. Outside internal
            // test, the profile is exported to CUSTOM.xml under the user's local application data
            // folder, then the list is reloaded and sorted.
            TimerSaveProfile.Stop();
            if (!MeltazoUtil.IsInternalTest())
            {
                //Find custom path to save the custom profile
                string path = "Creative" + @"\" + App.AppID + @"\" + "profile" + @"\";
                // The relative folder ends with a separator, so the file name is appended to the
                // combined path.
                String filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), path) + "CUSTOM.xml";
                ProfileMgr.ExportProfile(filePath);

                ProfileMgr.ResetProfileList();
                ProfileMgr.GetProfileList().Sort(ProfileComparisonFunction);
            }
        }

        private void ShowEQ(bool bEnable, bool bShow)
        {
            // The flag is always stored; when bShow is set, the view switches right away, to the
            // last feature when disabling or to the EQ timer when enabling.
            MiniSelectionPage.EQEnabled = bEnable;
            if (bShow)
            {
                if (!bEnable)
                {
                    MiniSelectionPage.ShowLastSelectFeature();
                }
                else
                {
                    MiniSelectionPage.ShowEQOnTimer();
                }
            }
        }

        private void cboxProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Internal test only stores the combo position. Otherwise, leaving the custom slot
            // first turns the master on and saves it, then the new slot is stored, passed on plus
            // one, and persisted.
            if (MeltazoUtil.IsInternalTest())
            {
                SetCurrentProfileIndex(cboxProfile.SelectedIndex);
            }
            else
            {
                // Turn on master On/Off so that the saved custom profile changes persist 
                if (ProfileIndex == 4)
                {
                    if (BtnMiniApTHXOnOff.IsChecked == false)
                    {
                        BtnMiniApTHXOnOff.IsChecked = true;
                        MiniSelectionPage.THXOnOff(true);
                    }
                    SaveCustomProfile();
                }

                ProfileIndex = cboxProfile.SelectedIndex;
                ProfileMgr.SetProfileIndex(cboxProfile.SelectedIndex+1);//profilemanager starts from 0  
                SetCurrentProfileIndex(cboxProfile.SelectedIndex);
            }
        }

        /// <summary>
        /// Wires the mini view: master state, UI-change and update events, and the save timer (300
        /// ms here, changed to 2000 ms on use). Then it fills profiles and applies the saved EQ and
        /// topmost settings when their menu items are visible.
        /// </summary>
        private void InitControls()
        {
            MiniSelectionPage.UpdateMasterOnOff(BtnMiniApTHXOnOff);
            MiniSelectionPage.MiniTHXPage.EventChanged += new THXStatusChangedByUI(OnTHXStatusChangedByUI);
            MiniSelectionPage.EventUpdateTHX += new UpdateTHXStatus(UpdateTHXFeatureStatus);
            TimerSaveProfile.Tick += new EventHandler(TimerSaveProfile_Tick);
            TimerSaveProfile.Interval = new TimeSpan(0, 0, 0, 0, 300);

            if (MeltazoUtil.IsInternalTest())
            {
                // Internal test fills five fixed names and enables the controls without consulting
                // the profile manager.
                cboxProfile.Items.Add(MeltazoUtil.GetResourceString("resStrProfileMusic"));
                cboxProfile.Items.Add(MeltazoUtil.GetResourceString("resStrProfileMovie"));
                cboxProfile.Items.Add(MeltazoUtil.GetResourceString("resStrProfileGame"));
                cboxProfile.Items.Add(MeltazoUtil.GetResourceString("resStrProfileVoice"));
                cboxProfile.Items.Add(MeltazoUtil.GetResourceString("resStrProfileCustom"));
                cboxProfile.SelectedIndex = 0;
                BtnMiniApTHXOnOff.IsEnabled = true;
                cboxProfile.IsEnabled = true;
            }
            else
            {
                InitProfileComboBox();
            }

            if (miEnableEQMini.Visibility == System.Windows.Visibility.Visible)
            {
                SetEnableEQ(GetEnableEQ(), false);
            }

            if (miIsTopmost.Visibility == System.Windows.Visibility.Visible)
            {
                SetIsTopmost(GetIsOnTopmost());
            }
        }

        private void UpdateTHXFeatureStatus()
        {
            // The nested chain is a first-match search: the result is true if any of the five
            // features validates, checked in order.
            bool bTHXFeatureSupported = false; // indicate that is the device currently plugged in support the specify mode
            if (!IsWindowInitialized) return;
            MiniSelectionPage.RefreshTHXPage(MeltazoControlID.THXMasterOnOff);
            MiniSelectionPage.RefreshTHXPage(MeltazoControlID.THXBassEnable);
            MiniSelectionPage.RefreshTHXPage(MeltazoControlID.THXSurroundEnable);
            MiniSelectionPage.RefreshTHXPage(MeltazoControlID.THXCrystalEnable);
            MiniSelectionPage.RefreshTHXPage(MeltazoControlID.THXDlgPlusEnable);
            MiniSelectionPage.RefreshTHXPage(MeltazoControlID.THXSmrtVolEnable);

            bTHXFeatureSupported = MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);
            if (bTHXFeatureSupported) { }
            else
            {
                bTHXFeatureSupported = MeltazoUtil.ValidateFeature(MeltazoControlID.THXSurroundEnable);
                if (bTHXFeatureSupported) { }
                else
                {
                    bTHXFeatureSupported = MeltazoUtil.ValidateFeature(MeltazoControlID.THXCrystalEnable);
                    if (bTHXFeatureSupported) { }
                    else
                    {
                        bTHXFeatureSupported = MeltazoUtil.ValidateFeature(MeltazoControlID.THXDlgPlusEnable);
                        if (bTHXFeatureSupported) { }
                        else
                        {
                            bTHXFeatureSupported = MeltazoUtil.ValidateFeature(MeltazoControlID.THXSmrtVolEnable);
                            if (bTHXFeatureSupported) { }
                            else
                            {
                                bTHXFeatureSupported = false;
                            }
                        }
                    }
                }
            }

            try
            {
               // EQ is enabled only when the user setting is on and a feature is supported; any
               // exception is swallowed.
               MiniSelectionPage.EQEnabled = GetEnableEQ() && bTHXFeatureSupported;
            }
            catch
            { }


            // Without a supported feature the profile combo is disabled.
            cboxProfile.IsEnabled = bTHXFeatureSupported;
        }

        private int ProfileComparisonFunction(MeltazoProfileInfo p1, MeltazoProfileInfo p2)
        {
            // Standard profiles sort before custom ones, and within a type by ProfileId. Example:
            // a standard profile with ID 2 comes before a custom profile with ID 0.
            if (p1.ProfileType == p2.ProfileType)
                return p1.ProfileId.CompareTo(p2.ProfileId);
            else
            {
                if (p1.ProfileType == MeltazoProfileType.ProfileTypeStandard)
                    return -1;
                else
                    return 1;
            }

        }

        /// <summary>
        /// Fills the combo box with standard profiles in sorted order, then one custom entry. If no
        /// custom profile is on disk, the current settings are saved as custom. Then it highlights
        /// the stored slot, applies the master state and disables the images when no device is
        /// recorded.
        /// </summary>
        void InitProfileComboBox()
        {
            //Find custom path for the profile
            ProfileMgr.SetProfileSaveFolder(String.Empty);

            List<MeltazoProfileInfo> profileList =
            ProfileMgr.GetProfileList();

            profileList.Sort(ProfileComparisonFunction);
            
            bool CustomProfilePresent = false;

            foreach (MeltazoProfileInfo profileInfo in profileList)
            {
                if (profileInfo.ProfileType == MeltazoProfileType.ProfileTypeStandard)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = profileInfo.DisplayName;
                    comboBoxItem.Tag = profileInfo.ProfileId;
                    cboxProfile.Items.Add(comboBoxItem);
                }
            }

            foreach (MeltazoProfileInfo profileInfo in profileList)
            {
                if (profileInfo.ProfileType == MeltazoProfileType.ProfileTypeCustom)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = MeltazoUtil.GetResourceString("resStrProfileCustom");
                    // The custom entry's Tag is its position in the combo, not a profile ID.
                    comboBoxItem.Tag = cboxProfile.Items.Count;
                    cboxProfile.Items.Add(comboBoxItem);
                    CustomProfilePresent = true;
                    break;
                }
            }
            //If custom profile is not present in the folder save current profile as Custom
            if (!CustomProfilePresent)
            {
                // Without a saved custom profile, a plain string entry is added and the current
                // settings are exported as the custom profile.
                cboxProfile.Items.Add(MeltazoUtil.GetResourceString("resStrProfileCustom"));
                SaveCustomProfile();
            }

            MeltazoCtrl.GetParamBool(MeltazoControlID.THXMasterOnOff, out bool bMstrOnOff);

            // May write 0 to the registry when no slot is stored yet.
            int currIndex = GetCurrentProfileIndex();

            if (currIndex == 0)
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicSelected");
            else if (currIndex == 1)
                imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieSelected");
            else if (currIndex == 2)
                imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameSelected");
            else if (currIndex == 3)
                imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceSelected");
            else if (currIndex == 4)
                imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomSelected");

            // currIndex could exceed Profile.. Meaning a license issue! 
            if ((currIndex > cboxProfile.Items.Count - 1) || (currIndex < 0))
            {
                currIndex = 0;
                SetCurrentProfileIndex(0);
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicSelected");
            }

            if (bMstrOnOff)
            {
                MiniSelectionPage.THXOnOff(true);
                BtnMiniApTHXOnOff.IsChecked = true;
            }
            else
            {
                MiniSelectionPage.THXOnOff(false);
                BtnMiniApTHXOnOff.IsChecked = false;
            }

            #region  Features should be disabled if no device is installed
            string sPbEndpt     = "";
            string sRecEndpt    = "";
            string sAdaptName   = "";
            // With no recorded endpoint, every profile image is disabled and greyed.
            if (!GetLastEndpointID(ref sPbEndpt, ref sRecEndpt, ref sAdaptName))
            {
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicDisabled");
                imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieDisabled");
                imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameDisabled");
                imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceDisabled");
                imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomDisabled");

                imgMusic.IsEnabled = false;
                imgMovie.IsEnabled = false;
                imgGame.IsEnabled = false;
                imgVoice.IsEnabled = false;
                imgCustom.IsEnabled = false;
            }
            #endregion
        }

        #region Get_&_Set_System_Tray_Option_Registry

        private int GetCurrentProfileIndex()
        {
            // An empty value writes and returns 0; any other text is parsed as an integer.
            int retVal = -1;
            //Check if in registry is specified in HKEY_CURRENT_USER
            string regVal = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyProfileIndex, "");
            if (regVal == "")
            {
                retVal = 0;
                SetCurrentProfileIndex(retVal);
            }
            else
                retVal = Convert.ToInt32(regVal);

            return retVal;
        }

        private void SetCurrentProfileIndex(int index)
        {
            // Stored as decimal text under the current user.
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyProfileIndex, index.ToString());
        }

        //ShowEQ
        private bool GetShowEQ()
        {
            // Machine-wide value: only "0" hides EQ, while "1", a missing value or any other text
            // shows it.
            bool bRetVal = false;
            
            //Check if in registry is specified in HKEY_LOCAL_MACHINE
            string strRet = MeltazoUtil.GetHKLMAppRegistryKey(RegKeyShowEQ);
            if (strRet != "1" && strRet != "0")
            {
                bRetVal = true;
            }

            
            if (strRet == "1")
            {
                bRetVal = true;
            }

            return bRetVal;
        }
        
        //EnableEQ
        private bool GetEnableEQ()
        {
            // Forced off when EQ is hidden. An unset or unknown user value defaults to on and is
            // written back; only "1" reads as on after that.
            bool bRetVal = false;

            if (!GetShowEQ())
            {
                SetEnableEQ(false, false);
                return false;

            }
                                    
            //Check if in registry is specified in HKEY_CURRENT_USER
            string strRet = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyEnableEQ, "");
            if (strRet != "1" && strRet != "0")
            {
                bRetVal = true;       //Enable as default
                SetEnableEQ(bRetVal, false);
            }

            if (strRet == "1")
            {
                bRetVal = true;
            }

            return bRetVal;
        }

        private void SetEnableEQ(bool bEnable, bool bShow)
        {
            // Does nothing when EQ is hidden, so nothing is written.
            if (!GetShowEQ())
            {
                return;
            }
            miEnableEQMini.IsChecked = bEnable;
            ShowEQ(bEnable, bShow);

            if (bEnable)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyEnableEQ, "1");
            else
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyEnableEQ, "0");
        }

        public bool GetIsOnTopmost()
        {
            // An unset or unknown value defaults to off and is written back; only "1" reads as on.
            bool bRetVal = false;

            //Check if in registry is specified in HKEY_CURRENT_USER
            string strRet = MeltazoUtil.GetCurrentUserRegistryKey("", RegKeyIsTopmost, "");
            if (strRet != "1" && strRet != "0")
            {
                bRetVal = false;       //Disable as default
                SetIsTopmost(bRetVal);
            }

            if (strRet == "1")
            {
                bRetVal = true;
            } 

            return bRetVal;
        }

        public void SetIsTopmost(bool bEnable)
        {
            // Applies topmost to the window and the menu check, then persists "1" or "0".
            miIsTopmost.IsChecked = bEnable;
            this.Topmost = bEnable;

            if (bEnable)
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyIsTopmost, "1");
            else
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyIsTopmost, "0");
        }
        #endregion

        private void miTutorialMini_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the tutorial from its first page and closes the options drop-down.
            TutorialFrame.Visibility = Visibility.Visible;
            tutorialPageOne = new TutorialPageOne(TutorialFrame);
            TutorialFrame.Navigate(tutorialPageOne);
            cmboxOptionsMini.IsDropDownOpen = false;
        }

        private void imgMainHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks drag the window.
            if (e.ClickCount <= 1) DragWindow(sender, e);
        }

        TutorialPageOne tutorialPageOne;

        #region Retrieve_Previous_Profile
        /// <summary>
        /// Leaves speaker settings: navigates back to the mini page, re-enables the five profile
        /// images with the stored slot highlighted, resets the play button and restarts the EQ
        /// timer.
        /// </summary>
        public void RetrievePreviousProfile()
        {
            MiniSelectionFrame.Navigate(MiniSelectionPage);
            isSpeakerSettingMode = false;

            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicNormal");
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieNormal");
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameNormal");
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceNormal");
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomNormal");

            if (GetCurrentProfileIndex() == 0)
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicSelected");
            else if (GetCurrentProfileIndex() == 1)
                imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieSelected");
            else if (GetCurrentProfileIndex() == 2)
                imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameSelected");
            else if (GetCurrentProfileIndex() == 3)
                imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceSelected");
            else if (GetCurrentProfileIndex() == 4)
                imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomSelected");

            imgMusic.IsEnabled = true;
            imgMovie.IsEnabled = true;
            imgGame.IsEnabled = true;
            imgVoice.IsEnabled = true;
            imgCustom.IsEnabled = true;

            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");

                // The stored slot is read once more and highlighted again.
                int index = GetCurrentProfileIndex();
                if (index == 0)
                {
                    imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicSelected");
                }
                else if (index == 1)
                {
                    imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieSelected");
                }
                else if (index == 2)
                {
                    imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameSelected");
                }
                else if (index == 3)
                {
                    imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceSelected");
                }
                else if (index == 4)
                {
                    imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomSelected");
                }

            MiniSelectionPage.MiniTHXPage.isPlaying = false;
            MiniSelectionPage.MiniTHXPage.imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
            MiniSelectionPage.EQTimer.Start();
        }  
        #endregion

        #region Speaker_Calibration_Page_Toggle_Settings_Button
        private void imgSettings_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Switching into settings rebuilds the calibration page, so the speaker icons reflect
            // the current configuration. The profile images are greyed and disabled and the EQ
            // timer stops. Clicking again restores the profile view.
            if (!isSpeakerSettingMode)
            {
                // Need to re-initialise it everytime user access it to instantly update the speakers icons
                speakerCalibrationPage = new SpeakerCalibrationPage(MeltazoCtrl, MiniSelectionPage, ctSpeakers, MiniSelectionFrame, imgSettings, this);

                MiniSelectionFrame.Navigate(speakerCalibrationPage);
                isSpeakerSettingMode = true;
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicDisabled");
                imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieDisabled");
                imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameDisabled");
                imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceDisabled");
                imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomDisabled");
                imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingSelected");
                imgMusic.IsEnabled = false;
                imgMovie.IsEnabled = false;
                imgGame.IsEnabled = false;
                imgVoice.IsEnabled = false;
                imgCustom.IsEnabled = false;
                MiniSelectionPage.EQTimer.Stop();
            }
            else
            {
                RetrievePreviousProfile();
            }
        }

        private void imgSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void imgSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover image, regardless of mode.
            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingOver");
        }

        private void imgSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            // On leave, the image shows the selected state while in speaker settings and the
            // normal state otherwise.
            if (isSpeakerSettingMode)
                imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingSelected");
            else
                imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
        }
        #endregion        

        #region Profile_Selection
        private void MusicProfileSelected()
        {
            // Each profile-selection method sets the slot, shows surround, highlights its own
            // image, resets the rest and leaves speaker settings mode.
            ProfileNameSelected(0);
            MiniSelectionPage.ShowFeature(THXEffectControl.THXEffectMode.THXEffectSurround);
            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicSelected");
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieNormal");
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameNormal");
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceNormal");
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomNormal");
            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
            isSpeakerSettingMode = false;
        }
        private void MovieProfileSelected()
        {
            ProfileNameSelected(1);
            MiniSelectionPage.ShowFeature(THXEffectControl.THXEffectMode.THXEffectSurround);
            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicNormal");
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieSelected");
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameNormal");
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceNormal");
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomNormal");
            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
            isSpeakerSettingMode = false;
        }
        private void GameProfileSelected()
        {
            ProfileNameSelected(2);
            MiniSelectionPage.ShowFeature(THXEffectControl.THXEffectMode.THXEffectSurround);
            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicNormal");
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieNormal");
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameSelected");
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceNormal");
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomNormal");
            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
            isSpeakerSettingMode = false;
        }
        private void VoiceProfileSelected()
        {
            ProfileNameSelected(3);
            MiniSelectionPage.ShowFeature(THXEffectControl.THXEffectMode.THXEffectSurround);
            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicNormal");
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieNormal");
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameNormal");
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceSelected");
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomNormal");
            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
            isSpeakerSettingMode = false;
        }
        private void CustomProfileSelected()
        {
            ProfileNameSelected(4);
            MiniSelectionPage.ShowFeature(THXEffectControl.THXEffectMode.THXEffectSurround);
            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicNormal");
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieNormal");
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameNormal");
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceNormal");
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomSelected");
            imgSettings.Source = MeltazoUtil.GetResourceImageBrush("ImageSettingNormal");
            isSpeakerSettingMode = false;
        }
        #endregion      

        #region Mouse_Position
        private void imgMusic_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Restarting the EQ timer delays the EQ display after a profile click.
            MiniSelectionPage.EQTimer.Stop();
            MiniSelectionPage.EQTimer.Start();
            
            MusicProfileSelected();
        }

        private void imgMovie_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MiniSelectionPage.EQTimer.Stop();
            MiniSelectionPage.EQTimer.Start();
            MovieProfileSelected();
        }

        private void imgGame_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MiniSelectionPage.EQTimer.Stop();
            MiniSelectionPage.EQTimer.Start();
            GameProfileSelected();
        }

        private void imgVoice_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MiniSelectionPage.EQTimer.Stop();
            MiniSelectionPage.EQTimer.Start();
            VoiceProfileSelected();
        }

        private void imgCustom_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MiniSelectionPage.EQTimer.Stop();
            MiniSelectionPage.EQTimer.Start();

            CustomProfileSelected();
        }

        /// <summary>
        /// Returns to the mini page, stores the slot locally and in the registry, and passes slot
        /// plus one to the profile manager. Choosing the custom slot (4) also saves it at once
        /// outside internal test.
        /// </summary>
        private void ProfileNameSelected(int ProfileNumber)
        {
            MiniSelectionFrame.Navigate(MiniSelectionPage);
            ProfileIndex = ProfileNumber;
            ProfileMgr.SetProfileIndex(ProfileNumber+1); //profilemanager starts from 0
            SetCurrentProfileIndex(ProfileNumber);

            if (MeltazoUtil.IsInternalTest())
            {
                SetCurrentProfileIndex(ProfileNumber);
            }
            else
            {
                if (ProfileIndex == 4)
                {
                    SaveCustomProfile();
                }
            }
        }

        private void imgMusic_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover images; the leave handlers restore the selected or normal image by comparing
            // with the stored slot.
            imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicOver");
        }

        private void imgMusic_MouseLeave(object sender, MouseEventArgs e)
        {
            if (0 == GetCurrentProfileIndex()) 
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicSelected");
            else
                imgMusic.Source = MeltazoUtil.GetResourceImageBrush("ImageMusicNormal");
        }

        private void imgMovie_MouseEnter(object sender, MouseEventArgs e)
        {
            imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieOver");
        }

        private void imgMovie_MouseLeave(object sender, MouseEventArgs e)
        {
            if (1 == GetCurrentProfileIndex()) 
                imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieSelected");
            else
                imgMovie.Source = MeltazoUtil.GetResourceImageBrush("ImageMovieNormal");
        }

        private void imgGame_MouseEnter(object sender, MouseEventArgs e)
        {
            imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameOver");
        }

        private void imgGame_MouseLeave(object sender, MouseEventArgs e)
        {
            if (2 == GetCurrentProfileIndex())
                imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameSelected");
            else
                imgGame.Source = MeltazoUtil.GetResourceImageBrush("ImageGameNormal");
        }

        private void imgVoice_MouseEnter(object sender, MouseEventArgs e)
        {
            imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceOver");
        }

        private void imgVoice_MouseLeave(object sender, MouseEventArgs e)
        {
            if (3 == GetCurrentProfileIndex()) 
                imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceSelected");
            else
                imgVoice.Source = MeltazoUtil.GetResourceImageBrush("ImageVoiceNormal");
        }

        private void imgCustom_MouseEnter(object sender, MouseEventArgs e)
        {
            imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomOver");
        }

        private void imgCustom_MouseLeave(object sender, MouseEventArgs e)
        {
            if (4 == GetCurrentProfileIndex())
                imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomSelected");
            else
                imgCustom.Source = MeltazoUtil.GetResourceImageBrush("ImageCustomNormal");
        }
        #endregion

        #region Mute/Unmute Button
        private void imgBtnMute_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Flips the local mute copy, shows the pressed image for the new state, then applies
            // it to Windows.
            if (MasterVolumeIsMute)
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolNormalDown");
                MasterVolumeIsMute = false;
            }
            else
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolMuteDown");
                MasterVolumeIsMute = true;
            }

            CTAudLib.SetWindowsPlaybackMute(MasterVolumeIsMute);
        }

        private void imgBtnMute_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover image depends on the current mute state; leave restores the matching normal
            // image.
            if (MasterVolumeIsMute)
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolMuteOver");
            }
            else
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolNormalOver");
            }
        }

        private void imgBtnMute_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MasterVolumeIsMute)
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolMuteNormal");
            }
            else
            {
                imgBtnMute.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderVolNormal");
            }
        }
        #endregion

        #region Open/Close Sliders
        private void imgBtnOpenCloseSlider_MouseEnter(object sender, MouseEventArgs e)
        {
            imgBtnOpenCloseSlider.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderBtnOpenCloseOver");
        }

        private void imgBtnOpenCloseSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            imgBtnOpenCloseSlider.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderBtnOpenCloseNormal");
        }

        private void imgBtnOpenCloseSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opening shows the slider and its background and moves the toggle to column 1 with a
            // white value label; closing hides both and moves it back to column 0.
            if (gridColorBackgroundSlider.Visibility == Visibility.Collapsed)
            {
                sldrMasterVolume.Visibility = Visibility.Visible;
                gridColorBackgroundSlider.Visibility = Visibility.Visible;
                Grid.SetColumn(imgBtnOpenCloseSlider, 1);

                BrushConverter brushConverter = new BrushConverter();
                sldrMasterVolume.ValueLabel.Foreground = (Brush)brushConverter.ConvertFrom("White");
            }
            else
            {
                sldrMasterVolume.Visibility = Visibility.Collapsed;
                gridColorBackgroundSlider.Visibility = Visibility.Collapsed;
                Grid.SetColumn(imgBtnOpenCloseSlider, 0);
            }
            
            imgBtnOpenCloseSlider.Source = MeltazoUtil.GetResourceImageBrush("ImageSBXSliderBtnOpenCloseNormal");
        }
        #endregion

        private void GridMiniviewContent_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void GridMiniviewContent_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void BtnMiniApTHXOnOff_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnMiniApTHXOnOff_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void gridSelectProfile_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void gridSelectProfile_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void GridSideBkg_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void GridSideBkg_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void imgGoToUrl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.audio-vendor.example/swredir/sws/go.aspx?action=5&pack=sbc2oem");
        }

        private void gridVolume_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the volume area pauses the EQ display, or leaves speaker-config mode, while
            // EQ is enabled; leaving restarts the EQ timer.
            if (MiniSelectionPage.EQEnabled)
            {
                if (MiniSelectionPage.CurrentMode == THXEffectControl.THXEffectMode.THXEffectSpkConfig)
                {
                    MiniSelectionPage.ShowFeature(MiniSelectionPage.LastMode);
                }
                else
                {
                    MiniSelectionPage.EQTimer.Stop();
                }
            }
        }

        private void gridVolume_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MiniSelectionPage.EQEnabled)
            {
                MiniSelectionPage.ShowEQOnTimer();
            }
        }

        private void GridDraggable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks drag the window.
            if (e.ClickCount <= 1) DragWindow(sender, e);
        }

        private void FrameBkg_MouseEnter(object sender, MouseEventArgs e)
        {
            // The frame background behaves like the volume area: entering pauses the EQ display
            // and leaving restarts it.
            if (MiniSelectionPage.EQEnabled)
            {
                if (MiniSelectionPage.CurrentMode == THXEffectControl.THXEffectMode.THXEffectSpkConfig)
                {
                    MiniSelectionPage.ShowFeature(MiniSelectionPage.LastMode);
                }
                else
                {
                    MiniSelectionPage.EQTimer.Stop();
                }
            }
        }

        private void FrameBkg_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MiniSelectionPage.EQEnabled)
            {
                MiniSelectionPage.ShowEQOnTimer();
            }
        }

        private void imgGoToUrl_MouseEnter(object sender, MouseEventArgs e)
        {
            imgGoToUrl.Source = MeltazoUtil.GetResourceImageBrush("ImageSBC2LinkOver");
        }

        private void imgGoToUrl_MouseLeave(object sender, MouseEventArgs e)
        {
            imgGoToUrl.Source = MeltazoUtil.GetResourceImageBrush("ImageSBC2LinkNormal");
        }

        private void BtnCloseMini_Click(object sender, RoutedEventArgs e)
        {
            // Closing the mini view does the same cleanup as minimizing, without the null check on
            // MiniSelectionPage.
            ctSpeakers.StopSpeakersTest();
            MiniSelectionPage.MiniTHXPage.isPlaying = false;
            MiniSelectionPage.MiniTHXPage.imgPlayPause.Source = MeltazoUtil.GetResourceImageBrush("ImageButtonBtnPlayNormal");
            if (MiniSelectionPage.CurrentMode == THXEffectControl.THXEffectMode.THXEffectSpkConfig)
            {
                MiniSelectionPage.ShowFeature(MiniSelectionPage.LastMode);
            }
            else
            {
                MiniSelectionPage.EQTimer.Stop();
            }
        }
    }
}
