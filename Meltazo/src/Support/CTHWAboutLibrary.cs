/*
 * Shows an About box implemented in the native HWAboutU.DLL. ShowAboutBox fills one marshalled
 * settings struct with file paths, the owner window handle, product key, language ID and localized
 * strings. It then calls the single native entry point three times in order: create, show modally,
 * delete. The same struct is passed by reference on each call. AddCreditInfo fills entries of a
 * credits struct array.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Reflection;
using System.IO;

namespace Meltazo
{
    class CTHWAboutLibrary
    {

        /// <summary>
        /// Command codes passed as the first argument of CallHookWndAboutBox.
        /// </summary>
        static int FUNC_HKWNDABOUTBOX_NEW = 1;
        static int FUNC_HKWNDABOUTBOX_DELETE = 2;
        static int FUNC_HKWNDABOUTBOX_SHOWABOUTBOX = 3;

        /// <summary>
        /// Value name read from the application's HKLM registry key to build the version text.
        /// </summary>
        static string RegPackageVersion = "Package_Version";


        /// <summary>
        /// Sequential layout with LPWStr members, so each string marshals as a pointer to a UTF-16
        /// string in a native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct HKWNDABOUTBOX_CREDITS_STRUCT
        {
            public int nSize;
            public uint dwFlag;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_Credits;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_Logo;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_URL;
        }

        /// <summary>
        /// nNoOfCredits and pCredits describe a credits array by count and pointer. nSize holds the
        /// marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT
        {
            public int nSize;
            public uint dwFlag;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szHookWndDLLPath;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szBFFDataFilePath;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szResourceCRLPath;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string szAboutBoxSkin;
            public IntPtr pParent;
            public int nLanguageID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szRegProductKey;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_Version;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_OK;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_ClientCopyright;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_ClientTitle;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_LogoURL;
            public int nNoOfCredits;
            public IntPtr pCredits;
        }

        /// <summary>
        /// One entry point selected by Cmd. APtr is IntPtr.Zero for the create command and the
        /// returned box handle for show and delete.
        /// </summary>
        [DllImport("HWAboutU.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr CallHookWndAboutBox(int Cmd, IntPtr APtr, uint Param1, uint Param2, ref HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT structAbt);

        public static void ShowAboutBox(IntPtr Handle)
        {
            HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT structAbt = new HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT();

            string ProductVersion = MeltazoUtil.GetHKLMAppRegistryKey(RegPackageVersion);

            // Marshal.SizeOf gives the unmanaged size of the struct, not its managed size.
            structAbt.nSize = Marshal.SizeOf(structAbt);
            structAbt.szBFFDataFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SBAbout.bff");
            // The path of this executing assembly is passed as the resource path.
            structAbt.szResourceCRLPath = Assembly.GetExecutingAssembly().Location;
            structAbt.pParent = Handle;
            structAbt.szAboutBoxSkin = "HWAboutSkin.INI";
            structAbt.szRegProductKey = App.AppID;
            structAbt.nLanguageID = App.AppLangID;
            structAbt.szString_OK = MeltazoUtil.GetResourceString("resStrOK");
            // Produces the resource's version label, then " : ", then the registry value, for
            // example "Version : " followed by that value.
            structAbt.szString_Version = MeltazoUtil.GetResourceString("resStrVersion") + " : " + ProductVersion;
            structAbt.szString_ClientCopyright = MeltazoUtil.GetResourceString("resStrCopyright");
            structAbt.szString_ClientTitle = App.AppTitle;
            structAbt.szString_LogoURL = "";
            structAbt.dwFlag = 0x00000010;      // Show LOGO

            // The handle from the create call must be passed to show and then to delete, and
            // delete must come last. Any exception from the native calls, such as
            // DllNotFoundException when the DLL is absent, is swallowed, so the About box simply
            // does not appear.
            try
            {
                // Create About Box
                IntPtr pBox = CallHookWndAboutBox(FUNC_HKWNDABOUTBOX_NEW, IntPtr.Zero, 0, 0, ref structAbt);

                // Show Modal function returns after About Box closes
                CallHookWndAboutBox(FUNC_HKWNDABOUTBOX_SHOWABOUTBOX, pBox, 0, 0, ref structAbt);

                // Delete it
                CallHookWndAboutBox(FUNC_HKWNDABOUTBOX_DELETE, pBox, 0, 0, ref structAbt);
            }
            catch { }


            Marshal.FreeHGlobal(structAbt.pCredits);
        }


        /// <summary>
        /// Array elements are structs, so the fields are written directly into the array slot. An
        /// index at or past the array's length is ignored, while a negative index throws
        /// IndexOutOfRangeException.
        /// </summary>
        static private void AddCreditInfo(HKWNDABOUTBOX_CREDITS_STRUCT[] ACreditStruct, int ACreditIndex, string ACreditLogo, string ACreditText)
        {
            if (ACreditIndex < ACreditStruct.Length)
            {
                ACreditStruct[ACreditIndex].nSize = Marshal.SizeOf(ACreditStruct[ACreditIndex]);
                ACreditStruct[ACreditIndex].dwFlag = 0;
                ACreditStruct[ACreditIndex].szString_Credits = ACreditText;
                ACreditStruct[ACreditIndex].szString_Logo = ACreditLogo;
            }
        }

        static private string GetTHXTruStudioCreditString()
        {
            return "";
        }

        static private string GetTHXTruStudioCreditLogo()
        {
            return "";
        }

        static private bool ShowDolbyDigitalCredit()
        {
            // True only when the product ID is MeltazoProductID.Ironman.
            return (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Ironman);
        }
    }
}
