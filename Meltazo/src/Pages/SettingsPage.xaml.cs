/*
 * Backs the settings page. On load it fills the UI-language and audio-output combo boxes from
 * native library calls, shows the startup, always-on-top and version state, and shows a badge when
 * a newer version than the installed one is known. Selection handlers write choices back: the
 * language through CTLoadRsLibrary, and the output device through MeltazoLegacy followed by a
 * device re-initialisation on the main window. The device combo box and mSupportedEndpoints are
 * filled together, so a combo index is also a list index, with index 0 standing for the Windows
 * default. Checkbox and button handlers forward to MainWindow or AppUpdateManager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Collections.Generic;

namespace Meltazo {
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page {
        private static String TAG = "SettingsPage";

        /// <summary>
        /// Pairs an endpoint ID with its display name; an empty ID marks the follow-Windows-default
        /// choice.
        /// </summary>
        private class SupportedEndpoint {
            private String mEndpointId;
            private String mFriendlyName;

            public String EndpointId { get => mEndpointId; set => mEndpointId = value; }
            public String FriendlyName { get => mFriendlyName; set => mFriendlyName = value; }
        }
        
        private MainWindow               mMainWindow;
        /// <summary>
        /// Kept in step with cboxDevice.Items by InitializeDeviceList, so
        /// cboxDevice_SelectionChanged can look up the endpoint by the combo's SelectedIndex; entry
        /// 0 is the default option.
        /// </summary>
        private List <SupportedEndpoint> mSupportedEndpoints;

        public SettingsPage(MainWindow mainWindow) {
            InitializeComponent();

            mMainWindow = mainWindow;
            mSupportedEndpoints = new List<SupportedEndpoint>();
        }

        /// <summary>
        /// Runs on each Loaded event; the language list is cleared and rebuilt every time.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e) {
            CTGA.SendView(CTGA.strGAViewSettings);

            InitializeLanguageSelection();
            InitializeDeviceList();

            // Ticks the box only when the do-not-run flag reads exactly "0"; any other value, null
            // included, leaves it unticked.
            ckRunWhenWinStart.IsChecked = (MainWindow.CheckDoNotRunAtStartupFromRegistry() == "0");
            ckTopWindow.IsChecked = mMainWindow.GetIsOnTopmost();
            lblVersion.Content = MeltazoUtil.GetResourceString("resStrVersion") + ": " + MeltazoUtil.GetHKLMAppRegistryKey("Package_Version");
            UpdateLastCheckedInfo();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Refreshes the last-checked label and then the update badge, so it is called both on load
        /// and after every manual check.
        /// </summary>
        private void UpdateLastCheckedInfo() {
            DateTime lastCheckTime = AppUpdateManager.GetLastCheckApplicationUpdateDate();
            // Zero ticks (DateTime.MinValue) means no check has been recorded, and that is shown
            // as "-".
            String   lastCheckString = (0 == lastCheckTime.Ticks) ? "-" : Util.GetShortDateTimeString(lastCheckTime);
            lblLastChecked.Content = MeltazoUtil.GetResourceString("resStrLastChecked") + ": " + lastCheckString;

            ShowUpdateNotification();
        }

        private void ShowUpdateNotification() {
            String  strDispVer;
            Version dispVer;
            Version latestVer;

            strDispVer = Util.GetSoftwareInstalledVersion(App.AppID);
            // An empty installed version falls back to "0.0.0", so any published version such as
            // "1.2.0" compares greater and the badge and Update caption appear.
            if (String.IsNullOrEmpty(strDispVer)) strDispVer = "0.0.0";
            dispVer = new Version(strDispVer);

            // The latest-version string must parse as a dotted numeric version, because the
            // Version constructor throws otherwise.
            latestVer = new Version(AppUpdateManager.GetLatestSWVersion());
            bool hasUpdate = (latestVer.CompareTo(dispVer) > 0);

            // Only a strictly newer latest version counts; an equal version shows the Check Now
            // caption.
            if (hasUpdate) {
                imgUpdateBubble.Visibility = Visibility.Visible;
                btnCheck.Content = MeltazoUtil.GetResourceString("resStrUpdate");
            } else {
                imgUpdateBubble.Visibility = Visibility.Collapsed;
                btnCheck.Content = MeltazoUtil.GetResourceString("resStrCheckNow");
            }
        }

        /// <summary>
        /// Fills cboxLang with the languages the native resource library offers, then selects the
        /// one currently in use, matched by locale name.
        /// </summary>
        private void InitializeLanguageSelection() {
            cboxLang.Items.Clear();

            char[] langLCIDArray = new char[1024];
            bool   isCodeOrderListedFirst = false;
            IntPtr ppszCurLangLCID = IntPtr.Zero; // out
            UInt32 nReturnedSize = 0;
            Int32  uStatus;

            // The call fills langLCIDArray with the language list, which Util.MultiStringToList
            // then splits into locale names; it also reports whether a default entry should lead
            // the list, and a pointer to the current language.
            uStatus = CTLoadRsLibrary.CTGetSoftwareLanguagesAvailableForCustomResourceLanguageSelector(null, // lpwszComponentId IN
                                                                                                       langLCIDArray,   // lpwszLanguageList OUT
                                                                                                       (uint)langLCIDArray.Length,   // pnStrCch IN
                                                                                                       ref nReturnedSize,            // pnReturnedSize OUT
                                                                                                       ref isCodeOrderListedFirst,   // pIsCodeOrderListedFirst OUT
                                                                                                       ref ppszCurLangLCID);         // ppszCurLangLCID OUT

            // A negative status means failure, and the combo box is then left empty after the
            // Clear above.
            if (uStatus < 0) {
                return;
            }

            List<String> availableLanguages = Util.MultiStringToList(langLCIDArray);

            if (isCodeOrderListedFirst) {
                // The default entry's tag is "", so choosing it saves an empty language.
                cboxLang.Items.Add(CreateComboBoxItem(MeltazoUtil.GetResourceString("resStrFollowWindowsDefault"), ""));
            }

            for (int i = 0; i < availableLanguages.Count; i++) {
                StringBuilder nativeLangName = new StringBuilder(1024);

                uStatus = CTLoadRsLibrary.CTGetNativeLanguageNameFromLocaleName(availableLanguages[i], // lpcwszLocaleName
                                                                                nativeLangName,        // pwszNativeLanguageName
                                                                                (uint)nativeLangName.Capacity,  // unNativeLanguageNameSize
                                                                                ref nReturnedSize);             // pnReturnedSize

                // If the native-name lookup fails, the locale name itself is shown, so every
                // available language still gets an entry whose tag is its locale name.
                if (uStatus < 0) {
                    cboxLang.Items.Add(CreateComboBoxItem(availableLanguages[i], availableLanguages[i]));
                } else {
                    cboxLang.Items.Add(CreateComboBoxItem(nativeLangName.ToString(), availableLanguages[i]));
                }
            }

            // PtrToStringUni returns null for a zero pointer, so null here means the library
            // reported no current language.
            String curRsLang = Marshal.PtrToStringUni(ppszCurLangLCID);
            if (null != curRsLang) {
                for (int i = 0; i < cboxLang.Items.Count; i++) {
                    // Matches on the tag, not the display text; if the current language is missing
                    // from the list, nothing is selected.
                    if ((String)(((ComboBoxItem)cboxLang.Items[i]).Tag) == curRsLang) {
                        cboxLang.SelectedIndex = i;
                        break;
                    }
                }
            } else {
                // Index 0 is the default entry only when that entry was added; otherwise the
                // selection stays empty.
                if (isCodeOrderListedFirst) {
                    cboxLang.SelectedIndex = 0;
                } else {
                    Util.PrintDebug("No language is to be selected in the custom resource language selector");
                }
            }
        }

        /// <summary>
        /// Returns null instead of an item when the display text is empty; the tag holds the locale
        /// name, or "" for the default entry.
        /// </summary>
        private ComboBoxItem CreateComboBoxItem(String AContent, String ALang) {
            if (AContent != "") {
                return new ComboBoxItem {
                    Content = AContent,
                    Tag = ALang
                };
            } else return null;
        }

        private void LanguageSelectionPg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Marks the press as handled so it stops routing further up the element tree.
            e.Handled = true;
        }

        private void cboxLang_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Skipped while nothing is selected, as is the case after Items.Clear.
            if (cboxLang.SelectedIndex >= 0) {
                try {
                    ComboBoxItem cboxItem = (ComboBoxItem)cboxLang.SelectedItem;
                    if (cboxItem != null) {
                        // Only string tags are saved; the default entry saves an empty language.
                        if ((cboxItem.Tag) is String) {
                            String szSelectedLang = (String)cboxItem.Tag;

                            CTLoadRsLibrary.CTSetLastSelectedResourceLanguage(null, szSelectedLang);
                        }
                    }
                } catch {
                }
            }
        }

        /// <summary>
        /// Lists the active render endpoints that match the manufacturer, misc and
        /// supported-product filters, and places them after a default entry. It then selects the
        /// device last chosen for this app and widens the combo box to fit the longest name.
        /// </summary>
        private void InitializeDeviceList() {
            // The size fields are set from Marshal.SizeOf, so the native calls receive the
            // marshalled struct sizes.
            MeltazoLegacy.CTAUDENDPOINTCOLLECTION audEndpointList = new MeltazoLegacy.CTAUDENDPOINTCOLLECTION() {
                dwSizePerArrayElement = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTAUDENDPOINT))
            };

            MeltazoLegacy.CTAUDADAPTER audAdapter = new MeltazoLegacy.CTAUDADAPTER() {
                dwSize = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTAUDADAPTER)),
                lpwszFriendlyName = null
            };

            MeltazoLegacy.CTAUDMANUFACTURER audManufacturer = MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_Creative;
            MeltazoLegacy.CTAUDMISC audMisc = MeltazoLegacy.CTAUDMISC.CTAUDMISC_IsInternalAudioDevice |
                                              MeltazoLegacy.CTAUDMISC.CTAUDMISC_IsUsableAudioDevice;

            MeltazoLegacy.CTPROPRIETARYAPOOUTPUTEFFECTTYPECOLLECTION deProprietaryOutputEffectTypeList = new MeltazoLegacy.CTPROPRIETARYAPOOUTPUTEFFECTTYPECOLLECTION() {
                dwCount = 0
            };

            MeltazoLegacy.CTPROPRIETARYAPOINPUTEFFECTTYPECOLLECTION deProprietaryInputEffectTypeList = new MeltazoLegacy.CTPROPRIETARYAPOINPUTEFFECTTYPECOLLECTION() {
                dwCount = 0
            };

            MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION deSupportedProductIdInfoList = new MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION() {
                dwSizePerArrayElement = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTPRODUCTIDINFO))
            };

            UInt32 uStatus;
            String lpwszBeforeSelectedAudioDeviceId;

            uStatus = MalLgcyLib.GetSupportedProducts(ProductInfo.GetSupportedSoftwareFlag(),
                                                            0,
                                                            0,
                                                            0,
                                                            ref deSupportedProductIdInfoList);

            // Everything below, including the release of the product list, runs only when the
            // product query succeeds; otherwise the device items are left as they were and only
            // the width step runs.
            if (MeltazoLegacy.S_OK == uStatus) {
                lpwszBeforeSelectedAudioDeviceId = null;

                MeltazoLegacy.CTAUDENDPOINT audEndpoint = new MeltazoLegacy.CTAUDENDPOINT() {
                    dwSize = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTAUDENDPOINT))
                };

                // Reads the render endpoint last chosen for App.AppID; only its ID is kept, and
                // the endpoint is released when an ID was returned.
                if (MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success == MeltazoLegacy.CSCTGetLastSelectedAudioEndpointEx2(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render,
                                                                                                                                    App.AppID,
                                                                                                                                    MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active,
                                                                                                                                    (UInt32)MeltazoLegacy.CTAUDMISC.CTAUDMISC_IsInfSupported,
                                                                                                                                    ref audEndpoint)) {
                    lpwszBeforeSelectedAudioDeviceId = audEndpoint.lpwszID;

                    if (null != audEndpoint.lpwszID) {
                        MeltazoLegacy.CSCTReleaseAudioEndpoint(ref audEndpoint);
                    }
                }

                if (MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success == MeltazoLegacy.CSCTGetAudioEndpointsEx5(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render,
                                                                                                                            UInt32.MaxValue,
                                                                                                                            ref audAdapter,
                                                                                                                            (UInt32)audManufacturer,
                                                                                                                            (UInt32)audMisc,
                                                                                                                            MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active,
                                                                                                                            ref deProprietaryOutputEffectTypeList,
                                                                                                                            ref deProprietaryInputEffectTypeList,
                                                                                                                            ref deSupportedProductIdInfoList,
                                                                                                                            ref audEndpointList))
                {
                    // The array holds dwCount CTAUDENDPOINT structs, which are read one at a time,
                    // stepping by the marshalled struct size.
                    IntPtr pAudEndpoint = audEndpointList.pCTAudEndpointArray;

                    mSupportedEndpoints.Clear();
                    cboxDevice.Items.Clear();

                    // Entry 0 in both mSupportedEndpoints and cboxDevice is the
                    // follow-Windows-default choice with an empty endpoint ID, so device i lands
                    // at index i + 1 in both.
                    SupportedEndpoint defOption = new SupportedEndpoint();
                    defOption.EndpointId        = "";
                    defOption.FriendlyName      = "";
                    mSupportedEndpoints.Add(defOption);

                    cboxDevice.Items.Add(CreateComboBoxItem(MeltazoUtil.GetResourceString("resStrFollowWindowsDefault"), ""));

                    MeltazoLegacy.CTAUDENDPOINT[] audListArray = new MeltazoLegacy.CTAUDENDPOINT[audEndpointList.dwCount];
                    for (int i = 0; i < audEndpointList.dwCount; i++) {
                        audListArray[i] = (MeltazoLegacy.CTAUDENDPOINT)Marshal.PtrToStructure(pAudEndpoint, typeof(MeltazoLegacy.CTAUDENDPOINT));

                        SupportedEndpoint option = new SupportedEndpoint();
                        option.EndpointId        = audListArray[i].lpwszID;
                        option.FriendlyName      = audListArray[i].lpwszFriendlyName;
                        mSupportedEndpoints.Add(option);

                        // Device entries are plain strings while the default entry is a
                        // ComboBoxItem, so the width loop below measures only these; `as String`
                        // yields null for the ComboBoxItem.
                        cboxDevice.Items.Add(audListArray[i].lpwszFriendlyName);

                        // With no previously chosen device, the default entry is selected on every
                        // pass; a matching ID below overrides it.
                        if (null == lpwszBeforeSelectedAudioDeviceId) {
                            cboxDevice.SelectedIndex = 0;
                        }

                        // String == compares by value; for example, a match on the third device (i
                        // = 2) selects combo index 3, which corresponds to mSupportedEndpoints[3].
                        if (lpwszBeforeSelectedAudioDeviceId == audListArray[i].lpwszID) {
                            cboxDevice.SelectedIndex = i + 1;
                        }

                        // Advances the native pointer by one struct, doing the arithmetic through
                        // Int64 so it holds for 64-bit pointers.
                        pAudEndpoint = (IntPtr)((Int64)pAudEndpoint + Marshal.SizeOf(audListArray[i]));
                    }

                    // Releases the native collection after every entry has been copied into
                    // managed structs.
                    MeltazoLegacy.CSCTReleaseAudioEndpointCollection(ref audEndpointList);
                }

                CTGetPdtLibrary.CTReleaseSupportedProducts(ref deSupportedProductIdInfoList);
            }

            TextBlock txtBlock = new TextBlock();
            txtBlock.TextWrapping = TextWrapping.NoWrap;
            txtBlock.FontFamily   = cboxDevice.FontFamily;
            txtBlock.FontSize     = cboxDevice.FontSize;

            // The final width is the widest measured name, at least 150, plus 50; for example, a
            // 210-wide name gives 260, and short names alone give 200.
            double maxWidth = 150; // min
            for (int i = 0; i < cboxDevice.Items.Count; i++) {
                txtBlock.Text = cboxDevice.Items[i] as String;
                // Measuring against unbounded space yields the text's natural single-line width in
                // the combo box's font.
                txtBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                if (txtBlock.DesiredSize.Width > maxWidth) maxWidth = txtBlock.DesiredSize.Width;
            }
            cboxDevice.Width = maxWidth + 50;
        }

        private void ckRunWhenWinStart_Checked(object sender, RoutedEventArgs e) {
            mMainWindow.SetRunAtStartup(true);
        }

        private void ckRunWhenWinStart_Unchecked(object sender, RoutedEventArgs e) {
            mMainWindow.SetRunAtStartup(false);
        }

        private void ckTopWindow_Checked(object sender, RoutedEventArgs e) {
            mMainWindow.SetIsTopmost(true);
        }

        private void ckTopWindow_Unchecked(object sender, RoutedEventArgs e) {
            mMainWindow.SetIsTopmost(false);
        }

        private void cboxDevice_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (cboxDevice.SelectedIndex < 0) return;
            // The combo index doubles as the list index, so index 0 passes an empty endpoint ID
            // for the default choice.
            SupportedEndpoint audDevice = mSupportedEndpoints[cboxDevice.SelectedIndex];

            MeltazoLegacy.CSCTSetAudioEndpoint(audDevice.EndpointId,
                                               MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render,
                                               App.AppID);

            mMainWindow.InitializeDevice(false);
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e) {
            mMainWindow.ShowRestoreDefault();
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e) {
            UpdateCheckStatus status = AppUpdateManager.CheckApplicationUpdate();
            // An available update shows no message here; the badge and the Update caption refresh
            // through UpdateLastCheckedInfo below.
            if (status == UpdateCheckStatus.UpdateIsAvailable) {
            } else if (status == UpdateCheckStatus.FailToCheck) {
                MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgFailToCheckUpdate"),
                                      App.AppTitle, 
                                      MessageBoxButton.OK);
            } else if (status == UpdateCheckStatus.NoUpdateIsAvailable) {
                MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgAppIsUpToDate"),
                                      App.AppTitle, 
                                      MessageBoxButton.OK);
            }

            // Runs after every outcome, failure included, so the label and the badge reflect
            // whatever the check stored.
            UpdateLastCheckedInfo();
        }

        private void Privacy_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            // Opens the hyperlink's target URI through MeltazoUtil.ProcessStart.
            MeltazoUtil.ProcessStart(e.Uri.AbsoluteUri);
        }

        private void Privacy_MouseDown(object sender, MouseButtonEventArgs e) {
            // Opens a fixed privacy page, whatever hyperlink raised the event.
            MeltazoUtil.ProcessStart("http://vendor.example/home/privacy");
        }
    }
}
