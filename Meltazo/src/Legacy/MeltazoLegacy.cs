/*
 * Declares the managed side of calls into the unmanaged CTAudEndpoint library: constants, enums,
 * sequential structs whose layouts must match the native ones, callback delegate types, and static
 * extern entry points. The entry points fall into three groups: endpoints, volume and mute, and
 * encoders and input monitoring. Every entry point returns a CTAUDENDPOINTRESULT, and most hand
 * their results back through ref parameters, so callers check the return before reading those
 * values. Callback and volume or mute handles come back as an IntPtr through ref and are passed by
 * value to the matching Unregister or Close call. The class keeps no state of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// All members are constants, nested types or static externs, so calls need no instance of this
    /// class.
    /// </summary>
    public class MeltazoLegacy
    {
        /// <summary>
        /// HRESULT-style values kept beside the library's own result enum, whose success value is
        /// also 0.
        /// </summary>
        public const UInt32 S_OK = 0;
        public const UInt32 S_FALSE = 1;
        /// <summary>
        /// A bare file name, so the loader's normal DLL search finds it. If it is missing,
        /// DllNotFoundException is thrown at the first call into any import, not when the class
        /// loads.
        /// </summary>
        private const String DLL_CTAUDENDPOINT = @"CTAudEndpoint.dll";

        // Encoding subtypes (IEC 61937) as Guid.ToString() gives them
        public const String CTAUDENCODING_DolbyDigitalLive = "00000092-0000-0010-8000-00aa00389b71";
        /// <summary>
        /// Either constant passed to new Guid(string) gives a Guid for the monitoring calls'
        /// pguidEncoding. Comparing a Guid against these strings works only with its default
        /// ToString() format, not the "B" or "N" formats.
        /// </summary>
        public const String CTAUDENCODING_DTSInteractive = "00000008-0000-0010-8000-00aa00389b71";

        /// <summary>
        /// The values after Success are implicit, each one more than the member above:
        /// OperationFailed is 1 and DeviceInUse is 6. The native side returns these integers, so
        /// reordering or inserting members changes their meaning.
        /// </summary>
        public enum CTAUDENDPOINTRESULT : int
        {
            CTAUDENDPOINTRESULT_Success = 0,
            CTAUDENDPOINTRESULT_OperationFailed,
            CTAUDENDPOINTRESULT_InvalidParameter,
            CTAUDENDPOINTRESULT_NotFound,
            CTAUDENDPOINTRESULT_Cancelled,
            CTAUDENDPOINTRESULT_FormatNotSupported,
            CTAUDENDPOINTRESULT_DeviceInUse
        }

        /// <summary>
        /// Passed by value as an int: Render is 0, Capture 1, All 2.
        /// </summary>
        public enum CTAUDENDPOINTDATAFLOW : int
        {
            CTAUDENDPOINTDATAFLOW_Render = 0,
            CTAUDENDPOINTDATAFLOW_Capture,
            CTAUDENDPOINTDATAFLOW_All
        }

        /// <summary>
        /// Bit flags combined with | and cast to the UInt32 dwTypeMask; for example, Speakers |
        /// Headphones is 0x03. MASK_All sets all 32 bits.
        /// </summary>
        [Flags]
        public enum CTAUDENDPOINTTYPE : uint
        {
            CTAUDENDPOINTTYPE_Speakers = 0x01,
            CTAUDENDPOINTTYPE_Headphones = 0x02,
            CTAUDENDPOINTTYPE_SPDIFInterface = 0x04,
            CTAUDENDPOINTTYPE_DigitalAudioInterface = 0x08,
            CTAUDENDPOINTTYPE_Microphone = 0x10,
            CTAUDENDPOINTTYPE_MicrophoneArray = 0x20,
            CTAUDENDPOINTTYPE_LineLevel = 0x40,
            CTAUDENDPOINTTYPE_WhatUHear = 0x80,
            CTAUDENDPOINTTYPE_MASK_All = 0xFFFFFFFF
        }

        /// <summary>
        /// Used both as the state of a CTAUDENDPOINT and as a stateMask filter; for example, Active
        /// | Unplugged is 0x9.
        /// </summary>
        [Flags]
        public enum CTAUDENDPOINTSTATE : uint
        {
            CTAUDENDPOINTSTATE_Active = 0x1,
            CTAUDENDPOINTSTATE_Disabled = 0x2,
            CTAUDENDPOINTSTATE_NotPresent = 0x4,
            CTAUDENDPOINTSTATE_Unplugged = 0x8
        }

        /// <summary>
        /// Console is 0, Multimedia 1, Communications 2. The value is passed with the data flow to
        /// CSCTGetDefaultAudioEndpoint and appears in the notify callback data.
        /// </summary>
        public enum CTAUDENDPOINTROLE : int
        {
            CTAUDENDPOINTROLE_Console = 0,
            CTAUDENDPOINTROLE_Multimedia,
            CTAUDENDPOINTROLE_Communications
        }

        /// <summary>
        /// Appears in CTREGISTERNOTIFYPROC_DATA.propkeyAudEndpoint; Unknown is 0.
        /// </summary>
        public enum CTAUDENDPOINTPROPKEY : int
        {
            CTAUDENDPOINTPROPKEY_Unknown = 0,
            CTAUDENDPOINTPROPKEY_PhysicalSpeakers,
            CTAUDENDPOINTPROPKEY_FullRangeSpeakers
        }

        /// <summary>
        /// Cast to the UInt32 dwManufacturerMask; All sets every bit.
        /// </summary>
        [Flags]
        public enum CTAUDMANUFACTURER : uint
        {
            CTAUDMANUFACTURER_Creative = 0x1,
            CTAUDMANUFACTURER_All = 0xFFFFFFFF
        }

        /// <summary>
        /// Cast to the UInt32 dwMiscMask of CSCTGetAudioEndpointsEx5 and
        /// CSCTGetLastSelectedAudioEndpointEx2. The bits 0x1 to 0x8 combine; for example,
        /// IsInternalAudioDevice | IsUsableAudioDevice is 0x3.
        /// </summary>
        [Flags]
        public enum CTAUDMISC : uint
        {
            CTAUDMISC_IsInternalAudioDevice = 0x1,
            CTAUDMISC_IsUsableAudioDevice = 0x2,
            CTAUDMISC_IsInfSupported = 0x4,
            CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices = 0x8
        }

        /// <summary>
        /// Selects the control for CSCTRegisterControlChangeCallback and comes back in
        /// CTREGISTERCONTROLCHANGEPROC_DATA; the values run 0 to 3 in the declared order.
        /// </summary>
        public enum CTPARTSUBTYPE : int
        {
            CTPARTSUBTYPE_OutputVolumeOfAudioInputEndpoint = 0,
            CTPARTSUBTYPE_OutputMuteOfAudioInputEndpoint,
            CTPARTSUBTYPE_MicBoost,
            CTPARTSUBTYPE_MicAGC
        }

        /// <summary>
        /// First argument of PFNCTREGISTERNOTIFYPROC, from DefaultDeviceChanged (0) to Unknown (5).
        /// It tells the handler how to read the data pointer that comes with it.
        /// </summary>
        public enum CTREGISTERNOTIFYPROCMSG : int
        {
            CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged = 0,
            CTREGISTERNOTIFYPROCMSG_DeviceAdded,
            CTREGISTERNOTIFYPROCMSG_DeviceRemoved,
            CTREGISTERNOTIFYPROCMSG_DeviceStateChanged,
            CTREGISTERNOTIFYPROCMSG_PropertyValueChanged,
            CTREGISTERNOTIFYPROCMSG_Unknown
        }

        /// <summary>
        /// Sequential layout keeps the fields in this exact order to mirror the native struct. Each
        /// LPWStr field is a pointer to a null-terminated UTF-16 string, turned into a String when
        /// the struct is marshalled back from a ref call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTAUDENDPOINT
        {
            public UInt32 dwSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpwszID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpwszFriendlyName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpwszDesc;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpwszAudioAdapterFriendlyName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpwszHardwareID;
            public CTAUDENDPOINTDATAFLOW dataflowAudEndpoint;
            public CTAUDENDPOINTTYPE typeAudEndpoint;
            public CTAUDENDPOINTSTATE stateAudEndpoint;
            public Guid guidSoundCoreServer;
        }

        /// <summary>
        /// Describes an unmanaged array without holding it: dwCount entries of
        /// dwSizePerArrayElement bytes, starting at pCTAudEndpointArray. Entry i is read with
        /// Marshal.PtrToStructure at the pointer plus i × dwSizePerArrayElement; for example, entry
        /// 2 with 56-byte entries sits at offset 112.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTAUDENDPOINTCOLLECTION
        {
            public UInt32 dwSizePerArrayElement;
            public UInt32 dwCount;
            public IntPtr pCTAudEndpointArray;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTAUDADAPTER
        {
            public UInt32 dwSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpwszFriendlyName;
        }

        /// <summary>
        /// Unlike the endpoint collection, the Guids sit inline. ByValArray with SizeConst 8
        /// marshals exactly eight 16-byte Guids right after dwCount, and dwCount tells how many of
        /// them apply.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTAUDENCODERCOLLECTION
        {
            public UInt32 dwCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Guid[] guidCTAudEncoderArray;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTPRODUCTIDINFO
        {
            public UInt32 dwVendorID;
            public UInt32 dwProductID;
            public UInt32 dwSubsystemID;
        }

        /// <summary>
        /// Has the same count-and-pointer shape as CTAUDENDPOINTCOLLECTION, with CTPRODUCTIDINFO
        /// entries of three UInt32 fields, 12 bytes each.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTPRODUCTIDINFOCOLLECTION
        {
            public UInt32 dwSizePerArrayElement;
            public UInt32 dwCount;
            public IntPtr pCTProductIDInfoArray;
        }

        /// <summary>
        /// A count and a raw pointer with no per-element size field. Passed by ref to
        /// CSCTGetAudioEndpointsEx5 together with the input collection below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTPROPRIETARYAPOOUTPUTEFFECTTYPECOLLECTION
        {
            public UInt32 dwCount;
            public IntPtr pEffectTypeArray;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTPROPRIETARYAPOINPUTEFFECTTYPECOLLECTION
        {
            public UInt32 dwCount;
            public IntPtr pEffectTypeArray;
        }

        /// <summary>
        /// Read from the IntPtr handed to PFNCTREGISTERNOTIFYPROC with Marshal.PtrToStructure;
        /// which fields matter depends on the message argument.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERNOTIFYPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpcwszAudEndpointID;
            public CTAUDENDPOINTDATAFLOW dataflowAudEndpoint;
            public CTAUDENDPOINTROLE roleAudEndpoint;
            public CTAUDENDPOINTSTATE stateAudEndpoint;
            public CTAUDENDPOINTPROPKEY propkeyAudEndpoint;
        }

        /// <summary>
        /// Read from the callback's IntPtr with Marshal.PtrToStructure; fMuted is a 4-byte BOOL.
        /// pflChannelVolumesArray points at uiChannels floats, copied with Marshal.Copy(ptr,
        /// buffer, 0, (int)uiChannels); for example, 6 channels need a float[6].
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERVOLUMEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpcwszAudEndpointID;
            public Guid guidEventContext;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean fMuted;
            public float flMasterVolume;
            public UInt32 uiChannels;
            public IntPtr pflChannelVolumesArray;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERCONTROLCHANGEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpcwszAudEndpointID;
            public CTPARTSUBTYPE partsubtypeControl;
            public Guid guidEventContext;
        }

        /// <summary>
        /// fOutput is marshalled as a 4-byte BOOL, where any nonzero value reads as true.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpcwszAudEndpointID;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean fOutput;
        }

        /// <summary>
        /// These delegate types use the default Winapi calling convention, as the imports do. A
        /// delegate passed to a Register call must stay referenced, for example in a field, until
        /// its Unregister call, because the native side keeps only a function pointer and the
        /// garbage collector may otherwise collect the delegate.
        /// </summary>
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERVOLUMEPROC(IntPtr pCTRegisterVolumeProcData, int lparamUserData);
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr pCTRegisterControlChangeProcData, int lparamUserData);
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC(IntPtr pCTRegisterAudioEndpointMonitoringChangeProcData, int lparamUserData);
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERNOTIFYPROC(CTREGISTERNOTIFYPROCMSG msgCTRegisterNotifyProc, IntPtr pCTRegisterNotifyProcData, int lparamUserData);

        #region Endpoints

        /// <summary>
        /// Takes filters for data flow, endpoint type, adapter, manufacturer, misc and state, plus
        /// effect-type and product-ID collections, and fills pCTAudEndpointCollection. The enum
        /// masks are cast to UInt32, for example
        /// (UInt32)CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_MASK_All. Every struct goes by ref, so each
        /// needs a local variable even when it carries no filter.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetAudioEndpointsEx5(CTAUDENDPOINTDATAFLOW dataflowAudEndpoint, UInt32 dwTypeMask,
            ref CTAUDADAPTER pCTAudAdapter, UInt32 dwManufacturerMask, UInt32 dwMiscMask, CTAUDENDPOINTSTATE stateMask,
            ref CTPROPRIETARYAPOOUTPUTEFFECTTYPECOLLECTION pOutputEffectTypes, ref CTPROPRIETARYAPOINPUTEFFECTTYPECOLLECTION pInputEffectTypes,
            ref CTPRODUCTIDINFOCOLLECTION pProductIDInfos, ref CTAUDENDPOINTCOLLECTION pCTAudEndpointCollection);

        /// <summary>
        /// Takes back by ref the collection struct that CSCTGetAudioEndpointsEx5 filled, so its
        /// entries are read from pCTAudEndpointArray before this call.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTReleaseAudioEndpointCollection(ref CTAUDENDPOINTCOLLECTION pCTAudEndpointCollection);

        /// <summary>
        /// dwFlags is a raw UInt32; no enum in this class names its bits.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetAudioEndpointInfoEx([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, UInt32 dwFlags, ref CTAUDENDPOINT pCTAudEndpoint);

        /// <summary>
        /// Takes by ref a CTAUDENDPOINT filled by one of the Get calls in this region.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTReleaseAudioEndpoint(ref CTAUDENDPOINT pCTAudEndpoint);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetDefaultAudioEndpoint(CTAUDENDPOINTDATAFLOW dataflowAudEndpoint, CTAUDENDPOINTROLE roleAudEndpoint, ref CTAUDENDPOINT pCTAudEndpoint);

        /// <summary>
        /// lpwszAppID names the application whose choice is read. CSCTSetAudioEndpoint and
        /// CSCTShowAudioEndpointSelection take the same kind of ID.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetLastSelectedAudioEndpointEx2(CTAUDENDPOINTDATAFLOW dataflowAudEndpoint, [MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID,
            CTAUDENDPOINTSTATE stateMask, UInt32 dwMiscMask, ref CTAUDENDPOINT pCTAudEndpoint);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTSetAudioEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, CTAUDENDPOINTDATAFLOW dataflowAudEndpoint, [MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID);

        // The driver's endpoint selection dialog; the choice becomes the application's last selected endpoint
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTShowAudioEndpointSelection([MarshalAs(UnmanagedType.LPWStr)]String lpwszAppID, [MarshalAs(UnmanagedType.LPWStr)]String lpwszTitle,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszMessage);

        /// <summary>
        /// fEnable is marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTEnableAudioEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, [MarshalAs(UnmanagedType.Bool)]Boolean fEnable);

        /// <summary>
        /// piChannels is a ref int, so C# requires it to hold a value, such as 0, before the call.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetChannelCount([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, ref int piChannels);

        /// <summary>
        /// phCallback receives the registration handle, and that IntPtr is what
        /// CSCTUnregisterNotifyCallback takes.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterNotifyCallback(PFNCTREGISTERNOTIFYPROC pfnCTRegisterNotifyProc, int lparamUserData, ref IntPtr phCallback);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterNotifyCallback(IntPtr hCallback);

        #endregion

        #region Volume and mute

        /// <summary>
        /// fScalar is a 4-byte BOOL; the same flag appears on the setter and on the input-endpoint
        /// volume calls.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMasterVolume([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, [MarshalAs(UnmanagedType.Bool)]Boolean fScalar, ref float pflVolume);

        /// <summary>
        /// pguidEventContext is a Guid passed by ref. The volume and control-change callback data
        /// carry a guidEventContext field of the same type.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMasterVolume([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, [MarshalAs(UnmanagedType.Bool)]Boolean fScalar, float flVolume, ref Guid pguidEventContext);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMute([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, [MarshalAs(UnmanagedType.Bool)]ref Boolean pfMute);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMute([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, [MarshalAs(UnmanagedType.Bool)]Boolean fMute, ref Guid pguidEventContext);

        /// <summary>
        /// The handle written to phCallback is the one CSCTUnregisterVolumeCallback takes.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterVolumeCallback([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, PFNCTREGISTERVOLUMEPROC pfnCTRegisterVolumeProc,
            int lparamUserData, ref IntPtr phCallback);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterVolumeCallback(IntPtr hCallback);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterControlChangeCallback([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, CTPARTSUBTYPE partsubtypeControl,
            PFNCTREGISTERCONTROLCHANGEPROC pfnCTRegisterControlChangeProc, int lparamUserData, ref IntPtr phCallback);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterControlChangeCallback(IntPtr hCallback);

        /// <summary>
        /// Writes to phVolume a handle that the Get and Set calls below use and that
        /// CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint releases. The mute calls
        /// after it follow the same open, use, close order.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTOpenMasterVolumeForTheOutputVolumeOfAudioInputEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, ref IntPtr phVolume);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(IntPtr hVolume);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(IntPtr hVolume, [MarshalAs(UnmanagedType.Bool)]Boolean fScalar, ref float pflVolume);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(IntPtr hVolume, [MarshalAs(UnmanagedType.Bool)]Boolean fScalar, float flVolume, ref Guid pguidEventContext);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTOpenMuteForTheOutputVolumeOfAudioInputEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, ref IntPtr phMute);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTCloseMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr hMute);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr hMute, [MarshalAs(UnmanagedType.Bool)]ref Boolean pfMute);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(IntPtr hMute, [MarshalAs(UnmanagedType.Bool)]Boolean fMute, ref Guid pguidEventContext);

        #endregion

        #region Encoders and input monitoring

        /// <summary>
        /// The encoder array is fixed at eight entries, so setting guidCTAudEncoderArray to new
        /// Guid[8] gives the ref argument the size the layout expects.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetAvailableAudioEncodersByEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID, ref CTAUDENCODERCOLLECTION pCTAudEncoderCollection);

        /// <summary>
        /// Widths are UInt32 rate, UInt16 bits, UInt16 channels and UInt32 mask. All four are ref,
        /// so each needs an initial value, such as 0.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID,
            ref UInt32 pdwSamplesPerSec, ref UInt16 pwBitsPerSample, ref UInt16 pwChannels, ref UInt32 pdwChannelMask);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTSetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszAudEndpointID,
            UInt32 dwSamplesPerSec, UInt16 wBitsPerSample, UInt16 wChannels, UInt32 dwChannelMask);

        /// <summary>
        /// pguidEncoding can be built with new Guid(CTAUDENCODING_DolbyDigitalLive) or from the DTS
        /// constant.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTStartGlobalMonitorAudioInputEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszInputEndpointID,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszOutputEndpointID, ref Guid pguidEncoding);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTStopGlobalMonitorAudioInputEndpoint([MarshalAs(UnmanagedType.LPWStr)]String lpwszInputEndpointID,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszOutputEndpointID);

        /// <summary>
        /// Reports through pfMonitoring, a 4-byte BOOL, and pguidEncoding for the same input and
        /// output pair that the start and stop calls take.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTGetGlobalMonitorAudioInputEndpointStatus([MarshalAs(UnmanagedType.LPWStr)]String lpwszInputEndpointID,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszOutputEndpointID, [MarshalAs(UnmanagedType.Bool)]ref Boolean pfMonitoring, ref Guid pguidEncoding);

        /// <summary>
        /// Registration is per input and output pair; the handle written to phCallback goes to
        /// CSCTUnregisterAudioEndpointMonitoringChangeCallback.
        /// </summary>
        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterAudioEndpointMonitoringChangeCallback([MarshalAs(UnmanagedType.LPWStr)]String lpwszInputEndpointID,
            [MarshalAs(UnmanagedType.LPWStr)]String lpwszOutputEndpointID, PFNCTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC pfnProc, int lparamUserData, ref IntPtr phCallback);

        [DllImport(DLL_CTAUDENDPOINT, CharSet = CharSet.Unicode)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterAudioEndpointMonitoringChangeCallback(IntPtr hCallback);

        #endregion
    }
}
