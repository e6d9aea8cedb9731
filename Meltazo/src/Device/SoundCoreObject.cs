/*
 * Wraps one endpoint's SoundCoreDevice for the rest of the program. Each MeltazoControlID is
 * mapped to a device feature and parameter through MeltazoControl.GetDeviceParam, and that
 * parameter is then read or written as a double. Readers convert the double to bool, uint, float
 * or text. Writers go through SetParamDouble, which checks the device control permission and the
 * parameter's range before touching the device. The permission flag is set only from the device's
 * answer to RequestControl, so setters, ChangeContext and speaker enhancement changes fail until
 * SetDeviceControlPermissionState has succeeded. The current context and the context list are
 * cached and change only when RefreshContext runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CTSoundCore;

namespace Meltazo
{
    /// <summary>
    /// One endpoint's sound-core device object: its parameters, contexts, lists, hardware profiles and control permission.
    /// </summary>
    public class SoundCoreObject
    {
        private SoundCoreDevice Device;
        private ICallback Client;
        /// <summary>
        /// Caches filled by RefreshContext; until it first runs, the list is empty and the context
        /// holds the loudspeaker value set here.
        /// </summary>
        private List<_etContext> ModeList = new List<_etContext>();
        private _etContext CurrentContext = _etContext.kctxLoudspeaker;

        /// <summary>
        /// Only stores its arguments. The context cache stays empty and control is not permitted
        /// until RefreshContext and SetDeviceControlPermissionState are called.
        /// </summary>
        public SoundCoreObject(SoundCoreDevice ADevice, string AEndpointID, ICallback AClient)
        {
            Device = ADevice;
            EndpointID = AEndpointID;
            Client = AClient;
        }

        public string EndpointID { get; private set; }

        public bool DeviceControlPermitted { get; private set; }

        /// <summary>
        /// Gives device control back first and then unregisters the callback, both for the client
        /// passed to the constructor.
        /// </summary>
        internal void Release()
        {
            Device.RequestControl(Client, false);
            Device.UnregisterCallback(Client);
        }

        #region Contexts and permission

        /// <summary>
        /// Reloads both the context list and the current context from the device. It reports only
        /// whether the current context differs from the cached one, so a call that finds the same
        /// context returns false even when the list changed.
        /// </summary>
        public bool RefreshContext()
        {
            _etContext AOldContext = CurrentContext;
            ModeList = new List<_etContext>(Device.GetContexts());
            CurrentContext = Device.GetContext();
            return CurrentContext != AOldContext;
        }

        /// <summary>
        /// Refused without permission or when the device rejects the context. With AUpdateNow
        /// false, the cached context keeps its old value until the next RefreshContext.
        /// </summary>
        public bool ChangeContext(_etContext AContext, bool AUpdateNow)
        {
            if (!DeviceControlPermitted || !Device.SetContext(AContext)) return false;
            if (AUpdateNow) RefreshContext();
            return true;
        }

        public _etContext GetCurrentModeID()
        {
            return CurrentContext;
        }

        public List<_etContext> GetModeList()
        {
            // A copy is returned so callers cannot alter the cache.
            return new List<_etContext>(ModeList);
        }

        public void SetDeviceControlPermissionState(bool AEnable)
        {
            // The flag follows the device's answer, so a request to enable can still leave control
            // refused. When disabling, the flag is likewise set to whatever RequestControl
            // returns.
            DeviceControlPermitted = Device.RequestControl(Client, AEnable);
        }

        public void RevokeDeviceControlPermissionState()
        {
            // Clears only the local flag; unlike Release, the device is not told.
            DeviceControlPermitted = false;
        }

        #endregion

        #region Parameters

        private bool FindParam(MeltazoControlID AID, out _etFeature AFeature, out uint AParamID, out _stParamInfo AInfo)
        {
            // Reset first so AInfo is assigned even when the mapping fails and GetParamInfo is
            // never reached.
            AInfo = new _stParamInfo();
            // Succeeds only when the control maps to a feature and parameter, a device is present
            // and the device knows that parameter.
            return MeltazoControl.GetDeviceParam(AID, out AFeature, out AParamID) && Device != null && Device.GetParamInfo(AFeature, AParamID, out AInfo);
        }

        private static bool HasValue(_stParamInfo AInfo)
        {
            // Parameter types ordered up to and including Preset count as holding a ranged value;
            // later types do not.
            return AInfo.type <= _etParamType.Preset;
        }

        private bool GetValue(MeltazoControlID AID, out double AValue)
        {
            _etFeature AFeature;
            uint AParamID;
            _stParamInfo AInfo;
            // AValue stays 0 whenever the parameter is missing or the read fails.
            AValue = 0;
            return FindParam(AID, out AFeature, out AParamID, out AInfo) && Device.GetParam(AFeature, AParamID, out AValue);
        }

        public bool HasFeatureID(_etFeature AFeatureID)
        {
            return Device.HasFeature(AFeatureID);
        }

        public bool HasMeltazoControlID(MeltazoControlID AID)
        {
            _etFeature AFeature;
            uint AParamID;
            _stParamInfo AInfo;
            return FindParam(AID, out AFeature, out AParamID, out AInfo);
        }

        // The parameter is there and, if it holds a value, the value lies in its range
        public bool ValidateParamInfo(MeltazoControlID AID)
        {
            _etFeature AFeature;
            uint AParamID;
            _stParamInfo AInfo;
            double dValue;
            if (!FindParam(AID, out AFeature, out AParamID, out AInfo)) return false;
            // A parameter that exists but cannot be read counts as valid; only a readable value is
            // range-checked.
            if (!Device.GetParam(AFeature, AParamID, out dValue)) return true;
            // An inverted range is also rejected: with min 10 and max 0, no value passes.
            return AInfo.min <= AInfo.max && dValue >= AInfo.min && dValue <= AInfo.max;
        }

        public bool GetParamRange(MeltazoControlID AID, out double AMin, out double AMax, out double ADefault)
        {
            _etFeature AFeature;
            uint AParamID;
            _stParamInfo AInfo;
            // False for a missing parameter or a type HasValue rejects. Min, max and default are
            // still copied from AInfo below, so they are meaningful only when the result is true.
            bool bFound = FindParam(AID, out AFeature, out AParamID, out AInfo) && HasValue(AInfo);
            AMin = AInfo.min;
            AMax = AInfo.max;
            ADefault = AInfo.defaultValue;
            return bFound;
        }

        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            double dValue;
            bool bResult = GetValue(AID, out dValue);
            // Any non-zero value counts as true; for example, 0.5 gives true.
            AValue = dValue != 0;
            return bResult;
        }

        public bool GetParamInt(MeltazoControlID AID, out uint AValue)
        {
            double dValue;
            bool bResult = GetValue(AID, out dValue);
            // The cast truncates toward zero; for example, 3.7 becomes 3.
            AValue = (uint)dValue;
            return bResult;
        }

        public bool GetParamFloat(MeltazoControlID AID, out float AValue)
        {
            double dValue;
            bool bResult = GetValue(AID, out dValue);
            AValue = (float)dValue;
            return bResult;
        }

        public bool GetParamDouble(MeltazoControlID AID, out double AValue)
        {
            return GetValue(AID, out AValue);
        }

        // As a profile file keeps it: true/false, whole numbers, invariant floats
        public bool GetParamAsString(MeltazoControlID AID, out string AValue)
        {
            _etFeature AFeature;
            uint AParamID;
            _stParamInfo AInfo;
            double dValue;
            AValue = "";
            if (!FindParam(AID, out AFeature, out AParamID, out AInfo) || !Device.GetParam(AFeature, AParamID, out dValue)) return false;
            // Bool gives "true" or "false". Float is narrowed to float and printed with the
            // invariant culture, so 0.5 gives "0.5" in any locale. Every other type becomes a
            // truncated whole number.
            if (AInfo.type == _etParamType.Bool) AValue = dValue != 0 ? "true" : "false";
            else if (AInfo.type == _etParamType.Float) AValue = ((float)dValue).ToString(CultureInfo.InvariantCulture);
            else AValue = ((uint)dValue).ToString();
            return true;
        }

        // As a hardware profile's detail shows it (see HWProfileObject.FormatEffectValue)
        public bool GetParamAsHWProfileString(MeltazoControlID AID, out string AValue)
        {
            double dValue;
            bool bResult = GetValue(AID, out dValue);
            // The double is narrowed to float before formatting, and the text is empty when the
            // read fails.
            AValue = bResult ? HWProfileObject.FormatEffectValue((float)dValue) : "";
            return bResult;
        }

        public bool GetActivePresetAsString(MeltazoControlID AID, out string AValue)
        {
            // The active preset is read exactly like any other value shown in a hardware profile's
            // detail.
            return GetParamAsHWProfileString(AID, out AValue);
        }

        // A value outside the parameter's range is refused, as is any change without device control permission
        public bool SetParamDouble(MeltazoControlID AID, double AValue)
        {
            _etFeature AFeature;
            uint AParamID;
            _stParamInfo AInfo;
            // Checks run in the order permission, lookup, inclusive range, write. With min 0 and
            // max 100, a value of 100 is written, but 100.5 is refused without reaching the
            // device.
            return DeviceControlPermitted && FindParam(AID, out AFeature, out AParamID, out AInfo) &&
                   AValue >= AInfo.min && AValue <= AInfo.max && Device.SetParam(AFeature, AParamID, AValue);
        }

        public bool SetParamBool(MeltazoControlID AID, bool AValue)
        {
            // True is written as 1 and false as 0, so the parameter's range must include both
            // values.
            return SetParamDouble(AID, AValue ? 1 : 0);
        }

        public bool SetParamInt(MeltazoControlID AID, uint AValue)
        {
            // The uint widens to double without loss, then takes the same range and permission
            // checks.
            return SetParamDouble(AID, AValue);
        }

        /// <summary>
        /// Writes each control's default where GetParamRange succeeds, then sets speaker
        /// enhancement index 0 for each speaker configuration. Both writes need control permission,
        /// and failed writes are skipped silently.
        /// </summary>
        public void RestoreDefault()
        {
            foreach (MeltazoControlID AID in MeltazoControl.GetControlIDs())
            {
                double AMin, AMax, ADefault;
                if (GetParamRange(AID, out AMin, out AMax, out ADefault)) SetParamDouble(AID, ADefault);
            }
            foreach (_stEnumSpeakerConfigData AConfig in Device.GetSpeakerConfigs())
                SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, AConfig.speakerMask);
        }

        #endregion

        #region Lists and speaker enhancement

        private bool FillList<T>(MeltazoControlID AID, List<T> AList, Func<IEnumerable<T>> AItems)
        {
            // The list is cleared and refilled only when the control exists on the device;
            // otherwise it is left as it was.
            if (!HasMeltazoControlID(AID)) return false;
            AList.Clear();
            AList.AddRange(AItems());
            return true;
        }

        public bool GetSpkConfigList(MeltazoControlID AID, List<_stEnumSpeakerConfigData> AList)
        {
            return FillList(AID, AList, () => Device.GetSpeakerConfigs());
        }

        public bool GetSpkEnhancementList(MeltazoControlID AID, List<_stEnumSpeakerEnhancementPreset> AList, uint ASpeakerConfig)
        {
            return FillList(AID, AList, () => Device.GetSpeakerEnhancementPresets(ASpeakerConfig));
        }

        public bool GetMultiplexInputsList(MeltazoControlID AID, List<_stEnumMultiplexInputItemsData> AList)
        {
            return FillList(AID, AList, () => Device.GetMultiplexInputs());
        }

        public bool GetPresetList(MeltazoControlID AID, List<stEnumPresetData> AList)
        {
            _etFeature AFeature;
            uint AParamID;
            // The mapping's result is not needed here: if it fails, FillList's HasMeltazoControlID
            // check fails too and the list is left alone.
            MeltazoControl.GetDeviceParam(AID, out AFeature, out AParamID);
            // Each device preset is copied into the program's preset record, with its type
            // converted by a plain enum cast.
            return FillList(AID, AList, () => Device.GetPresets(AFeature).Select(APreset =>
            {
                stEnumPresetData AData = new stEnumPresetData();
                AData.presetInfo.presetId = APreset.presetId;
                AData.presetInfo.presetType = (etPresetType)APreset.presetType;
                AData.presetInfo.presetName = APreset.presetName;
                return AData;
            }));
        }

        public bool GetParamSpkEnhancementPreset(MeltazoControlID AID, uint ASpeakerConfig, out uint AIndex)
        {
            // AIndex is 0 when the control is missing or the device read fails.
            AIndex = 0;
            return HasMeltazoControlID(AID) && Device.GetSpeakerEnhancement(ASpeakerConfig, out AIndex);
        }

        public bool SetParamSpkEnhancementPreset(MeltazoControlID AID, uint AIndex, uint ASpeakerConfig)
        {
            // The index comes before the speaker configuration here, the reverse of the device
            // call's order.
            return DeviceControlPermitted && HasMeltazoControlID(AID) && Device.SetSpeakerEnhancement(ASpeakerConfig, AIndex);
        }

        #endregion

        #region Hardware profiles

        public bool GetProfileInfo(MeltazoControlID AID, ref stProfileInfo AProfileInfo)
        {
            _stProfileInfo AInfo;
            // The caller sets ProfileIndex beforehand to select the profile. The other fields are
            // left unchanged when false is returned.
            if (!HasMeltazoControlID(AID) || !Device.GetProfile(AProfileInfo.ProfileIndex, out AInfo)) return false;
            AProfileInfo.ProfileMainID = AInfo.mainId;
            AProfileInfo.ProfileSubID = AInfo.subId;
            AProfileInfo.IsDefault = AInfo.isDefault;
            AProfileInfo.IsCustomizable = AInfo.isCustomizable;
            return true;
        }

        public bool GetProfileAvatarID(MeltazoControlID AID, ref stProfileAvatarID AAvatarID)
        {
            _stProfileInfo AInfo;
            // The caller sets index beforehand to select the profile; AvatarID is untouched on
            // failure.
            if (!HasMeltazoControlID(AID) || !Device.GetProfile(AAvatarID.index, out AInfo)) return false;
            AAvatarID.AvatarID = (int)AInfo.avatarId;
            return true;
        }

        public bool GetActiveProfile(MeltazoControlID AID, ref stActiveProfile AProfile)
        {
            uint AIndex;
            // The active profile is read as an ordinary integer parameter of the control.
            if (!GetParamInt(AID, out AIndex)) return false;
            AProfile.ProfileIndex = AIndex;
            return true;
        }

        public bool GetProfileEffectList(MeltazoControlID AID, uint AProfileIndex, List<stEffectsParamDetail> AList)
        {
            if (!HasMeltazoControlID(AID)) return false;
            // One detail is appended per effect without clearing the list, so repeated calls
            // accumulate. The group id becomes the effect id, and the effect id becomes the
            // parameter id.
            foreach (_stProfileEffect AEffect in Device.GetProfileEffects(AProfileIndex))
            {
                stEffectsParamDetail ADetail = new stEffectsParamDetail();
                ADetail.ProfileEffectID = AEffect.groupId;
                ADetail.ProfileEffectParamID = AEffect.effectId;
                ADetail.ParamValue = AEffect.value;
                AList.Add(ADetail);
            }
            return true;
        }

        #endregion
    }
}
