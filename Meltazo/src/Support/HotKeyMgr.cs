/*
 * Reads, binds and unbinds the hot keys of an audio endpoint through HKDetectLibrary, converting
 * between HotKeyInfo objects and the unmanaged CTHOTKEY array. Each public call first initializes
 * the service once; a failed initialization is tried again on the next call, and the call goes on
 * either way. Arrays are walked by the marshaled size of CTHOTKEY.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Meltazo
{
    // One hot key of a task on an endpoint. ModifierKey holds MOD_ALT (1), MOD_CONTROL (2), MOD_SHIFT (4);
    // VirtualKey holds the Win32 virtual-key code.
    public class HotKeyInfo
    {
        public HotKeyTask TaskID { get; set; }
        public bool IsEnabled { get; set; }
        public uint ModifierKey { get; set; }
        public uint VirtualKey { get; set; }
        public uint RegisterResult { get; set; }      // result of the registration (S_OK, S_FALSE or an error)
        public string EndpointID { get; set; }

        /// <summary>
        /// Any task other than ScoutModeOn is shown as the off task.
        /// </summary>
        public string TaskName
        {
            get
            {
                return MeltazoUtil.GetResourceString("resStrFtScoutMode") + " " +
                    MeltazoUtil.GetResourceString(TaskID == HotKeyTask.ScoutModeOn ? "resStrOn" : "resStrOff");
            }
        }

        // e.g. "Ctrl + Shift + F5"
        public string KeySequence
        {
            // Modifiers always come out in the order Ctrl, Shift, Alt, whatever the bits:
            // ModifierKey 5 gives Shift before Alt. A zero VirtualKey leaves only the modifiers,
            // and with no bits and no key the result is "".
            get
            {
                List<string> keys = new List<string>();
                if ((ModifierKey & 2) != 0) keys.Add("Ctrl");
                if ((ModifierKey & 4) != 0) keys.Add("Shift");
                if ((ModifierKey & 1) != 0) keys.Add("Alt");
                if (VirtualKey != 0) keys.Add(KeyInterop.KeyFromVirtualKey((int)VirtualKey).ToString());
                return String.Join(" + ", keys);
            }
        }
    }

    // The hot keys of an endpoint, kept by the hot key service (HKDetect.dll) for the product's software.
    public static class HotKeyMgr
    {
        /// <summary>
        /// Becomes true only when CTInitHotkey returns a non-negative result.
        /// </summary>
        private static bool Initialized = false;

        private static void CheckInitialize()
        {
            if (!Initialized)
                Initialized = (HKDetectLibrary.CTInitHotkey(ProductInfo.GetSupportedSoftwareFlag(), null, 0) >= 0);
        }

        /// <summary>
        /// Appends to AHotKeyList without clearing it; on false, the list is left unchanged.
        /// </summary>
        public static bool GetHotKeyList(string AEndpointID, List<HotKeyInfo> AHotKeyList)
        {
            CheckInitialize();
            HKDetectLibrary.CTHOTKEYCOLLECTION collection = new HKDetectLibrary.CTHOTKEYCOLLECTION();
            if (HKDetectLibrary.CTGetHotkey(AEndpointID, ref collection) < 0) return false;

            int iSize = Marshal.SizeOf(typeof(HKDetectLibrary.CTHOTKEY));
            for (int i = 0; i < collection.dwCount; i++)
            {
                // Item i lies i * iSize bytes past the start of the array; for example, the third
                // item is at 2 * iSize.
                HKDetectLibrary.CTHOTKEY hotkey = (HKDetectLibrary.CTHOTKEY)Marshal.PtrToStructure(
                    new IntPtr(collection.pCTHotkeyArray.ToInt64() + i * iSize), typeof(HKDetectLibrary.CTHOTKEY));
                AHotKeyList.Add(new HotKeyInfo()
                {
                    TaskID = (HotKeyTask)hotkey.nTaskID,
                    IsEnabled = hotkey.nEnableKey != 0,
                    ModifierKey = hotkey.nModifiers,
                    VirtualKey = hotkey.nVirtKey,
                    RegisterResult = hotkey.nRegisterResult,
                    EndpointID = hotkey.szEPID,
                });
            }
            // The items have already been copied into managed objects, so the service's array can
            // be released here.
            HKDetectLibrary.CTReleaseHKInfo(ref collection);
            return true;
        }

        // Binds the hot keys; each item's RegisterResult tells how its registration went.
        public static bool SetHotKeyList(string AEndpointID, List<HotKeyInfo> AHotKeyList)
        {
            CheckInitialize();
            int iSize = Marshal.SizeOf(typeof(HKDetectLibrary.CTHOTKEY));
            HKDetectLibrary.CTHOTKEYCOLLECTION collection = new HKDetectLibrary.CTHOTKEYCOLLECTION();
            collection.dwCount = (uint)AHotKeyList.Count;
            // An unmanaged buffer for Count items, laid out the way the service reads it.
            collection.pCTHotkeyArray = Marshal.AllocHGlobal(iSize * AHotKeyList.Count);
            try
            {
                for (int i = 0; i < AHotKeyList.Count; i++)
                {
                    HKDetectLibrary.CTHOTKEY hotkey = new HKDetectLibrary.CTHOTKEY()
                    {
                        nTaskID = (uint)AHotKeyList[i].TaskID,
                        nModifiers = AHotKeyList[i].ModifierKey,
                        nVirtKey = AHotKeyList[i].VirtualKey,
                        nEnableKey = AHotKeyList[i].IsEnabled ? 1u : 0u,
                        szEPID = AEndpointID,
                    };
                    // false, because the fresh buffer holds no earlier structure to free.
                    Marshal.StructureToPtr(hotkey, new IntPtr(collection.pCTHotkeyArray.ToInt64() + i * iSize), false);
                }

                // A failed call still passes through finally, so the buffer is freed.
                if (HKDetectLibrary.CTSetHotkey(ref collection) < 0) return false;

                // The service writes each registration result back into the same buffer; they are
                // read here into the caller's items in order.
                for (int i = 0; i < AHotKeyList.Count; i++)
                {
                    IntPtr pHotkey = new IntPtr(collection.pCTHotkeyArray.ToInt64() + i * iSize);
                    AHotKeyList[i].RegisterResult = ((HKDetectLibrary.CTHOTKEY)Marshal.PtrToStructure(pHotkey, typeof(HKDetectLibrary.CTHOTKEY))).nRegisterResult;
                }
                return true;
            }
            finally
            {
                // DestroyStructure frees what StructureToPtr allocated for each item's fields
                // before the buffer itself is freed.
                for (int i = 0; i < AHotKeyList.Count; i++)
                    Marshal.DestroyStructure(new IntPtr(collection.pCTHotkeyArray.ToInt64() + i * iSize), typeof(HKDetectLibrary.CTHOTKEY));
                Marshal.FreeHGlobal(collection.pCTHotkeyArray);
            }
        }

        public static bool UnbindAllHotKey(string AEndpointID)
        {
            CheckInitialize();
            bool bResult = true;
            foreach (HotKeyTask task in Enum.GetValues(typeof(HotKeyTask)))
            {
                // A failure does not stop the loop: every task is unbound, and the result is false
                // if any call failed.
                if (HKDetectLibrary.CTUnbindHotkey(AEndpointID, (uint)task) < 0) bResult = false;
            }
            return bResult;
        }
    }
}
