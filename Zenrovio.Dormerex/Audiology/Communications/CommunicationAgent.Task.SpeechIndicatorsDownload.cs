/*
 * Downloads a voice set of speech indicators to one side's aid while keeping the aid's voice
 * settings. The path depends on whether the instrument has FittingVoiceYoga. Without it, the main
 * thread snapshots the model and sets VoiceLanguage to 0 before the download, then restores the
 * snapshot afterwards and, on firmware other than Ha3, refreshes the voice indicators. With it,
 * the comm thread saves a state token of the voice parameters, clears them and writes, downloads,
 * then restores the token and writes again in a finally block. Main-thread writes happen only when
 * the agent is not multi-threaded.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    using System;
    using System.Reflection;
    using Zenrovio.Framework.Logging;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

    public partial class CommunicationAgent : ICommunicationAgent
    {
        [Obfuscation(Exclude = true)]
        public class TaskSpeechIndicatorsDownload : Task
        {
            //--------------------------------------------------------------------------

            public TaskSpeechIndicatorsDownload(AsyncCallback userCallback, Object stateObject, CommunicationAgent commAgent, Side side, int VoiceSetID)
                : base(userCallback, stateObject, commAgent, side)
            {
                // Passed unchanged to DownloadSpeechIndicators and not checked here.
                _VoiceSetID = VoiceSetID;
            }

            //--------------------------------------------------------------------------

            public override bool IsWriteTask { get { return false; } }

            //--------------------------------------------------------------------------

            public override bool AbortOnWriteFailure { get { return false; } }

            //--------------------------------------------------------------------------

            public override void PreProcessOnMainThread()
            {
                IAudiologyInstrument audiologyInstrument = this.CommunicationAgent._instruments[this.Side].AudiologyInstrument;
                // Must give the same answer as the matching check in PostProcessOnMainThread, the
                // only reader of the snapshot taken here.
                if (!audiologyInstrument.Has(AudiologyFeature.FittingVoiceYoga))
                {
                    // Snapshot of the whole model as bytes, which DeserializeIntoForUndo restores
                    // after the download.
                    _audInstrument = audiologyInstrument.SerializeForUndo();
                    // Changed after the snapshot, so restoring the snapshot brings back the
                    // original VoiceLanguage position.
                    audiologyInstrument.Adjustments["VoiceLanguage"].Position = 0;

                    // Only a single-threaded agent sends the change here, as GlobalParameters to
                    // volatile and non-volatile memory.
                    if(!CommunicationAgent.IsMultiThreaded)
                    {
                        WriteTransactionInstructions instructions = new WriteTransactionInstructions(this.Side, InstrumentContentTypes.GlobalParameters, InstrumentWriteOptions.VolatileAndNonVolatile);
                        IInstrumentWriteTransaction txn = this.CommunicationAgent.CaptureInstrumentWriteTransaction(instructions);
                        this.CommunicationAgent.WriteTransaction(txn);
                    }
                }

                base.PreProcessOnMainThread();
            }

            //--------------------------------------------------------------------------

            public override void ExecuteBodyOnCommThread()
            {
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrumentData = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrumentData.AudiologyInstrument;
                IAudiologyInstrumentHandle audiologyInstrumentHandle = instrumentData.HiaAudiologyInstrumentHandle;
                VoiceStateToken vst = null;
                if (audiologyInstrument.Has(AudiologyFeature.FittingVoiceYoga))
                {
                    // Captures the current voice parameter values, with child tokens; null means
                    // there is nothing to clear or restore.
                    vst = ((IVoiceParameterTokenizer)audiologyInstrument.Adjustments["VoiceLanguage"]).GetCurrentStateToken();
                    if (vst != null)
                    {
                        ((IVoiceParameterTokenizer)audiologyInstrument.Adjustments["VoiceLanguage"]).ClearVoiceState();
                        // The cleared state is written as GlobalParameters and IndicatorBlocks
                        // before the download.
                        InstrumentContentTypes iwoContentTypes = InstrumentContentTypes.GlobalParameters | InstrumentContentTypes.IndicatorBlocks;
                        WriteTransactionInstructions iwoInstructions = new WriteTransactionInstructions(this.Side,
                            iwoContentTypes,
                            InstrumentWriteOptions.VolatileAndNonVolatile);
                        IInstrumentWriteTransaction iwoTxn = this.CommunicationAgent.CaptureInstrumentWriteTransaction(iwoInstructions);
                        programmingService.WriteTransaction(audiologyInstrumentHandle, iwoTxn);
                    }
                }
                try
                {
                // Sits in a try block so the finally block restores the voice state even when the
                // download throws.
                programmingService.DownloadSpeechIndicators(this.Side, audiologyInstrumentHandle, audiologyInstrument, _VoiceSetID, false);
                }
                finally
                {
                // Restores only when a token was taken; the feature is checked again, so both
                // checks must agree.
                if (audiologyInstrument.Has(AudiologyFeature.FittingVoiceYoga) && vst != null)
                {
                    // Puts each saved parameter back into the model, then writes the same two
                    // content types to the aid.
                    RestoreStateFromToken((HIAInstrument)audiologyInstrument, vst);
                    InstrumentContentTypes writeContentTypes = InstrumentContentTypes.GlobalParameters | InstrumentContentTypes.IndicatorBlocks;
                    WriteTransactionInstructions writeInstructs = new WriteTransactionInstructions(this.Side,
                            writeContentTypes,
                            InstrumentWriteOptions.VolatileAndNonVolatile);
                    IInstrumentWriteTransaction writeTxn = this.CommunicationAgent.CaptureInstrumentWriteTransaction(writeInstructs);
                    programmingService.WriteTransaction(audiologyInstrumentHandle, writeTxn);
                }
                }
            }

            /// <summary>
            /// Works depth first: a token's own parameters are set before its children are visited.
            /// For example, a token with two parameters and one child holding one parameter gives
            /// three SetParamValue calls, the parent's two first.
            /// </summary>
            void RestoreStateFromToken(HIAInstrument hiaInstrument, VoiceStateToken voiceStateToken)
            {
                foreach(ParameterToken param in voiceStateToken.ParameterState)
                {
                    hiaInstrument.SetParamValue(param.Memory, param.Parameter, param.Channel, param.Value, false);
                }
                foreach(VoiceStateToken vst in voiceStateToken.ChildTokens)
                {
                    RestoreStateFromToken(hiaInstrument, vst);
                }
            }
            //--------------------------------------------------------------------------

            public override void PostProcessOnMainThread()
            {
                IAudiologyInstrument audiologyInstrument = this.CommunicationAgent._instruments[this.Side].AudiologyInstrument;

                if (!audiologyInstrument.Has(AudiologyFeature.FittingVoiceYoga))
                {
                    // Restores the snapshot, which undoes the VoiceLanguage change made in
                    // PreProcessOnMainThread.
                    audiologyInstrument.DeserializeIntoForUndo(_audInstrument);
                    // As before the download, the restored GlobalParameters are written only by a
                    // single-threaded agent.
                    if(!CommunicationAgent.IsMultiThreaded)
                    {
                    WriteTransactionInstructions instructions = new WriteTransactionInstructions(this.Side, InstrumentContentTypes.GlobalParameters, InstrumentWriteOptions.VolatileAndNonVolatile);
                    IInstrumentWriteTransaction txn = this.CommunicationAgent.CaptureInstrumentWriteTransaction(instructions);
                    this.CommunicationAgent.WriteTransaction(txn);
                    }
                    // Ha3 firmware skips the indicator refresh and the VoiceNotificationDirectory
                    // write.
                    if (audiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware != Zenrovio.Dormerex.Audiology.Definition.Firmware.Ha3)
                    {
                        // Recomputes the voice indicators on the restored model; a single-threaded
                        // agent then writes them as VoiceNotificationDirectory.
                        CommonAdjustmentFunctions.RefreshVoiceIndicatorsAfterGainChange((HIAInstrument)audiologyInstrument);
                        if (!CommunicationAgent.IsMultiThreaded)
                        {
                            WriteTransactionInstructions instructions = new WriteTransactionInstructions(this.Side,
                              InstrumentContentTypes.VoiceNotificationDirectory,
                              InstrumentWriteOptions.VolatileAndNonVolatile);
                            IInstrumentWriteTransaction txn = this.CommunicationAgent.CaptureInstrumentWriteTransaction(instructions);
                            this.CommunicationAgent.WriteTransaction(txn);
                        }
                    }
                }
            }

            //--------------------------------------------------------------------------

            public int VoiceSetID { get { return _VoiceSetID; } }

            //--------------------------------------------------------------------------
            #region Private Implementation
            private int _VoiceSetID;
            /// <summary>
            /// Set only when the instrument lacks FittingVoiceYoga, and read back only on that same
            /// path.
            /// </summary>
            private byte[] _audInstrument;

            #endregion
        } // Class TaskSpeechIndicatorsDownload
    } // Class CommunicationAgent
} // Namespace Zenrovio.Hia.Audiology.Communications
