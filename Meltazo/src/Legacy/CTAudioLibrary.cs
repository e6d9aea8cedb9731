/*
 * Tracks the Windows default playback and recording endpoints and forwards native endpoint and
 * volume notifications to handlers the program registers. The constructor reads both defaults
 * once. UpdateWindowsPlaybackEndptID and UpdateWindowsRecordingEndptID replace them, and a
 * playback change moves the native volume callback to the new endpoint. Native callbacks arrive in
 * OnNotify and OnVolume, which unmarshal the data and raise the private events, with volume scaled
 * from 0..1 to percent. ShutDown removes the volume and notify registrations, while mic boost and
 * AGC handles are kept and released by the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// The device's playback and recording endpoints, the Windows default playback endpoint's master volume
    /// and mute (volume in percent), and the endpoint notifications, over MeltazoLegacy.
    /// </summary>
    public class CTAudioLibrary
    {
        private const MeltazoLegacy.CTAUDENDPOINTRESULT Success = MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;

        public Guid CTAppGUID = Guid.NewGuid();     // event context of the changes this program makes
        /// <summary>
        /// Public fields this class neither reads nor writes.
        /// </summary>
        public String PlaybackEndpointID = "";
        public String RecordingEndpointID = "";
        public String AdapterName = "";

        /// <summary>
        /// The endpoint whose master volume and mute are read, written and followed; empty when no
        /// default playback endpoint was found.
        /// </summary>
        private String WindowsPlaybackEndpointID = "";
        public String WindowsRecordingEndpointID { get; private set; }

        private IntPtr NotifyCallbackHandle = IntPtr.Zero;
        private IntPtr VolumeCallbackHandle = IntPtr.Zero;
        /// <summary>
        /// The delegates are kept in fields so they stay referenced while native code holds
        /// pointers to them; otherwise the garbage collector could reclaim them.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERNOTIFYPROC NotifyProc;
        private MeltazoLegacy.PFNCTREGISTERVOLUMEPROC VolumeProc;
        /// <summary>
        /// Filled by the Register methods; a handler is added on each call and never removed here.
        /// </summary>
        private event AudioLibDeviceNotifyCallbackHandle DeviceNotifyCallback;
        private event AudioLibMasterVolumeCallbackHandle MasterVolumeCallback;

        public CTAudioLibrary()
        {
            NotifyProc = OnNotify;
            VolumeProc = OnVolume;
            WindowsPlaybackEndpointID = GetWindowsDefaultEndpointID(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render);
            WindowsRecordingEndpointID = GetWindowsDefaultEndpointID(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture);
        }

        private static String GetWindowsDefaultEndpointID(MeltazoLegacy.CTAUDENDPOINTDATAFLOW ADataFlow)
        {
            MeltazoLegacy.CTAUDENDPOINT AEndpoint;
            // Asks for the console-role default of the given direction. An empty ID means the
            // query failed or returned no ID.
            if (!MalLgcyLib.QueryEndpoint((ref MeltazoLegacy.CTAUDENDPOINT e) =>
                    MeltazoLegacy.CSCTGetDefaultAudioEndpoint(ADataFlow, MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console, ref e), out AEndpoint)) return "";
            return AEndpoint.lpwszID ?? "";
        }

        private MeltazoLegacy.CTAUDENDPOINTRESULT OnNotify(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG AMsg, IntPtr AData, int AUserData)
        {
            // Data is unmarshalled only when a handler exists; the native call is answered with
            // success either way.
            if (DeviceNotifyCallback != null)
                DeviceNotifyCallback(AMsg, (MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA)Marshal.PtrToStructure(AData, typeof(MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA)));
            return Success;
        }

        private MeltazoLegacy.CTAUDENDPOINTRESULT OnVolume(IntPtr AData, int AUserData)
        {
            MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AVolumeData = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(AData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));
            // Volume arrives as 0..1 and is passed on in percent; for example, 0.35 becomes 35.
            if (MasterVolumeCallback != null) MasterVolumeCallback(AVolumeData.flMasterVolume * 100, AVolumeData.fMuted);
            return Success;
        }

        public bool RegisterDeviceNotifyCallback(AudioLibDeviceNotifyCallbackHandle ACallback)
        {
            // The handler is added on each call, but the native callback is registered only once.
            // Later calls just report success from the stored handle.
            DeviceNotifyCallback += ACallback;
            return NotifyCallbackHandle != IntPtr.Zero ||
                   MeltazoLegacy.CSCTRegisterNotifyCallback(NotifyProc, 0, ref NotifyCallbackHandle) == Success;
        }

        public bool RegisterPlaybackMasterVolumeCallback(AudioLibMasterVolumeCallbackHandle ACallback)
        {
            MasterVolumeCallback += ACallback;
            return RegisterVolumeCallback();
        }

        private bool RegisterVolumeCallback()
        {
            // Dropping the old registration first keeps at most one volume callback. Registration
            // fails when there is no default playback endpoint.
            UnregisterVolumeCallback();
            return WindowsPlaybackEndpointID != "" &&
                   MeltazoLegacy.CSCTRegisterVolumeCallback(WindowsPlaybackEndpointID, VolumeProc, 0, ref VolumeCallbackHandle) == Success;
        }

        private void UnregisterVolumeCallback()
        {
            if (VolumeCallbackHandle == IntPtr.Zero) return;
            MeltazoLegacy.CSCTUnregisterVolumeCallback(VolumeCallbackHandle);
            VolumeCallbackHandle = IntPtr.Zero;
        }

        // The Windows default playback endpoint changed: its volume is followed from now on
        public bool UpdateWindowsPlaybackEndptID(String AEndpointID, ref bool AVolumeAvailable)
        {
            // When the ID is unchanged, returns false and leaves AVolumeAvailable untouched.
            if (AEndpointID == WindowsPlaybackEndpointID) return false;
            WindowsPlaybackEndpointID = AEndpointID;
            AVolumeAvailable = RegisterVolumeCallback();
            return true;
        }

        public bool UpdateWindowsRecordingEndptID(String AEndpointID, MeltazoLegacy.CTAUDENDPOINTROLE ARole)
        {
            // Only changes to the console role are taken.
            if (ARole != MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console || AEndpointID == WindowsRecordingEndpointID) return false;
            WindowsRecordingEndpointID = AEndpointID;
            return true;
        }

        public double GetWindowsPlaybackVolume()
        {
            float AVolume = 0;
            MeltazoLegacy.CSCTGetMasterVolume(WindowsPlaybackEndpointID, true, ref AVolume);
            // The native 0..1 volume is returned in percent.
            return AVolume * 100;
        }

        public void SetWindowsPlaybackVolume(double AVolume)
        {
            // Percent is scaled back to 0..1; for example, 35 becomes 0.35.
            MeltazoLegacy.CSCTSetMasterVolume(WindowsPlaybackEndpointID, true, (float)(AVolume / 100), ref CTAppGUID);
        }

        public bool GetWindowsPlaybackMute()
        {
            bool bMute = false;
            MeltazoLegacy.CSCTGetMute(WindowsPlaybackEndpointID, ref bMute);
            return bMute;
        }

        public void SetWindowsPlaybackMute(bool AMute)
        {
            MeltazoLegacy.CSCTSetMute(WindowsPlaybackEndpointID, AMute, ref CTAppGUID);
        }

        private static bool RegisterControlCallback(String AEndpointID, MeltazoLegacy.CTPARTSUBTYPE APart, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC AProc, ref IntPtr AHandle)
        {
            // Shared by the mic boost and AGC registrations. The handle written to AHandle is what
            // the matching Unregister call needs.
            return MeltazoLegacy.CSCTRegisterControlChangeCallback(AEndpointID, APart, AProc, 0, ref AHandle) == Success;
        }

        public bool RegisterMicBoostCallback(String AEndpointID, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC AProc, ref IntPtr AHandle)
        {
            return RegisterControlCallback(AEndpointID, MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_MicBoost, AProc, ref AHandle);
        }

        public bool RegisterMicAGCCallback(String AEndpointID, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC AProc, ref IntPtr AHandle)
        {
            return RegisterControlCallback(AEndpointID, MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_MicAGC, AProc, ref AHandle);
        }

        public void UnregisterMicBoostCallback(IntPtr AHandle)
        {
            MeltazoLegacy.CSCTUnregisterControlChangeCallback(AHandle);
        }

        public void UnregisterMicAGCCallback(IntPtr AHandle)
        {
            MeltazoLegacy.CSCTUnregisterControlChangeCallback(AHandle);
        }

        public void ShutDown()
        {
            UnregisterVolumeCallback();
            // Each handle is reset to zero after release, so a second ShutDown does nothing
            // further.
            if (NotifyCallbackHandle == IntPtr.Zero) return;
            MeltazoLegacy.CSCTUnregisterNotifyCallback(NotifyCallbackHandle);
            NotifyCallbackHandle = IntPtr.Zero;
        }
    }
}
