/*
 * Identifies which audio product build the application is running as and answers feature questions
 * from that identity. LoadProductInfo reads a GUID from an INI-style .dat file next to the
 * executable and maps it to a MeltazoProductID. It then sets App.AppID, the current GUID and the
 * supported-software bit mask. SetApplicationVariables is a separate step that derives cached
 * booleans from the product ID, and it must run after LoadProductInfo: until it does, the getters
 * built on those booleans see their false defaults. All state is static, so the whole application
 * shares one product identity.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Security.Principal;
using System.Runtime.CompilerServices;

namespace Meltazo
{
    public class ProductInfo
    {
        /// <summary>
        /// Product assumed until LoadProductInfo recognises a GUID. A missing file, an empty entry
        /// or an unknown GUID leaves it as Apollo18, so every product-based answer follows this
        /// default.
        /// </summary>
        private static MeltazoProductID MalProductID = MeltazoProductID.Apollo18;
        /// <summary>
        /// Display names returned by GetAppID and stored in App.AppID. Saturn and Mercury share one
        /// string, as do MORB and Meltazo.
        /// </summary>
        private static string MalAppIDMORB = "Meltazo Audio Control Panel";
        private static string MalAppIDSaturn = "Sound Blaster Recon3D PCIe Control Panel";
        private static string MalAppIDMercury = "Sound Blaster Recon3D PCIe Control Panel";
        private static string MalAppIDSBReconi = "Sound Blaster Recon3Di Control Panel";
        private static string MalAppIDIronman = "Sound Blaster Recon3D Control Panel";
        private static string MalAppIDSW20 = "Sound BlasterAxx Control Panel";
        private static string MalAppIDApollo8 = "THX TruStudio Control Panel";
        private static string MalAppIDApollo18 = "Sound Blaster Cinema";
        private static string MalAppIDApollo28 = "Sound Blaster X-Fi MB 3 Control Panel";
        private static string MalAppIDSBC2 = "Sound Blaster Cinema 2";
        private static string MalAppIDMeltazo = "Meltazo Audio Control Panel";

        /// <summary>
        /// Values the .dat entry is compared against in LoadProductInfo. A C# string switch matches
        /// exactly, so a lowercase GUID or one wrapped in braces falls to the default case and
        /// loading fails.
        /// </summary>
        private const string MalAppGUIDMORB = "B5596D00-E342-4957-9FED-74DD5308B433";
        private const string MalAppGUIDSaturn = "53ACE671-9A2A-44B3-A00F-061B5D2F7895";
        private const string MalAppGUIDMercury = "CE445A55-295B-406C-B311-E61CEA2E270A";
        private const string MalAppGUIDSBReconi = "71D14FC8-1DE4-4AEF-8C3A-5D66C3A6B6CE";
        private const string MalAppGUIDIronman = "7D98469B-250A-44D0-9B26-CD30A1EEC80B";
        private const string MalAppGUIDSW20 = "BCE5E480-6036-4A82-978C-683C764562B8";
        private const string MalAppGUIDApollo8 = "3E430A04-F545-4F3D-BCB4-400F8525FC1D";
        private const string MalAppGUIDApollo18 = "4E6AA291-AB2B-48CC-BDD5-051C7534DDD7";
        private const string MalAppGUIDApollo28 = "DC2544CA-5537-4DF3-8BAD-C4B3A7751698";
        private const string MalAppGUIDSBC2 = "B47CA433-6D6B-44B9-872F-DE0EB29C7F78";
        private const string MalAppGUIDMeltazo = "A6FEC909-56E7-42E9-A066-B795CB7D1D3C";

        // Current app GUID
        private static string CurrentAppGUID = "";

        // Supported software flag
        private static ulong SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;

        // The application variables
        private static bool VarHostBasedProduct = false;    // HOST-BASED
        /// <summary>
        /// These flags are cached by SetApplicationVariables and stay false until it runs.
        /// </summary>
        private static bool VarUSBProduct = false;          // Has USB controller inside
        private static bool VarMeltazoCardProduct = false;  // Meltazo Cards
        private static bool VarUIGeneration2 = false;       // UI Generation 2
        private static bool VarShowXFiBrand = false;

        /// <summary>
        /// Returns true only when the file exists, the entry is non-empty and it matches one of the
        /// eleven GUID constants. Only in that case are App.AppID, CurrentAppGUID and
        /// SupportedSoftwareFlag updated, all after MalProductID is assigned.
        /// </summary>
        public static bool LoadProductInfo()
        {
            // Load the product information from the data file.
            // e.g. Meltazo.dat
            // Return false if file or information not found.
            string strDataFilename = Util.GetAppExeNameWithoutExt() + ".dat";
            // BaseDirectory is used rather than the working directory, so the file is found beside
            // the executable whatever folder the process starts in.
            string strAppBasePath = AppDomain.CurrentDomain.BaseDirectory;
            string strFilePathName = Path.Combine(strAppBasePath, strDataFilename);
            if (File.Exists(strFilePathName))
            {

                // With an empty default, a missing section or key looks the same as an empty
                // value, and both are rejected by the check below.
                string strDefault = "";
                string strSection = "Settings";
                // Fixed key name under the Settings section whose value holds the product GUID.
                string strEntry = "6B18CF79-E415-44AF-A908-3641FB1A314E";
                string strAppGUID = Util.GetIniFileString(strFilePathName, strSection, strEntry, strDefault);
                if (strAppGUID != "")
                {
                    // Maps the GUID to a product. An unrecognised value returns false here, before
                    // App.AppID or the flag are touched, so the earlier state is kept.
                    switch (strAppGUID)
                    {
                        case MalAppGUIDMORB:
                            MalProductID = MeltazoProductID.MORB;
                            break;
                        case MalAppGUIDSaturn:
                            MalProductID = MeltazoProductID.Saturn;
                            break;
                        case MalAppGUIDMercury:
                            MalProductID = MeltazoProductID.Mercury;
                            break;
                        case MalAppGUIDSBReconi:
                            MalProductID = MeltazoProductID.SBReconi;
                            break;
                        case MalAppGUIDIronman:
                            MalProductID = MeltazoProductID.Ironman;
                            break;
                        case MalAppGUIDSW20:
                            MalProductID = MeltazoProductID.SW20;
                            break;
                        case MalAppGUIDApollo28:
                            MalProductID = MeltazoProductID.Apollo28;
                            break;
                        case MalAppGUIDApollo18:
                            MalProductID = MeltazoProductID.Apollo18;
                            break;
                        case MalAppGUIDApollo8:
                            MalProductID = MeltazoProductID.Apollo8;
                            break;
                        case MalAppGUIDSBC2:
                            MalProductID = MeltazoProductID.SBC2;
                            break;
                        case MalAppGUIDMeltazo:
                            MalProductID = MeltazoProductID.Meltazo;
                            break;
                        default:
                            return false;
                    }

                    // Set AppID
                    App.AppID = GetAppID();

                    // Set AppGUID
                    CurrentAppGUID = strAppGUID;

                    // Set Supported Software Flag
                    SetSupportedSoftwareFlag();

                    // Reaching here means GetAppID and SetSupportedSoftwareFlag already saw the
                    // new MalProductID, since both switch on it and ran after the switch above
                    // assigned it.
                    return true;
                }
            }
            // Missing file or empty entry: nothing is changed, and MalProductID keeps its prior
            // value.
            return false;
        }

        public static MeltazoProductID GetMeltazoProductID()
        {
            return MalProductID;
        }

        /// <summary>
        /// Returns an empty string until LoadProductInfo succeeds.
        /// </summary>
        public static string GetAppGUID()
        {
            return CurrentAppGUID;
        }

        // The software ID the update service knows the application by
        public static string GetSoftwareID()
        {
            return GetAppGUID();
        }

        /// <summary>
        /// Bit mask built by SetSupportedSoftwareFlag; it is CTSSF_None until a successful load.
        /// </summary>
        public static ulong GetSupportedSoftwareFlag()
        {
            return SupportedSoftwareFlag;
        }

        /// <summary>
        /// Must be called after LoadProductInfo. It reads MalProductID once and caches the results,
        /// so a later change of product is not reflected until it is called again.
        /// </summary>
        public static void SetApplicationVariables()
        {
            // By De Morgan this is true for Apollo8, Apollo18, Apollo28 or SBC2. For example,
            // Apollo18 makes the inner conjunction false, and its negation is true.
            VarHostBasedProduct = !(MalProductID != MeltazoProductID.Apollo8 &&
                MalProductID != MeltazoProductID.Apollo18 &&
                MalProductID != MeltazoProductID.Apollo28)||
                MalProductID == MeltazoProductID.SBC2;

            VarUSBProduct = (MalProductID == MeltazoProductID.Ironman ||
                MalProductID == MeltazoProductID.SW20);

            // True for Mercury, Saturn, SBReconi or MORB, by the same negated-conjunction pattern.
            VarMeltazoCardProduct = !(MalProductID != MeltazoProductID.Mercury &&
                MalProductID != MeltazoProductID.Saturn &&
                MalProductID != MeltazoProductID.SBReconi) ||
                MalProductID == MeltazoProductID.MORB;

            // SW20 forces Generation 2; any other product depends on
            // MeltazoUtil.SupportUIGeneration2().
            VarUIGeneration2 = (MalProductID == MeltazoProductID.SW20 || 
                MeltazoUtil.SupportUIGeneration2());

            VarShowXFiBrand = (MalProductID == MeltazoProductID.SW20);
        }

        /// <summary>
        /// True for Ironman, SW20, Mercury, Saturn, SBReconi and MORB once SetApplicationVariables
        /// has run.
        /// </summary>
        public static bool IsCreativeProduct()
        {
            return VarUSBProduct || VarMeltazoCardProduct;
        }

        public static bool IsMeltazoCardProduct()
        {
            return VarMeltazoCardProduct;
        }

        /// <summary>
        /// SaveTHXProfileOnly, AllowEndpointFollowWindowsDefault and ShowMainWindowTitle all return
        /// the host-based flag, and AllowImportExportProfile returns its inverse, so changing that
        /// flag's product list changes all four.
        /// </summary>
        public static bool SaveTHXProfileOnly()
        {
            return VarHostBasedProduct;
        }

        public static bool AllowEndpointFollowWindowsDefault()
        {
            return VarHostBasedProduct;
        }

        public static bool IsUIGeneration2()
        {
            return VarUIGeneration2;
        }

        public static bool ShowXFiBrand()
        {
            return VarShowXFiBrand;
        }

        /// <summary>
        /// Mixes cached flags with a direct product check. Meltazo therefore gets the mixer page
        /// even before SetApplicationVariables runs, while card and USB products need it to have
        /// run.
        /// </summary>
        public static bool SupportMixerPage()
        {
            return VarMeltazoCardProduct || VarUSBProduct || MalProductID == MeltazoProductID.Meltazo;
        }

        public static bool SupportSoftwareInputMonitoring()
        {
            return MalProductID == MeltazoProductID.Mercury ||
                MalProductID == MeltazoProductID.Saturn ||
                MalProductID == MeltazoProductID.MORB ||
                MalProductID == MeltazoProductID.Meltazo;
        }

        /// <summary>
        /// Returns false for every product.
        /// </summary>
        public static bool SupportRecordingDeviceRetask()
        {
            return false;
        }

        /// <summary>
        /// True for every product except SW20, including the Apollo18 default when nothing was
        /// loaded.
        /// </summary>
        public static bool SupportEndpointBalanceControl()
        {
            return (MalProductID != MeltazoProductID.SW20);
        }

        public static bool ShowMainWindowTitle()
        {
            return VarHostBasedProduct;
        }

        public static bool ShowNoiseReductionLogo()
        {
            return MalProductID == MeltazoProductID.SW20;
        }

        /// <summary>
        /// Apollo8, Apollo18 and SBC2 each get their own logo resource key; every other product
        /// falls back to the same key as SBC2.
        /// </summary>
        public static ImageSource GetMiniViewLogo()
        {
            switch(MalProductID)
            {
                case MeltazoProductID.Apollo8:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoTHX");
                case MeltazoProductID.Apollo18:
					return MeltazoUtil.GetResourceImageBrush("AppLogoSBCinema");
                case MeltazoProductID.SBC2:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoSBCinema2");
            }
			
            return MeltazoUtil.GetResourceImageBrush("AppLogoSBCinema2");
        }

        /// <summary>
        /// Saturn, Mercury and SBReconi share one embedded icon resource; every other product gets
        /// an empty string.
        /// </summary>
        public static string GetNotifyIconFilename()
        {
            switch(MalProductID)
            {
                case MeltazoProductID.Saturn:
                case MeltazoProductID.Mercury:
                case MeltazoProductID.SBReconi:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_SoundCore.ico";
            }
            return "";
        }

        /// <summary>
        /// The Generation 2 check comes first and reads the cached flag, so before
        /// SetApplicationVariables runs, SW20 still gets MalThemeDelta.
        /// </summary>
        public static string GetDefaultTheme()
        {
            if (IsUIGeneration2())
                return MeltazoUtil.MalThemeAxx;
            else if (MalProductID == MeltazoProductID.Mercury)
                return MeltazoUtil.MalThemeDelta;
            else
                return MeltazoUtil.MalThemeDelta;
        }

        /// <summary>
        /// Meltazo can toggle to mini view (see CanToggleToMiniView) but does not start in it;
        /// Apollo8, Apollo18 and SBC2 do both.
        /// </summary>
        public static bool StartAppWithMiniView()
        {
            return MalProductID == MeltazoProductID.Apollo18
                || MalProductID == MeltazoProductID.Apollo8
                || MalProductID == MeltazoProductID.SBC2;
        }

        public static bool CanToggleToMiniView()
        {
            return MalProductID == MeltazoProductID.Apollo18 ||
                MalProductID == MeltazoProductID.Apollo8 ||
                MalProductID == MeltazoProductID.Meltazo ||
                MalProductID == MeltazoProductID.SBC2;
        }

        /// <summary>
        /// Covers the same four products as SupportSoftwareInputMonitoring.
        /// </summary>
        public static bool SupportEncoder()
        {
            return MalProductID == MeltazoProductID.Mercury ||
                MalProductID == MeltazoProductID.Saturn ||
                MalProductID == MeltazoProductID.MORB ||
                MalProductID == MeltazoProductID.Meltazo;
        }

        /// <summary>
        /// True only for SBReconi, MORB and Meltazo.
        /// </summary>
        public static bool SupportJackSetupDialog()
        {
            return MalProductID == MeltazoProductID.SBReconi ||
                MalProductID == MeltazoProductID.MORB ||
                MalProductID == MeltazoProductID.Meltazo;
        }

        public static bool SupportSpeakerCalibrator()
        {
            return MalProductID == MeltazoProductID.Mercury;
        }

        public static bool SupportSBGamingPage()
        {
            return MalProductID == MeltazoProductID.Apollo28;
        }

        public static bool AllowImportExportProfile()
        {
            return !VarHostBasedProduct;
        }

        // private functions
        private static string GetAppID()
        {
            // Meltazo and any value not listed take the default branch.
            switch (MalProductID)
            {
                case MeltazoProductID.MORB:
                    return MalAppIDMORB;
                case MeltazoProductID.Saturn:
                    return MalAppIDSaturn;
                case MeltazoProductID.Mercury:
                    return MalAppIDMercury;
                case MeltazoProductID.SBReconi:
                    return MalAppIDSBReconi;
                case MeltazoProductID.Ironman:
                    return MalAppIDIronman;
                case MeltazoProductID.SW20:
                    return MalAppIDSW20;
                case MeltazoProductID.Apollo8:
                    return MalAppIDApollo8;
                case MeltazoProductID.Apollo18:
                    return MalAppIDApollo18;
                case MeltazoProductID.Apollo28:
                    return MalAppIDApollo28;
                case MeltazoProductID.SBC2:
                    return MalAppIDSBC2;
                default:
                    return MalAppIDMeltazo;
            }
        }

        /// <summary>
        /// Runs from LoadProductInfo after MalProductID is set.
        /// </summary>
        private static void SetSupportedSoftwareFlag()
        {
            // Reset first so bits from a previous load never survive, including the OR-ed MORB
            // bit.
            SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;
            switch (GetMeltazoProductID())
            {
                case MeltazoProductID.SBReconi:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DiControlPanel;
                    // SBReconi and Saturn add the MORB bit on top of their own flag when
                    // MeltazoUtil.AddMeltazoMORBCard() returns true. For example, Saturn with it
                    // true yields CTSSF_SBRecon3DPCIeControlPanel | CTSSF_SBMORBControlPanel.
                    if (MeltazoUtil.AddMeltazoMORBCard())
                        SupportedSoftwareFlag |= CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
                    break;
                case MeltazoProductID.Saturn:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DPCIeControlPanel;
                    if (MeltazoUtil.AddMeltazoMORBCard())
                        SupportedSoftwareFlag |= CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
                    break;
                case MeltazoProductID.Mercury:
                    // Mercury takes CTSSF_All, whereas Meltazo gets the explicit union of nine
                    // individual flags below.
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_All;
                    break;
                case MeltazoProductID.MORB:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
                    break;
                case MeltazoProductID.Ironman:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DControlPanel;
                    break;
                case MeltazoProductID.Apollo28:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBXFiMB3ControlPanel;
                    break;
                case MeltazoProductID.Apollo18:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_THXTruStudioProControlPanel;
                    break;
                case MeltazoProductID.Apollo8:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_THXTruStudioControlPanel;
                    break;
                case MeltazoProductID.SW20:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBAxxControlPanel;
                    break;
                case MeltazoProductID.SBC2:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBCinema2ControlPanel;
                    break;
                case MeltazoProductID.Meltazo:
                    SupportedSoftwareFlag = (CTGetPdtLibrary.CTSSF_SBRecon3DiControlPanel |
                            CTGetPdtLibrary.CTSSF_SBRecon3DPCIeControlPanel |
                            CTGetPdtLibrary.CTSSF_SBRecon3DControlPanel |
                            CTGetPdtLibrary.CTSSF_SBXFiMB3ControlPanel |
                            CTGetPdtLibrary.CTSSF_THXTruStudioProControlPanel |
                            CTGetPdtLibrary.CTSSF_THXTruStudioControlPanel |
                            CTGetPdtLibrary.CTSSF_SBMORBControlPanel |
                            CTGetPdtLibrary.CTSSF_SBAxxControlPanel |
                            CTGetPdtLibrary.CTSSF_SBCinema2ControlPanel);
                    break;
                default:
                    // Not reached for any of the eleven IDs LoadProductInfo can assign, since each
                    // has a case; it keeps the None set by the reset.
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;
                    break;
            }
        }
    }
}
