/*
 * Exposes the inherited m_parentInstrument field as a read-only ParentInstrument for adjustments
 * that belong to an instrument.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public abstract class InstrumentAdjustmentBase : AdjustmentBase, IInstrumentAdjustment
	{
		#region Public Properties

		public IAudiologyInstrument ParentInstrument
		{
			get { return m_parentInstrument; }
		}

		#endregion
	}
}
