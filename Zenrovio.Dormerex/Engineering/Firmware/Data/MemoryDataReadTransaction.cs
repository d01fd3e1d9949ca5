/*
 * Captures a snapshot for a memory read by serializing the firmware data and the live memory
 * blocks and deserializing each into new objects, giving deep copies. The copied firmware data's
 * memory block collection becomes MemoryBlockCollection, and the live blocks are rebuilt on that
 * same copy. The ids of the blocks read, the RAM/EEPROM map and the EEPROM-state flag are kept as
 * given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
	public class MemoryDataReadTransaction : IMemoryReadTransaction
	{
		#region private fields

		private IMemoryBlockDataCollection m_memoryBlocks;
	    private bool m_updateEEPROMState;
        private MemoryTypeID[] _BlocksReadByID;
        private IMemoryBlockMap _RamEepromSpecification;

	    #endregion private fields

        #region constructor

        public MemoryDataReadTransaction(MemoryTypeID[] blocksRead, IGpbSerializable firmwareData,
                                            IGpbSerializable liveMemoryBlocks, IMemoryBlockMap ramEepromMap, bool updateEEPROMState)
        {
            _BlocksReadByID = blocksRead;
            _RamEepromSpecification = ramEepromMap;
            m_updateEEPROMState = updateEEPROMState;

            // The cast requires firmwareData to be a FirmwareData. Its specification is reused for
            // the copy rather than serialized.
            var fwSpec = ((FirmwareData) firmwareData).FirmwareSpecification;

            byte[] buffer = null;
            const int numberOfRetries = 3;
            var tryCountDown = numberOfRetries;

            // Serialization gets three attempts. The first two failures drop the counter to 2 and
            // then 1, with a 333 ms pause each time. The third drops it to 0, which saves the
            // partly written bytes to a timestamped file and throws an IOException naming that
            // file.
            while (tryCountDown>0)
            {
                try
                {
                    buffer = GpbSerializer.Serialize(firmwareData);
                }
                catch (CodedOutputStream.OutOfSpaceException outOfSpace)
                {
                    tryCountDown = tryCountDown - 1;
                    
                    if (tryCountDown > 0)
                    {
                        System.Threading.Thread.Sleep(333); //Slow down, may have colided with other thread.
                        continue;
                    }
                    var exceptionTime = DateTime.Now;
                    var fileName = CreateSerializerExceptionFilenameWithTime(exceptionTime);
                    File.WriteAllBytes(fileName, outOfSpace.ArrayData);
                    throw new IOException("BufferFile=" + fileName + "\n", outOfSpace);
                }
                // Reached only after a successful Serialize, so buffer is never null once the loop
                // ends.
                break; //Exit outta here
            }

            var fwData = GpbSerializer.Deserialize(buffer, new FirmwareData(fwSpec));
            m_memoryBlocks = fwData.MemoryBlockCollection;

            // Deserialize it back to get a deep copy of it
            var bufData = GpbSerializer.Serialize(liveMemoryBlocks);
            // The live blocks are attached to the copied firmware data, not the caller's, so the
            // whole snapshot refers only to itself.
            LiveMemoryBlocks = new PhysicalMemoryBlockCollectionNew(fwData);
            GpbSerializer.Deserialize(bufData, LiveMemoryBlocks);
        }
        
        #endregion constructor

        #region Public Properties

        public string[] BlocksRead { get; private set; }
	    public MemoryBlockCollection MemoryBlocks { get; private set; }
	    public Dictionary<string, string> RamEepromMap { get; private set; }

	    public bool UpdateEEPROMState { get { return m_updateEEPROMState; } }

    	/// <summary>
        /// I return the memory blocks that were actually read from a read with respect to their id number.
        /// </summary>
        public MemoryTypeID[] BlocksReadByID { get { return _BlocksReadByID; }}

	    public IMemoryBlockDataCollection MemoryBlockCollection 
		{ 
			get  { return m_memoryBlocks; }
		}
        public IMemoryBlockMap RamEepromSpecification
        {
            get { return _RamEepromSpecification; }
        }

        #endregion Public Properties
        
        /// <summary>
        /// Builds a path under the local application data folder. The file name holds the
        /// zero-padded year, month, day, hour, minute and second, formatted with the invariant
        /// culture so it does not vary with locale.
        /// </summary>
        private static string CreateSerializerExceptionFilenameWithTime(DateTime exceptionTime)
        {
            var date = exceptionTime;
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Zenrovio Laboratories\InspireOS\" + string.Format(CultureInfo.InvariantCulture, @"CodedOutputException-{0:D04}{1:D02}{2:D02}_{3:D02}{4:D02}{5:D02}.bin", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second));
            return filePath;
        }
        public PhysicalMemoryBlockCollectionNew LiveMemoryBlocks { get; set; }
    }
}
