/*
 * Collects the inputs of an audiology model calculation, and stores a model's fitting state as
 * tagged binary fields. ModelCalculation reads its defaults from a Model at construction, and
 * consumer-type bits decide whether modification and smoothing apply. Calculate hands the whole
 * object to the model's PerformModelCalculation. Several setters clear CachedCalculationCurves, so
 * changing a calculation input drops earlier results. Correction curves are memoized per name.
 * ModelStateForGPBSerialization takes a snapshot of levels, curves and type values from an
 * instrument and writes them through ComputeSize and Serialize, which must emit the same fields
 * under the same conditions. It reads them back one field at a time, and each dictionary curve
 * depends on an index field read just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument    {

    /// <summary>
    /// Describes all parameters of a model calculation.
    /// </summary>
    public class ModelCalculation : ICorrectionCache
    {
        /// <summary>
        /// Model that supplies the constructor's defaults, the display-resolution grid for
        /// corrections and the Calculate call itself. GetAutoAccOffsets is the only member that
        /// tests it for null before use.
        /// </summary>
        private readonly Model m_model;

        /// <summary>
        /// Returns the model's offset delegate without calling it, so the caller decides when the
        /// offsets are computed.
        /// </summary>
        public Func< float[] > GetAutoAccOffsets
        {
            get
            {
                // With no model there is no delegate to pass on, so callers receive null instead
                // of an exception.
                if( m_model == null )
                {
                    return null;
                }
                return m_model.GetAutoAccOffsets;
            }
        }

                #region Constructors

        /// <summary>
        /// Correction curves keyed by correction name, held by this instance alone.
        /// GetAndCacheCorrectionCurve fills it, and lookups succeed only while AllowCurveCaching is
        /// true.
        /// </summary>
        private readonly Dictionary< string, FixedFrequencySetCurve > m_cachedCorrections = new Dictionary<string, FixedFrequencySetCurve>();
        /// <summary>
        /// Performs a model calculation. Provides the calculation result for each requested input level.
        /// </summary>
        /// <param name="model">Model on which to perform the calculation.</param>
        /// <param name="calculationType">Type of calculation to perform.</param>
        /// <param name="modelConsumerType">the consumer type (display, etc.)</param>
        /// <param name="memoryIndex">the memory index</param>
        /// <param name="inputLevels">List of input levels for which to calculate the result.</param>
        public ModelCalculation( Model model, AudiologyModelCalculationType calculationType, ModelConsumerType modelConsumerType, int memoryIndex, params InputLevel[] inputLevels ) :
            this( model, calculationType, modelConsumerType, memoryIndex, inputLevels.Select( level => model.GetInputLevelFromEnum( level, memoryIndex ) ).ToArray() )
        { 
        }
        /// <summary>
        /// Performs a model calculation. Provides the calculation result for each requested input level.
        /// </summary>
        /// <param name="model">Model on which to perform the calculation.</param>
        /// <param name="calculationType">Type of calculation to perform.</param>
        /// <param name="modelConsumerType">the consumer type (display, etc.)</param>
        /// <param name="memoryIndex">the memory index</param>
        /// <param name="inputLevels">List of input levels for which to calculate the result.</param>
        public ModelCalculation( Model model, AudiologyModelCalculationType calculationType, ModelConsumerType modelConsumerType, int memoryIndex, params int[] inputLevels ) :
            this( model, calculationType, modelConsumerType, null, 0, memoryIndex, inputLevels )
        { 
        }

        /// <summary>
        /// Passes true for cacheEngineeringResult. The int-level overload above reaches this one
        /// with a null third-octave curve and a stimulus level of 0. The InputLevel overload first
        /// maps each enum through model.GetInputLevelFromEnum for the given memory index.
        /// </summary>
        public ModelCalculation( Model model, AudiologyModelCalculationType calculationType, ModelConsumerType modelConsumerType,
                                  Curve inputStimulus3rdOctaveCurve, int inputStimulusLevel, int memoryIndex, params int[] inputLevels  ) :
            this( model, calculationType, modelConsumerType, inputStimulus3rdOctaveCurve, inputStimulusLevel, memoryIndex, true, inputLevels )
        {
            
        }

        /// <summary>
        /// Every other constructor ends here. Inputs that have private or cache-clearing setters
        /// are assigned through their properties, and each of those assignments sets
        /// CachedCalculationCurves to null, so a new instance starts with no cached results.
        /// </summary>
        public ModelCalculation( Model model, AudiologyModelCalculationType calculationType, ModelConsumerType modelConsumerType, 
                                 Curve inputStimulus3rdOctaveCurve, int inputStimulusLevel, int memoryIndex, bool cacheEngineeringResult, params int[] inputLevels )
        {
            // Stored for GetAutoAccOffsets, Calculate and correction lookups. This constructor
            // dereferences model without a check, so a null model throws here.
            m_model = model;
            CalculationType = calculationType;
            MemoryIndex = memoryIndex;

            // An empty level list is replaced by four levels taken from the model. For example, a
            // call that passes no levels ends with InputLevels holding the soft, average, loud and
            // headroom levels, in that order.
            if( inputLevels.Length != 0 )
            {
                InputLevels = inputLevels;
            }
            else
            { 
                InputLevels = new int[] { model.SoftInputLevel, model.AverageInputLevel, model.LoudInputLevel, model.HeadRoomInputLevel };
            }

            // Coupler, stimulus and view mode are read from the model only here. Later changes on
            // the model reach this calculation only if these properties are set again or copied in
            // with CopyParametersFrom.
            Coupler = model.Coupler;
            // Frequencies take the keys of the model's input-resolution curve. OutputFrequencies
            // take the keys of its display-resolution curve.
            Frequencies = model.GetInputResolutionCurve().Keys.ToArray();
            OutputFrequencies = model.GetDisplayResolutionCurve().Keys.ToArray();
            InputStimulus = model.InputStimulus;
            ViewMode = model.ViewMode;
            InputStimulus3rdOctaveCurve = inputStimulus3rdOctaveCurve;
            InputStimulusLevel = inputStimulusLevel;
            CacheEngineeringResult = cacheEngineeringResult;

            // Both flags start false. Each one becomes true only when every bit of its consumer
            // flag is present in modelConsumerType. The two tests are independent, so a combined
            // consumer value can turn on both.
            ApplyModelModification = false;
            ApplyDisplaySmoothing = false;

            if( ( modelConsumerType & ModelConsumerType.AudiogramModificationEnabledConsumer )
                == ModelConsumerType.AudiogramModificationEnabledConsumer )
            {
                ApplyModelModification = true;
            }

            if( ( modelConsumerType & ModelConsumerType.AudiogramDisplayEnabledConsumer )
                == ModelConsumerType.AudiogramDisplayEnabledConsumer )
            {
                ApplyDisplaySmoothing = true;
            }
           
        }

        /// <summary>
        /// Copies the shared calculation settings but not MemoryIndex, CalculationType,
        /// InputLevels, AllowCurveCaching, the model or the correction cache, so the target keeps
        /// its own levels, memory and calculation type. Copying Coupler, InputStimulus, the
        /// third-octave curve, the stimulus level and CacheEngineeringResult runs their setters,
        /// and that clears the target's CachedCalculationCurves.
        /// </summary>
        public void CopyParametersFrom( ModelCalculation modelCalculation )
        {
            ApplyDisplaySmoothing = modelCalculation.ApplyDisplaySmoothing;

            ApplyModelModification = modelCalculation.ApplyModelModification;
            Coupler = modelCalculation.Coupler;
            Frequencies = modelCalculation.Frequencies;
            OutputFrequencies = modelCalculation.OutputFrequencies;
            InputStimulus = modelCalculation.InputStimulus;
            ViewMode = modelCalculation.ViewMode;
            InputStimulus3rdOctaveCurve = modelCalculation.InputStimulus3rdOctaveCurve;
            InputStimulusLevel = modelCalculation.InputStimulusLevel;
            VentOutDataOff = modelCalculation.VentOutDataOff;
            VentInDataOff = modelCalculation.VentInDataOff;
            CacheEngineeringResult = modelCalculation.CacheEngineeringResult;
        }



        #endregion       

        #region Properties

        /// <summary>
        /// a flag specifying whether the instrument should cache engineering response curve calculations.
        /// GEN3 requires caching for performance reasons because of a slow curve lookup algorithm.
        /// GEN4 does not need this cache because curves calculations as simple and quick dictionary lookups.
        /// </summary>
        public bool CacheEngineeringResult { get  { return _cacheEngineeringResult; } private set { _cacheEngineeringResult = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Flag indicating whether the venting data on the vented side should be turned off during the calculation
        ///
        /// only applies for vented RIC devices
        /// </summary>
        public bool VentInDataOff { get; set; }

        /// <summary>
        /// Flag indicating whether the venting data on the non-vented side should be turned off during the calculation
        ///
        /// only applies for vented RIC devices
        /// </summary>
        public bool VentOutDataOff { get; set; }

        /// <summary>
        /// Index representing the memory on which this calculation will take place.
        /// </summary>
        public int MemoryIndex { get { return _memoryIndex; } private set { _memoryIndex = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Gets or sets the type of calculation.
        /// </summary>
        public AudiologyModelCalculationType CalculationType { get { return _calculationType; } private set { _calculationType = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Gets or sets the input levels to be used in the calculation.
        /// </summary>
        public int[] InputLevels { get { return _inputLevels; } private set { _inputLevels = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Gets or sets the frequency points used in the calculated result curve.
        /// </summary>
        public int[] Frequencies { get; set; }

        /// <summary>
        /// Gets or sets the frequency points used for the calculated output curve.
        /// </summary>
        public int[] OutputFrequencies { get; set; }

        /// <summary>
        /// Gets or sets the coupler.
        /// </summary>
        public Coupler Coupler { get { return _coupler; } set { _coupler = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Gets or sets the input stimulus.
        /// </summary>
        public InputStimulus InputStimulus { get { return _inputStimulus; } set { _inputStimulus = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Gets or sets the view mode.
        /// </summary>
        public ViewMode ViewMode { get; set; }

        /// <summary>
        /// Gets or sets a flag whether to apply display smoothing to the calculated result curve.
        /// </summary>
        public bool ApplyDisplaySmoothing { get; set; }

        /// <summary>
        /// Gets or sets a flag whether to apply model modifications to the calculated result curve.
        /// </summary>
        public bool ApplyModelModification { get; set; }

        /// <summary>
        /// Gets or sets a flag whether to allow caching for the calculated result curve.
        /// </summary>
        public bool AllowCurveCaching { get; set; }

        /// <summary>
        /// Note: This value is currently only used by Unity
        /// Gets or sets the input stimulus 3rd octave curve.
        /// </summary>
        public Curve InputStimulus3rdOctaveCurve { get { return _inputStimulus3rdOctaveCurve; } set { _inputStimulus3rdOctaveCurve = value; CachedCalculationCurves = null; } }

        /// <summary>
        /// Gets or sets the input stimulus level.
        /// </summary>
        public int InputStimulusLevel { get { return _inputStimulusLevel; } set { _inputStimulusLevel = value; CachedCalculationCurves = null; } }

       

        #endregion

        #region Public Methods

        
        

        /// <summary>
        /// Runs a full Calculate and returns the entry keyed by the single input level.
        /// </summary>
        public CurveCalculation CalculateSingleResult()
        {
            // The Length must be exactly 1. An instance built with an empty level list holds four
            // default levels, so it always reaches the throw.
            if( InputLevels.Length == 1 )
            {
                return Calculate()[ InputLevels[ 0 ] ];
            }
            throw new InvalidOperationException( "Cannot calculate single curve for multiple input levels" );
        }

        public FixedFrequencySetCurve GetAndCacheCorrectionCurve( string correctionName, Func< Curve > getCurveIfNotAlreadyCached )
        {
            // On a miss, which also happens whenever AllowCurveCaching is false, the delegate is
            // called. The delegate is never called on a hit.
            FixedFrequencySetCurve outputCurve = TryGetCachedCorrection( correctionName );
            if( outputCurve == null )
            {
                // The supplied curve is placed on the model's current display-resolution
                // frequencies, read at call time rather than taken from OutputFrequencies.
                outputCurve = new FixedFrequencySetCurve( getCurveIfNotAlreadyCached(), m_model.GetDisplayResolutionCurve().Keys.ToArray() );
                // The curve is stored whether or not caching is allowed. While AllowCurveCaching
                // is false, each call still misses and rebuilds the curve.
                CacheCorrection( correctionName, outputCurve );
            }
            return outputCurve;
        }

        
        /// <summary>
        /// All computing is done by the model, which receives this object with every setting on it.
        /// The result dictionary is keyed by int, and CalculateSingleResult indexes it by the input
        /// level.
        /// </summary>
        public Dictionary< int, CurveCalculation > Calculate() => m_model.PerformModelCalculation( this );

        #endregion

        #region Private Methods

        /// <summary>
        /// Indexer assignment replaces any curve already stored under the same name instead of
        /// throwing on a duplicate key.
        /// </summary>
        private void CacheCorrection( string correctionName, FixedFrequencySetCurve curve )
        {
            m_cachedCorrections[ correctionName ] = curve;
        }

        private FixedFrequencySetCurve TryGetCachedCorrection( string correctionName )
        {
            // When caching is off, this returns null just as it does for a name that was never
            // stored, so callers cannot tell the two cases apart.
            if( !AllowCurveCaching )
            {
                return null;
            }
            FixedFrequencySetCurve outputCurve;
            m_cachedCorrections.TryGetValue( correctionName, out outputCurve );
            return outputCurve;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Backing fields for the properties whose setters also set CachedCalculationCurves to
        /// null.
        /// </summary>
        private Coupler _coupler;
        private InputStimulus _inputStimulus;
        private int _inputStimulusLevel;
        private AudiologyModelCalculationType _calculationType;
        private int _memoryIndex;
        private bool _cacheEngineeringResult;
        private Curve _inputStimulus3rdOctaveCurve;
        private int[] _inputLevels;

        #endregion


        /// <summary>
        /// Holds result curves keyed by int. It is reset to null whenever CacheEngineeringResult,
        /// MemoryIndex, CalculationType, InputLevels, Coupler, InputStimulus,
        /// InputStimulus3rdOctaveCurve or InputStimulusLevel is assigned. Assigning Frequencies,
        /// OutputFrequencies, ViewMode, the vent flags, the smoothing and modification flags or
        /// AllowCurveCaching leaves it in place.
        /// </summary>
        public Dictionary< int, Curve > CachedCalculationCurves { get; set; }
    }

    /// <summary>
    /// Class used to serialize AudiologyModelCalculation instances to provide for Undo.  Be sure to update ApplyUndoRecord if this class changes.
    /// </summary>
    public class ModelStateForGPBSerialization : Framework.Serialization.IGpbSerializable
    {
        #region Fields
        /// <summary>
        /// Filled only when the snapshot is not taken for undo. Undo records leave these at 0, but
        /// Serialize still writes them.
        /// </summary>
        internal int    SoftInputLevel;
        internal int    AverageInputLevel;
        internal int    LoudInputLevel;

        /// <summary>
        /// Public, unlike the other fields. It is true only when the real-ear memory block could be
        /// serialized and its curves were captured.
        /// </summary>
        public bool AREReadyToSerialize;

        /// <summary>
        /// MSG curves keyed by their slot in the model's array. The field is null rather than empty
        /// when no slot holds a curve, so in that case nothing is written for it.
        /// </summary>
        internal Dictionary< int, Curve > MSGCurves;

        internal Curve RECDMeasuredCurve;

        /// <summary>
        /// Enum values kept as ints so they can be written with WriteInt32 and cast back by the
        /// reader.
        /// </summary>
        internal int  RECDType;
        internal int  REUGType;
        internal int  nHlToEHl;

        internal int TransducerType;

        internal Curve CustomRECDCurve;
        internal Curve CustomREUGCurve;

        /// <summary>
        /// Real-ear responses keyed by input level. On the wire, each input level is written as its
        /// own field just before its curve.
        /// </summary>
        internal Dictionary< InputLevel, Curve > AREResponseCurves;

        internal Curve AREModelErrorCurve;
        internal int ClientType;
        #endregion

        #region Public Methods

        /// <summary>
        /// Create a blank ModelStateForGPBSerialization.  Used for deserialization.          
        /// </summary>
        public ModelStateForGPBSerialization()
        { }

        /// <summary>
        /// Takes a snapshot of the instrument's model. With serializeForUndo set, the input levels
        /// and MSG curves are left out, and custom curves are kept whatever their type value is.
        /// </summary>
        public ModelStateForGPBSerialization( IAudiologyInstrument audiologyInstrument, bool serializeForUndo )
        {
            Model model = audiologyInstrument.Model;

            if( !serializeForUndo )
            {
                SoftInputLevel = model.SoftInputLevel;
                AverageInputLevel = model.AverageInputLevel;
                LoudInputLevel = model.LoudInputLevel;

                MSGCurves = new Dictionary<int, Curve>();
                // Only non-null slots are kept, each under its array index. For example, slots
                // [null, a, null, b] give keys 1 and 3, and that sparse numbering survives the
                // round trip.
                for( int i = 0; i < model.MSGCurves.Length; i++ )
                {
                    if( model.MSGCurves[ i ] != null )
                    {
                        MSGCurves.Add( i, model.MSGCurves[ i ] );
                    }
                }
                // An empty result is turned back into null so that ComputeSize and Serialize skip
                // the MSG fields entirely.
                if( MSGCurves.Count == 0 )
                {
                    MSGCurves = null;
                }
            }

            //Store not just the sum of the transducers (ie the Reference RECD) but the actual hardware sourced measurements (MeasuredRECDCurve)
            if( model.RECDMeasuredCurve != null &&
                model.ModelAdapter.IsRECDMeasuredCurveDataAvailable() )
            {
                // Left null unless the curve exists and the model adapter reports its data as
                // available. A null curve adds no field.
                RECDMeasuredCurve = model.RECDMeasuredCurve;
            }
            
            // Type values are written in every case, even when they are 0.
            RECDType = (int)model.CurrentRECDType;
            REUGType = (int)model.CurrentREUGType;
            nHlToEHl = (int)model.nHLtoeHL;

            TransducerType = (int)model.CurrentTransducerType;

            // Custom RECD and REUG curves are captured only when the fitting formula is
            // ImportedAco. For any other formula they stay null and are not written.
            if( ( audiologyInstrument.FittingMDA as IFittingMdaV1 ).FittingFormula 
                == FittingFormula.ImportedAco )
            {
                if( model.CustomRECD.CustomDisplayCurve != null )
                {
                    // Outside undo, an RECD type of 0 stores an empty curve instead of the model's
                    // display curve. That empty curve is still written, with a point count of 0,
                    // so on reading it comes back as an empty curve rather than null.
                    CustomRECDCurve = serializeForUndo || RECDType != 0 ? model.CustomRECD.CustomDisplayCurve : new Curve();
                }

                if( model.CustomREUG.CustomDisplayCurve != null )
                {
                    // Same rule as the RECD curve, keyed on the REUG type value.
                    CustomREUGCurve = serializeForUndo || (REUGType != 0) ? model.CustomREUG.CustomDisplayCurve : new Curve();
                }
            }

            // The real-ear responses are fetched without the direct path added, and the model
            // error is captured with them.
            if( ( (AudiologyInstrumentBase)audiologyInstrument ).IsMemoryBlockValidToSerialize( SerializationMemoryBlock.RealEarMeasurement ) )
            {
                //No compelling reason to don't include these in the serialization- any necessary processing is available within the model object itself.
                //Necessary information for dislpay is included in the response curves (ie, direct path if enabled) and the 
                //error curves (ie, target for display)
                AREResponseCurves = model.GetAdvanceRealEarResponsesWithoutAddingDirectPath();
                AREModelErrorCurve = model.GetAdvancedRealEarModelError();
                // Only this branch sets the flag to true. Both other paths end with it false, and
                // with the response and error curves null.
                AREReadyToSerialize = true;
            }
            else if( audiologyInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.AdvancedRealEarDisplay ) )
            {
                // Kept explicit for instruments that support the real-ear display when their block
                // cannot be serialized. The flag is false by default anyway.
                AREReadyToSerialize = false;
            }

            // Written in every case, as the last field.
            ClientType = (int)model.CurrentClientType;
        }

        /// <summary>
        /// Prints each value to the console. Null curves and dictionaries are skipped, and curves
        /// and dictionaries are printed through their ToString.
        /// </summary>
        private void DumpOutputForDebug()
        {
            Console.WriteLine( "SoftInputLevel : {0}", SoftInputLevel );
            Console.WriteLine( "_averageInputLevel : {0}", AverageInputLevel );
            Console.WriteLine( "_loudInputLevel : {0}", LoudInputLevel );

            if (MSGCurves != null) Console.WriteLine("MSGCurves: " + MSGCurves);

            if( RECDMeasuredCurve != null ) Console.WriteLine("_RECDMeasuredCurve: " + RECDMeasuredCurve);

            Console.WriteLine( "_RECDType : {0}", RECDType );
            Console.WriteLine( "_REUGType : {0}", REUGType );
            Console.WriteLine( "_nHlToEHl : {0}", nHlToEHl );

            Console.WriteLine( "_transducerType : {0}", TransducerType );

            if (CustomRECDCurve != null) Console.WriteLine("_customRECDCurve: " + CustomRECDCurve);
            if (CustomREUGCurve != null) Console.WriteLine("_customREUGCurve: " + CustomREUGCurve);

            if (AREResponseCurves != null)
            {
                Console.WriteLine("AREResponseCurves:");

                foreach( KeyValuePair< InputLevel, Curve > kvp in AREResponseCurves )
                {
                    Console.WriteLine("InputLevel: {0}", kvp.Key.ToString());
                    Console.WriteLine("AREResponseCurve: " + kvp.Value);
                }
            }

            if( AREModelErrorCurve != null ) Console.WriteLine("_AREModelErrorCurve: " + AREModelErrorCurve);


            Console.WriteLine( "_AREReadyToSerialize : {0}", AREReadyToSerialize );

            Console.WriteLine( "_clientType : {0}", ClientType );
        }

        #endregion

        #region IGpbSerializable Members

        /// <summary>
        /// Written first by Serialize and compared when read. A record carrying any other version
        /// makes DeserializeField throw, so changing this value makes previously written records
        /// unreadable.
        /// </summary>
        private const int Version = 11;

        /// <summary>
        /// Field numbers on the wire. Each must stay unique and unchanged for stored records to
        /// read back.
        /// </summary>
        private const int VersionField = 1;
        private const int SoftLevelField = 2;
        private const int AverageLevelField = 3;
        private const int LoudLevelField = 4;
        private const int MSGCurvesField = 5;
        private const int RECDCurvesField = 6;
        private const int RECDTypeField = 7;
        private const int REUGTypeField = 8;
        private const int NHLTOEHLField = 9;
        private const int TransducerTypeField = 10;
        /// <summary>
        /// Companion key field. It is written just before each MSG curve field and supplies that
        /// curve's dictionary key.
        /// </summary>
        private const int MSGCurveIndexField = 11;
        private const int CustomRECDCurveField = 12;
        private const int CustomREUGCurveField = 13;
        private const int AREResponseCurvesField = 14;
        /// <summary>
        /// Companion key field for the real-ear responses, written just before each response curve
        /// and holding its InputLevel as an int.
        /// </summary>
        private const int AREResponseCurvesInputLevelField = 15;
        private const int AREModelErrorCurveField = 16;
        private const int AREReadyToSerializeField = 17;
        private const int ClientTypeField = 18;
        

        /// <summary>
        /// The key from the most recent index field. It persists across DeserializeField calls
        /// until the curve field that follows uses it.
        /// </summary>
        private int _msgCurveIndex;
        /// <summary>
        /// The real-ear counterpart of _msgCurveIndex, holding the input level for the next
        /// response curve.
        /// </summary>
        private InputLevel _areInputLevel;

        /// <summary>
        /// Must add up exactly what Serialize writes: the same fields, behind the same null checks,
        /// for every dictionary entry. A field added to one method but not the other makes the
        /// computed size wrong.
        /// </summary>
        public int ComputeSize()
        {
            int size = 0;

            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( VersionField, Version );
            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( SoftLevelField, SoftInputLevel );
            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( AverageLevelField, AverageInputLevel );
            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( LoudLevelField, LoudInputLevel );

            // Each MSG entry counts a tagged index plus its curve, matching the pair that
            // Serialize writes.
            if (MSGCurves != null)
            {
                foreach( KeyValuePair< int, Curve > kvp in MSGCurves )
                {
                    size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( MSGCurveIndexField, kvp.Key );
                    size += ComputeCurveSize( MSGCurvesField, kvp.Value );
                }
            }

            if( RECDMeasuredCurve != null )
            {
                size += ComputeCurveSize(RECDCurvesField, RECDMeasuredCurve);
            }

            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( RECDTypeField, RECDType );
            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( REUGTypeField, REUGType );
            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( NHLTOEHLField, nHlToEHl );

            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( TransducerTypeField, TransducerType );

            if (CustomRECDCurve != null)
            {
                size += ComputeCurveSize( CustomRECDCurveField, CustomRECDCurve );
            }

            if (CustomREUGCurve != null)
            {
                size += ComputeCurveSize( CustomREUGCurveField, CustomREUGCurve );
            }

            if (AREResponseCurves != null)
            {
                foreach( KeyValuePair< InputLevel, Curve > kvp in AREResponseCurves )
                {
                    // The InputLevel key is counted as the int value that Serialize writes.
                    size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( AREResponseCurvesInputLevelField, (int)kvp.Key );
                    size += ComputeCurveSize( AREResponseCurvesField, kvp.Value );
                }
            }

            if( AREModelErrorCurve != null )
            {
                size += ComputeCurveSize( AREModelErrorCurveField, AREModelErrorCurve );
            }

            // The flag and client type are always counted, even when they are false or 0, because
            // Serialize always writes them.
            size += Framework.Serialization.CodedOutputStream.ComputeBoolSize( AREReadyToSerializeField, AREReadyToSerialize );

            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( ClientTypeField, ClientType );

            return size;
        }

        /// <summary>
        /// A curve costs one tagged int for its point count plus the untagged key and value of each
        /// point. For example, a 3-point curve costs the tagged count plus three int keys and three
        /// doubles, none of them tagged.
        /// </summary>
        private int ComputeCurveSize( int curveField, Curve curve )
        {
            int size = 0;

            size += Framework.Serialization.CodedOutputStream.ComputeInt32Size( curveField, curve.Count );
            for (int i = 0; i < curve.Count; i++)
            {
                // doesn't include the tag size for the key/value pair coordinates because those
                // are predefined fields
                size += Framework.Serialization.CodedOutputStream.ComputeInt32SizeWithoutTag( curve.GetKey( i ) );
                size += Framework.Serialization.CodedOutputStream.ComputeDoubleSizeWithoutTag( curve.GetByIndex( i ) );
            }

            return size;
        }

        /// <summary>
        /// Writes the version first, then the fields in a fixed order. DeserializeField relies on
        /// each index field arriving before its curve field.
        /// </summary>
        public void Serialize( Framework.Serialization.CodedOutputStream stream )
        {
            stream.WriteInt32( VersionField, Version );
            stream.WriteInt32( SoftLevelField, SoftInputLevel );
            stream.WriteInt32( AverageLevelField, AverageInputLevel );
            stream.WriteInt32( LoudLevelField, LoudInputLevel );

            if (MSGCurves != null)
            {
                foreach( KeyValuePair< int, Curve > kvp in MSGCurves )
                {
                    // The index goes out before the curve so the reader already holds the key when
                    // the curve field arrives.
                    stream.WriteInt32( MSGCurveIndexField, kvp.Key );
                    SerializeCurve( stream, MSGCurvesField, kvp.Value );
                }
            }

            if( RECDMeasuredCurve != null )
            {
                SerializeCurve( stream, RECDCurvesField, RECDMeasuredCurve );
            }

            stream.WriteInt32( RECDTypeField, RECDType );
            stream.WriteInt32( REUGTypeField, REUGType );
            stream.WriteInt32( NHLTOEHLField, nHlToEHl );

            stream.WriteInt32( TransducerTypeField, TransducerType );

            if (CustomRECDCurve != null)
            {
                SerializeCurve( stream, CustomRECDCurveField, CustomRECDCurve );
            }

            if (CustomREUGCurve != null)
            {
                SerializeCurve( stream, CustomREUGCurveField, CustomREUGCurve );
            }

            if (AREResponseCurves != null)
            {
                foreach( KeyValuePair< InputLevel, Curve > kvp in AREResponseCurves )
                {
                    // The InputLevel is written as its int value; DeserializeField casts it back.
                    stream.WriteInt32( AREResponseCurvesInputLevelField, (int)kvp.Key );
                    SerializeCurve( stream, AREResponseCurvesField, kvp.Value );
                }
            }

            if( AREModelErrorCurve != null )
            {
                SerializeCurve( stream, AREModelErrorCurveField, AREModelErrorCurve );
            }

            stream.WriteBool( AREReadyToSerializeField, AREReadyToSerialize );

            stream.WriteInt32( ClientTypeField, ClientType );
        }

        private void SerializeCurve( Framework.Serialization.CodedOutputStream stream, int curveField, Curve curve )
        {
            // The count goes under the curve's field number and the points follow without tags, so
            // a reader must read exactly that many key and value pairs to stay aligned with the
            // stream.
            stream.WriteInt32( curveField, curve.Count );
            for( int i = 0; i < curve.Count; i++ )
            {
                stream.WriteInt32WithoutTag( curve.GetKey( i ) );
                stream.WriteDoubleWithoutTag( curve.GetByIndex( i ) );
            }
        }

        /// <summary>
        /// Handles one field per call. A field number the switch does not list is not read here.
        /// </summary>
        public void DeserializeField( int fieldNumber, Framework.Serialization.CodedInputStream stream )
        {
            switch( fieldNumber )
            {
                case VersionField:
                    // A version mismatch throws at once. This check runs only if the version field
                    // is present in the data.
                    if( stream.ReadInt32() != Version )
                    {
                        throw new AudiologyException( "Deserialized Model Version does not match stored version number." );
                    }
                    break;
                case SoftLevelField:
                    {
                        SoftInputLevel = stream.ReadInt32();
                    }
                    break;
                case AverageLevelField:
                    {
                        AverageInputLevel = stream.ReadInt32();
                    }
                    break;
                case LoudLevelField:
                    {
                        LoudInputLevel = stream.ReadInt32();
                    }
                    break;
                case MSGCurveIndexField:
                    {
                        // Only remembered at this point; the MSG curve field that follows consumes
                        // it.
                        _msgCurveIndex = stream.ReadInt32();
                    }
                    break;
                case MSGCurvesField:
                    {
                        // The point count is read first, and exactly that many pairs follow it.
                        int curveCount = stream.ReadInt32();
                        Curve curve = DeserializeCurve( stream, curveCount );

                        if( MSGCurves == null) MSGCurves = new Dictionary<int, Curve>();
                        // The key is the index from the latest index field. A curve with no index
                        // field before it gets key 0. A repeated index makes Dictionary.Add throw.
                        MSGCurves.Add( _msgCurveIndex, curve );
                    }
                    break;
                case RECDCurvesField:
                    {
                        int curveCount = stream.ReadInt32();
                        RECDMeasuredCurve =  DeserializeCurve( stream, curveCount );
                    }
                    break;
                case RECDTypeField:
                    {
                        RECDType = stream.ReadInt32();
                    }
                    break;
                case REUGTypeField:
                    {
                        REUGType = stream.ReadInt32();
                    }
                    break;
                case NHLTOEHLField:
                    {
                        nHlToEHl = stream.ReadInt32();
                    }
                    break;
                case TransducerTypeField:
                    {
                        TransducerType = stream.ReadInt32();
                    }
                    break;
                case CustomRECDCurveField:
                    {
                        int curveCount = stream.ReadInt32();
                        CustomRECDCurve = DeserializeCurve( stream, curveCount );
                    }
                    break;
                case CustomREUGCurveField:
                    {
                        int curveCount = stream.ReadInt32();
                        CustomREUGCurve = DeserializeCurve( stream, curveCount );
                    }
                    break;
                case AREResponseCurvesInputLevelField:
                    {
                        // Only remembered at this point; the response curve field that follows
                        // consumes it.
                        _areInputLevel = (InputLevel)stream.ReadInt32();
                    }
                    break;
                case AREResponseCurvesField:
                    {
                        if( AREResponseCurves == null ) AREResponseCurves = new Dictionary<InputLevel, Curve>();

                        int curveCount = stream.ReadInt32();
                        Curve curve = DeserializeCurve( stream, curveCount );

                        // The key is the level from the latest level field, or the enum's zero
                        // value if none came first. A repeated level makes Dictionary.Add throw.
                        AREResponseCurves.Add( _areInputLevel, curve );
                    }
                    break;
                case AREModelErrorCurveField:
                    {
                        int curveCount = stream.ReadInt32();
                        AREModelErrorCurve = DeserializeCurve( stream, curveCount );
                    }
                    break;
                case ClientTypeField:
                    {
                        ClientType = stream.ReadInt32();
                    }
                    break;
                case AREReadyToSerializeField:
                    {
                        // Only true when the writer had captured the real-ear curves.
                        AREReadyToSerialize = stream.ReadBool();
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads curveCount pairs of an int frequency and a double gain, in the order
        /// SerializeCurve wrote them. A count of 0 gives an empty curve.
        /// </summary>
        private Curve DeserializeCurve( Framework.Serialization.CodedInputStream stream, int curveCount )
        {
            Curve curve = new Curve( curveCount );
            for( int j = 0; j < curveCount; j++ )
            {
                int freq = stream.ReadInt32();
                double gain = stream.ReadDouble();
                curve.Add( freq, gain );
            }

            return curve;
        }

        
        /// <summary>
        /// Gives DeserializeField to the stream, which drives the reading and supplies each field
        /// number.
        /// </summary>
        public void BeginDeserialize( Framework.Serialization.CodedInputStream stream )
        {
            stream.BeginDeserialize( DeserializeField );
        }
        /// <summary>
        /// Nothing is left to do after reading, because every field is assigned as soon as it is
        /// read.
        /// </summary>
        public void EndDeserialize()
        {
        }

        #endregion
    }
}
