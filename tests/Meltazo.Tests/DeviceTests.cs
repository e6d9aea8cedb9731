/*
 * Each test gets a MeltazoControl already bound to a fresh endpoint and allowed to control the
 * device, with every later MeltazoCallback event logged in Callbacks. The tests drive the
 * control's typed setters and getters, its range checks, endpoint removal, context switching,
 * RestoreDefault and the device-control permission. SoundCoreDevice.Open with the same class and
 * endpoint IDs reaches the control's device state from the device side. Tests use it to write
 * values past the control's checks, or to raise device events that come back as callbacks.
 */
using System;
using System.Collections.Generic;
using CTSoundCore;
using Xunit;

namespace Meltazo.Tests
{
    // MeltazoControl as the program joins it, on the stand-in sound-core device (one fresh endpoint per test)
    public class DeviceTests
    {
        private const string ClassID = "{3C5A6E1D-7B28-4F0A-9D14-2E6B8C0F5A71}";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own endpoint ID and no
        /// device state carries over between tests.
        /// </summary>
        private readonly string EndpointID = "{0.0.0.00000000}.{" + Guid.NewGuid() + "}";
        private readonly MeltazoControl Ctrl = new MeltazoControl();
        /// <summary>
        /// Holds the event mask, control ID, parameter and endpoint ID of each callback, so tests
        /// can compare a whole event with one tuple.
        /// </summary>
        private readonly List<Tuple<_etEventMask, MeltazoControlID, uint, string>> Callbacks = new List<Tuple<_etEventMask, MeltazoControlID, uint, string>>();

        public DeviceTests()
        {
            // Binding has to come before selecting the endpoint. Without the permission granted on
            // the next line, the setters in the tests are refused, as
            // ChangesNeedDeviceControlPermission shows.
            Assert.Equal(MalCtrlInitResult.Success, Ctrl.BindPlaybackEndpoint(ClassID, EndpointID));
            Assert.True(Ctrl.SelectPlaybackEndpoint(EndpointID));
            Assert.True(Ctrl.SetDeviceControlPermissionState(true));
            // The handler is added last, so events raised while binding and granting permission
            // are not logged. That lets the tests expect exactly one callback with Assert.Single.
            Ctrl.MeltazoCallback += (AMask, AID, AParam, AEndpointID) => Callbacks.Add(Tuple.Create(AMask, AID, AParam, AEndpointID));
        }

