/*
 * Static wrappers over MeltazoLegacy that return managed endpoint data, names and status instead
 * of native structures and result codes. Single-endpoint queries run through QueryEndpoint, which
 * gives the native side the structure size and releases its copy after success. GetEndpointList
 * copies a native collection element by element and then releases the collection. The name getters
 * return an empty string when the ID is empty or the look-up fails. The encoder part finds an
 * adapter's S/PDIF output and a capture endpoint, starts, stops or queries global monitoring
 * between them, and can show a message box for a failed result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// Endpoint look-ups and the global input monitoring (encoder) calls over MeltazoLegacy.
    /// </summary>
    public static class MalLgcyLib
    {
        private const MeltazoLegacy.CTAUDENDPOINTRESULT Success = MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;

        #region Endpoints

        /// <summary>
        /// A native call that fills the endpoint passed by reference and returns its result code.
        /// </summary>
        internal delegate MeltazoLegacy.CTAUDENDPOINTRESULT EndpointQuery(ref MeltazoLegacy.CTAUDENDPOINT AEndpoint);

        // Runs a query that fills an endpoint and frees the driver's part of it: the strings stay in the managed copy
        internal static bool QueryEndpoint(EndpointQuery AQuery, out MeltazoLegacy.CTAUDENDPOINT AEndpoint)
        {
            AEndpoint = new MeltazoLegacy.CTAUDENDPOINT();
            // The native side is given the structure size before it fills the structure.
            AEndpoint.dwSize = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTAUDENDPOINT));
            // On failure nothing is released and false is returned; AEndpoint then holds only the
            // size.
            if (AQuery(ref AEndpoint) != Success) return false;
            MeltazoLegacy.CTAUDENDPOINT ACopy = AEndpoint;
            MeltazoLegacy.CSCTReleaseAudioEndpoint(ref ACopy);
            return true;
        }

        private static bool GetEndpointInfo(String AEndpointID, out MeltazoLegacy.CTAUDENDPOINT AEndpoint)
        {
            AEndpoint = new MeltazoLegacy.CTAUDENDPOINT();
            // An empty or null ID fails without any native call.
            return !String.IsNullOrEmpty(AEndpointID) &&
                   QueryEndpoint((ref MeltazoLegacy.CTAUDENDPOINT e) => MeltazoLegacy.CSCTGetAudioEndpointInfoEx(AEndpointID, 0, ref e), out AEndpoint);
        }

        public static bool GetEndpointList(String AAdapterName,
                                           MeltazoLegacy.CTAUDENDPOINTDATAFLOW ADataFlow,
                                           MeltazoLegacy.CTAUDENDPOINTTYPE AType,
                                           MeltazoLegacy.CTAUDENDPOINTSTATE AState,
                                           MeltazoLegacy.CTAUDMANUFACTURER AManufacturer,
                                           MeltazoLegacy.CTAUDMISC AMisc,
                                           List<MeltazoLegacy.CTAUDENDPOINT> AEndpointList)
        {
            MeltazoLegacy.CTAUDENDPOINTCOLLECTION AEndpoints = new MeltazoLegacy.CTAUDENDPOINTCOLLECTION();
            // The element size is set before the call and is used below as the stride through the
            // returned array.
            AEndpoints.dwSizePerArrayElement = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTAUDENDPOINT));
            MeltazoLegacy.CTAUDADAPTER AAdapter = new MeltazoLegacy.CTAUDADAPTER();
            AAdapter.dwSize = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTAUDADAPTER));
            AAdapter.lpwszFriendlyName = AAdapterName;
            MeltazoLegacy.CTPROPRIETARYAPOOUTPUTEFFECTTYPECOLLECTION AOutputEffects = new MeltazoLegacy.CTPROPRIETARYAPOOUTPUTEFFECTTYPECOLLECTION();
            MeltazoLegacy.CTPROPRIETARYAPOINPUTEFFECTTYPECOLLECTION AInputEffects = new MeltazoLegacy.CTPROPRIETARYAPOINPUTEFFECTTYPECOLLECTION();
            MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION AProducts = new MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION();
            AProducts.dwSizePerArrayElement = (UInt32)Marshal.SizeOf(typeof(MeltazoLegacy.CTPRODUCTIDINFO));

            // Results are filtered by direction, type, adapter friendly name, manufacturer,
            // miscellaneous flags and state. The effect and product collections are passed freshly
            // created.
            if (MeltazoLegacy.CSCTGetAudioEndpointsEx5(ADataFlow, (UInt32)AType, ref AAdapter, (UInt32)AManufacturer, (UInt32)AMisc, AState,
                                                        ref AOutputEffects, ref AInputEffects, ref AProducts, ref AEndpoints) != Success)
                return false;

            for (int i = 0; i < AEndpoints.dwCount; i++)
            {
                // Each element's address is the base plus i times the element size; with 200-byte
                // elements, item 2 starts at base + 400. Int64 arithmetic keeps 64-bit pointers
                // intact.
                IntPtr AItem = (IntPtr)((Int64)AEndpoints.pCTAudEndpointArray + i * AEndpoints.dwSizePerArrayElement);
                AEndpointList.Add((MeltazoLegacy.CTAUDENDPOINT)Marshal.PtrToStructure(AItem, typeof(MeltazoLegacy.CTAUDENDPOINT)));
            }
            // Released only after every element is copied out. Entries are appended, not cleared
            // first, and on a failed call the list is unchanged and nothing is released.
            MeltazoLegacy.CSCTReleaseAudioEndpointCollection(ref AEndpoints);
            return true;
        }

        private static String GetEndpointString(String AEndpointID, Func<MeltazoLegacy.CTAUDENDPOINT, String> AField)
        {
            MeltazoLegacy.CTAUDENDPOINT AEndpoint;
            return GetEndpointInfo(AEndpointID, out AEndpoint) ? AField(AEndpoint) : "";
        }

        public static String GetEndpointName(String AEndpointID)
        {
            return GetEndpointString(AEndpointID, e => e.lpwszDesc);
        }

        public static String GetEndpointFullName(String AEndpointID)
        {
            return GetEndpointString(AEndpointID, e => e.lpwszFriendlyName);
        }

        public static String GetEndpointAdapterName(String AEndpointID)
        {
            return GetEndpointString(AEndpointID, e => e.lpwszAudioAdapterFriendlyName);
        }

        public static String GetHardwareID(String AEndpointID)
        {
            return GetEndpointString(AEndpointID, e => e.lpwszHardwareID);
        }

        // The class ID of the sound-core server that controls the endpoint, "" when none does
        public static String GetMeltazoCLSID(String AEndpointID)
        {
            // Format "B" writes the class ID as hyphenated hex digits inside braces.
            return GetEndpointString(AEndpointID, e => e.guidSoundCoreServer == Guid.Empty ? "" : e.guidSoundCoreServer.ToString("B"));
        }

        public static bool IsEndpointInfo(String AEndpointID, MeltazoLegacy.CTAUDENDPOINTTYPE AType)
        {
            MeltazoLegacy.CTAUDENDPOINT AEndpoint;
            return GetEndpointInfo(AEndpointID, out AEndpoint) && AEndpoint.typeAudEndpoint == AType;
        }

        public static bool IsEndpointInfo(String AEndpointID, String AAdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW ADataFlow)
        {
            MeltazoLegacy.CTAUDENDPOINT AEndpoint;
            // A match needs the same adapter friendly name, compared exactly, and the same
            // direction.
            return GetEndpointInfo(AEndpointID, out AEndpoint) && AEndpoint.lpwszAudioAdapterFriendlyName == AAdapterName && AEndpoint.dataflowAudEndpoint == ADataFlow;
        }

        private static bool GetLastSelectedEndpoint(String AAppID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW ADataFlow, out MeltazoLegacy.CTAUDENDPOINT AEndpoint)
        {
            // Only active endpoints are asked for, with the INF-supported flag passed.
            return QueryEndpoint((ref MeltazoLegacy.CTAUDENDPOINT e) => MeltazoLegacy.CSCTGetLastSelectedAudioEndpointEx2(ADataFlow, AAppID,
                                     MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active, (UInt32)MeltazoLegacy.CTAUDMISC.CTAUDMISC_IsInfSupported, ref e), out AEndpoint);
        }

        // The application's last selected playback endpoint, and the recording endpoint on the same adapter
        public static bool GetLastEndpointID(String AAppID, ref String APlaybackEndpointID, ref String ARecordingEndpointID, ref String AAdapterName)
        {
            MeltazoLegacy.CTAUDENDPOINT AEndpoint;
            // All three outputs are cleared first, so a failed playback look-up leaves them empty.
            APlaybackEndpointID = ARecordingEndpointID = AAdapterName = "";
            if (!GetLastSelectedEndpoint(AAppID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render, out AEndpoint)) return false;
            APlaybackEndpointID = AEndpoint.lpwszID;
            AAdapterName = AEndpoint.lpwszAudioAdapterFriendlyName;
            // The recording endpoint is kept only when it sits on the same adapter as the playback
            // one. Otherwise it stays empty, while the method still returns true.
            if (GetLastSelectedEndpoint(AAppID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, out AEndpoint) &&
                AEndpoint.lpwszAudioAdapterFriendlyName == AAdapterName)
                ARecordingEndpointID = AEndpoint.lpwszID;
            return true;
        }

        // 1: an endpoint was chosen, 0: there is no audio device, -1: cancelled
        public static int ShowEndpointSelection(String AAppID, String ATitle, String AMessage)
        {
            switch (MeltazoLegacy.CSCTShowAudioEndpointSelection(AAppID, ATitle, AMessage))
            {
                case MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success:
                    return 1;
                case MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_NotFound:
                    return 0;
                // Any other result, not just a cancel, gives -1.
                default:
                    return -1;
            }
        }

        public static bool ForceEnableEndpointID(String AEndpointID)
        {
            return MeltazoLegacy.CSCTEnableAudioEndpoint(AEndpointID, true) == Success;
        }

        public static UInt32 GetSupportedProducts(UInt64 ASupportedSoftwareFlag, UInt64 AReserved1, UInt64 AReserved2, UInt64 AReserved3,
                                                  ref MeltazoLegacy.CTPRODUCTIDINFOCOLLECTION AProductIDInfoList)
        {
            // Passes every argument straight through to CTGetPdtLibrary and returns its count or
            // code unchanged.
            return CTGetPdtLibrary.CTGetSupportedProducts(ASupportedSoftwareFlag, AReserved1, AReserved2, AReserved3, ref AProductIDInfoList);
        }

        #endregion

        #region Encoder

        // The adapter's S/PDIF output and the capture endpoint whose signal the encoder sends there
        public static bool GetEncoderEndpointID(String AAdapterName, ref String ASpdifOutEndpointID, ref String AWhatUHearEndpointID)
        {
            List<MeltazoLegacy.CTAUDENDPOINT> AOutputs = new List<MeltazoLegacy.CTAUDENDPOINT>();
            List<MeltazoLegacy.CTAUDENDPOINT> AInputs = new List<MeltazoLegacy.CTAUDENDPOINT>();
            // Outputs may be active or unplugged, and inputs active or disabled. Both look-ups
            // must succeed with at least one entry, or nothing is written to the ref arguments.
            if (!GetEndpointList(AAdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_SPDIFInterface,
                                 MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active | MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Unplugged,
                                 MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_All, MeltazoLegacy.CTAUDMISC.CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices, AOutputs) ||
                !GetEndpointList(AAdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_WhatUHear,
                                 MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active | MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Disabled,
                                 MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_All, MeltazoLegacy.CTAUDMISC.CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices, AInputs) ||
                AOutputs.Count == 0 || AInputs.Count == 0)
                return false;

            // When several endpoints match, the first of each list is taken.
            ASpdifOutEndpointID = AOutputs[0].lpwszID;
            AWhatUHearEndpointID = AInputs[0].lpwszID;
            return true;
        }

        public static bool GetGlobalMonitorAudioInputEndpointStatus(String AInputEndpointID, String AOutputEndpointID, out String AEncoderGUID)
        {
            Boolean bMonitoring = false;
            Guid AEncoding = Guid.Empty;
            AEncoderGUID = "";
            if (MeltazoLegacy.CSCTGetGlobalMonitorAudioInputEndpointStatus(AInputEndpointID, AOutputEndpointID, ref bMonitoring, ref AEncoding) != Success) return false;
            // The encoder GUID is reported only while monitoring runs, in the default hyphenated
            // format without braces. True with an empty string means the status was read and
            // monitoring is off.
            if (bMonitoring) AEncoderGUID = AEncoding.ToString();
            return true;
        }

        public static MeltazoLegacy.CTAUDENDPOINTRESULT StartGlobalMonitorAudioInputEndpoint(String AInputEndpointID, String AOutputEndpointID, String AEncoderGUID)
        {
            // new Guid throws FormatException for text that is not a GUID, so AEncoderGUID must be
            // in a form Guid accepts, such as the one GetGlobalMonitorAudioInputEndpointStatus
            // returns.
            Guid AEncoding = new Guid(AEncoderGUID);
            return MeltazoLegacy.CSCTStartGlobalMonitorAudioInputEndpoint(AInputEndpointID, AOutputEndpointID, ref AEncoding);
        }

        public static MeltazoLegacy.CTAUDENDPOINTRESULT StopGlobalMonitorAudioInputEndpoint(String AInputEndpointID, String AOutputEndpointID)
        {
            return MeltazoLegacy.CSCTStopGlobalMonitorAudioInputEndpoint(AInputEndpointID, AOutputEndpointID);
        }

        public static void ShowEncoderErrMessage(MeltazoLegacy.CTAUDENDPOINTRESULT AResult)
        {
            // The enum name is shown without its prefix; for example, CTAUDENDPOINTRESULT_NotFound
            // becomes NotFound. The resource string is used as the format, with the reason as
            // argument 0.
            String AReason = AResult.ToString().Replace("CTAUDENDPOINTRESULT_", "");
            MessageBox.Show(String.Format(MeltazoUtil.GetResourceString("resStrErrEncoderFailed"), AReason), App.AppTitle);
        }

        #endregion
    }
}
