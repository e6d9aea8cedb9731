/*
 * Platform invoke declarations for a native hotkey library, with strings marshalled as UTF-16. The
 * native side is given a callback at initialisation, and hotkeys are read, set and released
 * through a collection struct passed by reference so native code can fill or read it. Hotkeys can
 * also be unbound by endpoint ID and task ID.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    class HKDetectLibrary
    {
        public const int MAX_EPID_LEN = 260;
        private const String DLL_HKDETECT = @"HKDetect.dll";
        private const int CTHK_CALLBACKEVENT_HKPRESSED = 1;

        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTInitHotkey(UInt64 ddwAppFlag, CTHotkeyCallback lpfnHKCallback, Int32 lpClientData);

        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTGetHotkey(
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszEndpointId,
            ref CTHOTKEYCOLLECTION pCTHotkeyCollection);

        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTReleaseHKInfo(
            ref CTHOTKEYCOLLECTION pCTHotkeyCollection
            );

        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTSetHotkey(
            ref CTHOTKEYCOLLECTION pCTHotkeyCollection
            );

        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTUnbindHotkey(
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszEndpointId,
            UInt32 nTaskID
            );

        [DllImport(DLL_HKDETECT, CharSet = CharSet.Unicode)]
        public static extern Int32 CTUninitHotkey();

        /// <summary>
        /// The caller must keep a reference to the delegate passed to CTInitHotkey for as long as
        /// native code may call it, because the garbage collector does not track native references.
        /// </summary>
        public delegate Int32 CTHotkeyCallback(Int32 eEvent, IntPtr pCTHotkey, Int32 lpClientData);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTHOTKEY
        {
            public UInt32 nTaskID;
            public UInt32 nRunTimeUniqueTaskID;
            public UInt32 nModifiers;
            public UInt32 nVirtKey;
            public UInt32 nEnableKey;
            public UInt32 nRegisterResult;
            /// <summary>
            /// Marshalled as a pointer to a wide-character string rather than as an inline buffer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public String szEPID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTHOTKEYCOLLECTION
        {
            public UInt32 dwCount;
            /// <summary>
            /// Points to dwCount CTHOTKEY entries in native memory, so each entry has to be read
            /// with Marshal.PtrToStructure at a stride of the struct's size.
            /// </summary>
            public IntPtr pCTHotkeyArray;
        }
    }
}
