/*
 * Holds the block and parameter identifiers for a device's CM3 block and its two
 * wireless-information blocks, and answers the deserializers' questions about which CM3 memory is
 * active. The active index can be read from a live instrument, from a serialized object or from an
 * XML section string. The instrument and serialized-object readers give 0 when the CM3 block is
 * not there. One private rule decides whether the CM3 block must be restored. A separate mapping
 * turns an index into one of the two wireless-information blocks.
 * ReplaceActiveCM3MemoryInSourceData rewrites the memory type in XML section text.
 */
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    public class SerializationHelper
    {
        private readonly MemoryTypeID _cm3MemoryBlock;
        /// <summary>
        /// The parameter in the CM3 block whose value, on channel 0, is treated as the active
        /// memory index.
        /// </summary>
        private readonly ParamIdentifier _inUseParameter;

        private readonly MemoryTypeID _wirelessInformationBlock1;
        private readonly MemoryTypeID _wirelessInformationBlock2;

        public SerializationHelper(MemoryTypeID cm3MemoryBlock, ParamIdentifier inUseParamIdentifier, MemoryTypeID wirelessInfo1, MemoryTypeID wirelessInfo2)
        {
            _inUseParameter = inUseParamIdentifier;
            _cm3MemoryBlock = cm3MemoryBlock;
            _wirelessInformationBlock1 = wirelessInfo1;
            _wirelessInformationBlock2 = wirelessInfo2;
        }

        public MemoryTypeID GetCM3Block()
        {
            return _cm3MemoryBlock;
        }

        public double GetActiveCM3MemoryIndexFromInstrument(EngineeringInstrument instrument)
        {
            double instrumentIndex = 0;
            // The index is read only when CreateOrFind returns a block. Otherwise the method
            // returns 0.
            if (instrument.FirmwareData.MemoryBlockCollection.CreateOrFind(_cm3MemoryBlock) != null)
            {
                instrumentIndex = instrument.FirmwareData.GetParamValue(_cm3MemoryBlock, _inUseParameter, 0);
            }
            return instrumentIndex;
        }

        internal double GetActiveCM3MemoryIndexFromInstrument(TatraSerializationObject serializedState)
        {
            double serializedIndex = 0;

            if (serializedState.DigitalParameterStates.ContainsKey(_cm3MemoryBlock))
            {
                TatraSerializationObject.ParameterState[] parameterStates = serializedState.DigitalParameterStates[_cm3MemoryBlock];

                // Each entry overwrites the one before it, so the result is the last entry's Value
                // whatever its ParamID. Saved values [3, 1] give 1, and an empty array gives 0.
                for (int i = 0; i < parameterStates.Length; i++)
                {
                    serializedIndex = parameterStates[i].Value;
                }
            }

            return serializedIndex;
        }

        public double GetActiveCM3MemoryIndexFromInstrument(string sectionContents)
        {
            // Takes the Value attribute of the first Parameter element in document order. First()
            // throws InvalidOperationException when there is none. Invariant culture means "2" and
            // "1.5" parse the same way on any machine locale.
            var element = XDocument.Parse(sectionContents).Descendants("Parameter");
            var value = element.Select(item => item).Attributes("Value").Select(att => att.Value).First();
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public MemoryTypeID ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID(double activeCM3MemoryIndex)
        {
            // The cast truncates toward zero: 1.9 becomes 1 and maps to the first block, and 2.7
            // becomes 2 and maps to the second. Index 0 also maps to the first block, and 3
            // throws.
            int index = (int)activeCM3MemoryIndex;

            switch (index)
            {
                case 0:
                case 1:
                    return _wirelessInformationBlock1;

                case 2:
                    return _wirelessInformationBlock2;

                default:
                    throw new AudiologyException("Unable to determine active EEPROM_WirelessInformation block for a Bluetooth device. Invalid value -> " + activeCM3MemoryIndex.ToString(CultureInfo.InvariantCulture));
            }
        }

        public bool IsDeserializationOfActiveCM3MemoryIndexNeeded(EngineeringInstrument source, EngineeringInstrument destination)
        {
            double activeCM3Source = 0, activeCM3Destination = 0;
            // Only the source's block is checked. The destination's parameter is read without
            // checking that its CM3 block exists. Without a source block, both indices stay 0 and
            // the result is false.
            if (source.FirmwareData.MemoryBlockCollection.CreateOrFind(_cm3MemoryBlock) != null)
            {
                activeCM3Source = source.FirmwareData.GetParamValue(_cm3MemoryBlock, _inUseParameter, 0);
                activeCM3Destination = destination.FirmwareData.GetParamValue(_cm3MemoryBlock, _inUseParameter, 0);
            }

            return IsDeserializationOfActiveCM3MemoryIndexNeeded(activeCM3Source, activeCM3Destination);
        }

        internal bool IsDeserializationOfActiveCM3MemoryIndexNeeded(TatraSerializationObject serializedState, EngineeringInstrument destination)
        {
            double serializedIndex = 0, instrumentIndex = 0;
            // The instrument index is read only when the snapshot has a CM3 block. Otherwise both
            // stay 0, which gives false.
            if (serializedState.DigitalParameterStates.ContainsKey(_cm3MemoryBlock))
            {
                TatraSerializationObject.ParameterState[] parameterStates = serializedState.DigitalParameterStates[_cm3MemoryBlock];

                for (int i = 0; i < parameterStates.Length; i++)
                {
                    serializedIndex = parameterStates[i].Value;
                }

                instrumentIndex = destination.FirmwareData.GetParamValue(_cm3MemoryBlock, _inUseParameter, 0);
            }

            return IsDeserializationOfActiveCM3MemoryIndexNeeded(serializedIndex, instrumentIndex);
        }

        public bool IsDeserializationOfActiveCM3MemoryIndexNeeded(string sectionContents, EngineeringInstrument destination)
        {
            double serializedIndex = 0, instrumentIndex = 0;
            // Here the destination's block gates both reads, so the section text is parsed only
            // when the instrument has a CM3 block.
            if (destination.FirmwareData.MemoryBlockCollection.CreateOrFind(_cm3MemoryBlock) != null)
            {
                serializedIndex = GetActiveCM3MemoryIndexFromInstrument(sectionContents);
                instrumentIndex = destination.FirmwareData.GetParamValue(_cm3MemoryBlock, _inUseParameter, 0);
            }

            return IsDeserializationOfActiveCM3MemoryIndexNeeded(serializedIndex, instrumentIndex);
        }

        /// <summary>
        /// Returns true only when the source is nonzero and the destination is zero. Source 2 with
        /// destination 0 gives true. The pairs 0 and 0, 0 and 1, and 2 and 1 all give false.
        /// </summary>
        private static bool IsDeserializationOfActiveCM3MemoryIndexNeeded(double activeCM3Source, double activeCM3Destination)
        {
            if (activeCM3Source != 0 || activeCM3Destination != 0)
            {
                if (activeCM3Source == 0 && activeCM3Destination != 0)
                {
                    return false;
                }
                else if (activeCM3Source != 0 && activeCM3Destination == 0)
                {
                    return true;
                }
            }

            return false;
        }

        internal static string ReplaceActiveCM3MemoryInSourceData(string sectionContents, MemoryTypeID restoreTo)
        {
            XDocument doc = XDocument.Parse(sectionContents);

            // Every Memory element's Type attribute is set to the enum name of restoreTo, whatever
            // value it held before, and the edited document is returned as text.
            var attriutes = doc.Descendants("Memory").Select(item => item).Attributes("Type").Select(att => att);

            foreach (XAttribute attr in attriutes)
            {
                attr.SetValue(restoreTo.ToString());
            }

            return doc.ToString();
        }
    }
}
