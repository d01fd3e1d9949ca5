/*
 * Gives the sound point feature its fitting context for one side and one memory index.
 * SoundPointFacade registers one instance under three provider interfaces. Only
 * CurrentMemoryIndex, IsInstrumentSimulated, StarNormalMemoryIndex and SupportedSide depend on the
 * constructor arguments. The other values are fixed: zero canvas size, IEC711 coupler, soft
 * stimulus and adult client. The average, loud and soft reference curves throw
 * NotSupportedException when read.
 */
using System;
using Zenrovio.Dormerex.Audiology.Feature;
using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders;
using evlaLio.Audiology;
using evlaLio.Common;
using Zenrovio.Dormerex.Audiology;
using Side = Zenrovio.Dormerex.Audiology.Side;

namespace evlaLio.Audiology
{
	class SubjectiveSpaceVariableProvider : 
		ISoundPointCurrentFittingVariableProvider,
		IExternalFeatureProvider,
	    ISoundPointReferenceVariableProvider,
		ISoundPointTargetVariableProvider
	{
		int _memoryIndex;
		IFitting _fitting;
		FittingSide _supportedSide;
		public SubjectiveSpaceVariableProvider(IFitting fitting, FittingSide supportedSide, int memoryIndex)
		{
			_fitting = fitting;
			_supportedSide = supportedSide;
			_memoryIndex = memoryIndex;
		}
		public double CanvasHeight
		{
			get {
				return 0.0;
			}
		}
		
		public double CanvasWidth
		{
			get {
				return 0.0;
			}
		}
		
		public int CurrentMemoryIndex
		{
			get {
				// The index the provider was registered for, which SoundPointFacade sets to either
				// the checked memory or the custom memory.
				return _memoryIndex;
			}
		}
		
		public bool IsInstrumentSimulated
		{
			get {
				// True when the fitting is a SimulatedFitting or a subtype of it.
				return _fitting is SimulatedFitting;
			}
		}
		
		public Zenrovio.Dormerex.Audiology.Curve AverageReferenceCurve
		{
			get {
				throw new NotSupportedException();
			}
		}
		
		public Coupler CouplerReference
		{
			get {
				return Coupler.IEC711;
			}
		}
		
		public InputStimulus InputStimulusReference
		{
			get {
				return InputStimulus.Soft;
			}
		}
		
		public Zenrovio.Dormerex.Audiology.Curve LoudReferenceCurve
		{
			get {
				throw new NotSupportedException();
			}
		}
		
		public Zenrovio.Dormerex.Audiology.Curve SoftReferenceCurve
		{
			get {
				throw new NotSupportedException();
			}
		}
		
		public double AirBoneGapPercent
		{
			get {
				return 0.0;
			}
		}
		
		public int BinauralCorrection
		{
			get {
				return 0;
			}
		}
		
		public Client_Type ClientType
		{
			get {
				return Client_Type.Adult;
			}
		}
		
		public int DefaultDigitalVCRange
		{
			get {
				return 0;
			}
		}
		
		public int ExperienceManagerLevel
		{
			get {
				return 0;
			}
		}
		
		public bool IncludeMaxOutputInBestFit
		{
			get {
				return false;
			}
		}
		
		public NalLimiting NalLimiting
		{
			get {
				return NalLimiting.None;
			}
		}

		public int StarNormalMemoryIndex
		{
			get {
				// Queried from the side's instrument on each read rather than stored.
				return _fitting.Instrument(_supportedSide).FindStarNormalMemoryIndex();
			}
		}

		public Side SupportedSide
		{
			get {
				// Converts the fitting side to the audiology Side type the feature interfaces
				// expect.
				return _supportedSide.ToAudSide();
			}
		}
	}
}
