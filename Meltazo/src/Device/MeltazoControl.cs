/*
 * Maps each MeltazoControlID to a feature and that feature's numeric parameter ID through a static
 * table, and routes each get and set to the sound-core object of the endpoint that serves the ID.
 * An endpoint is first bound, which opens the device, requires at least one mode and hooks its
 * events; it is then selected as the current playback or recording endpoint. Only the selected
 * objects answer parameter calls, and the playback object is asked first. Device events come back
 * through OnSoundCoreCallback, which turns the feature and parameter IDs back into a
 * MeltazoControlID before raising MeltazoCallback.
 */
using System;
using System.Collections.Generic;
using CTSoundCore;

namespace Meltazo
{
    /// <summary>
    /// The program's access to the sound device: binds the playback and recording endpoints to their
    /// sound-core objects and reads and sets each MeltazoControlID through the device parameter it stands for.
    /// </summary>
    public class MeltazoControl
    {
        #region Parameter table

        // Each feature's parameters in the device's order: the position is the device's parameter ID
        private static readonly Dictionary<_etFeature, MeltazoControlID[]> FeatureParamTable = new Dictionary<_etFeature, MeltazoControlID[]>
        {
            { _etFeature.ETF_THX_TruStudioPro, new[] { MeltazoControlID.THXMasterOnOff, MeltazoControlID.THXAllSpeakerDistanceCheckBox,
                                                       MeltazoControlID.THXIndividualSpeakerDistanceCheckBox, MeltazoControlID.THXControlForAllSpeaker } },
            { _etFeature.ETF_THX_SurroundFX, new[] { MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXSurroundValue } },
            { _etFeature.ETF_THX_Crystalizer, new[] { MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXCrystalValue } },
            { _etFeature.ETF_THX_Bass, new[] { MeltazoControlID.THXBassEnable, MeltazoControlID.THXBassValue, MeltazoControlID.THXBassFreqValue } },
            { _etFeature.ETF_THX_DialogPlus, new[] { MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXDlgPlusValue } },
            { _etFeature.ETF_THX_SmartVolume, new[] { MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.THXSmrtVolValue, MeltazoControlID.THXSmrtVolMode } },
            { _etFeature.ETF_Speaker, new[] { MeltazoControlID.SpkConfig, MeltazoControlID.SpkPhysicalSpkConfig, MeltazoControlID.SpkSizeSpkConfig,
                                              MeltazoControlID.SpkEnumSpkConfig, MeltazoControlID.SpkEnhancementPreset, MeltazoControlID.SpkEnumSpkEnhancementPreset,
                                              MeltazoControlID.SpkEnumMultiplexOutputs, MeltazoControlID.SpkMultiplexOutput } },
            { _etFeature.ETF_ARKSys_SWFMgt, new[] { MeltazoControlID.SpkSwfMgtEnable, MeltazoControlID.SpkSwfMgtFreqValue, MeltazoControlID.SpkSwfBoostEnable } },
            { _etFeature.ETF_SpeakerCalibration, Range(MeltazoControlID.FrontLeftSpeakerDelay, 7, MeltazoControlID.FrontLeftSpeakerLevel, 8) },
            { _etFeature.ETF_Mixer, Range(MeltazoControlID.MixerEnumMultiplexInputs, 2, MeltazoControlID.MixerEnumDirectMonitorSource, 7) },
            { _etFeature.ETF_VIP_Mic, new[] { MeltazoControlID.MicMasterOnOff, MeltazoControlID.MicLineMic1Config, MeltazoControlID.MicLineMic2Config,
                                              MeltazoControlID.MicEnumVIPSource, MeltazoControlID.MicVIPSourceSelect } },
            { _etFeature.ETF_VIP_MicEQ, Range(MeltazoControlID.MicEqEnable, 1, MeltazoControlID.MicEqBand1, 8, MeltazoControlID.MicEqActivePreset, 2) },
            { _etFeature.ETF_VIP_VoiceFX, Range(MeltazoControlID.MicVoiceFXEnable, 3) },
            { _etFeature.ETF_VIP_SmartVolume, new[] { MeltazoControlID.MicSmrtVolEnable, MeltazoControlID.MicSmrtVolValue } },
            { _etFeature.ETF_VIP_NoiseReduction, new[] { MeltazoControlID.MicNoiseEnable } },
            { _etFeature.ETF_VIP_EchoCancellation, new[] { MeltazoControlID.MicEchoEnable } },
            { _etFeature.ETF_VIP_VoxFocus, new[] { MeltazoControlID.MicVoiceFcsEnable, MeltazoControlID.MicVoiceFcsValue } },
            { _etFeature.ETF_SBX_GraphicEQ, Range(MeltazoControlID.EqualizerEnable, 1, MeltazoControlID.EqualizerPreamp, 11, MeltazoControlID.EqualizerActivePreset, 2) },
            { _etFeature.ETF_SBX_AREX, new[] { MeltazoControlID.EAXEnvEnable, MeltazoControlID.EAXEnvValue } },
            { _etFeature.ETF_SBX_EAX3, new[] { MeltazoControlID.EAX3ActivePreset, MeltazoControlID.EAX3EnumPreset } },
            { _etFeature.ETF_CTENC_Encoder, new[] { MeltazoControlID.CineEncDTSEnable, MeltazoControlID.CineEncDTSNeoPCEnable,
                                                    MeltazoControlID.CineEncDTSNeoPCMode, MeltazoControlID.CineEncDTSNeoPCLevel } },
            { _etFeature.ETF_CTENC_Decoder, new[] { MeltazoControlID.CineDecDRCMode, MeltazoControlID.CineDecDPLMode, MeltazoControlID.CineDecDDExMode } },
            { _etFeature.ETF_Jack, new[] { MeltazoControlID.JackEnumDeviceConfig, MeltazoControlID.JackDeviceConfig, MeltazoControlID.JackLineOutConfig } },
            { _etFeature.ETF_Advanced, Range(MeltazoControlID.AdvBitMatch, 4) },
            { _etFeature.ETF_ScoutMode, new[] { MeltazoControlID.ScoutModeOnOff } },
            { _etFeature.ETF_HWProfile, Range(MeltazoControlID.ProfileNum, 6, MeltazoControlID.ProfileAvatarID, 3) },
            { _etFeature.ETF_DeviceControl, new[] { MeltazoControlID.DeviceControlPermissionState } },
            { _etFeature.ETF_Karaoke, Range(MeltazoControlID.THXSliderFrontLeft, 7) }
        };

