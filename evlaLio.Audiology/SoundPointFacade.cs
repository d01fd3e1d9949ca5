/*
 * Runs a sound point session for one or both instruments of a fitting. It records which memories
 * allow sound point, then prepares a per-side feature whose interpolator is built from matrices
 * cached under the memory footprint. It forwards interpolation positions and writes to the
 * fitting, and ends by committing results or restoring the saved custom memory. The per-side
 * features in _ss, the parent index and the saved serializations are shared by all these steps.
 * InitializeSoundPointIsAvailable must run before SoundpointIsAllowed, which returns false until
 * then, and Initialize must run before DoInterpolation, CommitSoundpoint or CancelSoundpoint,
 * which work on _ss.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using evlaLio.Audiology;
using evlaLio.Common;
using Constants = evlaLio.Common.Constants;
using evlaLio.Data;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;

namespace evlaLio.Audiology
{
    public class SoundPointFacade : ISoundpoint
    {
        /// <summary>
        /// Expected progress reports per side, used as the denominator of PercentComplete. For one
        /// side the first report is 1/12, about 0.08; for both sides it doubles to 24 and the first
        /// report is 2/24.
        /// </summary>
        private const float NUMBER_OF_PROGRESS_REPORTS = 12f;
        public event EventHandler OnCreated { add{_fitting.OnCreated+=value;}remove{_fitting.OnCreated-=value;} }
        public bool Created {get{return _fitting.Created;}}
        /// <summary>
        /// Active feature per side, null where none has been fetched. CheckSoundpointIsAllowed and
        /// InitializeSoundPointTables overwrite it, and Reset clears it.
        /// </summary>
        private Pair<ISoundPointMobileFeature> _ss = new Pair<ISoundPointMobileFeature>(null, null);
        private object _lock = new object();
        private FittingBase _fitting;
        /// <summary>
        /// Indexed by memory index and filled once by InitializeSoundPointIsAvailable.
        /// </summary>
        private bool[] _soundPointAvailable;
        private bool _soundPointIsAvailableInitialized;
        /// <summary>
        /// Custom memory serialization captured before initialization overwrites it;
        /// CancelSoundpoint restores a side only when its entry is non-empty.
        /// </summary>
        private Pair<string> _memory5AtInitialization = new Pair<string>(String.Empty, String.Empty);
        /// <summary>
        /// Parent memory index reported in commit results and used as the comparison base for the
        /// committed footprint.
        /// </summary>
        private int _parentIndexAtInitialization;
        /// <summary>
        /// Tokens returned when external providers are added; disposing them is how the providers
        /// are removed. ResetExternalProviders creates a side's list when its entry is null.
        /// </summary>
        private Pair<List<IDisposable>> _disposableExternalProviderTokens = new Pair<List<IDisposable>>();
        public SoundPointFacade(FittingBase fitting)
        {
            _fitting = fitting;
        }
        public void InitializeSoundPointIsAvailable(FittingSide side, bool includesAutostreamingMemory)
        {
            // The first check skips the lock once initialized; the second, inside the lock, stops
            // a thread that waited from building the array again.
            if(_soundPointIsAvailableInitialized)return;
            lock(_lock)
            {
                if(_soundPointIsAvailableInitialized) return;
                // The +1 makes the array cover indexes 0 through the last memory index inclusive,
                // so that index can be looked up directly.
                _soundPointAvailable=new bool[includesAutostreamingMemory?Constants.AutostreamMemoryIndex+1:Constants.CustomMemoryIndex+1];
                for(int i=0;i<_soundPointAvailable.Length;i++)
                _soundPointAvailable[i]=CheckSoundpointIsAllowed(side,i);
                _soundPointIsAvailableInitialized=true;
            }
        }

        /// <summary>
        /// Returns true only if every side from side.Enumerate has a feature that allows the
        /// memory; any exception yields false. As a side effect it replaces _ss and reloads
        /// external providers for that memory index.
        /// </summary>
        bool CheckSoundpointIsAllowed(FittingSide side, int memoryIndex)
        {
            Logger.Debug("In SoundPointFacade.CheckSoundpointIsAllowed");
            try
            {
                foreach(var ss in side.Enumerate())
                {
                    _ss[ss]=GetSoundPointFeature(ss,memoryIndex);

                    if(_ss[ss]==null||!_ss[ss].IsMemoryAllowedForSoundPoint(memoryIndex)) return false;
                }
            }
            catch(Exception ex)
            {
                Logger.Error("Error occured while checking soundspace availability. " + ex.Message);
                return false;
            }
            return true;			
        }

        ISoundPointMobileFeature GetSoundPointFeature(FittingSide ssSide, int memoryIndex)
        {
            // Providers are registered before the feature is fetched, so the feature composition
            // sees providers bound to this memory index.
            LoadExternalProviders(ssSide, memoryIndex);
            return _fitting.Instrument(ssSide).GetFeature<ISoundPointMobileFeature>();
        }
        public void Initialize(FittingSide side, ISoundpointMemoryProvider memory, CancellationToken cancellationToken, IProgress<SoundPointInitializationProgress> progress = null)
        {
            Logger.EnterMethod();

            Logger.Debug(string.Format("side is {0}, memory index is {1}", side.ToString(), memory.MemoryIndex));

            Logger.Debug("SoundPointFacade Initialize about to call ReadForSoundPoint");
            // Memory indexes above the autostream index are read as the custom memory. For
            // example, AutostreamMemoryIndex + 1 is read as CustomMemoryIndex.
            _fitting.ReadForSoundPoint(memory.MemoryIndex > Constants.AutostreamMemoryIndex ? Constants.CustomMemoryIndex : memory.MemoryIndex);
            Logger.Debug("SoundPointFacade Initialize finished ReadForSoundPoint");

            InitializeSoundPointTables(side, memory, cancellationToken, progress);

            // A cancelled run returns before any feature changes are applied or written to the
            // instruments.
            if(cancellationToken.IsCancellationRequested) return;
            
            foreach(var ss in side.Enumerate())
            {
                _ss[ss].DoSoundPointFeatureChanges();
                _fitting.WriteRAMActiveForSoundspaceFeatures(ss);
            }
            Logger.Debug("SoundPointFacade Initialize finished ");
            Logger.ExitMethod();
        }

        /// <summary>
        /// Fills _ss for each side and loads or computes its interpolator, reporting progress as a
        /// fraction of numberOfReports. It starts with ReadComplete true because Initialize has
        /// already read the instruments.
        /// </summary>
        void InitializeSoundPointTables(FittingSide side, ISoundpointMemoryProvider memory, CancellationToken cancellationToken, IProgress<SoundPointInitializationProgress> progress = null)
        {
            Logger.EnterMethod();
            float numberOfReports = NUMBER_OF_PROGRESS_REPORTS;
            int numberOfReportsReceived = 1;
            if (side == FittingSide.Both)
            {
                numberOfReports *= 2f;
                numberOfReportsReceived = 2;
            }
            if (progress != null)
            {
                progress.Report(new SoundPointInitializationProgress
                {
                    PercentComplete = numberOfReportsReceived / numberOfReports,
                    ReadComplete = true
                });
            }

            // Clears the features and saved serializations, so a side not enumerated in this run
            // stays null.
            Reset();
            var memoryFootprint = new Pair<string>(String.Empty, String.Empty);
            foreach(var ss in evlaLio.Common.SideExtensions.Enumerate(side))
            {
                // Saved before the custom memory is overwritten below, so CancelSoundpoint can put
                // it back.
                _memory5AtInitialization[ss]=_fitting.GetCustomMemorySerialization(ss);
                // A user-created memory takes the footprint of its parent and leaves the custom
                // memory as it is. Otherwise the memory's own footprint is used, written into the
                // custom memory slot, and the memory becomes its own parent.
                if(memory.IsUserCreated) //program to parent footprint
                {
                    _parentIndexAtInitialization=memory.ParentIndex;
                    if(_parentIndexAtInitialization != -1)
                    {
                        memoryFootprint[ss]=_fitting.GetMemoryFootprint(ss, _parentIndexAtInitialization);
                    }
                    else
                    {
                       throw new NotImplementedException("Need to update for RAM_ActiveMemory");
                    }
                }
                else //program to myself
                {
                    memoryFootprint[ss]=_fitting.GetMemoryFootprint(ss, memory.MemoryIndex);
                    _parentIndexAtInitialization=memory.MemoryIndex;
                    _fitting.WriteCustomMemory(memoryFootprint[ss], _parentIndexAtInitialization, ss);
                }
                ((HIAInstrument)_fitting.Instrument(ss)).SyncAdjustmentsWithUntrustedParametersPerMemory(Constants.CustomMemoryIndex);
                _ss[ss]=GetSoundPointFeature(ss, Constants.CustomMemoryIndex);

                // Cache lookup keyed by the footprint hash. On a hit, progress jumps to
                // (numberOfReports - 2) / numberOfReports, for example 10/12 for one side, and the
                // stored matrices are loaded without computing.
                var savedMatrices=SoundPointTableFactory.GetSoundPointTable(memoryFootprint[ss]);
                if(savedMatrices!=null)
                {
                    if(progress != null)
                    {
                        progress.Report(new SoundPointInitializationProgress
                        {
                            PercentComplete = (numberOfReports - 2) / numberOfReports,
                            ReadComplete = false
                        });
                    }
                   _ss[ss].InitializeInterpolator(savedMatrices);
                }
                else
                {
                    // On a miss the interpolator computes the matrices. Each callback raises the
                    // shared counter by one, so for one side the third callback reports 4/12.
                    // Progress<T> runs the handler on the synchronization context captured here,
                    // or on the thread pool.
                    var reportProgress = new Progress<int>();
                    reportProgress.ProgressChanged+=(o, e) =>
                    {
                        if (progress != null)
                        {
                            progress.Report(new SoundPointInitializationProgress
                            {
                                PercentComplete = ++numberOfReportsReceived / numberOfReports,
                                ReadComplete = false
                            });
                        }
                    };
                    _ss[ss].InitializeInterpolator(cancellationToken, reportProgress);
                    // Returning here means no table is stored for a cancelled computation.
                    if(cancellationToken.IsCancellationRequested) return;
                    // The computed matrices are stored so the next run with the same footprint
                    // takes the cache-hit branch.
                    SoundPointTableFactory.CreateSoundPointTable(memoryFootprint[ss],_ss[ss].SavedMatrices);
                }
            }
            Logger.ExitMethod();
        }

        /// <summary>
        /// Precomputes and caches matrices for the given memory on each side without reporting
        /// progress and without replacing _ss. It sets the parent index only when no side has an
        /// active feature. Exceptions are logged and not rethrown.
        /// </summary>
        public void InitializeSoundPointTablesBackground(FittingSide side, ISoundpointMemoryProvider memory, CancellationToken cancellationToken)
        {
            Logger.EnterMethod();
            try
            {
                var ss=new Pair<ISoundPointMobileFeature>(null, null);
                var savedMatrices=new Pair<IRetrievedMatrices>();
                var memoryFootprint = new Pair<string>(String.Empty, String.Empty);
                foreach(var s in evlaLio.Common.SideExtensions.Enumerate(side))
                {
                    memoryFootprint[s]=_fitting.GetMemoryFootprint(s, memory.MemoryIndex);
                    if(_ss[FittingSide.Left]==null && _ss[FittingSide.Right]==null) _parentIndexAtInitialization=memory.MemoryIndex;
                    ss[s]=GetSoundPointFeature(s, memory.MemoryIndex);
                    savedMatrices[s]=SoundPointTableFactory.GetSoundPointTable(memoryFootprint[s]);
                    // Computes only when nothing is cached for the footprint and the side has a
                    // feature.
                    if(savedMatrices[s]==null && ss[s]!=null)
                    {
                       ss[s].InitializeInterpolator(cancellationToken, null);
                        if(cancellationToken.IsCancellationRequested) return;
                        SoundPointTableFactory.CreateSoundPointTable(memoryFootprint[s],ss[s].SavedMatrices);
                    }
                }
                Logger.ExitMethod();
            }
            catch(Exception ex)
            {
                Logger.Error("Problem running soundpoint background intialization! " + ex.Message);
            }
            finally
            {
                // GetSoundPointFeature above rebound the providers to memory.MemoryIndex. This
                // runs even after a cancellation return or an exception, and binds them back to
                // the custom memory for sides with an active session.
                foreach(var s in evlaLio.Common.SideExtensions.Enumerate(side))
                    if(_ss[s]!=null) LoadExternalProviders(s, Constants.CustomMemoryIndex);
            }
        }

        /// <summary>
        /// Replaces a side's providers with one SubjectiveSpaceVariableProvider registered under
        /// three interfaces and keeps each token. Errors are only logged, so the feature may be
        /// fetched with only some providers, or none, registered.
        /// </summary>
        void LoadExternalProviders(FittingSide side, int memoryIndex)
        {
            try
            {
                ResetExternalProviders(side);

                var externalProvider = new SubjectiveSpaceVariableProvider(_fitting, side, memoryIndex);
                var instrument = _fitting.Instrument(side);

                IDisposable providerToken = instrument.AddExternalProviderToFeatureComposition<ISoundPointReferenceVariableProvider>(externalProvider);
                _disposableExternalProviderTokens[side].Add(providerToken);
                providerToken = instrument.AddExternalProviderToFeatureComposition<ISoundPointTargetVariableProvider>(externalProvider);
                _disposableExternalProviderTokens[side].Add(providerToken);
                providerToken = instrument.AddExternalProviderToFeatureComposition<ISoundPointCurrentFittingVariableProvider>(externalProvider);
                _disposableExternalProviderTokens[side].Add(providerToken);
            }
            catch(Exception ex)
            {
                Logger.Error("Error Loading External Providers for Soundspace. " + ex.Message);
            }
        }
        void ResetExternalProviders(FittingSide side)
        {
            // The first call for a side only creates the list. Later calls dispose each non-null
            // token, log disposal errors, and replace the list regardless.
            if(_disposableExternalProviderTokens[side] == null)
            {
                _disposableExternalProviderTokens[side] = new List<IDisposable>();
                return;
            }
            try
            {
                _disposableExternalProviderTokens[side].ForEach(d => { if(d != null) d.Dispose(); });
            }
            catch(Exception ex)
            {
                Logger.Error("Error disposing Soundspace Provider. " + ex.Message);
                Console.WriteLine(ex);
            }
            _disposableExternalProviderTokens[side] =
                new List<IDisposable>();
        }       

        //Sets the values on commit button from subjective space to current memory
        public ISoundpointResults CommitSoundpoint()
        {
            // The audiology models are updated and the parameters reflected into adjustments
            // before the footprint is compared, so the result reflects the chosen position.
            // Feature changes are undone only after that footprint is read.
            _ss.ForEach(s => s.UpdateAudiologyModelsForSubjectiveSpace());
            _ss.ForEach(s => s.ReflectSubjectiveSpaceParametersToAdjustments());
            var results = new SoundpointResults();
            _ss.ForEach((service, s) => 
            { 
                // The footprint comes from comparing the custom memory's parameters against the
                // parent memory recorded at initialization.
                results.SetFootprint(_fitting.GetMemoryFootprintFromParameterComparison(s, Constants.CustomMemoryIndex, _parentIndexAtInitialization), s);
                results.SetParentIndex(_parentIndexAtInitialization, s);
                _ss[s].UndoSoundPointFeatureChanges();
            });
            return results;
        }

        //Resets the state of the fitting to the state it was before entering soundspace
        public void CancelSoundpoint()
        {
           // Started on the thread pool and not awaited, so restoring the memories below does not
           // wait for it.
           Task.Run(()=>{_fitting.EndLudicrousSpeed();});
            // For each side with both a saved serialization and a feature, this undoes the feature
            // changes, restores the saved parameters, then reflects parameters into adjustments on
            // every active side.
            _memory5AtInitialization.ForEach((s, side) => {if(!String.IsNullOrEmpty(s) && _ss[side]!=null){_ss[side].UndoSoundPointFeatureChanges();_fitting.DeserializeParameters(side, s);_ss.ForEach((a) => a.ReflectSubjectiveSpaceParametersToAdjustments());}});
        }

        void Reset()
        {
            _memory5AtInitialization = new Pair<string>(String.Empty, String.Empty);
            _ss=new Pair<ISoundPointMobileFeature>(null, null);
        }

        public bool SoundpointIsAllowed(FittingSide side, ISoundpointMemoryProvider memoryProvider)
        {
            // Returns false until InitializeSoundPointIsAvailable has filled the array.
            if(!_soundPointIsAvailableInitialized) return false;

            // Memories above the autostream index are judged by their parent. For example, a
            // custom memory with ParentIndex 2 returns _soundPointAvailable[2].
            var memoryIndex=memoryProvider.MemoryIndex>Constants.AutostreamMemoryIndex ? memoryProvider.ParentIndex:memoryProvider.MemoryIndex;
            return _soundPointAvailable[memoryIndex];
        }
        public Pair<ParameterViewListWrapper> Parameters 
        {
            // Wraps each side's tracked parameters and returns null for a side without a feature.
            // The right side's parameters are also written to the console.
            get 
            { 
                ParameterViewListWrapper view1 =
                    _ss[FittingSide.Left] == null ? null :
                    new ParameterViewListWrapper(_ss[FittingSide.Left].TrackedParameters);
                ParameterViewListWrapper view2 =
                    _ss[FittingSide.Right] == null ? null :
                    new ParameterViewListWrapper(_ss[FittingSide.Right].TrackedParameters);
                Console.WriteLine("Tracked Parameters on right");
                for (int i = 0; view2 != null && i < view2.Count; i++ )
                {
                    Console.WriteLine (view2.Parameter(i).ParamID.ToString() + " " + view2.Parameter(i).ChannelIndex + " " + view2.ParameterValue(i));
                }
                return new Pair<ParameterViewListWrapper>(view1, view2);
            }
        }
        public ISoundPointMobileFeature SubjectiveSpaceService(FittingSide side) { return _ss[side]; }
        public void DoInterpolation(float xPosition, float yPosition, CancellationTokenSource writeCancellationTokenSource) 
        {
            // Checked both before interpolating and before writing, so a request cancelled in the
            // meantime skips the write to the instruments.
            if(writeCancellationTokenSource.Token.IsCancellationRequested) return;
            _ss.ForEach(s => s.DoInterpolation(xPosition, yPosition));
            if(writeCancellationTokenSource.Token.IsCancellationRequested) return;
            _fitting.DoSubjectiveSpaceWrite(writeCancellationTokenSource);
        }
    }

    /// <summary>
    /// Read-only indexed access to a feature's observable collection of parameter views; Changed is
    /// raised through OnCollectionChanged.
    /// </summary>
    public class ParameterViewListWrapper : IDisposable
    {
        private ObservableCollection<ISoundPointParameterView> _view;
        public ParameterViewListWrapper(ObservableCollection<ISoundPointParameterView> view)
        {
            _view = view;
        }
        void OnCollectionChanged(object sender, EventArgs e)
        {
            if(Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
        public int Count { get { return _view.Count; } }
        public ISoundPointParameterView Parameter(int i) { return _view[i]; }
        public double ParameterValue(int i) { return _view[i].ParamValue; }
        public int ChannelIndex(int i) { return _view[i].ChannelIndex; }
        public event EventHandler Changed;
        public void Dispose()
        {
        }
    }
}
