/*
 * The tests check the endpoint layer of one audio adapter: the Windows default playback volume and
 * mute, and endpoint listing and naming. They also cover each application's last selected
 * endpoints and starting and stopping an encoder through EncoderManager. GetEndpoints lists the
 * adapter's active endpoints and fails the test if listing fails. SpeakersID takes the first
 * speakers render endpoint from that list. Each test has its own CTAudioLibrary and
 * EncoderManager, and Dispose shuts down the one and unregisters the other's callback after the
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Meltazo.Tests
{
    // The endpoint layer as the program joins it, over the CTAudEndpoint stand-in: one Creative adapter that the tests share
    public class EndpointTests : IDisposable
    {
        private const string AdapterName = "Sound Blaster Meltazo";
        private const MeltazoLegacy.CTAUDENDPOINTRESULT Success = MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        private readonly CTAudioLibrary AudioLib = new CTAudioLibrary();
        private readonly EncoderManager EncoderMgr = new EncoderManager();

        /// <summary>
        /// xUnit calls Dispose after each test. It stops the library's volume callbacks and the
        /// encoder-change callback from outliving the test.
        /// </summary>
        public void Dispose()
        {
            AudioLib.ShutDown();
            EncoderMgr.UnregisterEncoderChangeCallback();
        }

        /// <summary>
        /// The filters ask for active endpoints from every manufacturer, with the CADI support
        /// check turned off. The list may come back empty.
        /// </summary>
        private static List<MeltazoLegacy.CTAUDENDPOINT> GetEndpoints(MeltazoLegacy.CTAUDENDPOINTDATAFLOW ADataFlow, MeltazoLegacy.CTAUDENDPOINTTYPE AType)
        {
            List<MeltazoLegacy.CTAUDENDPOINT> AList = new List<MeltazoLegacy.CTAUDENDPOINT>();
            Assert.True(MalLgcyLib.GetEndpointList(AdapterName, ADataFlow, AType, MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active,
                MeltazoLegacy.CTAUDMANUFACTURER.CTAUDMANUFACTURER_All, MeltazoLegacy.CTAUDMISC.CTAUDMISC_DoNotNeedToCheckForCADISupportedDevices, AList));
            return AList;
        }

        /// <summary>
        /// This queries the endpoint list again on every read. Indexing [0] throws if the adapter
        /// has no speakers endpoint.
        /// </summary>
        private static string SpeakersID
        {
            get { return GetEndpoints(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Speakers)[0].lpwszID; }
        }

        // MainWindow.Window_Loaded: the Windows default playback endpoint's volume and mute, and its changes by other programs
        [Fact]
        public void StartUpFollowsTheWindowsDefaultPlaybackVolume()
        {
            List<Tuple<double, bool>> AChanges = new List<Tuple<double, bool>>();
            // The callback reports volume on a 0–100 scale. Rounding absorbs the float error, so
            // that 0.75f below compares equal to 75.0.
            Assert.True(AudioLib.RegisterPlaybackMasterVolumeCallback((AVolume, AMute) => AChanges.Add(Tuple.Create(Math.Round(AVolume), AMute))));

            AudioLib.SetWindowsPlaybackVolume(40);
            AudioLib.SetWindowsPlaybackMute(true);
            // This compares to three decimal places, because the volume round-trips through a
            // float.
            Assert.Equal(40, AudioLib.GetWindowsPlaybackVolume(), 3);
            Assert.True(AudioLib.GetWindowsPlaybackMute());

            // A new event-context GUID makes this look like a change by another program. It still
            // reaches the callback, as the third entry (75, true). The first two entries come from
            // the two set calls above, in order.
            Guid AOtherProgram = Guid.NewGuid();
            Assert.Equal(Success, MeltazoLegacy.CSCTSetMasterVolume(SpeakersID, true, 0.75f, ref AOtherProgram));
            Assert.Equal(new[] { Tuple.Create(40.0, false), Tuple.Create(40.0, true), Tuple.Create(75.0, true) }, AChanges);
        }

        // MainWindow.InitializeDevice: the application's last selected endpoints, chosen in the selection on the first start
        [Fact]
        public void LastSelectedEndpointsOfTheAdapter()
        {
            // Render endpoints of every type come back as Speakers, then SPDIF-Out. Microphone and
            // line-level capture endpoints come back as Microphone, then Line-In.
            List<MeltazoLegacy.CTAUDENDPOINT> APlayback = GetEndpoints(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_MASK_All);
            List<MeltazoLegacy.CTAUDENDPOINT> ARecording = GetEndpoints(MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture,
                MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Microphone | MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_LineLevel);
            Assert.Equal(new[] { "Speakers", "SPDIF-Out" }, APlayback.Select(e => MalLgcyLib.GetEndpointName(e.lpwszID)));
            Assert.Equal(new[] { "Microphone", "Line-In" }, ARecording.Select(e => MalLgcyLib.GetEndpointName(e.lpwszID)));
            // The full name is the endpoint name followed by the adapter name in parentheses.
            Assert.Equal("Speakers (Sound Blaster Meltazo)", MalLgcyLib.GetEndpointFullName(APlayback[0].lpwszID));
            Assert.NotEqual("", MalLgcyLib.GetMeltazoCLSID(APlayback[0].lpwszID));

            // A unique application ID starts with no saved selection, so the first
            // GetLastEndpointID is false. ShowEndpointSelection returns 1 and saves the first
            // playback endpoint, the first recording endpoint and the adapter name.
            string AAppID = "Meltazo " + Guid.NewGuid(), APlaybackID = "", ARecordingID = "", AAdapter = "";
            Assert.False(MalLgcyLib.GetLastEndpointID(AAppID, ref APlaybackID, ref ARecordingID, ref AAdapter));
            Assert.Equal(1, MalLgcyLib.ShowEndpointSelection(AAppID, "", ""));
            Assert.True(MalLgcyLib.GetLastEndpointID(AAppID, ref APlaybackID, ref ARecordingID, ref AAdapter));
            Assert.Equal(new[] { APlayback[0].lpwszID, ARecording[0].lpwszID, AdapterName }, new[] { APlaybackID, ARecordingID, AAdapter });

            // Choosing Line-In as the capture endpoint for this application ID replaces the saved
            // recording endpoint.
            Assert.Equal(Success, MeltazoLegacy.CSCTSetAudioEndpoint(ARecording[1].lpwszID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, AAppID));
            Assert.True(MalLgcyLib.GetLastEndpointID(AAppID, ref APlaybackID, ref ARecordingID, ref AAdapter));
            Assert.Equal(ARecording[1].lpwszID, ARecordingID);
        }

        // The encoder of the cinematic page on the playback endpoint's device, for the Meltazo product
        private MeltazoControl InitializeEncoder()
        {
            // Reflection sets the private static ProductInfo.MalProductID, so code that depends on
            // the product takes the Meltazo path. The static value stays set for later tests in
            // the same process.
            typeof(ProductInfo).GetField("MalProductID", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, MeltazoProductID.Meltazo);
            MeltazoControl ACtrl = new MeltazoControl();
            // The class ID passed to BindPlaybackEndpoint is the one GetMeltazoCLSID reports for
            // the speakers endpoint.
            Assert.Equal(MalCtrlInitResult.Success, ACtrl.BindPlaybackEndpoint(MalLgcyLib.GetMeltazoCLSID(SpeakersID), SpeakersID));
            Assert.True(ACtrl.SelectPlaybackEndpoint(SpeakersID));
            Assert.True(ACtrl.SetDeviceControlPermissionState(true));
            // no hardware ID: the speaker configuration to restore is kept under the registry key of App, which Mono cannot load
            EncoderMgr.InitializeEncoder(AdapterName, "");
            return ACtrl;
        }

        [Fact]
        public void DolbyDigitalLiveEncoderStartsAndStops()
        {
            MeltazoControl ACtrl = InitializeEncoder();
            int AChanges = 0;
            // EncoderStatusChanged fires once when the encoder starts and once when it stops, so
            // the count goes 1, then 2.
            EncoderMgr.EncoderStatusChanged += () => AChanges++;
            Assert.True(EncoderManager.DolbyDigitalLiveSupported());
            Assert.Equal(EncoderManager.EncoderState.NoEncoder, EncoderMgr.GetCurrentEncoderState());

            Assert.Equal(Success, EncoderMgr.StartDolbyDigitalLiveEncoder(ACtrl));
            Assert.Equal(1, AChanges);
            Assert.Equal(EncoderManager.EncoderState.Encoder_DolbyDigitalLive, EncoderMgr.GetCurrentEncoderState());
            string ASpdifOutID = "", AWhatUHearID = "";
            Assert.True(MalLgcyLib.GetEncoderEndpointID(AdapterName, ref ASpdifOutID, ref AWhatUHearID));
            // AChannelMask starts at 1 so that the 0 expected below proves the call wrote it.
            uint ASamplesPerSec = 0, AChannelMask = 1;
            ushort ABitsPerSample = 0, AChannels = 0;
            Assert.Equal(Success, MeltazoLegacy.CSCTGetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(AWhatUHearID, ref ASamplesPerSec, ref ABitsPerSample, ref AChannels, ref AChannelMask));
            // While Dolby Digital Live runs, the What U Hear input reports 48000 Hz, 24 bits, 6
            // channels and channel mask 0. The speaker configuration below also changes.
            Assert.Equal(new uint[] { 48000, 24, 6, 0 }, new uint[] { ASamplesPerSec, ABitsPerSample, AChannels, AChannelMask });
            uint ASpkConfig;
            Assert.True(ACtrl.GetParamInt(MeltazoControlID.SpkConfig, out ASpkConfig));
            Assert.Equal(0x3F03Fu, ASpkConfig);

            EncoderMgr.StopEncoder(ACtrl);
            Assert.Equal(2, AChanges);
            Assert.Equal(EncoderManager.EncoderState.NoEncoder, EncoderMgr.GetCurrentEncoderState());
            string AEncoding;
            // After stopping, the monitor status call succeeds and reports an empty encoding
            // string.
            Assert.True(MalLgcyLib.GetGlobalMonitorAudioInputEndpointStatus(AWhatUHearID, ASpdifOutID, out AEncoding));
            Assert.Equal("", AEncoding);
        }

        [Fact]
        public void EncoderTheEndpointDoesNotOfferIsRefused()
        {
            MeltazoControl ACtrl = InitializeEncoder();
            // The PCM subtype GUID names a format that the endpoint does not offer as an encoder.
            // The start is refused with FormatNotSupported and the state stays NoEncoder.
            const string PCM = "00000001-0000-0010-8000-00aa00389b71";
            Assert.Equal(MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_FormatNotSupported, EncoderMgr.StartEncoder(ACtrl, PCM));
            Assert.Equal(EncoderManager.EncoderState.NoEncoder, EncoderMgr.GetCurrentEncoderState());
        }
    }
}
