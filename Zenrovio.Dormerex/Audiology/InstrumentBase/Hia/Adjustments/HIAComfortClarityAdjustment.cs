/*
 * Converts a taper position into the device-wide PersonalizationLimitMult parameter in the device
 * features block, and converts it back again. Internal and external position changes both go
 * through ChangeThingsThatAffectMyself, which writes the taper value and refreshes the display
 * string. The external path also calls a hook that does nothing. A sync reads the stored value and
 * finds the nearest taper position. It then either adopts that position without writing (trusted)
 * or applies it through the normal internal set (untrusted). The taper that every other method
 * indexes is looked up when the parent instrument is set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Writes one device-wide personalization value. The tooltips describe five steps from -5 to +5
	/// in 2.5 increments.
	/// </summary>
	public class HIAComfortClarityAdjustment : HIAInstrumentAdjustmentBase
	{
		// MemBlockDeviceFeaturesBlock 1270 PersonalizationLimitMult

		public HIAComfortClarityAdjustment()
		{
			m_name = "ComfortToClarity";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperComfortClarityTooltip);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsTaperComfortClarityUndoText);
			m_undoTextType = UndoTextType.IncludesSetting;
		}

		protected override void OnParentSet()
		{
			// The taper is found by a literal name rather than by m_name. Both hold the same text,
			// so renaming m_name alone would not change which taper is loaded.
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("ComfortToClarity");
			LoadPersonalizationToolTipList();

			// Fills the display strings with position numbers 0, 1, 2 and so on. This assumes
			// PerformanceStringList already has one slot per position.
			for (int i = 0; i < PerformanceStringList.Length; i++)
			{
				PerformanceStringList[i] = i.ToString(CultureInfo.CurrentCulture);
			}
		}

		private void LoadPersonalizationToolTipList()
		{
			List<string> personalizationToolTipList = new List<string>();

			string tooltipPrefix = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsPersonalizationToolTipPrefix);
			string tooltipSufix = AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentsPersonalizationToolTipSufix);

			// The five entries follow taper positions 0 to 4, and the "<side>" placeholder is left
			// in the text as it is.
			personalizationToolTipList.Add(string.Format(CultureInfo.CurrentCulture, "{0} <side>: -5 {1}", tooltipPrefix,  tooltipSufix));
			personalizationToolTipList.Add(string.Format(CultureInfo.CurrentCulture, "{0} <side>: -2.5 {1}", tooltipPrefix, tooltipSufix));
			personalizationToolTipList.Add(string.Format(CultureInfo.CurrentCulture, "{0} <side>: 0 {1}", tooltipPrefix, tooltipSufix));
			personalizationToolTipList.Add(string.Format(CultureInfo.CurrentCulture, "{0} <side>: +2.5 {1}", tooltipPrefix, tooltipSufix));
			personalizationToolTipList.Add(string.Format(CultureInfo.CurrentCulture, "{0} <side>: +5 {1}", tooltipPrefix, tooltipSufix));

			m_ToolTipList = personalizationToolTipList.ToArray();
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			ChangeThingsThatAffectOtherAdjustments();
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument ai = (HIAInstrument)ParentInstrument;
			double paramValueAsTaperValue = Value;
			// Only one block is read, not a per-memory block, so every memory shares this value.
			double firmwarePos = ai.GetParamValue(MemoryTypeID.MemBlockDeviceFeaturesBlock, ParamIdentifier.PersonalizationLimitMult);
			int curPosition = Position;
			// For example, with the steps the tooltips describe (-5, -2.5, 0, +2.5, +5), a stored
			// 1.0 is nearest to 0 and maps to position 2.
			int newPosition = Taper.FindNearestPositionForValue(firmwarePos);

			if (curPosition == newPosition)
			{
				if (!trusted)
				{
					// An untrusted sync that finds the same position but a different stored value
					// rewrites the parameter from the taper.
					if (paramValueAsTaperValue != firmwarePos)
					{
						OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(curPosition, newPosition, newPosition));
					}
				}
			}
			else
			{
				if (trusted)
				{
					// Trusted firmware wins. The position and its text are adopted and nothing is
					// written back.
					SetPositionInternallyWithoutParameterChanges(newPosition);
					CalculateAndSetPerformanceString(newPosition);
				}
				else
				{
					// An untrusted change uses the ordinary internal set instead of the no-write
					// call used for trusted syncs.
					SetPositionInternally(newPosition);
				}
			}
		}

		public override AdjustmentType AdjustmentType => AdjustmentType.UserControl;

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
			// The position indexes the taper directly, so it must lie within the taper's range.
			double value = Taper[e.NewPosition];
			// The taper value is written, not the position index.
			hiaInstrument.SetParamValue(MemoryTypeID.MemBlockDeviceFeaturesBlock, ParamIdentifier.PersonalizationLimitMult,  value);
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		/// <summary>
		/// Left empty, so an external change here updates no other adjustment.
		/// </summary>
		private static void ChangeThingsThatAffectOtherAdjustments()
		{
		}

		protected void CalculateAndSetPerformanceString(int position)
		{
			// Filled on first use, this list replaces the numbered strings set in OnParentSet.
			if (!m_performanceListFilled)
			{
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
				m_performanceListFilled = true;
			}
			// The position must be a valid index into the filled list.
			SetPerformanceString(m_performanceStringList[position]);
		}
	}
}