        // Runs of consecutive IDs, given as first ID and count
        private static MeltazoControlID[] Range(params object[] ARuns)
        {
            List<MeltazoControlID> AIDs = new List<MeltazoControlID>();
            // ARuns alternates a first ID and a count. For example, Range(EqualizerEnable, 1,
            // EqualizerPreamp, 11, EqualizerActivePreset, 2) yields 14 IDs, which take device
            // parameter IDs 0, 1 - 11 and 12 - 13. The counts must be boxed ints, or the unboxing
            // cast throws.
            for (int i = 0; i < ARuns.Length; i += 2)
                for (int j = 0; j < (int)ARuns[i + 1]; j++) AIDs.Add((MeltazoControlID)ARuns[i] + j);
            return AIDs.ToArray();
        }

        /// <summary>
        /// A reverse index, built once, from each ID to its feature and position. Static
        /// initializers run in textual order, so FeatureParamTable, declared above, is filled
        /// before BuildParamTable reads it; if it were declared below, the loop would see null.
        /// </summary>
        private static readonly Dictionary<MeltazoControlID, KeyValuePair<_etFeature, uint>> ParamTable = BuildParamTable();

        private static Dictionary<MeltazoControlID, KeyValuePair<_etFeature, uint>> BuildParamTable()
        {
            Dictionary<MeltazoControlID, KeyValuePair<_etFeature, uint>> ATable = new Dictionary<MeltazoControlID, KeyValuePair<_etFeature, uint>>();
            // Dictionary.Add throws on a duplicate key, so an ID listed twice makes the type
            // initializer fail on first use of the class.
            foreach (KeyValuePair<_etFeature, MeltazoControlID[]> AFeature in FeatureParamTable)
                for (uint i = 0; i < AFeature.Value.Length; i++) ATable.Add(AFeature.Value[i], new KeyValuePair<_etFeature, uint>(AFeature.Key, i));
            return ATable;
        }

        internal static bool GetDeviceParam(MeltazoControlID AID, out _etFeature AFeature, out uint AParamID)
        {
            KeyValuePair<_etFeature, uint> AParam;
            // On a miss, AParam keeps its default, so the out values are the default feature and
            // 0; callers must check the return value.
            bool bFound = ParamTable.TryGetValue(AID, out AParam);
            AFeature = AParam.Key;
            AParamID = AParam.Value;
            return bFound;
        }