        [Fact]
        public void TypedValuesRoundTrip()
        {
            bool bValue;
            uint uValue;
            float fValue;
            double dValue;
            string sValue;

            Assert.True(Ctrl.SetParamBool(MeltazoControlID.THXSurroundEnable, false));
            Assert.True(Ctrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out bValue));
            Assert.False(bValue);
            // A value with the top bit set checks that the full unsigned range comes back
            // unchanged.
            Assert.True(Ctrl.SetParamInt(MeltazoControlID.SpkConfig, 0x80000000u));
            Assert.True(Ctrl.GetParamInt(MeltazoControlID.SpkConfig, out uValue));
            Assert.Equal(0x80000000u, uValue);
            Assert.True(Ctrl.SetParamFloat(MeltazoControlID.THXSurroundValue, 0.25f));
            Assert.True(Ctrl.GetParamFloat(MeltazoControlID.THXSurroundValue, out fValue));
            Assert.Equal(0.25f, fValue);
            Assert.True(Ctrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, 120));
            Assert.True(Ctrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dValue));
            Assert.Equal(120, dValue);
            Assert.True(Ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, 9));
            Assert.True(Ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out uValue));
            Assert.Equal(9u, uValue);
            // The preset value 1 is stored under the key 0x3003 and read back by giving that same
            // key.
            Assert.True(Ctrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 1, 0x3003u));
            Assert.True(Ctrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x3003u, out uValue));
            Assert.Equal(1u, uValue);

            // the text form a profile file keeps
            Assert.True(Ctrl.GetParamAsString(MeltazoControlID.THXSurroundEnable, out sValue));
            // A bool is written as lowercase "false", and the float 0.25 as "0.25".
            Assert.Equal("false", sValue);
            Assert.True(Ctrl.GetParamAsString(MeltazoControlID.THXSurroundValue, out sValue));
            Assert.Equal("0.25", sValue);
        }

        [Fact]
        public void OutOfRangeValueIsRefusedAndFailsValidation()
        {
            double dValue;
            Assert.True(Ctrl.ValidateParamInfo(MeltazoControlID.THXSurroundValue));
            // 1.5 is outside the range THXSurroundValue accepts, so the set is refused. The getter
            // below shows that the previous value 0.5 is kept.
            Assert.False(Ctrl.SetParamDouble(MeltazoControlID.THXSurroundValue, 1.5));
            Assert.False(Ctrl.SetParamInt(MeltazoControlID.CineDecDRCMode, 0));
            Assert.True(Ctrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out dValue));
            Assert.Equal(0.5, dValue);

            // This writes 1.5 straight into parameter 1 of ETF_THX_SurroundFX, skipping the
            // control's range check. ValidateParamInfo then reports the out-of-range value as
            // invalid.
            SoundCoreDevice.Open(ClassID, EndpointID).SetParam(_etFeature.ETF_THX_SurroundFX, 1, 1.5);
            Assert.False(Ctrl.ValidateParamInfo(MeltazoControlID.THXSurroundValue));
        }

        [Fact]
        public void FeaturesAndControlIDsFollowTheBoundEndpoint()
        {
            Assert.True(Ctrl.HasFeatureID(_etFeature.ETF_THX_SurroundFX));
            Assert.True(Ctrl.HasFeatureID(_etFeature.ETFEATUREUBM));
            Assert.True(Ctrl.HasMeltazoControlID(MeltazoControlID.EqualizerBand10));
            // The bound endpoint does not offer this control ID, so the query is false even while
            // bound.
            Assert.False(Ctrl.HasMeltazoControlID(MeltazoControlID.Xena2ControlBatteryLevel));

            // Once the endpoint is removed, feature and control-ID queries answer false and the
            // current endpoint ID is the empty string.
            Ctrl.RemovePlaybackEndpoint(EndpointID);
            Assert.False(Ctrl.HasFeatureID(_etFeature.ETF_THX_SurroundFX));
            Assert.False(Ctrl.HasMeltazoControlID(MeltazoControlID.EqualizerBand10));
            Assert.Equal("", Ctrl.GetCurrentPlaybackEndpointID());
        }

        [Fact]
        public void ContextChangeIsTakenWhenRefreshed()
        {
            Assert.Equal(_etContext.CONTEXT_THX, Ctrl.GetCurrentModeID());
            // With false the switch is only pending: the mode stays CONTEXT_THX, but one
            // malEventModeChange callback is raised at once.
            Assert.True(Ctrl.ChangeContext(_etContext.CONTEXT_DVD, false));
            Assert.Equal(_etContext.CONTEXT_THX, Ctrl.GetCurrentModeID());
            Assert.Equal(_etEventMask.malEventModeChange, Assert.Single(Callbacks).Item1);

            // RefreshContext takes the pending context and returns true. A second call finds
            // nothing pending and returns false.
            Assert.True(Ctrl.RefreshContext());
            Assert.Equal(_etContext.CONTEXT_DVD, Ctrl.GetCurrentModeID());
            Assert.False(Ctrl.RefreshContext());
        }

        [Fact]
        public void DeviceSideChangeArrivesAsMeltazoCallback()
        {
            // A device write to parameter 2 of ETF_THX_Bass comes back as a
            // malEventLiveFlagsFloatChange for THXBassFreqValue, with parameter 0 and this
            // endpoint's ID.
            SoundCoreDevice.Open(ClassID, EndpointID).SetParam(_etFeature.ETF_THX_Bass, 2, 100);
            Assert.Equal(Tuple.Create(_etEventMask.malEventLiveFlagsFloatChange, MeltazoControlID.THXBassFreqValue, 0u, EndpointID), Assert.Single(Callbacks));
        }

        [Fact]
        public void RestoreDefaultResetsValuesPresetsAndEnhancements()
        {
            bool bValue;
            double dValue;
            uint uValue;
            Ctrl.SetParamBool(MeltazoControlID.THXMasterOnOff, false);
            Ctrl.SetParamDouble(MeltazoControlID.THXSurroundValue, 0.9);
            Ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, 9);
            Ctrl.SetParamDouble(MeltazoControlID.EqualizerBand3, 6);
            Ctrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 1, 0x80000000u);

            // Afterwards the master switch is on, surround is 0.5, the equalizer preset is 1, band
            // 3 is 0, and the enhancement preset under key 0x80000000 is 0.
            Ctrl.RestoreDefault();
            Assert.True(Ctrl.GetParamBool(MeltazoControlID.THXMasterOnOff, out bValue) && bValue);
            Assert.True(Ctrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out dValue));
            Assert.Equal(0.5, dValue);
            Assert.True(Ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out uValue));
            Assert.Equal(1u, uValue);
            Assert.True(Ctrl.GetParamDouble(MeltazoControlID.EqualizerBand3, out dValue));
            Assert.Equal(0, dValue);
            Assert.True(Ctrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x80000000u, out uValue));
            Assert.Equal(0u, uValue);
        }

        [Fact]
        public void ChangesNeedDeviceControlPermission()
        {
            // A second control on the same endpoint also gets the permission. Ctrl learns of this
            // through a single DeviceControlPermissionState callback.
            MeltazoControl AOtherProgram = new MeltazoControl();
            AOtherProgram.BindPlaybackEndpoint(ClassID, EndpointID);
            AOtherProgram.SelectPlaybackEndpoint(EndpointID);
            Assert.True(AOtherProgram.SetDeviceControlPermissionState(true));
            Assert.Equal(MeltazoControlID.DeviceControlPermissionState, Assert.Single(Callbacks).Item2);

            // After revoking, Ctrl reports no permission, and both parameter writes and immediate
            // context changes are refused.
            Ctrl.RevokeDeviceControlPermissionState();
            Assert.False(Ctrl.GetDeviceControlPermitted());
            Assert.False(Ctrl.SetParamBool(MeltazoControlID.THXMasterOnOff, false));
            Assert.False(Ctrl.ChangeContext(_etContext.CONTEXT_DVD, true));
        }
    }
}
