/*
 * Drives one up/down adjustment that moves a whole group of indicators at once, either every voice
 * indicator or every tone indicator held by the IndicatorManager. IndicatorList holds the group's
 * IDs and is rebuilt by RepopulateIndicatorList. Increment and Decrement shift each listed
 * indicator's Level.Position by one step inside an undo transaction, with the manager's
 * position-change events suppressed, and track a running offset in 5 dB steps that becomes
 * PerformanceString. After each change RecalculateAndSetIsMaxAndIsMin refreshes IsMax, IsMin,
 * IsEnabled and IsResetButtonEnabled and raises their events. Reset restores the indicators and
 * derives DefaultLevel from their tapers, and the average-level methods read either the indicators
 * or the audiogram.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Utility;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public sealed class GlobalIndicator : IUpDownAdjustment, IToolTipAdjustment
	{

		/// <summary>
		/// These two defaults are static and not const, so they can be changed at run time; Reset
		/// uses the voice default whenever the list is empty.
		/// </summary>
		internal static int TONE_DEFAULT_LEVEL = 75;
		internal static int VOICE_DEFAULT_LEVEL = 90;

		/// <summary>
		/// Added to the audiogram average after it is rounded to a multiple of 5 in
		/// GetAudiogramAverageLevel.
		/// </summary>
		private const int LEVEL_OFFSET_THRESHOLD_SPEECH = 35;
		private const int LEVEL_OFFSET_THRESHOLD_TONE = 30;

		public event EventHandler EnabledChanged;
		public event EventHandler IsResetButtonEnabledChanged;
		public event EventHandler PerformanceStringChanged;


		/// <summary>
		/// Floors on the result of GetAudiogramAverageLevel, for tone and voice respectively.
		/// </summary>
		private const int TONE_MIN_LEVEL = 75;
		private const int SPEECH_MIN_LEVEL = 80;

		/// <summary>
		/// Net dB shift applied through Increment and Decrement since the last
		/// ResetPerformanceString; it always moves in steps of 5.
		/// </summary>
		private int m_globalOffset;
		private readonly IndicatorManager m_indicatorMgr;
		private IAudiologyInstrument m_parentInstrument;
		private string m_globalPerformanceString = String.Empty;
		/// <summary>
		/// Only ever Voice or Tone; it picks which indicators RepopulateIndicatorList takes into
		/// the group.
		/// </summary>
		private readonly IndicatorPresentationType m_type = IndicatorPresentationType.Voice;
		private bool m_Enabled = true;
		private bool m_ResetButtonEnabled;
		private double m_defaultLevel;

		public GlobalIndicator(IndicatorManager im, IndicatorPresentationType type)
		{
			IndicatorList = new List<IndicatorID>();
			m_indicatorMgr = im;
			// Any value other than Voice is treated as Tone.
			m_type = (type == IndicatorPresentationType.Voice ? IndicatorPresentationType.Voice : IndicatorPresentationType.Tone);
			if (m_type == IndicatorPresentationType.Tone)
			{
				m_defaultLevel = TONE_DEFAULT_LEVEL;
			}
			else
			{
				m_defaultLevel = VOICE_DEFAULT_LEVEL;
			}
			IndicatorList.Clear();
		}

		#region IAdjustment members

		public IAudiologyInstrument AudiologyInstrument
		{
			get
			{
				return m_parentInstrument;
			}
			// The value must not be null, because its Definition is read at once; assigning it
			// replaces any DefaultLevel set earlier, and the Serenade shell code gives 95 for both
			// voice and tone.
			set
			{
				m_parentInstrument = value;
				if (m_parentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Serenade)
				{
					m_defaultLevel = 95;
				}
				else if (m_type == IndicatorPresentationType.Voice)
				{
					m_defaultLevel = VOICE_DEFAULT_LEVEL;
				}
				else
				{
					m_defaultLevel = TONE_DEFAULT_LEVEL;
				}
			}
		}

		public List<IndicatorID> IndicatorList
		{
			get;
			set;
		}

		public double DefaultLevel
		{
			get
			{
				return m_defaultLevel;
			}
			set
			{
				m_defaultLevel = value;
			}
		}

		public string PerformanceString
		{
			get
			{
				// An empty group always shows an empty string, even if an offset text is still
				// stored.
				if (IndicatorList.Any() == false)
				{
					return string.Empty;
				}
				return m_globalPerformanceString;
			}
			private set
			{
				// PerformanceStringChanged fires only when the text actually differs.
				if (m_globalPerformanceString != value)
				{
					m_globalPerformanceString = value;
					if (PerformanceStringChanged != null)
					{
						PerformanceStringChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public bool IsEnabled
		{
			get { return m_Enabled; }
			// Unlike PerformanceString, this setter raises its event on every assignment, even
			// when the value is unchanged.
			private set
			{
				m_Enabled = value;
				if (EnabledChanged != null)
				{
					EnabledChanged(this, EventArgs.Empty);
				}
			}
		}

		public bool IsResetButtonEnabled
		{
			get { return m_ResetButtonEnabled; }
			private set
			{
				m_ResetButtonEnabled = value;
				if (IsResetButtonEnabledChanged != null)
				{
					IsResetButtonEnabledChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Both tooltip texts are always null here.
		/// </summary>
		public string ToolTipTextWithSide
		{
			get
			{
				return null;
			}
		}

		public string ToolTipTextBase
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Rebuilds the group from every indicator in the manager, in the order its Values
		/// enumerate: voice groups take the IsVoice indicators and tone groups take the rest.
		/// </summary>
		public void RepopulateIndicatorList()
		{
			IndicatorList.Clear();
			foreach (IIndicator i in m_indicatorMgr.Indicators.Values)
			{
				if ((m_type == IndicatorPresentationType.Voice && i.IsVoice) || (m_type != IndicatorPresentationType.Voice && !i.IsVoice))
					IndicatorList.Add(i.ID);
			}
		}

		/// <summary>
		/// Plain mean of Level.Value over the group, falling back to DefaultLevel for an empty
		/// group; for example, levels 80, 85 and 90 give 85.
		/// </summary>
		public double CurrentAverageLevel()
		{
			if (IndicatorList.Count == 0)
				return DefaultLevel;

			return IndicatorList.Average(i => m_indicatorMgr.Indicators[i].Level.Value);
		}

		/// <summary>
		/// Averages only group members whose Enable and Alert switches are both at position One,
		/// and returns NaN when there are none.
		/// </summary>
		public double AlertCueAverageLevel()
		{
			double val = double.NaN;

			IndicatorID[] alertIndicators = m_indicatorMgr.Indicators.Values
				.Where(i => i.Enable != null && i.Alert != null && i.Enable.Position == (int)Switch.StandardPositions.One && i.Alert.Position == (int)Switch.StandardPositions.One)
				.Select(i => i.ID).ToArray();

			if (alertIndicators.Any())
			{
				IndicatorID[] alertIndicatorsInIndicatorList = IndicatorList.Where(i => alertIndicators.Contains(i)).ToArray();
				if (alertIndicatorsInIndicatorList.Any())
					val = alertIndicatorsInIndicatorList.Average(i => m_indicatorMgr.Indicators[i].Level.Value);
			}

			return val;
		}

		/// <summary>
		/// Averages group members that are enabled at position One and are not voice indicators,
		/// and returns NaN when none qualify, which is always the case for a voice group.
		/// </summary>
		public double CueAverageToneLevel()
		{
			double val = double.NaN;

			IndicatorID[] toneIndicators = m_indicatorMgr.Indicators.Values.Where(i => i.Enable != null && i.Enable.Position == (int)Switch.StandardPositions.One && i.IsVoice == false).Select(i => i.ID).ToArray();

			if (toneIndicators.Any())
			{
				IndicatorID[] tonesInIndicatorList = IndicatorList.Where(i => toneIndicators.Contains(i)).ToArray();
				if (tonesInIndicatorList.Any())
					val = tonesInIndicatorList.Average(i => m_indicatorMgr.Indicators[i].Level.Value);
			}

			return val;
		}

		/// <summary>
		/// Voice levels are capped at 110 for BTE products and at 100 otherwise; tone levels are
		/// not capped. AudiologyInstrument must be set before this is called.
		/// </summary>
		public double CurrentAverageLevelUsingAudiogram(IFittingMdaV1 mda)
		{
			double level = GetAudiogramAverageLevel(mda);
			if (m_type == IndicatorPresentationType.Voice)
				level = Math.Min(level, AudiologyInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.BTE ? 110 : 100);
			return level;
		}

		public void Reset()
		{
			// Position-change events stay off while each indicator resets, so listeners see no
			// burst of separate changes.
			m_indicatorMgr.SuppressPositionChangeEvents = true;
			IsEnabled = true;

			double taperSum = 0.0;

			foreach (IndicatorID i in IndicatorList)
			{
				m_indicatorMgr.Indicators[i].Reset();
				// Sums the taper value at each indicator's position after its reset.
				taperSum += ((IndicatorBase)m_indicatorMgr.Indicators[i]).Level.Taper[((IndicatorBase)m_indicatorMgr.Indicators[i]).Level.Position];
			}

			if (IndicatorList.Count == 0)
			{
				//We need to explicitly reset to defaults here or a flashback can reset the default levels to the levels that were adjusted by the previous GlobalMin click
				m_defaultLevel = GlobalIndicator.VOICE_DEFAULT_LEVEL;
			}
			else
			{
				// round to the nearest 5 - this is to ensure the GlobalMax (which uses these levels) have the proper level in the event they were set with a fine tune adjustment
				m_defaultLevel = (Math.Round(taperSum / IndicatorList.Count / 5.0, 0, MidpointRounding.AwayFromZero) * 5.0);
			}

			m_indicatorMgr.SuppressPositionChangeEvents = false;

			// The group is rebuilt after resetting, then the min and max flags are recomputed, and
			// the offset text returns to "=".
			RepopulateIndicatorList();
			RecalculateAndSetIsMaxAndIsMin();
			ResetPerformanceString();
		}
		#endregion

		/// <summary>
		/// Returns 90 when there is no audiogram. Otherwise it takes this side's threshold curve,
		/// using a combined curve when the other side's audiogram is similar, converts the 500,
		/// 1000 and 2000 Hz values from HL to SPL and averages them. The mean is rounded to a
		/// multiple of 5, the offset is added and the floor applied: SPL values 40, 45 and 52 give
		/// 45.67, then 45, then 80 for voice or 75 for tone.
		/// </summary>
		private double GetAudiogramAverageLevel(IFittingMdaV1 mda)
		{
			Audiogram audiogram = mda.GetAudiogramCopy(true);
			if (audiogram == null)
				return 90;
			Side side = mda.Side;
			AudiogramCurve curve = audiogram.GetATLOrBoneThresholdCurve(side, mda.FittingFormula);

			FittingFormula thisSideFormula = mda.FittingFormula;

			// With no other-side instrument the null-conditional gives null and the curve is used
			// on its own.
			IFittingMdaV1 otherSideMda = (IFittingMdaV1)this.AudiologyInstrument.GetOtherSideInstrument()?.FittingMDA;
			if (otherSideMda != null)
			{
				FittingFormula otherSideFormula = otherSideMda.FittingFormula;
				AudiogramCurve otherSideCurve = otherSideMda.GetAudiogramCopy(true).GetATLOrBoneThresholdCurve(side.OtherSide(), otherSideMda.FittingFormula);
				if (AudiogramProcessor.AreAudiogramsSimilar(curve, otherSideCurve, thisSideFormula, otherSideFormula))
				{
					curve = AudiogramProcessor.CombinedAudiogram(curve, otherSideCurve, thisSideFormula).GetATLCurve(side);
				}
			}

			Curve thresholds = new Curve(Audiogram.FREQUENCIES);
			// The curve is resampled onto Audiogram.FREQUENCIES; the casts to long below cut off
			// any fractional part of the thresholds.
			thresholds.Copy(Audiogram.TranslateATLCurve(curve), InterpolationType.Decreasing);

			double average = (Corrections.FromHLToSPL(500, (long)thresholds[500]) +
				  Corrections.FromHLToSPL(1000, (long)thresholds[1000]) +
				  Corrections.FromHLToSPL(2000, (long)thresholds[2000])) / 3.0;

			if (m_type == IndicatorPresentationType.Voice)
			{
				return Math.Max(Math.Round(average / 5.0, 0, MidpointRounding.AwayFromZero) * 5.0 + LEVEL_OFFSET_THRESHOLD_SPEECH, SPEECH_MIN_LEVEL);
			}

			return Math.Max(Math.Round(average / 5.0, 0, MidpointRounding.AwayFromZero) * 5.0 + LEVEL_OFFSET_THRESHOLD_TONE, TONE_MIN_LEVEL);
		}

		private int GlobalOffset
		{
			get
			{
				return m_globalOffset;
			}
			set
			{
				m_globalOffset = value;
				// Zero shows as "=", otherwise a signed value such as "+10 dB" or "-5 dB"; setting
				// the text raises PerformanceStringChanged when it changes.
				PerformanceString = (value == 0) ? "=" : String.Format(CultureInfo.InvariantCulture, "{0:+#;-#} dB", m_globalOffset);
			}
		}

		/// <summary>
		/// Enabled when any group member has an Enable switch away from position Zero; an empty
		/// group is disabled.
		/// </summary>
		private void SetEnabled()
		{
			bool enable = false;

			foreach (IndicatorID i in IndicatorList)
			{
				if (m_indicatorMgr.Indicators[i].Enable != null && m_indicatorMgr.Indicators[i].Enable.Position != (int)Switch.StandardPositions.Zero)
				{
					enable = true;
					break;
				}
			}

			IsEnabled = enable;
		}

		/// <summary>
		/// The reset button is enabled by a nonzero offset or by any enabled member whose own
		/// LevelPerformanceString is not "=".
		/// </summary>
		private void SetResetButtonEnabled()
		{
			bool enableResetButton = false;

			if (GlobalOffset != 0)
			{
				enableResetButton = true;
			}

			foreach (IndicatorID i in IndicatorList)
			{
				if ((m_indicatorMgr.Indicators[i].Enable != null && m_indicatorMgr.Indicators[i].Enable.Position != (int)Switch.StandardPositions.Zero) &&
					m_indicatorMgr.Indicators[i].LevelPerformanceString != "=")
				{
					enableResetButton = true;
					break;
				}
			}

			IsResetButtonEnabled = enableResetButton;
		}

		/// <summary>
		/// Zeroes the offset text without moving any indicator, then refreshes both enabled flags.
		/// </summary>
		public void ResetPerformanceString()
		{
			GlobalOffset = 0;
			SetEnabled();
			SetResetButtonEnabled();
		}

		#region IUpDownAdjustment members

		/// <summary>
		/// Only members whose Enable is at One are checked, and those with a null Enable are
		/// skipped, so an empty group reports both IsMax and IsMin as true. Each event fires only
		/// when its flag actually flips.
		/// </summary>
		internal void RecalculateAndSetIsMaxAndIsMin()
		{
			bool oldIsMaxValue = IsMax;
			bool oldIsMinValue = IsMin;

			IsMax = true;

			foreach (IndicatorID i in IndicatorList)
			{
				if (((IndicatorBase)m_indicatorMgr.Indicators[i]).Enable?.Position == (int)Switch.StandardPositions.One && !((IndicatorBase)m_indicatorMgr.Indicators[i]).Level.IsMax)
				{
					IsMax = false;
					break;
				}
			}

			IsMin = true;

			foreach (IndicatorID i in IndicatorList)
			{
				if (((IndicatorBase)m_indicatorMgr.Indicators[i]).Enable?.Position == (int)Switch.StandardPositions.One && !((IndicatorBase)m_indicatorMgr.Indicators[i]).Level.IsMin)
				{
					IsMin = false;
					break;
				}
			}

			if ((IsMax != oldIsMaxValue) && (IsMaxChanged != null))
			{
				IsMaxChanged(this, EventArgs.Empty);
			}

			if ((IsMin != oldIsMinValue) && (IsMinChanged != null))
			{
				IsMinChanged(this, EventArgs.Empty);
			}

			SetEnabled();
			SetResetButtonEnabled();
		}

		public event EventHandler IsMaxChanged;
		public event EventHandler IsMinChanged;
		public bool IsMax
		{
			get;
			private set;
		}

		public bool IsMin
		{
			get;
			private set;
		}

		/// <summary>
		/// Does nothing when already at the maximum.
		/// </summary>
		public void Increment()
		{
			if (IsMax) { return; }

			// The parent must be an AudiologyInstrumentBase, or this cast throws before any undo
			// transaction begins.
			AudiologyInstrumentBase parentInstrument = (AudiologyInstrumentBase)m_parentInstrument;

			// The UndoText passed here is always null.
			string undoText = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, true);

			parentInstrument.FireUndoTransactionBegin(undoText);

			m_indicatorMgr.SuppressPositionChangeEvents = true;

			try
			{
				// Every target position is taken before any is applied, and every group member
				// moves, enabled or not. Each Level.Position goes down by one while the offset
				// goes up by 5.
				Dictionary<IndicatorID, int> oldGlobalMaxPositionLookup = IndicatorList.ToDictionary(iid => iid, iid => ((IndicatorBase)m_indicatorMgr.Indicators[iid]).Level.Position - 1);

				foreach (IndicatorID i in oldGlobalMaxPositionLookup.Keys)
				{
					((IndicatorBase)m_indicatorMgr.Indicators[i]).Level.Position = oldGlobalMaxPositionLookup[i];
				}

				GlobalOffset += 5;
			}
			finally
			{
				// The finally block closes the undo transaction and lifts event suppression even
				// if setting a position throws; the flags are recomputed only after events are
				// back on.
				parentInstrument.FireUndoTransactionEnd();
				m_indicatorMgr.SuppressPositionChangeEvents = false;

				RecalculateAndSetIsMaxAndIsMin();
			}
		}

		/// <summary>
		/// Mirror of Increment: it does nothing at the minimum, raises each Level.Position by one
		/// and lowers the offset by 5, using the same undo and suppression order.
		/// </summary>
		public void Decrement()
		{
			if (IsMin) { return; }

			AudiologyInstrumentBase parentInstrument = (AudiologyInstrumentBase)m_parentInstrument;

			string undoText = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, false);

			parentInstrument.FireUndoTransactionBegin(undoText);

			m_indicatorMgr.SuppressPositionChangeEvents = true;

			try
			{
				Dictionary<IndicatorID, int> oldGlobalMaxPositionLookup = IndicatorList.ToDictionary(iid => iid, iid => ((IndicatorBase)m_indicatorMgr.Indicators[iid]).Level.Position + 1);
				foreach (IndicatorID i in oldGlobalMaxPositionLookup.Keys)
				{
					((IndicatorBase)m_indicatorMgr.Indicators[i]).Level.Position = oldGlobalMaxPositionLookup[i];
				}
				GlobalOffset -= 5;
			}
			finally
			{
				parentInstrument.FireUndoTransactionEnd();
				m_indicatorMgr.SuppressPositionChangeEvents = false;

				RecalculateAndSetIsMaxAndIsMin();
			}
		}

		/// <summary>
		/// Always null, and passed as such to FormatUndoText by Increment and Decrement.
		/// </summary>
		public string UndoText
		{
			get
			{
				return null;
			}
		}

		#endregion
	}
}