        /// <summary>
        /// Yields every ID in table order, feature by feature, and runs only when enumerated.
        /// </summary>
        internal static IEnumerable<MeltazoControlID> GetControlIDs()
        {
            foreach (MeltazoControlID[] AIDs in FeatureParamTable.Values)
                foreach (MeltazoControlID AID in AIDs) yield return AID;
        }

        private static MeltazoControlID GetControlID(_etFeature AFeature, uint AParamID)
        {
            MeltazoControlID[] AIDs;
            // The inverse of GetDeviceParam. An unknown feature, or a parameter ID beyond the
            // feature's list, gives Invalid; e.g. paramId 3 of ETF_THX_Bass, which has three
            // entries, is Invalid.
            if (FeatureParamTable.TryGetValue(AFeature, out AIDs) && AParamID < AIDs.Length) return AIDs[AParamID];
            return MeltazoControlID.Invalid;
        }

        #endregion

        public event MeltazoCallbackHandler MeltazoCallback;

        /// <summary>
        /// Bound objects keyed by endpoint ID; PlaybackObject and RecordingObject point into this
        /// set and are chosen by the Select methods.
        /// </summary>
        private Dictionary<string, SoundCoreObject> BoundObjects = new Dictionary<string, SoundCoreObject>();
        private SoundCoreObject PlaybackObject = null;
        private SoundCoreObject RecordingObject = null;

        #region Endpoints

        private MalCtrlInitResult BindEndpoint(string ACLSID, string AEndpointID)
        {
            // Binding an endpoint that is already bound succeeds without doing anything, so one
            // endpoint ID never opens a second device.
            if (BoundObjects.ContainsKey(AEndpointID)) return MalCtrlInitResult.Success;

            // A null from Open is reported as BindHardwareFail.
            SoundCoreDevice ADevice = SoundCoreDevice.Open(ACLSID, AEndpointID);
            if (ADevice == null) return MalCtrlInitResult.BindHardwareFail;

            EventMonitor AMonitor = new EventMonitor();
            // The closure captures the endpoint ID so each event can tell which endpoint raised
            // it.
            AMonitor.CallbackHandler += delegate(_stEventInfo AEventInfo) { OnSoundCoreCallback(AEndpointID, AEventInfo); };
            SoundCoreObject AObject = new SoundCoreObject(ADevice, AEndpointID, AMonitor);
            AObject.RefreshContext();
            // An object that has no modes after the refresh is reported as GetContextFail and is
            // neither registered for events nor added to BoundObjects.
            if (AObject.GetModeList().Count == 0) return MalCtrlInitResult.GetContextFail;

            // Callbacks are registered only after both checks pass, just before the object enters
            // BoundObjects.
            ADevice.RegisterCallback(AMonitor);
            BoundObjects.Add(AEndpointID, AObject);
            return MalCtrlInitResult.Success;
        }

        private void RemoveEndpoint(string AEndpointID)
        {
            SoundCoreObject AObject;
            // A null or unknown ID is ignored.
            if (AEndpointID == null || !BoundObjects.TryGetValue(AEndpointID, out AObject)) return;
            AObject.Release();
            BoundObjects.Remove(AEndpointID);
            // Clearing the current pointers stops later calls from reaching a released object;
            // they then get the defaults or NoDeviceObject.
            if (AObject == PlaybackObject) PlaybackObject = null;
            if (AObject == RecordingObject) RecordingObject = null;
        }

        public MalCtrlInitResult BindPlaybackEndpoint(string ACLSID, string AEndpointID)
        {
            // Playback and recording binding do the same work; the role is given later by
            // SelectPlaybackEndpoint or SelectRecordingEndpoint.
            return BindEndpoint(ACLSID, AEndpointID);
        }

        public MalCtrlInitResult BindRecordingEndpoint(string ACLSID, string AEndpointID)
        {
            return BindEndpoint(ACLSID, AEndpointID);
        }

        public bool SelectPlaybackEndpoint(string AEndpointID)
        {
            // On a miss, TryGetValue sets PlaybackObject to null, so selecting an unbound ID also
            // drops the current selection.
            return BoundObjects.TryGetValue(AEndpointID, out PlaybackObject);
        }

