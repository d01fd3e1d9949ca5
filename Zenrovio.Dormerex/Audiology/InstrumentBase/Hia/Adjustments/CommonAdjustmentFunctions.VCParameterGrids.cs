/*
 * Maps each volume-control adjustment name to a firmware ParamIdentifier for each reserve-gain
 * position, and looks one up for a given instrument. Two population methods fill a caller-supplied
 * dictionary keyed by adjustment name, one with the VC3 table and one with the VC4 table. Each
 * value is a list with one VCIndexAndFirmwareParameter per position, in Min, Norm, High, Power,
 * Super order. The lookup gets a grid from GetVCIndexAndFirmwareParameterMapForVCAdjustments and
 * the instrument's position from GetVCPositionByReserveGain. It then scans the grid for the name
 * and that name's list for the position, returning (ParamIdentifier)(-1) when either match fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public partial class CommonAdjustmentFunctions
    {
        /// <summary>
        /// A map of adjustment name to VCIndexAndFirmwareParameter.
        /// </summary>
        /// <param name="grid">The grid we're adding to.</param>
        private static void PopulateGridUsingVC3(Dictionary<string, List<VCIndexAndFirmwareParameter>> grid)
        {
            // ALL OF THESE VALUES ARE THE ONES USED WITH THE VC3 TEMPLATE AND THE VC_Volume_Control FIRMWARE (as of Oct 22, 2015)
            grid.Add("VCMaxBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMaxEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMax2Enabled)
                });
            // Dictionary.Add throws ArgumentException when the key is already present. So the grid
            // passed in must not already hold any of these names: running this method twice on one
            // dictionary, or after PopulateGridUsingVC4, fails at the first shared key. In this
            // Level list, as in the Enabled list above, Min, Norm and High use the Max family's
            // Min parameter, Power the Max parameter and Super the Max2 parameter.
            grid.Add("VCMaxBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMaxLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMax2Level)
                });
            // Each adjustment in this table comes as an Enabled, Level and Index triple. At every
            // position the three lists pick the same parameter family and differ only in the
            // suffix. An edit made to one list and not the other two breaks that pattern.
            grid.Add("VCMaxBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMaxIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMax2Index)
                });

            // A ParamIdentifier can appear under more than one name. VCMaxBeepTonesMinEnabled is
            // listed here for Power and under VCMaxBeepTonesEnabled for Min, Norm and High, so
            // going from a parameter back to a single adjustment name is not unique. The other
            // four positions here use the Increase Max family.
            grid.Add("VCIncreaseBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCIncreaseBeepTonesMaxEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCIncreaseBeepTonesMaxEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCIncreaseBeepTonesMaxEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCIncreaseBeepTonesMaxEnabled)
                });
            // Same layout as the Enabled list just above: the Increase Max family at Min, Norm,
            // High and Super, and VCMaxBeepTonesMinLevel at Power.
            grid.Add("VCIncreaseBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCIncreaseBeepTonesMaxLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCIncreaseBeepTonesMaxLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCIncreaseBeepTonesMaxLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCIncreaseBeepTonesMaxLevel)
                });
            // Index counterpart of the two Increase lists above. Power again resolves to the
            // VCMaxBeepTonesMin family, here VCMaxBeepTonesMinIndex.
            grid.Add("VCIncreaseBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCIncreaseBeepTonesMaxIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCIncreaseBeepTonesMaxIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCIncreaseBeepTonesMaxIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCIncreaseBeepTonesMaxIndex)
                });

            // Three families are spread over the five positions in this group. Min uses the Min
            // family, Norm, High and Power share the Avg family, and Super uses
            // VCMaxBeepTonesMinEnabled, the same identifier the VCMax lists give for Min, Norm and
            // High.
            grid.Add("VolumeControlBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                     new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesMinEnabled),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesAvgEnabled),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesAvgEnabled),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesAvgEnabled),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMinEnabled)
                });
            // Level counterpart of the list above. For example, a lookup of this name at High
            // yields VolumeControlBeepTonesAvgLevel, and at Super yields VCMaxBeepTonesMinLevel.
            grid.Add("VolumeControlBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                     new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesMinLevel),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesAvgLevel),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesAvgLevel),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesAvgLevel),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMinLevel)
                });

            // Index counterpart of the VolumeControl group, with the same Min, Avg, Avg, Avg,
            // VCMaxBeepTonesMin layout across the five positions.
            grid.Add("VolumeControlBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                     new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesMinIndex),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesAvgIndex),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesAvgIndex),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesAvgIndex),
					 new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMinIndex)
                });

            // Four positions use the Decrease Min family. Norm instead uses
            // VolumeControlBeepTonesMinEnabled, the identifier the VolumeControl Enabled list
            // gives for Min.
            grid.Add("VCDecreaseBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCDecreaseBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCDecreaseBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCDecreaseBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCDecreaseBeepTonesMinEnabled)
                });
            // Level counterpart of the Decrease Enabled list, with the VolumeControl Min family at
            // Norm and the Decrease Min family elsewhere.
            grid.Add("VCDecreaseBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCDecreaseBeepTonesMinLevel),    
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCDecreaseBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCDecreaseBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCDecreaseBeepTonesMinLevel)
                });

            // Index counterpart of the Decrease group. Norm resolves to
            // VolumeControlBeepTonesMinIndex, and Min, High, Power and Super resolve to
            // VCDecreaseBeepTonesMinIndex.
            grid.Add("VCDecreaseBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCDecreaseBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCDecreaseBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCDecreaseBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCDecreaseBeepTonesMinIndex)
                });

            // In this table the VCMin group has no VCMinBeepTones identifiers of its own. Min
            // takes the VolumeControl Avg family, Norm the Decrease Min family, and High, Power
            // and Super the VolumeControl Min family.
            grid.Add("VCMinBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesAvgEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCDecreaseBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VolumeControlBeepTonesMinEnabled)
                });
            // Worked example: looking up "VCMinBeepTonesLevel" at Norm walks past the Min entry
            // and returns VCDecreaseBeepTonesMinLevel. At Super it returns
            // VolumeControlBeepTonesMinLevel.
            grid.Add("VCMinBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesAvgLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCDecreaseBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VolumeControlBeepTonesMinLevel)
                });
            // Last entry of this table, which ends up with 15 names: five adjustments, each with
            // Enabled, Level and Index.
            grid.Add("VCMinBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesAvgIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCDecreaseBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VolumeControlBeepTonesMinIndex)
                });   
        }

        /// <summary>
        /// A map of adjustment name to VCIndexAndFirmwareParameter.
        /// </summary>
        /// <param name="grid">The grid we're adding to.</param>
        private static void PopulateGridUsingVC4(Dictionary<string, List<VCIndexAndFirmwareParameter>> grid)
        {
            // ALL OF THESE VALUES ARE THE ONES USED WITH THE VC4 TEMPLATE AND THE VolumeControl_BTE_Dividends_V2 FIRMWARE (as of Jan 13, 2018)
            grid.Add("VCMaxBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMinEnabled)
                });
            // In this table every list maps all five positions to one identifier, so a lookup
            // against these entries returns the same value whatever the instrument's position. For
            // example, "VCMaxBeepTonesLevel" at Power gives VCMaxBeepTonesMinLevel here but
            // VCMaxBeepTonesMaxLevel from the VC3 table.
            grid.Add("VCMaxBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMaxBeepTonesMinLevel)
                });
            // Index member of the VCMax triple. The Super line differs from the others only in
            // whitespace and maps to the same VCMaxBeepTonesMinIndex.
            grid.Add("VCMaxBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMaxBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super,  ParamIdentifier.VCMaxBeepTonesMinIndex)
                });

            // This group uses the unsuffixed VolumeControlBeepTones identifiers rather than the
            // Min or Avg variants that the VC3 table spreads over positions.
            grid.Add("VolumeControlBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                     new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super,  ParamIdentifier.VolumeControlBeepTonesEnabled)
                });
            // Level member of the VolumeControl triple, with VolumeControlBeepTonesLevel at every
            // position.
            grid.Add("VolumeControlBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                     new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VolumeControlBeepTonesLevel)
                });

            // Index member of the VolumeControl triple, with VolumeControlBeepTonesIndex at every
            // position.
            grid.Add("VolumeControlBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VolumeControlBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VolumeControlBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VolumeControlBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VolumeControlBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VolumeControlBeepTonesIndex)
                });

            // The Intermediate triple appears only in this table, while the Increase and Decrease
            // triples appear only in the VC3 table. A name present in one table but not the other
            // yields (ParamIdentifier)(-1) from the lookup when the grid holds the other table's
            // entries.
            grid.Add("VCIntermediateBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                      new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCIntermediateBeepTonesEnabled), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCIntermediateBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCIntermediateBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCIntermediateBeepTonesEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCIntermediateBeepTonesEnabled)
                   
                });
            // Level member of the Intermediate triple, with VCIntermediateBeepTonesLevel at all
            // five positions.
            grid.Add("VCIntermediateBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                      new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCIntermediateBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCIntermediateBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCIntermediateBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCIntermediateBeepTonesLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCIntermediateBeepTonesLevel)
                });
            // Index member of the Intermediate triple, with VCIntermediateBeepTonesIndex at all
            // five positions.
            grid.Add("VCIntermediateBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                        new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCIntermediateBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCIntermediateBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCIntermediateBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCIntermediateBeepTonesIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCIntermediateBeepTonesIndex)
                });

            // Unlike the VC3 table, the VCMin group here uses its own VCMinBeepTonesMin family at
            // every position.
            grid.Add("VCMinBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMinBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMinBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMinBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMinBeepTonesMinEnabled),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMinBeepTonesMinEnabled)
                });
            // Level member of the VCMin triple, with VCMinBeepTonesMinLevel at all positions.
            grid.Add("VCMinBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                        new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMinBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMinBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMinBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMinBeepTonesMinLevel),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMinBeepTonesMinLevel)
                });
            // Last entry of this table, which ends up with 12 names: four adjustments, each with
            // Enabled, Level and Index.
            grid.Add("VCMinBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                        new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Min, ParamIdentifier.VCMinBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Norm, ParamIdentifier.VCMinBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.High, ParamIdentifier.VCMinBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Power, ParamIdentifier.VCMinBeepTonesMinIndex),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.Super, ParamIdentifier.VCMinBeepTonesMinIndex)
                });
        }

        /// <summary>
        /// Gets the firmware parameter that corresponds to a given VCPositionByReserveGain value.
        /// </summary>
        /// <param name="m_parentInstrument">The instrument that has the values we need to work with.</param>
        /// <param name="adjName">The name of adjustment whose corresponding value will be returned.</param>
        /// <returns>The firmware parameter that corresponds to a given VCPositionByReserveGain value.</returns>
        public static ParamIdentifier GetFirmwareParameterBasedOnVCIndexAndAdj(IAudiologyInstrument m_parentInstrument, string adjName)
        {
            // The answer depends on this grid's contents and not on adjName alone, because the
            // same name maps to different identifiers in the two tables above.
            Dictionary<string, List<VCIndexAndFirmwareParameter>> grid = GetVCIndexAndFirmwareParameterMapForVCAdjustments(m_parentInstrument);
            // The position is read once before the scan and used for every comparison. Each
            // populated list carries one entry per VCPositionByReserveGain value used above.
            VCPositionByReserveGain position = GetVCPositionByReserveGain(m_parentInstrument);

            // The cast needs no matching enum member. This value is what the method returns when
            // the name is absent or its list has no entry for the position, so callers must check
            // for it before using the result.
            ParamIdentifier retval = (ParamIdentifier)(-1);
            // A linear walk over every pair rather than a keyed lookup. Because dictionary keys
            // are unique, it finds the same single list a key lookup would, at a cost proportional
            // to the number of names.
            foreach (KeyValuePair<string, List<VCIndexAndFirmwareParameter>> kvp in grid)
            {
                // string.Equals here is ordinal and case-sensitive, so "vcmaxbeeptoneslevel" does
                // not match. A null adjName throws NullReferenceException on the first pair, but
                // with an empty grid the loop body never runs and the sentinel comes back instead.
                if (adjName.Equals(kvp.Key))
                {
                    // Entries are checked in list order, Min first. If a list held two entries for
                    // one position, the earlier one would win.
                    foreach (VCIndexAndFirmwareParameter vcIndex in kvp.Value)
                    {
                        // Equals on the enum compares the instrument's position against the
                        // entry's VCIndex. An entry matches only when both hold the same position
                        // value.
                        if (position.Equals(vcIndex.VCIndex))
                        {
                            // The entry's FirmwareParameter replaces the sentinel only on a
                            // position match.
                            retval = vcIndex.FirmwareParameter;
                            // Stops at the first matching entry, leaving any later entries in the
                            // list unread.
                            break;
                        }
                    }
                    // Leaves the outer loop once the name has matched, whether or not a position
                    // was found. No later pair could carry the same key, and a missing position
                    // leaves the sentinel in place.
                    break;
                }
            }
            // Worked example: "VCIncreaseBeepTonesIndex" at Power against the VC3 entries returns
            // VCMaxBeepTonesMinIndex. Against the VC4 entries the name is not found and the result
            // is (ParamIdentifier)(-1).
            return retval;
        }
    }
}
