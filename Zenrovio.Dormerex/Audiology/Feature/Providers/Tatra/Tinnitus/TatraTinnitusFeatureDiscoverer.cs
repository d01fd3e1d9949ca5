using System;
using System.ComponentModel.Composition;
using Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// Found by a Tatra feature builder's composition. The feature is supported when the builder
	/// composed in the tinnitus support token (the definition supports tinnitus); it lives as long
	/// as the instrument, and is usable once CreateForLongRunning has given every memory its
	/// TinnitusEnabled and TinnitusModulationRate adjustments.
	/// </summary>
	[Export(typeof(IFeatureDiscovery<ILongRunningFeature>))]
	public class TatraTinnitusFeatureDiscoverer : IFeatureDiscovery<ILongRunningFeature>, IFeatureCreator<ITinnitusFeature>, ILongRunningFeature
	{
		private readonly TatraInstrument _instrument;
		private bool _created;

		[ImportingConstructor]
		public TatraTinnitusFeatureDiscoverer(TatraInstrument instrument)
		{
			_instrument = instrument;
			Feature = new Lazy<ITinnitusFeature>(() => new TatraTinnitusFeature(_instrument));
		}

		[Import(AllowDefault = true)]
		public TinnitusFeatureSupportToken SupportToken { get; set; }

		public bool IsFeatureSupported
		{
			get { return SupportToken != null; }
		}

		public bool IsFeatureUsable
		{
			get { return IsFeatureSupported && _created; }
		}

		/// <summary>
		/// The instrument itself: the feature ends with it.
		/// </summary>
		public IDisposable Lifetime
		{
			get { return IsFeatureSupported ? _instrument : null; }
		}

		public Lazy<ITinnitusFeature> Feature { get; private set; }

		public void CreateForLongRunning()
		{
			foreach (var memory in _instrument.GetAllMemories())
			{
				var hiaMemory = memory as HIAMemory;
				if (hiaMemory == null)
					continue;

				if (hiaMemory.Adjustments[TinnitusEnabledAdjustment.AdjustmentName] == null)
					HIAInstrumentBuilder.AddMemoryAdjustment(new TinnitusEnabledAdjustment(), hiaMemory);
				if (hiaMemory.Adjustments[TinnitusModulationRateAdjustment.AdjustmentName] == null)
					HIAInstrumentBuilder.AddMemoryAdjustment(new TinnitusModulationRateAdjustment(), hiaMemory);
			}
			_created = true;
		}
	}
}