        public bool SelectRecordingEndpoint(string AEndpointID)
        {
            return BoundObjects.TryGetValue(AEndpointID, out RecordingObject);
        }

        public void RemovePlaybackEndpoint(string AEndpointID)
        {
            RemoveEndpoint(AEndpointID);
        }

        public void RemoveRecordingEndpoint(string AEndpointID)
        {
            RemoveEndpoint(AEndpointID);
        }

        public void ClearAllEndpoints()
        {
            // Loops over a copy of the keys, because RemoveEndpoint removes entries from
            // BoundObjects and changing a dictionary during enumeration throws.
            foreach (string AEndpointID in new List<string>(BoundObjects.Keys)) RemoveEndpoint(AEndpointID);
        }

        public string GetCurrentPlaybackEndpointID()
        {
            // An empty string means that no playback endpoint is selected.
            return PlaybackObject != null ? PlaybackObject.EndpointID : "";
        }

        public string GetCurrentRecordingEndpointID()
        {
            return RecordingObject != null ? RecordingObject.EndpointID : "";
        }

        public SoundCoreObject GetCurrentPlaybackSoundcoreObject()
        {
            return PlaybackObject;
        }

        public SoundCoreObject GetCurrentRecordingSoundcoreObject()
        {
            return RecordingObject;
        }

        // Where no bound endpoint serves an ID: an object without a device, which has no parameter
        private static readonly SoundCoreObject NoDeviceObject = new SoundCoreObject(null, "", null);

        // The object that serves an ID: the playback endpoint's, else the recording endpoint's
        private SoundCoreObject ObjectOf(MeltazoControlID AID)
        {
            // Playback wins when both endpoints serve an ID. Returning NoDeviceObject instead of
            // null lets every parameter method below delegate without a null check.
            if (PlaybackObject != null && PlaybackObject.HasMeltazoControlID(AID)) return PlaybackObject;
            if (RecordingObject != null && RecordingObject.HasMeltazoControlID(AID)) return RecordingObject;
            return NoDeviceObject;
        }

        #endregion

        #region Contexts

        public bool ChangeContext(_etContext AContext, bool AUpdateNow)
        {
            // Contexts are changed on the playback object only; with none selected, the call
            // returns false, and AUpdateNow is passed through.
            return PlaybackObject != null && PlaybackObject.ChangeContext(AContext, AUpdateNow);
        }

        public _etContext GetCurrentModeID()
        {
            // kctxLoudspeaker is the answer when no playback endpoint is selected.
            return PlaybackObject != null ? PlaybackObject.GetCurrentModeID() : _etContext.kctxLoudspeaker;
        }

        public List<_etContext> GetModeList()
        {
            // Returns null, not an empty list, when nothing is selected.
            return PlaybackObject != null ? PlaybackObject.GetModeList() : null;
        }

        public bool RefreshContext()
        {
            return RefreshContext(PlaybackObject);
        }

        public bool RefreshContext(SoundCoreObject AObject)
        {
            return AObject != null && AObject.RefreshContext();
        }

        #endregion

        #region Device control permission

        public bool SetDeviceControlPermissionState(bool AEnable)
        {
            // Permission is set on every bound object, selected or not, but the result is read
            // back from one object only (see GetDeviceControlPermitted).
            foreach (SoundCoreObject AObject in BoundObjects.Values) AObject.SetDeviceControlPermissionState(AEnable);
            return GetDeviceControlPermitted();
        }

        public void RevokeDeviceControlPermissionState()
        {
            foreach (SoundCoreObject AObject in BoundObjects.Values) AObject.RevokeDeviceControlPermissionState();
        }

        public bool GetDeviceControlPermitted()
        {
            // ?? picks the recording object only when no playback object is selected.
            SoundCoreObject AObject = PlaybackObject ?? RecordingObject;
            return AObject != null && AObject.DeviceControlPermitted;
        }

        #endregion

        #region Parameters

        public bool HasFeatureID(_etFeature AFeatureID)
        {
            return (PlaybackObject != null && PlaybackObject.HasFeatureID(AFeatureID)) ||
                   (RecordingObject != null && RecordingObject.HasFeatureID(AFeatureID));
        }

        public bool HasMeltazoControlID(MeltazoControlID AID)
        {
            // An ID counts as served when the playback or recording object reports it; a reference
            // comparison with the shared NoDeviceObject tells the two cases apart.
            return ObjectOf(AID) != NoDeviceObject;
        }

