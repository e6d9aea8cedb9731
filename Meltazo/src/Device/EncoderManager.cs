/*
 * Finds which hardware encodings an audio adapter can produce, starts and stops them, and reports
 * changes in which encoder is active. InitializeEncoder must run first: it looks up the adapter's
 * two endpoint IDs, sets the shared support flags and registers a native change callback.
 * StartEncoder then moves the speaker configuration to a fixed value and saves the old one in the
 * current user's registry under the hardware ID. StopEncoder reads it back to restore it. The
 * native callback re-reads the active encoding and raises EncoderStatusChanged when the state
 * differs from the cached one.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Meltazo
{
  public class EncoderManager
    {
        /// <summary>
        /// These flags are static, so every EncoderManager instance shares them. InitializeEncoder
        /// resets and refills them, and the start, stop and state methods read them.
        /// </summary>
        private static Boolean bDolbyDigitalLiveSupported = false;
        private static Boolean bDTSConnectSupported = false;

        /// <summary>
        /// This is the speaker configuration set while an encoder runs. Comparing against it tells
        /// whether the current configuration came from this class.
        /// </summary>
        private const uint SpeakerConfigDefaultForEncoder = 258111;

        public static Boolean DolbyDigitalLiveSupported()
        {
            return bDolbyDigitalLiveSupported;
        }

        public static Boolean DTSConnectSupported()
        {
            return bDTSConnectSupported;
        }

        /// <summary>
        /// Filled by GetEncoderEndpointID. WhatUHearEndpointID is used as the input endpoint and
        /// SpdifOutEndpointID as the destination in every start and stop call.
        /// </summary>
        private String AdapterName = "";
        private String SpdifOutEndpointID = "";
        private String WhatUHearEndpointID = "";
        private String CurrentHardwareID;

        public enum EncoderState {
                                    NoEncoder = 0,
                                    Encoder_DolbyDigitalLive = 1,
                                    Encoder_DTSInteractive = 2,
                                    NoSupported = 3
        };
        /// <summary>
        /// The cached encoder state. In this class it changes only in InitializeEncoder and
        /// CallEncoderStatusChanged, so StartEncoder and StopEncoder leave it stale until the
        /// native callback fires.
        /// </summary>
        private EncoderState CurrentEncoderState = EncoderState.NoEncoder;

        //Encoder Change Callback
        private IntPtr EncoderChangeCallbackHandle = IntPtr.Zero;
        /// <summary>
        /// The delegate handed to native registration is kept in a field so that it stays
        /// referenced while native code may still call it.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC EncoderChangeCallbackProc;

        public event EncoderStatusChangedEventHandle EncoderStatusChanged;


        //--------------------------------------------------------------------------
        public EncoderManager()
        {
            EncoderChangeCallbackProc = OnEncoderChangeCallback;
        }

        /// <summary>
        /// Does nothing when called again with the same adapter name. Because AdapterName starts
        /// empty, a first call with an empty name does nothing either.
        /// </summary>
        public void InitializeEncoder(String AAdapterName, String AHardwareID)
        {
           // When the product lacks encoder support, the flags keep their previous values.
           if (!ProductInfo.SupportEncoder())
                return;

            // we need create once
            if (AAdapterName != AdapterName)
            {
                AdapterName = AAdapterName;
                CurrentHardwareID = AHardwareID;
                
                // The flags are cleared before the lookup, so a failed endpoint lookup leaves both
                // false. The callback is then unregistered and the state becomes NoSupported.
                bDolbyDigitalLiveSupported = false;
                bDTSConnectSupported = false;
                if (MalLgcyLib.GetEncoderEndpointID(AdapterName, ref SpdifOutEndpointID, ref  WhatUHearEndpointID))
                {
                    CheckEncoderSupported(WhatUHearEndpointID, ref bDolbyDigitalLiveSupported, ref bDTSConnectSupported);
                }

                // Registering twice is harmless, because RegisterEncoderChangeCallback returns
                // early once a handle exists.
                if (bDolbyDigitalLiveSupported || bDTSConnectSupported)
                    RegisterEncoderChangeCallback(EncoderChangeCallbackProc);
                else
                    UnregisterEncoderChangeCallback();

                //get current encoder state
                CurrentEncoderState = GetEncoderState();

                Util.PrintDebug(AdapterName + " Encoder Supported: DDL/" + bDolbyDigitalLiveSupported + " DTS/" + bDTSConnectSupported);          
            }
        }

        /// <summary>
        /// Clears both out flags and then compares the string form of each reported encoder GUID
        /// against the two known encodings. An entry that throws is skipped. Returns true when at
        /// least one encoding was found.
        /// </summary>
        public bool CheckEncoderSupported(String AAudEndpointID, ref Boolean ADDLSupported, ref Boolean ADTSSupported)
        {
            MeltazoLegacy.CTAUDENCODERCOLLECTION aAudEncoderCols = new MeltazoLegacy.CTAUDENCODERCOLLECTION();

            ADDLSupported = false;
            ADTSSupported = false;


            // A failed query or a zero count leaves both flags false.
            if (MeltazoLegacy.CSCTGetAvailableAudioEncodersByEndpoint(AAudEndpointID, ref aAudEncoderCols) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                if (aAudEncoderCols.dwCount > 0)
                {
                    for (int index = 0; index < (int)aAudEncoderCols.dwCount; index++)
                        try
                        {
                            String StrGUID = aAudEncoderCols.guidCTAudEncoderArray[index].ToString();
                            if (StrGUID == MeltazoLegacy.CTAUDENCODING_DolbyDigitalLive) ADDLSupported = true;
                            else if (StrGUID == MeltazoLegacy.CTAUDENCODING_DTSInteractive) ADTSSupported = true;
                        }
                        catch { }
                }

            return ADDLSupported | ADTSSupported;
        }

        public String GetDestEndpointName()
        {
            return MalLgcyLib.GetEndpointFullName(SpdifOutEndpointID);
        }

        /// <summary>
        /// Returns OperationFailed without touching any device when Dolby Digital Live was not
        /// found during initialization.
        /// </summary>
        public MeltazoLegacy.CTAUDENDPOINTRESULT StartDolbyDigitalLiveEncoder(MeltazoControl AMalCtrl)
        {
            if (bDolbyDigitalLiveSupported)
                return StartEncoder(AMalCtrl, MeltazoLegacy.CTAUDENCODING_DolbyDigitalLive);
            else
                return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_OperationFailed;
        }

        /// <summary>
        /// Same pattern as the Dolby start, gated on the DTS flag.
        /// </summary>
        public MeltazoLegacy.CTAUDENDPOINTRESULT StartDTSInteractiveEncoder(MeltazoControl AMalCtrl)
        {
            if (bDTSConnectSupported)
                return StartEncoder(AMalCtrl, MeltazoLegacy.CTAUDENCODING_DTSInteractive);
            else
                return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_OperationFailed;
        }

        /// <summary>
        /// Asks native code which encoding is being monitored between the two endpoints. A failed
        /// query or an unrecognised GUID both map to NoEncoder.
        /// </summary>
        private EncoderState GetEncoderState()
        {
            if ((!bDolbyDigitalLiveSupported) && (!bDTSConnectSupported))
                return EncoderState.NoSupported;
            else
            {
                String AStrGUID;

                if (MalLgcyLib.GetGlobalMonitorAudioInputEndpointStatus(WhatUHearEndpointID, SpdifOutEndpointID, out AStrGUID))
                {
                    if (AStrGUID == MeltazoLegacy.CTAUDENCODING_DolbyDigitalLive)
                        return EncoderState.Encoder_DolbyDigitalLive;
                    else if (AStrGUID == MeltazoLegacy.CTAUDENCODING_DTSInteractive)
                        return EncoderState.Encoder_DTSInteractive;
                    else
                        return EncoderState.NoEncoder;
                }
                else
                    return EncoderState.NoEncoder;
            }
        }

        public EncoderState GetCurrentEncoderState()
        {
            return CurrentEncoderState;
        }

        /// <summary>
        /// If an encoder is already running, it is stopped first and the speaker configuration is
        /// left as is, since an earlier start already set and saved it. Otherwise the current
        /// configuration is saved and switched. Then the input endpoint is enabled, its format set,
        /// and the encoder started only if the format step succeeded. Returns the first failing
        /// result, or the start result.
        /// </summary>
        public MeltazoLegacy.CTAUDENDPOINTRESULT StartEncoder(MeltazoControl AMalCtrl, String AEncoderFormat)
        {
            //stop encoder if the encoder has started already [ConnectMaster Bug----Support Encoders Change int Meltazo]
            if (CurrentEncoderState == EncoderState.Encoder_DolbyDigitalLive
                || CurrentEncoderState == EncoderState.Encoder_DTSInteractive)
                MalLgcyLib.StopGlobalMonitorAudioInputEndpoint(WhatUHearEndpointID, SpdifOutEndpointID);
            else
                SetSpkConfigForEncoder(AMalCtrl);

            //force enable the spdif endpoint
            MalLgcyLib.ForceEnableEndpointID(WhatUHearEndpointID);

           //set spdifinapp's audio format
            MeltazoLegacy.CTAUDENDPOINTRESULT AResult;
            // A failure here skips the start, and that failure is what the method returns.
            AResult = SetWindowsAudioEngineDeviceFormatForEncoding(WhatUHearEndpointID);

            //start encoder
            if (AResult == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                AResult = MalLgcyLib.StartGlobalMonitorAudioInputEndpoint(WhatUHearEndpointID, SpdifOutEndpointID, AEncoderFormat);

            return AResult;
        }

        /// <summary>
        /// Does nothing when neither encoding is supported. Otherwise it stops monitoring and then
        /// restores the speaker configuration saved by SetSpkConfigForEncoder.
        /// </summary>
        public void StopEncoder(MeltazoControl AMalCtrl)
        {
            if ((!bDolbyDigitalLiveSupported) && (!bDTSConnectSupported))
                return;

            MalLgcyLib.StopGlobalMonitorAudioInputEndpoint(WhatUHearEndpointID, SpdifOutEndpointID);

            ResetSpkConfig(AMalCtrl);
        }
    
        //------------------------------------------------------------------------------------------
        //encoder changed event
        private bool RegisterEncoderChangeCallback(MeltazoLegacy.PFNCTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC AEncoderChangeCallbackProc)
        {
            // A non-zero handle means a registration is already active, so the method reports
            // success without registering again.
            if (EncoderChangeCallbackHandle == IntPtr.Zero)
                return MeltazoLegacy.CSCTRegisterAudioEndpointMonitoringChangeCallback(null,
                                                                                null, 
                                                                                AEncoderChangeCallbackProc,
                                                                                0,
                                                                                ref EncoderChangeCallbackHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            else
                return true;
        }

        public void UnregisterEncoderChangeCallback()
        {
            // Clearing the handle lets a later RegisterEncoderChangeCallback register again.
            if (EncoderChangeCallbackHandle != IntPtr.Zero)
            {
                MeltazoLegacy.CSCTUnregisterAudioEndpointMonitoringChangeCallback(EncoderChangeCallbackHandle);
                EncoderChangeCallbackHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Native code calls this with a pointer to a change-data structure, which is copied into a
        /// managed struct. Only changes whose fOutput flag is false trigger a re-check. The
        /// callback always reports Success.
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnEncoderChangeCallback(IntPtr pCTRegisterAudioEndpointMonitoringChangeProcData, int lparamUserData)
        {
            MeltazoLegacy.CTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC_DATA ACTRegisterAudioEndpointMonitoringChangeProcData = (MeltazoLegacy.CTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterAudioEndpointMonitoringChangeProcData, typeof(MeltazoLegacy.CTREGISTERAUDIOENDPOINTMONITORINGCHANGEPROC_DATA));
                                              
            if (!ACTRegisterAudioEndpointMonitoringChangeProcData.fOutput)
                CallEncoderStatusChanged();

            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// The event fires only when the newly queried state differs from the cached one, so
        /// repeated notifications with no real change raise nothing.
        /// </summary>
        private void CallEncoderStatusChanged()
        {
            EncoderState APreviousState = CurrentEncoderState;

            //update current encoder status
            CurrentEncoderState = GetEncoderState();

            //  really changed?
            if (CurrentEncoderState != APreviousState)
                    if (EncoderStatusChanged != null)
                        EncoderStatusChanged();
        }

        //encoder sepaker config
        //--------------------------------------------------------------------------------------------------
        private void SetSpkConfigForEncoder(MeltazoControl AMalCtrl)
        {
            // The restore flag becomes true only when the configuration could be read, differed
            // from the encoder value, and the write succeeded. When it was already the encoder
            // value, the flag is saved as false, so StopEncoder leaves it alone. When the read
            // fails, false and 0 are saved.
            Boolean ASetSpkConfig = false;
            uint ACurrSpkConfig = 0;
            uint ASpkConfig;

            if (AMalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out ASpkConfig))
            {
                ACurrSpkConfig = ASpkConfig;

                if (ACurrSpkConfig != SpeakerConfigDefaultForEncoder)
                {
                    ASetSpkConfig = AMalCtrl.SetParamInt(MeltazoControlID.SpkConfig, SpeakerConfigDefaultForEncoder);
                }
            }

            //save last speaker config
            SetRestoreSpkConfig(ASetSpkConfig, ACurrSpkConfig);
        }

        /// <summary>
        /// Restores the configuration saved by SetSpkConfigForEncoder, using the registry values
        /// under the current hardware ID.
        /// </summary>
        private void ResetSpkConfig(MeltazoControl AMalCtrl)
        {
            //1.Restore speaker config
            Boolean ARestoreSpkConfig = false;
            uint ALastSpkConfig = 0;

            // Returns false when the hardware ID is empty, so nothing is restored or cleared.
            if (GetRestoreSpkConfig(ref ARestoreSpkConfig, ref ALastSpkConfig))
            {
                if (ARestoreSpkConfig)
                {
                    uint ACurSpkConfig;

                    if (AMalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out ACurSpkConfig))
                     {
                        // The old value is written back only if the configuration still equals the
                        // encoder value. A configuration changed in the meantime is kept.
                        if (ACurSpkConfig == SpeakerConfigDefaultForEncoder)
                            { 
                                    AMalCtrl.SetParamInt(MeltazoControlID.SpkConfig, ALastSpkConfig);
                            }
                    }
                    // The saved state is cleared after any restore attempt, even when the read or
                    // write failed, so a later stop will not restore again.
                    SetRestoreSpkConfig(false, 0);
                }
            }
        }

        //---------------------------------------------------------------------------------------------
        //save spk config 
        //-----------------------------------------------------------------------
        private String GetRegistrySpkConfigKey()
        {
            // Each hardware ID gets its own key, so saved configurations of different devices do
            // not mix.
            return "Settings\\" + CurrentHardwareID;
        }

        public void ClearRestoreSpkConfig()
        {
            SetRestoreSpkConfig(false, 0);
        }

        /// <summary>
        /// Stores the flag as "1" or "0" and the configuration as a decimal string. Nothing is
        /// stored when the hardware ID is empty.
        /// </summary>
        private void SetRestoreSpkConfig(Boolean ASetSpkConfig, uint ACurrentSpkConfig)
        {
            if (CurrentHardwareID != "")
            {
                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistrySpkConfigKey(),
                                                        "RestoreSpeakerConfig",
                                                        ASetSpkConfig? "1":"0");

                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistrySpkConfigKey(),
                                                       "LastSpeakerConfig",
                                                       ACurrentSpkConfig.ToString());
            }
        }

        /// <summary>
        /// Missing values default to "0", and an unparsable configuration becomes 0. The method
        /// returns true whenever the hardware ID is non-empty, even if nothing was ever saved, in
        /// which case the flag reads false.
        /// </summary>
        private Boolean GetRestoreSpkConfig(ref Boolean ASetSpkConfig, ref uint ALastSpkConfig)
        {
            if (CurrentHardwareID != "")
            {
                String StrTemp = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistrySpkConfigKey(), 
                                                                        "RestoreSpeakerConfig" ,
                                                                        "0");

                ASetSpkConfig = StrTemp == "1";

                StrTemp = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistrySpkConfigKey(),
                                                                "LastSpeakerConfig",
                                                                "0");
                try
                {
                    ALastSpkConfig = Convert.ToUInt32(StrTemp);
                }
                catch
                {
                    ALastSpkConfig = 0;
                }

                return true;
            }
            else
                return false;
        }

        //--------------------------------------------------------------------------------------------
        //----set the device endpoint format---from statetwo
        private MeltazoLegacy.CTAUDENDPOINTRESULT SetWindowsAudioEngineDeviceFormatForEncoding(String AEndpointID)
        {
            // Zeroed locals receive the format that the native query reports.
            uint ASamplesPerSecond = 0;
            ushort ABitsPerSample = 0;
            ushort ANumChannels = 0;
            uint AChannelMask = 0;

            MeltazoLegacy.CTAUDENDPOINTRESULT AAudDeviceFormatResult;
            AAudDeviceFormatResult = MeltazoLegacy.CSCTGetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(AEndpointID,
                                                                                                             ref ASamplesPerSecond,
                                                                                                             ref ABitsPerSample,
                                                                                                             ref ANumChannels,
                                                                                                             ref AChannelMask);
            if (AAudDeviceFormatResult == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                // The target format is 48000 samples per second, 24 bits, 6 channels and mask 0. A
                // set is issued only if the current format differs. When the 24-bit set fails, it
                // retries with 16 bits and returns that result. A matching format returns the
                // Success from the read.
                if ((ASamplesPerSecond != 48000) || (ABitsPerSample != 24) || (ANumChannels != 6) || (AChannelMask != 0))
                {
                    AAudDeviceFormatResult = MeltazoLegacy.CSCTSetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(AEndpointID, 48000, 24, 6, 0);

                    if (AAudDeviceFormatResult != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    {
                        AAudDeviceFormatResult = MeltazoLegacy.CSCTSetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(AEndpointID, 48000, 16, 6, 0);
                    }
                }
            }
            else
            {
                // The failed read's result is returned, so StartEncoder does not start the
                // encoder.
                Util.PrintDebug("Encoder Error: Failed to set the required format");
            }

            return AAudDeviceFormatResult;
        }
    }
}
