/*
 * Imports CTLoadRs.dll, which lists the resource languages of a component, names them in their own
 * language, records the chosen one and shows its language selector. All strings are passed as
 * UTF-16.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Meltazo
{
    class CTLoadRsLibrary
    {
        /// <summary>
        /// Every entry point below is bound to this file name when it is first called.
        /// </summary>
        private const String DLL_CTLOADRS = @"CTLoadRs.dll";

        // Lists the resource languages of the software as "xx-XX\0yy-YY\0\0" and the language selected now
        [DllImport(DLL_CTLOADRS, CharSet = CharSet.Unicode)]
        public static extern Int32 CTGetSoftwareLanguagesAvailableForCustomResourceLanguageSelector(
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszComponentId,
            [Out] char[] lpwszLanguageList,
            UInt32 pnStrCch,
            ref UInt32 pnReturnedSize,
            [MarshalAs(UnmanagedType.Bool)] ref bool pIsCodeOrderListedFirst,
            ref IntPtr ppszCurLangLCID);

        /// <summary>
        /// The caller sizes the StringBuilder and passes its capacity as unNativeLanguageNameSize;
        /// the library fills in pnReturnedSize.
        /// </summary>
        [DllImport(DLL_CTLOADRS, CharSet = CharSet.Unicode)]
        public static extern Int32 CTGetNativeLanguageNameFromLocaleName(
            [MarshalAs(UnmanagedType.LPWStr)]String lpcwszLocaleName,
            StringBuilder pwszNativeLanguageName,
            UInt32 unNativeLanguageNameSize,
            ref UInt32 pnReturnedSize);

        /// <summary>
        /// Stores the locale name as the language last chosen for the given component.
        /// </summary>
        [DllImport(DLL_CTLOADRS, CharSet = CharSet.Unicode)]
        public static extern Int32 CTSetLastSelectedResourceLanguage(
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszComponentId,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszLocaleName);

        // Shows the language selector; pnResult is 1 when the user changed the language
        [DllImport(DLL_CTLOADRS, CharSet = CharSet.Unicode)]
        public static extern Int32 CTLaunchResourceLanguageSelector(
            IntPtr hWndParent,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszComponentId,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszTitle,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszReserved1,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszReserved2,
            ref Int32 pnResult);
    }
}