        public bool ValidateParamInfo(MeltazoControlID AID)
        {
            return ObjectOf(AID).ValidateParamInfo(AID);
        }

        public bool GetParamRange(MeltazoControlID AID, out double AMin, out double AMax, out double ADefault)
        {
            return ObjectOf(AID).GetParamRange(AID, out AMin, out AMax, out ADefault);
        }

        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            return ObjectOf(AID).GetParamBool(AID, out AValue);
        }

        public bool GetParamInt(MeltazoControlID AID, out uint AValue)
        {
            return ObjectOf(AID).GetParamInt(AID, out AValue);
        }

        public bool GetParamFloat(MeltazoControlID AID, out float AValue)
        {
            return ObjectOf(AID).GetParamFloat(AID, out AValue);
        }

        public bool GetParamDouble(MeltazoControlID AID, out double AValue)
        {
            return ObjectOf(AID).GetParamDouble(AID, out AValue);
        }

        public bool GetActivePreset(MeltazoControlID AID, out uint AValue)
        {
            // Presets are plain integer parameters, so the preset getter and setter only alias the
            // int ones.
            return GetParamInt(AID, out AValue);
        }

        public bool GetParamAsString(MeltazoControlID AID, out string AValue)
        {
            return ObjectOf(AID).GetParamAsString(AID, out AValue);
        }

        public bool SetParamBool(MeltazoControlID AID, bool AValue)
        {
            return ObjectOf(AID).SetParamBool(AID, AValue);
        }

        public bool SetParamInt(MeltazoControlID AID, uint AValue)
        {
            return ObjectOf(AID).SetParamInt(AID, AValue);
        }

        public bool SetParamFloat(MeltazoControlID AID, float AValue)
        {
            // The float is widened to double and written as a double parameter.
            return ObjectOf(AID).SetParamDouble(AID, AValue);
        }

        public bool SetParamDouble(MeltazoControlID AID, double AValue)
        {
            return ObjectOf(AID).SetParamDouble(AID, AValue);
        }

        public bool SetActivePreset(MeltazoControlID AID, uint AValue)
        {
            return SetParamInt(AID, AValue);
        }

        public bool GetParamSpkEnhancementPreset(MeltazoControlID AID, uint ASpeakerConfig, out uint AIndex)
        {
            // The enhancement preset is read for one speaker configuration, which is passed along
            // with the ID.
            return ObjectOf(AID).GetParamSpkEnhancementPreset(AID, ASpeakerConfig, out AIndex);
        }

        public bool SetParamSpkEnhancementPreset(MeltazoControlID AID, uint AIndex, uint ASpeakerConfig)
        {
            return ObjectOf(AID).SetParamSpkEnhancementPreset(AID, AIndex, ASpeakerConfig);
        }

        public bool GetSpkConfigList(MeltazoControlID AID, List<_stEnumSpeakerConfigData> AList)
        {
            return ObjectOf(AID).GetSpkConfigList(AID, AList);
        }

        public bool GetSpkEnhancementList(MeltazoControlID AID, List<_stEnumSpeakerEnhancementPreset> AList, uint ASpeakerConfig)
        {
            return ObjectOf(AID).GetSpkEnhancementList(AID, AList, ASpeakerConfig);
        }

        public bool GetMultiplexInputsList(MeltazoControlID AID, List<_stEnumMultiplexInputItemsData> AList)
        {
            return ObjectOf(AID).GetMultiplexInputsList(AID, AList);
        }

        public void RestoreDefault()
        {
            // Defaults are restored on every bound endpoint, not only on the selected ones.
            foreach (SoundCoreObject AObject in BoundObjects.Values) AObject.RestoreDefault();
        }

        #endregion

        private void OnSoundCoreCallback(string AEndpointID, _stEventInfo AEventInfo)
        {
            // The feature and parameter ID are mapped back through GetControlID, so an event for a
            // parameter missing from the table arrives as Invalid; the endpoint ID comes from the
            // closure made in BindEndpoint.
            _stCallbackParam AParam = AEventInfo.eventData.callbackParam;
            // With no subscriber, the event is dropped.
            if (MeltazoCallback != null)
                MeltazoCallback(AEventInfo.eventMask, GetControlID(AParam.featureId, AParam.paramId), AParam.dwParam, AEndpointID);
        }
    }
}
