using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    // Creative Software Update: checks for a newer version of the application and runs the updater.
    class CTSWUpdateLibrary
    {
        private const String DLL_CTSWUPDATE = @"CTSWUpdate.dll";

        [DllImport(DLL_CTSWUPDATE, CharSet = CharSet.Unicode)]
        private static extern Int32 CTSWUpdateActivate([MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID);

        [DllImport(DLL_CTSWUPDATE, CharSet = CharSet.Unicode)]
        private static extern Int32 CTSWUpdateCheck([MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID, ref Int32 pbUpdateAvailable);

        [DllImport(DLL_CTSWUPDATE, CharSet = CharSet.Unicode)]
        private static extern Int32 CTSWUpdateGetAutoCheck([MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID, ref Int32 pbAutoCheck);

        [DllImport(DLL_CTSWUPDATE, CharSet = CharSet.Unicode)]
        private static extern Int32 CTSWUpdateSetAutoCheck([MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID, Int32 bAutoCheck);

        // The SDK is there when its DLL and functions can be bound.
        public static bool CheckSoftwareUpdateSDK()
        {
            // PrelinkAll binds every DllImport of this class up front. A missing DLL or entry
            // point therefore throws here, not at the first call.
            try
            {
                Marshal.PrelinkAll(typeof(CTSWUpdateLibrary));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void ActivateSoftwareUpdate()
        {
            // Does nothing when the SDK is missing, and the result code is ignored.
            if (CheckSoftwareUpdateSDK()) CTSWUpdateActivate(App.AppID);
        }

        // An automatic check: true when checking is switched on and an update is available.
        public static bool CheckSoftwareUpdate()
        {
            Int32 bAvailable = 0;
            // Short-circuits: with checking off, CTSWUpdateCheck is never called. A negative
            // return counts as no update.
            return IsAutoCheckSoftwareUpdate() && CTSWUpdateCheck(App.AppID, ref bAvailable) >= 0 && bAvailable != 0;
        }

        public static bool IsAutoCheckSoftwareUpdate()
        {
            Int32 bAutoCheck = 0;
            // The SDK check comes first, so a missing DLL gives false instead of throwing.
            return CheckSoftwareUpdateSDK() && CTSWUpdateGetAutoCheck(App.AppID, ref bAutoCheck) >= 0 && bAutoCheck != 0;
        }

        public static void SetAutoCheckSoftwareUpdate(bool AEnable)
        {
            // Silently skipped when the SDK cannot be bound.
            if (CheckSoftwareUpdateSDK()) CTSWUpdateSetAutoCheck(App.AppID, AEnable ? 1 : 0);
        }
    }
}
