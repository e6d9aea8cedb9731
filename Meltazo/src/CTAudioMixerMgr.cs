/*
 * Builds slider controls for the audio endpoints of one adapter and keeps them in step with the
 * native endpoint library in both directions. InitializeMixerControls lists the endpoints and,
 * through InitializeMasterVolumeControl and InitializeOutVolOfAudioInputControl, creates one
 * MixerCtrlData per control that holds its slider and the native handles it owns. User changes go
 * from slider events through HandleSliderValueChanged and HandleMuteButtonClick to the native
 * setters. Native notifications come back through UpdateAudLibVolumeCallback and
 * UpdateOutputVolumeOfAudioInputEndpointControl. The shared bUpdateUI flag marks writes that come
 * from device state, so the value handler does not send them back to the device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Meltazo
{
    public class CTAudioMixerMgr
    {
        /// <summary>
        /// Supplies the default playback endpoint ID, the CTAppGUID passed on master volume and
        /// mute writes, and the mic boost and AGC registration probes.
        /// </summary>
        private CTAudioLibrary AudioLibrary;

        /// <summary>
        /// The delegate passed to CSCTRegisterVolumeCallback is held in this field, so it stays
        /// reachable and is not collected while native code may still call it.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERVOLUMEPROC MixerVolumeCallbackProc;
        /// <summary>
        /// Raised from MixerVolumeCallbackProcedure for every native volume notification;
        /// subscribers are added only through RegisterAudioMixerVolumeCallback.
        /// </summary>
        private event AudioLibAVolumeCallbackHandle AudioLibMixerVolumeCallback;

        /// <summary>
        /// Supplied by the caller and registered for both the volume and mute change parts of each
        /// input-monitoring control; the manager only stores the returned handles.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC OutputVolumeOfAudioInputEndpointControlChangeCallbackProc;
        /// <summary>
        /// Passed by reference as the context GUID on volume and mute writes for
        /// output-volume-of-audio-input controls, in place of AudioLibrary.CTAppGUID.
        /// </summary>
        private Guid SliderGuid;
        /// <summary>
        /// Returns the live internal list rather than a copy, so callers see entries as they are
        /// added, removed or cleared.
        /// </summary>
        public List<MixerCtrlData> AudioMixerCtrlDataList
        {
            get { return MixerCtrlDataList; }
        }

        /// <summary>
        /// True while the manager itself writes device values into sliders;
        /// HandleSliderValueChanged returns early while it is set.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// One entry per created control, in creation order; each entry owns the native callback or
        /// control handles that must be released before the entry is discarded.
        /// </summary>
        private List<MixerCtrlData> MixerCtrlDataList = new List<MixerCtrlData>();

        /// <summary>
        /// Only stores its arguments and binds the volume callback delegate; nothing is registered
        /// with the native library until InitializeMixerControls or an Add method runs.
        /// </summary>
        public CTAudioMixerMgr(CTAudioLibrary AAudioLib, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC AControlChangeCallbackProc, Guid ASliderGuid)
        {
            AudioLibrary = AAudioLib;
            MixerVolumeCallbackProc = MixerVolumeCallbackProcedure;
            OutputVolumeOfAudioInputEndpointControlChangeCallbackProc = AControlChangeCallbackProc;
            SliderGuid = ASliderGuid;
        }

        /// <summary>
        /// Native volume callback: turns the raw struct pointer into managed data and hands it to
        /// the subscribers of AudioLibMixerVolumeCallback.
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT MixerVolumeCallbackProcedure(IntPtr CTRegisterVolumeProcData, int lparamUserData)
        {
            // The pointer refers to native memory, so the struct is marshalled into a managed copy
            // before its fields are read.
            MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA VolumeProcData = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(CTRegisterVolumeProcData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));

            // The per-channel volumes sit behind a separate pointer; for example, uiChannels = 2
            // allocates two floats and copies two values from pflChannelVolumesArray.
            float[] FloatArray = new float[VolumeProcData.uiChannels];
            Marshal.Copy(VolumeProcData.pflChannelVolumesArray, FloatArray, 0, (int)VolumeProcData.uiChannels);

            // With no subscribers the notification is dropped, but the native side still receives
            // a success result.
            if (AudioLibMixerVolumeCallback != null)
                AudioLibMixerVolumeCallback(VolumeProcData, FloatArray);

            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
        
        /// <summary>
        /// Subscribers receive both the marshalled struct and the per-channel float array built in
        /// MixerVolumeCallbackProcedure.
        /// </summary>
        public void RegisterAudioMixerVolumeCallback(AudioLibAVolumeCallbackHandle AVolumeCallback)
        {
            AudioLibMixerVolumeCallback += AVolumeCallback;
        }

        /// <summary>
        /// Releases native resources for every entry but leaves the list untouched; callers that
        /// rebuild must clear MixerCtrlDataList themselves, as InitializeMixerControls does right
        /// after calling this.
        /// </summary>
        public void UnregisterAllMixerCallback()
        {
            for (int i = 0; i < MixerCtrlDataList.Count; i++)
            {
                MixerCtrlData data = MixerCtrlDataList[i];
                if (data.CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl)
                {
                    // Master volume entries own only a volume callback handle; a failed unregister
                    // is logged and the loop continues with the next entry.
                    if (MeltazoLegacy.CSCTUnregisterVolumeCallback(data.CallbackHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                        Util.PrintDebug("Error: Unregister Volume Callback Failed");
                }
                else if (data.CtrlDataType == MixerCtrlDataType.OutVolOfAudioInputCtrl)
                {
                    // Both the volume and the mute handles are closed unconditionally for
                    // input-monitoring entries, even when opening the mute handle had failed at
                    // creation.
                    if (MeltazoLegacy.CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(data.VolumeHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                        Util.PrintDebug("Error: Close Master Volume For The Output Volume Of Audio Input Endpoint");

                    if (MeltazoLegacy.CSCTCloseMuteForTheOutputVolumeOfAudioInputEndpoint(data.MuteHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                        Util.PrintDebug("Error: Close Mute Control For The Output Volume Of Audio Input Endpoint");

                    // Change callback handles are unregistered only when non-zero, because they
                    // are stored only if at least one registration succeeded.
                    if (data.VolumeChangeHandle != IntPtr.Zero)
                    {
                        if (MeltazoLegacy.CSCTUnregisterControlChangeCallback(data.VolumeChangeHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                            Util.PrintDebug("Error: UnregisterControlChangeCallback for Volume");
                    }

                    if (data.MuteChangeHandle != IntPtr.Zero)
                    {
                        if (MeltazoLegacy.CSCTUnregisterControlChangeCallback(data.MuteChangeHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                            Util.PrintDebug("Error: UnregisterControlChangeCallback for Mute");
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole control list for one adapter. Entries are added in a fixed order: the
        /// default playback endpoint, then one input-monitoring control per capture endpoint, then
        /// the other playback endpoints, then the active capture endpoints.
        /// </summary>
        public void InitializeMixerControls(string AAdapterName)
        {
            // Set for the whole rebuild so any value change raised while sliders receive their
            // initial volume is not written back to the device.
            bUpdateUI = true;

            // Existing handles are released before the list is cleared; clearing first would lose
            // the handles.
            UnregisterAllMixerCallback();

            List<MeltazoLegacy.CTAUDENDPOINT> AudEndpointList = new List<MeltazoLegacy.CTAUDENDPOINT>();

            AudEndpointList.Clear();
            MixerCtrlDataList.Clear();

            // Only active endpoints of every flow and type are listed here; if the call fails, no
            // controls are created and the list stays empty.
            if (MalLgcyLib.GetEndpointList(AAdapterName,
                                   MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_All,
                                   MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_MASK_All,
                                   MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active,
                                   MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_All,
                                   MeltazoLegacy.CTAUDMISC.CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices,
                                   AudEndpointList) == true)
            {
                //initialize default playback and recording device first
                for (int i = 0; i < AudEndpointList.Count; i++)
                {
                    MeltazoLegacy.CTAUDENDPOINT AudEndpoint;
                    AudEndpoint = AudEndpointList[i];
                    if (AudEndpoint.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render)
                    {
                        // The endpoint ID must exactly match AudioLibrary.PlaybackEndpointID; if
                        // no render endpoint matches, no input-monitoring controls are created at
                        // all.
                        if (AudEndpoint.lpwszID == AudioLibrary.PlaybackEndpointID)
                        {
                            //initialize master volume control
                            InitializeMasterVolumeControl(AudEndpoint, CTMixerControl.CTMixerControlType.CTMixerPlayback);

                            //initialize mix control
                            List<MeltazoLegacy.CTAUDENDPOINT> MicrophoneList = new List<MeltazoLegacy.CTAUDENDPOINT>();
                            MicrophoneList.Clear();
                            // Unlike the main list, this query also includes unplugged capture
                            // endpoints, so monitoring controls can exist for inputs that are not
                            // currently plugged in.
                            if (MalLgcyLib.GetEndpointList(AAdapterName,
                                                   MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture,
                                                   MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_MASK_All,
                                                   (MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active | MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Unplugged),
                                                   MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_All,
                                                   MeltazoLegacy.CTAUDMISC.CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices,
                                                   MicrophoneList) == true)
                            {
                                for (int j = 0; j < MicrophoneList.Count; j++)
                                {
                                    MeltazoLegacy.CTAUDENDPOINT AudEndpoint_Micphone = MicrophoneList[j];
                                    InitializeOutVolOfAudioInputControl(AudEndpoint_Micphone, CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput);
                                }
                            }
                            // Stops after the first matching render endpoint, so the monitoring
                            // controls are created at most once per rebuild.
                            break;
                        }
                    }
                }

                //initialize other playback devices second
                for (int i = 0; i < AudEndpointList.Count; i++)
                {
                    MeltazoLegacy.CTAUDENDPOINT AudEndpoint;
                    AudEndpoint = AudEndpointList[i];
                    if (AudEndpoint.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render)
                    {
                        // Skips the default endpoint already handled by the first loop, so every
                        // render endpoint gets exactly one master volume entry.
                        if (AudEndpoint.lpwszID != AudioLibrary.PlaybackEndpointID)
                        {
                            //initialize master volume control
                            InitializeMasterVolumeControl(AudEndpoint, CTMixerControl.CTMixerControlType.CTMixerPlayback);
                        }
                    }
                }

                //initialize recording list
                for (int i = 0; i < AudEndpointList.Count; i++)
                {
                    MeltazoLegacy.CTAUDENDPOINT AudEndpoint;
                    AudEndpoint = AudEndpointList[i];
                    // Capture endpoints come from the active-only list, so unplugged inputs get a
                    // monitoring control but no recording slider.
                    if (AudEndpoint.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture)
                    {
                        //initialize master volume control
                        InitializeMasterVolumeControl(AudEndpoint, CTMixerControl.CTMixerControlType.CTMixerRecording);
                    }
                }
            }

            // Cleared only after all three loops, so the flag stays set even when enumeration
            // fails.
            bUpdateUI = false;
        }

        /// <summary>
        /// Adds one master volume control for an endpoint that appears later. It returns null if a
        /// master volume entry with that ID already exists, if the endpoint query fails, if the
        /// endpoint belongs to another adapter, or if registration fails.
        /// </summary>
        public CTMixerControl AddMasterVolumeMixerControl(string AAudEndpointID, string ACurrentAdapterName)
        {
            CTMixerControl MixerSlider = null;

            bool bControlExist = false;
            // The duplicate check matches both the endpoint ID and the control type, so an
            // endpoint may still hold an input-monitoring entry alongside its master volume entry.
            for (int i = 0; i < MixerCtrlDataList.Count; i++)
            {
                if ((MixerCtrlDataList[i].EndpointID == AAudEndpointID) &&
                    ((MixerCtrlDataList[i].CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl)))
                {
                    bControlExist = true;
                    break;
                }
            }

            if (!bControlExist)
            {
                MeltazoLegacy.CTAUDENDPOINT AudEndpoint = new MeltazoLegacy.CTAUDENDPOINT();
                // dwSize is filled with the struct's marshalled size before the query, as the info
                // call expects.
                AudEndpoint.dwSize = (uint)Marshal.SizeOf(AudEndpoint);

                if (MeltazoLegacy.CSCTGetAudioEndpointInfoEx(AAudEndpointID, 0, ref AudEndpoint) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    //check if the endpoint is attached to current adapter
                    if (AudEndpoint.lpwszAudioAdapterFriendlyName == ACurrentAdapterName)
                    {
                        //initialize master volume control
                        MixerSlider = InitializeMasterVolumeControl(AudEndpoint, (AudEndpoint.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render ?
                                                                                                   CTMixerControl.CTMixerControlType.CTMixerPlayback :
                                                                                                   CTMixerControl.CTMixerControlType.CTMixerRecording));
                    }

                    // The endpoint struct is released whenever the info query succeeded, whether
                    // or not a control was created from it.
                    MeltazoLegacy.CSCTReleaseAudioEndpoint(ref AudEndpoint);
                }
            }
            return MixerSlider;
        }

        /// <summary>
        /// Same flow as AddMasterVolumeMixerControl, but it checks for and creates the
        /// input-monitoring kind of entry; it returns null in the same cases.
        /// </summary>
        public CTMixerControl AddOutVolOfAudioInputMixerControl(string AAudEndpointID, string ACurrentAdapterName)
        {
            CTMixerControl MixerSlider = null;

            bool bControlExist = false;
            for (int i = 0; i < MixerCtrlDataList.Count; i++)
            {
                if ((MixerCtrlDataList[i].EndpointID == AAudEndpointID) &&
                    ((MixerCtrlDataList[i].CtrlDataType == MixerCtrlDataType.OutVolOfAudioInputCtrl)))
                {
                    bControlExist = true;
                    break;
                }
            }

            if (!bControlExist)
            {
                MeltazoLegacy.CTAUDENDPOINT AudEndpoint = new MeltazoLegacy.CTAUDENDPOINT();
                AudEndpoint.dwSize = (uint)Marshal.SizeOf(AudEndpoint);

                if (MeltazoLegacy.CSCTGetAudioEndpointInfoEx(AAudEndpointID, 0, ref AudEndpoint) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    //check if the endpoint is attached to current adapter
                    if (AudEndpoint.lpwszAudioAdapterFriendlyName == ACurrentAdapterName)
                    {
                        //initialize output volume of audio input control
                        MixerSlider = InitializeOutVolOfAudioInputControl(AudEndpoint, CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput);
                    }

                    MeltazoLegacy.CSCTReleaseAudioEndpoint(ref AudEndpoint);
                }
            }
            return MixerSlider;
        }
        /// <summary>
        /// Removes every master volume entry for the endpoint, not just the first one, and leaves
        /// any input-monitoring entry for the same ID in place.
        /// </summary>
        public void RemoveMasterVolumeMixerControl(string AAudEndpointID)
        {
            //remove control
            for (int i = (MixerCtrlDataList.Count - 1); i >= 0; i--)
            {
                // The loop runs from the end so that RemoveAt does not shift entries that have not
                // been visited yet.
                if ((MixerCtrlDataList[i].EndpointID == AAudEndpointID) &&
                    ((MixerCtrlDataList[i].CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl)))
                {
                    if (MeltazoLegacy.CSCTUnregisterVolumeCallback(MixerCtrlDataList[i].CallbackHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                        Util.PrintDebug("Error: Unregister Volume Callback Failed");
                    // The entry is dropped even when unregistering fails; the failure is only
                    // logged.
                    MixerCtrlDataList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Creates a master volume entry only if the native volume callback can be registered for
        /// the endpoint; otherwise it logs and returns null, and nothing is added.
        /// </summary>
        private CTMixerControl InitializeMasterVolumeControl(MeltazoLegacy.CTAUDENDPOINT AudEndpoint,
                                                             CTMixerControl.CTMixerControlType AMixerControlType)
        {
            MixerCtrlData VolumeControl = new MixerCtrlData();
            VolumeControl.EndpointID = AudEndpoint.lpwszID;
            VolumeControl.FriendlyName = AudEndpoint.lpwszDesc;

            IntPtr CallBackHandle = IntPtr.Zero;
            // User data 0 is passed, so the callback tells endpoints apart only by the endpoint ID
            // in the data it receives.
            if (MeltazoLegacy.CSCTRegisterVolumeCallback(AudEndpoint.lpwszID,
                                                         MixerVolumeCallbackProc,
                                                         0,
                                                         ref CallBackHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                VolumeControl.CtrlDataType = MixerCtrlDataType.MasterVolumeCtrl;
                VolumeControl.CallbackHandle = CallBackHandle;

                VolumeControl.MixerSlider = new CTMixerControl();
                VolumeControl.MixerSlider.MixerControlType = AMixerControlType;
                VolumeControl.MixerSlider.MixerEndpointID = AudEndpoint.lpwszID;
                VolumeControl.MixerSlider.MixerTitle = AudEndpoint.lpwszDesc;
                // Handlers are attached before the initial volume and mute are written; outside
                // InitializeMixerControls bUpdateUI is false during these writes.
                VolumeControl.MixerSlider.ValueChanged += this.HandleSliderValueChanged;
                VolumeControl.MixerSlider.MuteButtonClick += this.HandleMuteButtonClick;

                float fVol = 0;
                // If reading the volume or the mute state fails, the slider keeps its default
                // value and the entry is still created.
                if (MeltazoLegacy.CSCTGetMasterVolume(AudEndpoint.lpwszID,
                                                      true,
                                                      ref fVol) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    VolumeControl.MixerSlider.MasterVolume = fVol;

                bool bMute = false;
                if (MeltazoLegacy.CSCTGetMute(AudEndpoint.lpwszID,
                                              ref bMute) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    VolumeControl.MixerSlider.IsMute = bMute;

                // EnableMixerSettings is the return value, while the support flags are set on the
                // slider as a side effect.
                VolumeControl.MixerSlider.EnableMixerSettings = this.CheckEnableMixerSettings(AudEndpoint, VolumeControl.MixerSlider);

                MixerCtrlDataList.Add(VolumeControl);

                return VolumeControl.MixerSlider;
            }
            else
            {
                Util.PrintDebug("Error: Can not register Master Volume Callback for :" + AudEndpoint.lpwszID);
            }
            return null;
        }

        /// <summary>
        /// Sets the slider's support flags and returns true as soon as one setting is found
        /// supported. It first rules out features by endpoint kind, then probes balance, mic boost,
        /// AGC, listen-to-device and device retask, in that order. After an early return, later
        /// flags keep their earlier value and are not probed.
        /// </summary>
        private bool CheckEnableMixerSettings(MeltazoLegacy.CTAUDENDPOINT AudEndpoint, CTMixerControl AMixerControl)
        {
            //check if mixer listen to device supported.
            if ((AudEndpoint.dataflowAudEndpoint != MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture) ||
                (AudEndpoint.typeAudEndpoint == MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_DigitalAudioInterface))
            {
                // Listen-to-device only applies to capture endpoints that are not of type
                // DigitalAudioInterface.
                AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported;
            }

            //check if mixer setting supported or not
            if ((AudEndpoint.typeAudEndpoint != MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Microphone) &&
                (AudEndpoint.typeAudEndpoint != MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_MicrophoneArray))
            {
                // Mic boost and AGC are ruled out for every endpoint type other than Microphone
                // and MicrophoneArray.
                AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
                AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }
            // Retask needs both product support and a capture endpoint.
            if (!ProductInfo.SupportRecordingDeviceRetask() || (AudEndpoint.dataflowAudEndpoint != MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture))
                AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            //check if support balance control
            if (ProductInfo.SupportEndpointBalanceControl())
            {
                // Balance needs more than one channel: a stereo endpoint (2) is supported and
                // returns true at once, while a mono one (1) or a failed count falls through to
                // NotSupported.
                int Channels = 0;
                if (MeltazoLegacy.CSCTGetChannelCount(AudEndpoint.lpwszID,
                                                      ref Channels) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    if (Channels > 1)
                    {
                        AMixerControl.MixerBalance = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                        return true;
                    }
                }
            }
            AMixerControl.MixerBalance = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;

            // A flag already set to NotSupported above is skipped; any other value is replaced by
            // the result of the probe.
            if (AMixerControl.MixerMicBoost != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                if (CheckIfMicBoostSupported(AudEndpoint.lpwszID) == true)
                {
                    AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                    AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }

            if (AMixerControl.MixerMicAGC != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                if (CheckIfMicAGCSupported(AudEndpoint.lpwszID) == true)
                {
                    AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                    AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }

            // Monitoring modes are tried in order: hardware, then Soundcore proprietary, then
            // software when the product allows it; the first available one is kept.
            if (AMixerControl.MixerListenToDevice != CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported)
            {
                // Filled by the proprietary check through ref, then converted into the slider's
                // control ID.
                CTSoundCore._etDirectMonitorInputSource InputSource = 0; /* Initialize to Default */
                if (CheckIfOutputVolumeOfAudioInputEndpointSupported(AudEndpoint.lpwszID))
                {
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerHardwareMonitoring;
                    return true;
                }
                else if (MeltazoUtil.CheckIfSoundcoreProprietryInputMonitoringSupported(AudEndpoint.lpwszID, ref InputSource))
                {
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerSoundcoreMonitoring;
                    AMixerControl.MalControlID = MeltazoUtil.ConvertToMeltazoControlID(InputSource);
                    return true;
                }
                else if (ProductInfo.SupportSoftwareInputMonitoring())
                {
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerSoftwareMonitoring;
                    return true;
                }
                else
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported;
            }

            // Retask is reported as supported only when the endpoint has the MixerMultiplexInput
            // feature.
            if (AMixerControl.MixerDeviceRetask != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                if (MeltazoUtil.CheckHasMeltazoControlFeature(AudEndpoint.lpwszID, MeltazoControlID.MixerMultiplexInput))
                {
                    AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                    AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }

            // Reached only when every probe above either was ruled out or failed.
            return false;
        }
        /// <summary>
        /// Creates an input-monitoring entry only if the master volume handle opens. The mute
        /// handle and the change callbacks are optional, and a failure there still yields a
        /// control.
        /// </summary>
        private CTMixerControl InitializeOutVolOfAudioInputControl(MeltazoLegacy.CTAUDENDPOINT AudEndpoint,
                                                                   CTMixerControl.CTMixerControlType AMixerControlType)
        {
            IntPtr VolumeHandle = IntPtr.Zero;
            // The handle is stored on both the entry and the slider: the entry uses it for cleanup
            // and refresh, the slider for writes from HandleSliderValueChanged.
            if (MeltazoLegacy.CSCTOpenMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(AudEndpoint.lpwszID, ref VolumeHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                Util.PrintDebug("Open master volume for the output volume of audio input endpoint :" + AudEndpoint.lpwszID);

                //create control
                MixerCtrlData OutputVolumeControl = new MixerCtrlData();

                OutputVolumeControl.EndpointID = AudEndpoint.lpwszID;
                OutputVolumeControl.FriendlyName = AudEndpoint.lpwszDesc;

                OutputVolumeControl.CtrlDataType = MixerCtrlDataType.OutVolOfAudioInputCtrl;

                OutputVolumeControl.VolumeHandle = VolumeHandle;

                OutputVolumeControl.MixerSlider = new CTMixerControl();
                OutputVolumeControl.MixerSlider.MixerControlType = AMixerControlType;
                OutputVolumeControl.MixerSlider.MixerEndpointID = AudEndpoint.lpwszID;
                OutputVolumeControl.MixerSlider.MixerTitle = AudEndpoint.lpwszDesc;
                OutputVolumeControl.MixerSlider.VolumeHandle = VolumeHandle;
                OutputVolumeControl.MixerSlider.ValueChanged += this.HandleSliderValueChanged;
                OutputVolumeControl.MixerSlider.MuteButtonClick += this.HandleMuteButtonClick;

                float fValue = 0;
                if (MeltazoLegacy.CSCTGetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(OutputVolumeControl.VolumeHandle,
                                                                                     true,
                                                                                     ref fValue) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    OutputVolumeControl.MixerSlider.MasterVolume = fValue;
                }

                IntPtr MuteHandle = IntPtr.Zero;
                // If the mute handle does not open, the mute fields are left unset and the initial
                // mute state is not read.
                if (MeltazoLegacy.CSCTOpenMuteForTheOutputVolumeOfAudioInputEndpoint(AudEndpoint.lpwszID, ref MuteHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    OutputVolumeControl.MuteHandle = MuteHandle;
                    OutputVolumeControl.MixerSlider.MuteHandle = MuteHandle;

                    bool bMute = false;
                    if (MeltazoLegacy.CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(MuteHandle, ref bMute) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    {
                        OutputVolumeControl.MixerSlider.IsMute = bMute;
                    }
                }

                //register control change callback
                IntPtr VolumeCBHandle = IntPtr.Zero;
                IntPtr MuteCBHandle = IntPtr.Zero;

                // Both callback handles are stored together, and only when at least one
                // registration succeeded; a handle whose registration failed stays zero.
                if (RegisterOutputVolumeOfAudioInputEndpointChangeCallback(AudEndpoint.lpwszID,
                                                                           ref  VolumeCBHandle,
                                                                           ref MuteCBHandle))
                {
                    OutputVolumeControl.VolumeChangeHandle = VolumeCBHandle;
                    OutputVolumeControl.MuteChangeHandle = MuteCBHandle;
                }

                // Input-monitoring controls never expose the extra mixer settings, and
                // CheckEnableMixerSettings is not run for them.
                OutputVolumeControl.MixerSlider.EnableMixerSettings = false;
                MixerCtrlDataList.Add(OutputVolumeControl);

                return OutputVolumeControl.MixerSlider;
            }
            return null;
        }
        /// <summary>
        /// Reloads one input-monitoring slider from the device for a changed part. Only the first
        /// entry matching the ID and type is updated; subtypes other than volume and mute change
        /// nothing.
        /// </summary>
        public void UpdateOutputVolumeOfAudioInputEndpointControl(string AEndpointID, MeltazoLegacy.CTPARTSUBTYPE APARTSUBTYPE)
        {
            for (int i = 0; i < MixerCtrlDataList.Count; i++)
            {
                MixerCtrlData data = MixerCtrlDataList[i];
                if (data.EndpointID == AEndpointID && data.CtrlDataType == MixerCtrlDataType.OutVolOfAudioInputCtrl)
                {
                    // Set around the slider writes so HandleSliderValueChanged does not send the
                    // refreshed value straight back to the device.
                    bUpdateUI = true;
                    if (APARTSUBTYPE == MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_OutputVolumeOfAudioInputEndpoint)
                    {
                        float fValue = 0;
                        // The value is read again through the stored handle rather than taken from
                        // the notification.
                        if (MeltazoLegacy.CSCTGetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(data.VolumeHandle,
                                                                                             true,
                                                                                            ref fValue) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                        {
                            data.MixerSlider.MasterVolume = fValue;
                        }
                    }
                    else if (APARTSUBTYPE == MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_OutputMuteOfAudioInputEndpoint)
                    {
                        bool bMute = false;
                        if (MeltazoLegacy.CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(data.MuteHandle, ref bMute) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                        {
                            data.MixerSlider.IsMute = bMute;
                        }
                    }
                    bUpdateUI = false;
                    break;
                }
            }
        }
        /// <summary>
        /// Registers the caller-supplied change callback twice, once for the volume part and once
        /// for the mute part, each with user data 0. It returns true when either registration
        /// succeeds, so a true result does not mean both handles are valid.
        /// </summary>
        private bool RegisterOutputVolumeOfAudioInputEndpointChangeCallback(string AEndpointID,
                                                                            ref IntPtr AVolumeHandle,
                                                                            ref IntPtr AMuteHandle)
        {
            bool bRet1 = false;
            if (MeltazoLegacy.CSCTRegisterControlChangeCallback(AEndpointID,
                                                         MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_OutputVolumeOfAudioInputEndpoint,
                                                         OutputVolumeOfAudioInputEndpointControlChangeCallbackProc,
                                                         0,
                                                         ref AVolumeHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                bRet1 = true;

            bool bRet2 = false;
            if (MeltazoLegacy.CSCTRegisterControlChangeCallback(AEndpointID,
                                                         MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_OutputMuteOfAudioInputEndpoint,
                                                         OutputVolumeOfAudioInputEndpointControlChangeCallbackProc,
                                                         0,
                                                         ref AMuteHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                bRet2 = true;

            return bRet1 || bRet2;
        }

        /// <summary>
        /// Applies one native volume notification to the matching master volume slider; only the
        /// first entry with the same endpoint ID is updated, and unknown IDs are ignored.
        /// </summary>
        public void UpdateAudLibVolumeCallback(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA VolumeProcData)
        {
            for (int i = 0; i < MixerCtrlDataList.Count; i++)
            {
                MixerCtrlData data = MixerCtrlDataList[i];
                if (data.CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl)
                {
                    if (data.EndpointID == VolumeProcData.lpcwszAudEndpointID)
                    {
                        // The volume and mute writes are wrapped in bUpdateUI, so a change coming
                        // from the device is not written back as a user change.
                        bUpdateUI = true;
                        data.MixerSlider.MasterVolume = VolumeProcData.flMasterVolume;
                        data.MixerSlider.IsMute = VolumeProcData.fMuted;
                        bUpdateUI = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Public so it can be attached to slider ValueChanged events. It routes a user change to
        /// the setter that matches the slider's control type.
        /// </summary>
        public void HandleSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This check is what separates user changes from writes made by this manager.
            if (bUpdateUI)
                return;

            if (!(sender is CTMixerControl))
                return;

            CTMixerControl SliderTemp = sender as CTMixerControl;
            // The value is read from the slider's MasterVolume property and cast to float; the new
            // value in the event arguments is not used.
            float InputSvalue = (float)SliderTemp.MasterVolume;

            if ((SliderTemp.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerPlayback) 
                || (SliderTemp.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerRecording))
            {
                Util.PrintDebug("Change Master Volume: " + InputSvalue.ToString());

                // Playback and recording sliders address the endpoint by its ID and pass the
                // library's CTAppGUID.
                MeltazoLegacy.CSCTSetMasterVolume(SliderTemp.MixerEndpointID, 
                                           true, 
                                           InputSvalue,
                                           ref AudioLibrary.CTAppGUID);
            }
            else if (SliderTemp.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput)
            {
                Util.PrintDebug("Change Output Volume of Audio Input Endpoint: " + InputSvalue.ToString());
                // Input-monitoring sliders address the device through the volume handle opened at
                // creation and pass SliderGuid.
                MeltazoLegacy.CSCTSetMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(SliderTemp.VolumeHandle, 
                                                                                 true, 
                                                                                 InputSvalue, 
                                                                                 ref SliderGuid);
            }
        }

        /// <summary>
        /// Sends the slider's current IsMute value to the device; unlike the value handler, it does
        /// not check bUpdateUI.
        /// </summary>
        private void HandleMuteButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is CTMixerControl))
                return;

            CTMixerControl SliderTemp = sender as CTMixerControl;
            if ((SliderTemp.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerPlayback)
                || (SliderTemp.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerRecording))
            {
                // The mute routing follows the same split as HandleSliderValueChanged: endpoint ID
                // with CTAppGUID, or mute handle with SliderGuid.
                MeltazoLegacy.CSCTSetMute(SliderTemp.MixerEndpointID,
                                   SliderTemp.IsMute,
                                   ref AudioLibrary.CTAppGUID);
            }
            else if (SliderTemp.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput)
            {
                MeltazoLegacy.CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(SliderTemp.MuteHandle,
                                                                         SliderTemp.IsMute,
                                                                         ref SliderGuid);
            }
        }

        /// <summary>
        /// Probes mic boost support by registering a callback with no handler. Success means the
        /// feature exists, and the handle is unregistered at once so nothing stays registered.
        /// </summary>
        private bool CheckIfMicBoostSupported(string AEndpointID)
        {
            IntPtr CallBackHandle = IntPtr.Zero;
            if (AudioLibrary.RegisterMicBoostCallback(AEndpointID, null, ref CallBackHandle))
            {
                AudioLibrary.UnregisterMicBoostCallback(CallBackHandle);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same probe pattern as CheckIfMicBoostSupported, applied to the AGC callback.
        /// </summary>
        private bool CheckIfMicAGCSupported(string AEndpointID)
        {
            IntPtr CallBackHandle = IntPtr.Zero;
            if (AudioLibrary.RegisterMicAGCCallback(AEndpointID, null, ref CallBackHandle))
            {
                AudioLibrary.UnregisterMicAGCCallback(CallBackHandle);
                return true;
            }
            return false;
        }
        private bool CheckIfOutputVolumeOfAudioInputEndpointSupported(string AEndpointID)
        {
            return false;
        }
    }
}
