/*
 * Maps a four-position control onto the ExperienceManagerLevel value in the fitting data. When the
 * position is changed externally, it also shifts the band gains of each enabled memory by
 * per-channel steps taken from an XML table. An internal change or a parameter sync only writes
 * the level and refreshes the performance text. An external change writes the level, calls the
 * DoCompetitiveFit hook and then applies the band offset. The offset depends on the audiogram's
 * pure-tone average, which picks one row of gain offsets per level from
 * ExperienceManagerLevel.xml. That file is read once per instance into hashExpMgrLevels and kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;

    public class HIAExperienceManagerLevelAdjustment : HIAInstrumentAdjustmentBase, ISwapFitAction
    {
        /// <summary>
        /// Position indices of the control. Only pairs among Conservative, Balanced and
        /// CompetitiveFit produce non-zero band steps, with CompetitiveFit serving as the all-zero
        /// baseline. Moving to AutomaticFeedbackManager leaves band gains untouched.
        /// </summary>
        private static class ExperienceManagerLevelPosition
        {
            internal const int Conservative = 0;
            internal const int Balanced = 1;
            internal const int CompetitiveFit = 2;
            internal const int AutomaticFeedbackManager = 3;
        }

        /// <summary>
        /// Per-level gain tables read from the XML file, keyed by the file's integer Level
        /// attribute, which equals position + 1. Each value is a Hashtable mapping PTA text to a
        /// comma-separated offset string. The field is null until the first offset calculation
        /// needs it.
        /// </summary>
        private Hashtable hashExpMgrLevels;

        public HIAExperienceManagerLevelAdjustment()
        {
            m_name = "ExperienceManagerLevel";
            // Starts at CompetitiveFit, whose table steps are all zero.
            m_position = ExperienceManagerLevelPosition.CompetitiveFit;
            m_undoTextType = UndoTextType.None;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_7126);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_7126);
        }

        #region IAdjustment

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.UI; }
        }

        #endregion

        protected override void OnParentSet()
        {
            // The taper is looked up before the performance text is built, because
            // FillPerformanceStringList is handed this.Taper.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            LoadToolTipList();

            CalculateAndSetPerformanceString(m_position);
        }

        private void LoadToolTipList()
        {
            // Holds four tooltip strings, the same count as the position constants above.
            List<string> strList = new List<String>();
            strList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_8022));
            strList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_8023));
            strList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_8024));
            strList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_8101));

            m_ToolTipList = strList.ToArray();
        }

        /// <summary>
        /// Brings Position in line with the ExperienceManagerLevel stored in the fitting data. A
        /// trusted sync moves the control and its text without writing parameters. An untrusted
        /// sync goes through SetPositionInternally instead.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument thisInstrument = (HIAInstrument)ParentInstrument;

            double val = Value;
            double paramValue = ((IFittingMdaV1)thisInstrument.FittingMDA).ExperienceManagerLevel;

            int origPosition = Position;

            // Takes the nearest taper position, so a stored value between or beyond taper values
            // still lands on one of the positions.
            int newPosition = Taper.FindNearestPositionForValue(paramValue);

            if (origPosition != newPosition)
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
            else if (!trusted && val != paramValue)
            {
                // The position already matches, but the stored value differs from the taper value.
                // The level is therefore rewritten as the position index through
                // ChangeThingsThatAffectMyself, which normalizes it; no band offset runs on this
                // path.
                OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(origPosition, newPosition, newPosition));
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Only an external change also shifts band gains; internal changes and syncs just write
        /// the level and text.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Stores the position index itself as the level, not a taper value; the uint cast expects
        /// a non-negative position.
        /// </summary>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((IFittingMdaV1)ParentInstrument.FittingMDA).ExperienceManagerLevel = (uint)e.NewPosition;
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            DoCompetitiveFit(e);
            PerformExperienceLevelOffset(e);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Moves every band of each enabled memory by the table difference between the old and new
        /// level. Nothing is done when the new level is AutomaticFeedbackManager. All changes
        /// happen inside one adjustment-change transaction.
        /// </summary>
        private void PerformExperienceLevelOffset(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition < ExperienceManagerLevelPosition.AutomaticFeedbackManager)
            {
                using (ParentInstrument.BeginAdjustmentChangeTransaction())
                {
                    HIAInstrument objHia = (HIAInstrument)ParentInstrument;
                    // Relative steps per DSP channel, indexed like MSGFrequencies. They are all
                    // zeros when the audiogram lacks a PTA frequency or the level pair has no
                    // case, and the bands then stay where they are.
                    int[] intPositionForExperienceManagerByBand = GetRelativePositionForExperienceManagerByBand(objHia, e.OldPosition, e.NewPosition);
                    int[] modelMSGFrequencies = this.ParentInstrument.Model.MSGFrequencies;
                    bool linkedMemoriesUpdated = false;
                    // The star/normal memory comes first. Of the linked memories, only the first
                    // one reached is adjusted and the rest are skipped.
                    foreach (IMemory objMemory in objHia.GetAllMemoriesWithStarNormalFirst())
                    {
                        if (objMemory.Enabled)
                        {
                            if (objHia.Memories.LinkedMemories.Contains(objMemory))
                            {
                                if (linkedMemoriesUpdated)
                                    continue;
                                else
                                    linkedMemoriesUpdated = true;
                            }

                            // Adjacent-channel limits are suppressed while the bands move and
                            // applied once per memory after the loop, so a band is not clamped
                            // against neighbours that have not moved yet.
                            using (objHia.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope())
                            {
                                for (int intBandIndex = 0; intBandIndex < objMemory.Bands.Count; intBandIndex++)
                                {
                                    // Slots for the DSP channels that fall inside this band; -1
                                    // marks an unused slot.
                                    int[] dspChannelsForBands = Enumerable.ToArray(Enumerable.Repeat(-1, objHia.Model.FrequencySetProvider.MaxFirmwareDSPBands));

                                    #region calculation of dspChannels for the Band

                                    int intCount = 0;

                                    HIABandAdjustment objBand = (HIABandAdjustment)objMemory.Adjustments["Band" + intBandIndex];

                                    int currentBandLowFreq = objMemory.Bands[intBandIndex].LowFrequency;
                                    int currentBandHighFreq = objMemory.Bands[intBandIndex].HighFrequency;

                                    foreach (int intFreq in modelMSGFrequencies)
                                    {
                                        if (intFreq >= currentBandLowFreq && intFreq <= currentBandHighFreq)
                                        {
                                            // Array.IndexOf returns the first index of that
                                            // frequency, which serves as the DSP channel number
                                            // used to index the step array.
                                            dspChannelsForBands[intCount] = Array.IndexOf(modelMSGFrequencies, intFreq);
                                            intCount++;
                                        }
                                    }

                                    #endregion

                                    IList<int> values = new List<int>();
                                    foreach (int item in Enumerable.Where(dspChannelsForBands, item => item != -1))
                                    {
                                        values.Add(intPositionForExperienceManagerByBand[item]);
                                    }

                                    // When raising the level, the largest channel step in the band
                                    // is used; otherwise the smallest. Example: steps {1, 2} going
                                    // from Conservative to Balanced give 2, so the band position
                                    // drops by 2. The band must contain at least one MSG frequency
                                    // for Max or Min to have a value.
                                    int intPositionToUse = e.NewPosition - e.OldPosition > 0 ? Enumerable.Max(values) : Enumerable.Min(values);
                                    objBand.Position -= intPositionToUse;
                                }
                            }

                            objMemory.ApplyAdjacentChannelConstraint();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; does nothing here and runs before the band offset.
        /// </summary>
        protected virtual void DoCompetitiveFit(AdjustmentPositionChangeAttemptedEventArgs e) { }

        /// <summary>
        /// Builds the position-to-text list from the taper once per instance, then shows the entry
        /// at the given position, which must lie inside that list.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Computes the pure-tone average of the translated audiogram curve for this side at 500,
        /// 1000, 2000 and 4000 Hz. Example: losses of 40, 50, 60 and 70 give 55. Returns false with
        /// 0 if any of those frequencies is absent from the curve.
        /// </summary>
        private static bool TryCalculatePTA(HIAInstrument hia, out double pta)
        {
            ReadOnlyCollection<int> frequencies = new List<int>() { 500, 1000, 2000, 4000 }.AsReadOnly();
            double patsum = 0.0;
            Curve hearingLossCurve = Audiogram.TranslateATLCurve(((IFittingMdaV1)hia.FittingMDA).GetAudiogramCopy(true).GetATLCurve(hia.Side));
            foreach (int frequency in frequencies)
            {
                if (!hearingLossCurve.ContainsKey(frequency))
                {
                    pta = 0.0;
                    return false;
                }
                patsum += hearingLossCurve[frequency];
            }
            pta = patsum / frequencies.Count;
            return true;
        }

        /// <summary>
        /// Returns, per DSP channel, how many band positions to subtract when going from
        /// currentLevel to newLevel. Levels are looked up in the table as level + 1, and
        /// CompetitiveFit needs no row because its steps are all zero. Any pair without a case
        /// below yields all zeros, including equal levels and AutomaticFeedbackManager.
        /// </summary>
        private int[] GetRelativePositionForExperienceManagerByBand(HIAInstrument hia, int currentLevel, int newLevel)
        {
            int maxDspBands = hia.Model.FrequencySetProvider.MaxFirmwareDSPBands;
            int[] retArray = Enumerable.ToArray(Enumerable.Repeat(0, maxDspBands));

            double pta;
            if (!TryCalculatePTA(hia, out pta))
                return retArray;

            int[] oldPositonsForExperienceManagerByBand = Enumerable.ToArray(Enumerable.Repeat(0, maxDspBands));
            int[] newPositonsForExperienceManagerByBand = Enumerable.ToArray(Enumerable.Repeat(0, maxDspBands));

            // The table is read on first use for the DSP channel count current at that time, then
            // reused.
            if (hashExpMgrLevels == null)
            {
                hashExpMgrLevels = new Hashtable();
                ReadExperienceManagerFile(hashExpMgrLevels, maxDspBands);
            }

            if (currentLevel == ExperienceManagerLevelPosition.CompetitiveFit ||
                hashExpMgrLevels.ContainsKey(currentLevel + 1))
            {
                if (newLevel == ExperienceManagerLevelPosition.CompetitiveFit ||
                    hashExpMgrLevels.ContainsKey(newLevel + 1))
                {
                    //Calculate the OldPositons
                    if (currentLevel != ExperienceManagerLevelPosition.CompetitiveFit)
                    {
                        PopulateDspBands(pta, currentLevel, oldPositonsForExperienceManagerByBand);
                    }

                    //Calculate the NewPositons
                    if (newLevel != ExperienceManagerLevelPosition.CompetitiveFit)
                    {
                        PopulateDspBands(pta, newLevel, newPositonsForExperienceManagerByBand);
                    }

                    //Assigning the Old and New positons based as per the soruce and destination Exp Levels
                    int[] endPositions = retArray;
                    // startPositions or endPositions may point at retArray itself. This still
                    // gives the right result because retArray holds zeros and each element is read
                    // before it is written in the loop below.
                    int[] startPositions = retArray;

                    switch (currentLevel)
                    {
                        case ExperienceManagerLevelPosition.Conservative:
                            switch (newLevel)
                            {
                                case ExperienceManagerLevelPosition.Balanced:
                                    endPositions = oldPositonsForExperienceManagerByBand;
                                    startPositions = newPositonsForExperienceManagerByBand;
                                    break;
                                case ExperienceManagerLevelPosition.CompetitiveFit:
                                    endPositions = oldPositonsForExperienceManagerByBand;
                                    startPositions = retArray;
                                    break;
                            }
                            break;

                        case ExperienceManagerLevelPosition.Balanced:
                            switch (newLevel)
                            {
                                case ExperienceManagerLevelPosition.Conservative:
                                    endPositions = oldPositonsForExperienceManagerByBand;
                                    startPositions = newPositonsForExperienceManagerByBand;
                                    break;
                                case ExperienceManagerLevelPosition.CompetitiveFit:
                                    endPositions = oldPositonsForExperienceManagerByBand;
                                    startPositions = retArray;
                                    break;
                            }
                            break;

                        case ExperienceManagerLevelPosition.CompetitiveFit:
                            switch (newLevel)
                            {
                                case ExperienceManagerLevelPosition.Conservative:
                                    endPositions = retArray;
                                    startPositions = newPositonsForExperienceManagerByBand;
                                    break;
                                case ExperienceManagerLevelPosition.Balanced:
                                    endPositions = retArray;
                                    startPositions = newPositonsForExperienceManagerByBand;
                                    break;
                            }
                            break;
                    }

                    //Calculating the Relative change in Band Adjust
                    for (int i = 0; i < retArray.Length; i++)
                    {
                        // Example, Conservative to Balanced: table steps of 3 and 1 give 1 - 3 =
                        // -2. The caller's Position -= -2 then raises that band by 2.
                        retArray[i] = startPositions[i] - endPositions[i];
                    }
                }
            }
            return retArray;
        }

        #region Hash population and calculation methods

        /// <summary>
        /// Fills positions with the steps from this level's row whose PTA key best matches pta.
        /// </summary>
        private void PopulateDspBands(double pta, int level, int[] positions)
        {
            Hashtable expMgrLevel = (Hashtable)hashExpMgrLevels[level + 1];
            string bestKey = FindBestKeyForPTA(pta, expMgrLevel);
            string results = (string)expMgrLevel[bestKey];
            SetDspBandsValueByGainOffsets(positions, results);
        }

        /// <summary>
        /// Picks the smallest key at or above pta, or the largest key when pta is above them all.
        /// Example: keys 30, 50 and 70 give 70 for 55, 50 for 50 and 70 for 85. Keys are parsed as
        /// invariant integers.
        /// </summary>
        private string FindBestKeyForPTA(double pta, Hashtable htIndex)
        {
            int max = int.MinValue, bestMin = int.MaxValue;
            string maxKey = string.Empty, bestMinKey = string.Empty;

            foreach (string key in htIndex.Keys)
            {
                int keyValue = Convert.ToInt32(key, CultureInfo.InvariantCulture);
                if (pta <= keyValue && keyValue <= bestMin)
                {
                    bestMin = keyValue;
                    bestMinKey = key;
                }
                if (keyValue > max)
                {
                    max = keyValue;
                    maxKey = key;
                }
            }
            if (bestMinKey == string.Empty)
                bestMinKey = maxKey;

            return bestMinKey;
        }

        /// <summary>
        /// Divides each comma-separated offset by -2 with integer division, truncating toward zero:
        /// -6 becomes 3, -5 becomes 2 and 4 becomes -2. The count must equal the DSP channel count,
        /// or InvalidDataException is thrown.
        /// </summary>
        private void SetDspBandsValueByGainOffsets(int[] positions, string gainOffsets)
        {
            int[] temp = Enumerable.ToArray(Enumerable.Select(gainOffsets.Split(','), n => int.Parse(n.Trim(), CultureInfo.InvariantCulture) / -2));
            if (temp.Length != positions.Length)
                throw new InvalidDataException(String.Format(CultureInfo.InvariantCulture, "SetDspBandsValueByGainOffsets values array length {0} does not match expected positions array length {1}", temp.Length, positions.Length));

            Array.Copy(temp, positions, positions.Length);
        }
        #endregion

        /// <summary>
        /// Reads the table from the config folder. The root must be ExperienceManagerLevel and its
        /// first child must be a Version equal to 2; otherwise InvalidDataException is thrown.
        /// </summary>
        private void ReadExperienceManagerFile(Hashtable hashEML, int dspBandCount)
        {
            string filePath = Path.Combine(SDKAppSettings.ConfigPath, "ExperienceManagerLevel.xml");

            using (XmlTextReader reader = new XmlTextReader(filePath))
            {
                // With a null resolver, no external DTDs or entities are fetched while reading.
                reader.XmlResolver = null;

                if (!reader.IsStartElement("ExperienceManagerLevel"))
                    throw new InvalidDataException("ExperienceManagerLevel.xml is missing ExperienceManagerLevel node");
                reader.ReadStartElement();

                if (!reader.IsStartElement("Version"))
                    throw new InvalidDataException("ExperienceManagerLevel.xml is missing Version node");

                if (reader.ReadElementString() != "2")
                    throw new InvalidDataException("ExperienceManagerLevel.xml is not version 2");
                reader.Read();

                ReadHardwareChannels(reader, hashEML, dspBandCount);
            }
        }

        /// <summary>
        /// Parses only the HardwareChannels blocks whose Count matches the DSP channel count and
        /// skips the others. A missing Count converts to 0. A second matching block would add its
        /// levels again, and Hashtable.Add throws on a duplicate level.
        /// </summary>
        private static void ReadHardwareChannels(XmlTextReader reader, Hashtable hashEML, int dspBandCount)
        {
            while (reader.IsStartElement("HardwareChannels"))
            {
                if (Convert.ToInt32(reader.GetAttribute("Count"), CultureInfo.InvariantCulture) != dspBandCount)
                {
                    reader.ReadToNextSibling("HardwareChannels");
                }
                else
                {
                    reader.Read();
                    reader.MoveToContent();
                    ReadLevelSettings(reader, hashEML);
                }
            }
        }

        /// <summary>
        /// Expects LevelSettings containing LevelSetting elements with a Level attribute, each
        /// holding GainOffsetItem elements with PTA and GainOffsets attributes and no child
        /// content. Each LevelSetting becomes a table from PTA text to offset text, stored under
        /// its integer level. Missing attributes throw ArgumentNullException, and a repeated PTA
        /// within one level makes Hashtable.Add throw.
        /// </summary>
        private static void ReadLevelSettings(XmlTextReader reader, Hashtable hashEML)
        {
            while (reader.IsStartElement("LevelSettings"))
            {
                reader.Read();

                //For each levelsetting.
                while (reader.IsStartElement("LevelSetting"))
                {
                    var levelStr = reader.GetAttribute("Level");
                    if (levelStr == null)
                        throw new ArgumentNullException("levelStr", "ReadLevelSettings LevelSetting is missing Level attribute");
                    int level = XmlConvert.ToInt32(levelStr);
                    reader.Read();

                    Hashtable gainHashTable = new Hashtable();
                    while (reader.IsStartElement("GainOffsetItem"))
                    {
                        var ptaStr = reader.GetAttribute("PTA");
                        if (ptaStr == null)
                            throw new ArgumentNullException("pta", "ReadLevelSettings GainOffsetItem is missing PTA attribute");
                        var gainOffsetsStr = reader.GetAttribute("GainOffsets");
                        if (gainOffsetsStr == null)
                            throw new ArgumentNullException("gainOffsets", "ReadLevelSettings GainOffsetItem is missing GainOffsets attribute");
                        gainHashTable.Add(ptaStr, gainOffsetsStr);
                        reader.Read();
                        reader.MoveToContent();
                    }

                    hashEML.Add(level, gainHashTable);

                    // Consumes the closing LevelSetting tag so the next sibling can be tested.
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                }

                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
            }
        }

        #region ISwapFitAction

        /// <summary>
        /// A swap succeeds only when the source also implements ISwapFitAction and its
        /// PushPositionInto accepts this adjustment. This class's own PushPositionInto refuses, so
        /// two plain instances never swap.
        /// </summary>
        public virtual bool TrySwapFitPosition(IAdjustment sourceAdjustment)
        {
            return sourceAdjustment is ISwapFitAction && ((ISwapFitAction)sourceAdjustment).PushPositionInto(this);
        }

        public virtual bool PushPositionInto(IAdjustment destinationAdjustment)
        {
            return false;
        }
        #endregion
    }
}
