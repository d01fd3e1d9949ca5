using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Data;

namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands
{
    /// <summary>
    /// When Leaving an environment a sound class toggles between two states: in the environment and not in the evironment.
    /// These two states are stored as the most familiar setting (which is the one in the environment) and a negitive delta (which is how much to change when leaving).
    /// This class helps reduce the amount of code neccesary reduce the two offsets to the single current value (which may or may not be the most familiar value returned to).
    /// 
    /// The offsets are still normalized such when they would be set on the fly, they would not be accepted by the instrument.  For example SoftLimitingOutputSPL may have to be increased when leaving the gun environment.
    /// This code in contrast is agnostic about the normalized setting itself.
    /// 
    /// For example the user can be in the classroom modifiy the currently used increase and then return to base.  When they do so the "Not In An Environment" setting will be based on the modification not on the classroom setting.
    /// When the user returns to classroom the new setting will be used.
    /// The old normalized setting in base will be properly normalized instead of using the in-classroom value.
    /// </summary>
    public class MemoryBaseEnvironmentSettingsHelper
    {
        //Values of the ENVIRONMENTCHANGETYPE column
        private const int AbsolutePositionChange = 1;
        /// <summary>
        /// Rows with this change type take the source memory's position plus POSITIONCHANGE as a
        /// relative offset, so leaving and re-entering an environment keeps the wearer's own
        /// changes.
        /// </summary>
        private const int NormalizedDestinationMemory = 2;
        /// <summary>
        /// Rows with this change type give a compression ratio times ten; POSITIONCHANGE must be 10
        /// to 35, or the apply step throws.
        /// </summary>
        private const int IncreaseCrosModeOnly = 3;

        //This is cached data for the current Memory environment, if they are not loaded or the style settings are different than the current instrument then they are loaded.
        private DataSet m_memoryEnvironmentDataSet;

        //Cache settings for the LoadMemoryEnvironmentData, so that it is only loaded if the product family or memory environment has changed
        private int m_environmentCacheWasFilledWithProductFamilyID;
        /// <summary>
        /// All three keys must match the current instrument and environment for the cached DataSet
        /// to be reused; a change in any one of them reloads it.
        /// </summary>
        private int m_environmentCacheWasFilledWithEnviromentID;
        private int m_environmentCacheWasFilledWithStyleID;

        /// <summary>
        /// This method loads environment data to the memory adjustments
        /// </summary>
        /// <param name="nextMemoryEnvironment"></param>
        /// <param name="audiologyInstrument"></param>
        public void LoadEnvironmentData(MemoryEnvironment nextMemoryEnvironment, IAudiologyInstrument audiologyInstrument)
        {
            // Check to see if memory environment data has already been loaded for this product family
            // and environment.
            if (m_memoryEnvironmentDataSet == null ||
                m_environmentCacheWasFilledWithProductFamilyID != audiologyInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID ||
                m_environmentCacheWasFilledWithEnviromentID != (int)nextMemoryEnvironment ||
                (m_environmentCacheWasFilledWithStyleID != audiologyInstrument.Definition.AudiologyInstrumentConfig.StyleID))
            {
                // Created only on a cache miss, so several calls for the same environment and
                // instrument style run the query once.
                IAudiologyMemoryEnvironmentData audiologyMemoryEnvironmentData = (IAudiologyMemoryEnvironmentData)new AudiologyDataFactory().Create("IAudiologyMemoryEnvironmentData");

                //Setting This Flags so that the environment data is only filled the first time it is requested.
                m_environmentCacheWasFilledWithProductFamilyID = audiologyInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID;
                // The keys are stored before the query runs, so if the query throws, the keys
                // already match and a null DataSet is the only thing that makes the next call
                // retry.
                m_environmentCacheWasFilledWithEnviromentID = (int)nextMemoryEnvironment;
                m_environmentCacheWasFilledWithStyleID = audiologyInstrument.Definition.AudiologyInstrumentConfig.StyleID;

                //Getting the offset data for this environment.
                m_memoryEnvironmentDataSet = audiologyMemoryEnvironmentData.GetMemoryEnvironmentOffsets(m_environmentCacheWasFilledWithProductFamilyID,
                    m_environmentCacheWasFilledWithEnviromentID, m_environmentCacheWasFilledWithStyleID);
            }
        }



        /// <summary>
        /// Copies positions from source to destination for relative-offset rows only, without
        /// adding the offset. LoadEnvironmentData must run first, or the DataSet is null and this
        /// throws.
        /// </summary>
        public void NormalizeDestinationMemory(IMemory sourceMemory, IMemory destinationMemory, bool targetMatch)
        {
            IAdjustment sourceAdjustment = null;
            IAdjustment destinationAdjustment = null;

            //Fill adjustments from the DataSet, using the memory (DestinationMemory) sent from Audiology.
            //this will match channel index to index
            foreach (DataRow sourceRow in m_memoryEnvironmentDataSet.Tables[0].Rows)
            {
                string adjustmentName = sourceRow["NAME"].ToString();
                int channelIndex = Convert.ToInt32(sourceRow["CHANNELINDEX"], CultureInfo.InvariantCulture);
                bool includeInTargetMatch = sourceRow["INCLUDEINTARGETMATCH"].ToString() == "Y";

                //if the knob says not do do target match
                //or the target match is done, but this attribute should be processed.(as opposed to solely by the target match)
                if (!targetMatch || includeInTargetMatch)
                {
                    // Absolute and CROS-only rows are skipped here; only relative-offset rows are
                    // copied.
                    if (Convert.ToInt32(sourceRow["ENVIRONMENTCHANGETYPE"], CultureInfo.InvariantCulture) == NormalizedDestinationMemory)
                    {
                        // A channel index of -1 marks a memory-wide adjustment rather than a
                        // per-channel one.
                        if (channelIndex == -1)
                        {
                            destinationAdjustment = destinationMemory.Adjustments[adjustmentName];
                            sourceAdjustment = sourceMemory.Adjustments[adjustmentName];
                        }
                        else
                        {
                            destinationAdjustment = destinationMemory.Channels[channelIndex].Adjustments[adjustmentName];
                            sourceAdjustment = sourceMemory.Channels[channelIndex].Adjustments[adjustmentName];
                        }

                        // A missing source adjustment leaves the destination unchanged. A missing
                        // destination with a present source throws a null reference.
                        if (sourceAdjustment != null)
                        {
                            destinationAdjustment.Position = sourceAdjustment.Position;
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Applies the loaded environment offsets to the destination memory, using the source memory as the base.
        /// Adjustments that do not take their requested position are retried up to 10 times.
        /// </summary>
        /// <param name="targetMatch"></param>
        /// <param name="sourceMemory"></param>
        /// <param name="destinationMemory"></param>
        public void ApplyEnvironmentOffsets(bool targetMatch, IMemory sourceMemory, IMemory destinationMemory)
        {
            IAdjustment sourceAdjustment = null;
            IAdjustment destinationAdjustment = null;

            //Each adjustment that does not take its requested position is stored with that position in two lists.
            //The lists are refilled (but not recreated) on each pass, so that once the list is empty the loops end.

            //Because changing a parameter can change others we can get stuck in a loop continuously changing the destination to match the source
            //So the number of iterations is limited to 10.
            List<IAdjustment> nonconformingAdjustments = new List<IAdjustment>();//There are the ones that changed in the process and
            List<int> amountNeededToCorrectNonconformingAdjustments = new List<int>(); //this is the amount each that needs to be moved to correct it

            List<IAdjustment> adjustmentsInNeedOfFixing = null;
            List<int> amountNeededToCorrect = null;
            IAdjustment currentAdjustment = null;

            // The base-value array has one slot per DataSet row, so the row order must stay the
            // same in both passes over the table.
            int numberOfAdjustments = m_memoryEnvironmentDataSet.Tables[0].Rows.Count;

            int counter = 0;
            // Slots for rows that are skipped or have no source adjustment stay 0, so their offset
            // is applied from 0 rather than from the source value.
            int[] sourceMemorysBaseValues = new int[numberOfAdjustments];

            //This loop captures the properties in the source memory, which are going to be used in the second loop.
            //IT only captures the values on the list to be changed by the environment
            foreach (DataRow item in m_memoryEnvironmentDataSet.Tables[0].Rows)
            {
                string adjustmentName = item["NAME"].ToString();
                int channelIndex = Convert.ToInt32(item["CHANNELINDEX"], CultureInfo.InvariantCulture);
                bool includeInTMatch = item["INCLUDEINTARGETMATCH"].ToString() == "Y";



                //Basically if the packet is going to TMatch and the adjustment shouldn't join in the TMatch then ignore it.
                if (targetMatch && !includeInTMatch)
                {
                    // The counter is advanced even for skipped rows, so slot n always belongs to
                    // row n in the second loop.
                    counter++;//For use with the sourceValues array, so that it lines up the  values.
                    continue;
                }
                else
                {
                    if (channelIndex == -1)
                        sourceAdjustment = sourceMemory.Adjustments[adjustmentName];
                    else
                        sourceAdjustment = sourceMemory.Channels[channelIndex].Adjustments[adjustmentName];

                    if (sourceAdjustment != null)
                        sourceMemorysBaseValues[counter] = sourceAdjustment.Position;

                        // This line is unconditional despite its indentation; the counter advances
                        // whether or not the source adjustment exists.
                        counter++;
                }
            }

            //Unless a target match is done, directionality is turned off in the destination memory.
            IAdjustment directionalMicAdjustment = destinationMemory.Adjustments["Directionality"];
            // This is set before the offsets are applied, so a Directionality row in the DataSet
            // can still override this 0.
            if(directionalMicAdjustment != null && !targetMatch)
                directionalMicAdjustment.Position = 0;

            // Reset so the second loop reads the base values slot by slot in the same row order.
            counter = 0;

            //This loop changes the destination memory using the values that were captured from the source memory in the first loop.
            //When tMatch flag is true only rows that are included in target match are examined.

            //It looks up each attribute and determines what Adjustment it is, then sets its new position in the destination.
            //If the destination does not take the position, it is stored as non conformant.
            foreach (DataRow item in m_memoryEnvironmentDataSet.Tables[0].Rows)
            {
                string adjustmentName = item["NAME"].ToString();
                int channelIndex = Convert.ToInt32(item["CHANNELINDEX"], CultureInfo.InvariantCulture);
                bool includeInTMatch = item["INCLUDEINTARGETMATCH"].ToString() == "Y";

                //Basically if the packet is going to TMatch and the adjustment shouldn't join in the TMatch then ignore it.
                if (targetMatch && !includeInTMatch)
                {
                    counter++;
                    continue;
                }

                // An absolute row writes POSITIONCHANGE directly and never queues a retry; only
                // FeedbackCancellation has a fallback.
                if (Convert.ToInt32(item["ENVIRONMENTCHANGETYPE"], CultureInfo.InvariantCulture) == AbsolutePositionChange)
                {
                    if (channelIndex == -1)
                    {
                        destinationAdjustment = destinationMemory.Adjustments[adjustmentName];
                    }
                    else
                    {
                        destinationAdjustment = destinationMemory.Channels[channelIndex].Adjustments[adjustmentName];
                    }

                    if (destinationAdjustment != null)
                    {
                        // The destination can clamp or reject a value, so the position read back
                        // can differ from the value written.
                        int newPosition = Convert.ToInt32(item["POSITIONCHANGE"], CultureInfo.InvariantCulture);
                        destinationAdjustment.Position = newPosition;

                        //If feedback cancellation does not take the requested position it is turned off.
                        if (adjustmentName == "FeedbackCancellation" && destinationAdjustment.Position != newPosition)
                        {
                            destinationAdjustment.Position = 0;//Set to off
                        }
                    }
                }
                
                    //Basically this is increase or decrease from the source memory value.
                else if (Convert.ToInt32(item["ENVIRONMENTCHANGETYPE"], CultureInfo.InvariantCulture) == NormalizedDestinationMemory)
                {
                    if (channelIndex == -1)
                    {
                        destinationAdjustment = destinationMemory.Adjustments[adjustmentName];
                        sourceAdjustment = sourceMemory.Adjustments[adjustmentName];
                    }
                    else
                    {
                        destinationAdjustment = destinationMemory.Channels[channelIndex].Adjustments[adjustmentName];
                        sourceAdjustment = sourceMemory.Channels[channelIndex].Adjustments[adjustmentName];
                    }

                    if (destinationAdjustment != null && sourceAdjustment != null)
                    {
                        // Example: a source position of 12 with a POSITIONCHANGE of -3 gives 9.
                        // The base comes from the snapshot, not the current source, so edits made
                        // earlier in this loop do not compound.
                        int newPosition = sourceMemorysBaseValues[counter] + Convert.ToInt32(item["POSITIONCHANGE"], CultureInfo.InvariantCulture);

                        destinationAdjustment.Position = newPosition;

                        //fitting
                        if (destinationAdjustment.Position != newPosition)
                        {
                            // The target value is kept at the same index as its adjustment, so the
                            // two lists must always be added to and cleared together.
                            nonconformingAdjustments.Add(destinationAdjustment);
                            amountNeededToCorrectNonconformingAdjustments.Add(newPosition);
                        }
                    }
                }

                //Any other change type does nothing here.
                else
                {
                    // Other change types are skipped here but still take a slot, keeping the
                    // counter aligned with the row index.
                    counter++;
                    continue;
                }

                counter++;
            }

            //Change memory attributes whose change type is increase in CROS mode only.
            foreach (DataRow item in m_memoryEnvironmentDataSet.Tables[0].Rows)
            {
                string adjustmentName = item["NAME"].ToString();
                int channelIndex = Convert.ToInt32(item["CHANNELINDEX"], CultureInfo.InvariantCulture);
                bool includeInTMatch = item["INCLUDEINTARGETMATCH"].ToString() == "Y";

                // This pass ignores targetMatch and INCLUDEINTARGETMATCH, so CROS rows are applied
                // in every call.
                if (Convert.ToInt32(item["ENVIRONMENTCHANGETYPE"], CultureInfo.InvariantCulture) == IncreaseCrosModeOnly)
                {
                    if (channelIndex == -1)
                        destinationAdjustment = destinationMemory.Adjustments[adjustmentName];
                    else
                        destinationAdjustment = destinationMemory.Channels[channelIndex].Adjustments[adjustmentName];

                    if (destinationAdjustment != null)
                    {
                        // Example: a stored value of 25 gives a ratio ceiling of 2.5.
                        double ctrlVol = Convert.ToDouble(item["POSITIONCHANGE"], CultureInfo.InvariantCulture) / 10;
                        if ((ctrlVol < 1.0) || (ctrlVol > 3.5))
                        {
                            throw (new AudiologyException("Requested compression ratio is < 1.0 or > 3.5, database entry must be 10 to 35, because the database field is an int which we divide by 10 in SetEnvironment"));
                        }

                        //In while loop, position reduced by 1 step until the compression ratio =< ctrlVol (for a memory-wide row, that of every channel).
                        while (destinationAdjustment.Position > 0 && (channelIndex == -1 ? destinationMemory.Channels.Any(channel => channel.CompressionRatio > ctrlVol) : destinationMemory.Channels[channelIndex].CompressionRatio > ctrlVol))
                        {
                            int last = destinationAdjustment.Position;
                            destinationAdjustment.Position--;

                            //Break out of loop if stuck.
                            if (last == destinationAdjustment.Position)
                                break;
                        }
                    }
                }
            }

            //Empty and fill arrays whose purpose is to attempt to correct non-conforming adjustments.
            //Attempt to correct no more than 10 times.  Do this to catch items depenent on others:
            //For Instance, raising SSPL90+LL triggers AGCo, now raising LL triggers SSPL90(Maximum Output, Examples
            //Really the dependent Attributes will get so many attempts to be fixed, but the independent attributes may get a second chance if something relaxes the constraints
            adjustmentsInNeedOfFixing = new List<IAdjustment>();
            amountNeededToCorrect = new List<int>();
            counter = 0;
            // At most 10 passes. Each pass retries only the adjustments that failed on the
            // previous pass, because a value can be accepted once another one moves.
            while (counter < 10 && nonconformingAdjustments.Count > 0)
            {
                for (int nonconformingItemIndex = 0; nonconformingItemIndex < nonconformingAdjustments.Count; nonconformingItemIndex++)
                {
                    currentAdjustment = nonconformingAdjustments[nonconformingItemIndex];
                    currentAdjustment.Position = amountNeededToCorrectNonconformingAdjustments[nonconformingItemIndex];

                    //If the Adjustment didn't take the value again, then add for next pass through the while loop
                    if (currentAdjustment.Position != amountNeededToCorrectNonconformingAdjustments[nonconformingItemIndex])
                    {
                        adjustmentsInNeedOfFixing.Add(currentAdjustment);
                        amountNeededToCorrect.Add(amountNeededToCorrectNonconformingAdjustments[nonconformingItemIndex]);
                    }
                }
                
                counter++;

                nonconformingAdjustments.Clear();
                // The new set is copied into the existing list before the temporary list is
                // cleared, because AddRange copies the elements, not the reference.
                nonconformingAdjustments.AddRange(adjustmentsInNeedOfFixing);

                adjustmentsInNeedOfFixing.Clear();

                amountNeededToCorrectNonconformingAdjustments.Clear();
                amountNeededToCorrectNonconformingAdjustments.AddRange(amountNeededToCorrect);

                amountNeededToCorrect.Clear();
            }
        }
    }
}
