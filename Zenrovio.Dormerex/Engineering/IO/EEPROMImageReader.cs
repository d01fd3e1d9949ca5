using System;
using System.Text;
using System.IO;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.IO
{
    /// <summary>
    /// Reads tab- or comma-delimited block-structured EEPROM image files in ASCII. The Read*
    /// methods must be called in file order, since each one continues from the current position.
    /// </summary>
    public class EEPROMImageReader : StreamReader
    {
        char[] delimiters = new char[] { '\t', ',' };

        public EEPROMImageReader(string filePath)
            : base(filePath, Encoding.ASCII)
        { }
        public EEPROMImageReader(Stream fileStream)
            : base(fileStream, Encoding.ASCII)
        { }

        /// <summary>
        /// Attempt to read a MemoryBlockInfo header from the current file 
        /// position.  This method assumes that the file position is 
        /// positioned at the start of a block header.
        /// </summary>
        public EEPROMBlockInfo ReadBlockInfo()
        {
            //position the file pointer at the start of a Block Header section
            //notice the file must be in ASCII format

            //this is not safe code, a modified EDF file could cause a widely 
            //varied number of problems; several safety checks have been 
            //implemented that will cause execution problems depending on the
            //nature of the errors in the file.

            string line;
            string[] tokens;
            bool parsing = true;
            MemoryTypeID memType = (MemoryTypeID)(-1);
            MemoryGroupID memGroup = MemoryGroupID.None;
            uint baseAddr = 0;
            int bpw = 0;
            try
            {
                // Reaching end of file before "Base Address:" gives a null line, which throws and
                // is wrapped.
                while (parsing)
                {
                    line = ReadLine();
                    // At most 4 tokens, so any delimiters after the third stay in the last token.
                    tokens = line.Split(delimiters, 4);

                    if (line.StartsWith("Memory Block:"))
                    {
                        // Comparisons no longer comparing strings directly to enum name.
                        // Instead enum value compared to tokens[2] which contains an int
                        // that represents an MemoryBlockID.MemoryTypeID enum value.
                        // This allows the MemoryBlockID.MemoryTypeID enum name to be
                        // changed without breaking import capabilities for a customers
                        // already exported .EDF files.
                        int memTypeID = int.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture);
                        // The enum value is read by number from the third field so stored files
                        // survive enum renames. Unknown numbers are rejected.
                        if (memType.GetType( ).IsEnumDefined(memTypeID))
                            memType = (MemoryTypeID)memTypeID;
                        else
                            throw new ApplicationException("Invalid MemoryTypeID Enumeration Value.");
                    }
                    else if (line.StartsWith("Memory Group:"))
                    {
                        // Comparisons no longer comparing strings directly to enum name.
                        // Instead enum value compared to tokens[2] which contains an int
                        // that represents an MemoryBlockID.MemoryGroupID enum value.
                        // This allows the MemoryBlockID.MemoryGroupID enum name to be
                        // changed without breaking import capabilities for a customers
                        // already exported .EDF files.
                        int memGroupID = int.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture);
                        if (memGroup.GetType( ).IsEnumDefined(memGroupID))
                            memGroup = (MemoryGroupID)memGroupID;
                        else
                            throw new ApplicationException("Invalid MemoryGroupID Enumeration Value.");
                    }
                    else if (line.StartsWith("Bits Per Word:"))
                    {
                        bpw = int.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (line.StartsWith("Base Address:"))
                    {
                        baseAddr = UInt32.Parse(tokens[1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        parsing = false;
                    }
                    else if (line.StartsWith("End of Parameters."))
                    {
                        // -1 marks that there is no block here. Read then matches nothing, because
                        // this type never equals a real block type.
                        memType = (MemoryTypeID)(-1);
                        parsing = false;
                    }
                }
            }
            catch (OutOfMemoryException exc)
            {
                throw new ApplicationException("Error Reading Image file.", exc);
            }
            catch (IOException exc)
            {
                throw new ApplicationException("Error Reading Image file.", exc);
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Error Reading Image file.", exc);
            }

            return new EEPROMBlockInfo(memType, memGroup, baseAddr, bpw);
        }

        /// <summary>
        /// Read a MemoryBlock body from the current file position.  This 
        /// method assumes that the file position is at the start of the 
        /// MemoryBlock body.
        /// </summary>
        public void ReadBlock(MemoryBlockDefinition memoryBlock)
        {
            //position the file pointer at the start of a Memory Block body

            string line;
            bool parsing = true;

            try
            {
                while (parsing)
                {
                    line = ReadLine();

                    if (line.StartsWith("Start of Block:"))
                    {
                        uint index = 0;

                        while (parsing)
                        {
                            line = ReadLine();

                            if (line.StartsWith("End of Block."))
                            {
                                parsing = false;
                            }
                            else
                            {
                                uint val = UInt32.Parse(line, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                                memoryBlock.Data(index, val);
                                index++;
                            }
                        }
                    }
                    else if (line.StartsWith("End of Block."))
                    {
                        parsing = false;
                    }
                }
            }
            catch (OutOfMemoryException exc)
            {
                throw new ApplicationException("Error Reading Image file.", exc);
            }
            catch (IOException exc)
            {
                throw new ApplicationException("Error Reading Image file.", exc);
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Error Reading Image file.", exc);
            }
        }

        /// <summary>
        /// Skips "#" comment lines and unknown keys until "End of Header.". Platform and Firmware
        /// lines need at least three fields, otherwise they are ignored.
        /// </summary>
        public FirmwareConfig ReadElectricalHeader()
        {
            //this is not safe code, a modified EDF file could cause a widely 
            //varied number of problems; several safety checks have been 
            //implemented that will cause execution problems depending on the
            //nature of the errors in the file.

            //position the file pointer at the start of a Electrical Header section
            //notice the file must be in ASCII format

            string[] tokens;
            bool parsing = true;
            FirmwareConfig config = new FirmwareConfig( );

            //read to the end header marker or an error occurs
            while (parsing)
            {
                try
                {
                    tokens = ReadNextLine(delimiters);
                }
                catch (ApplicationException ex)
                {
                    parsing = false;
                    throw new ApplicationException("EEPROMImageReader.ReadElectricalHeader: Unexpected file read error.", ex);
                }

                switch (tokens[0])
                {
                    case "Platform:":
                        if (tokens.Length > 2)
                        {
                            config.PlatformID = Int32.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                            config.PlatformVersion = Int32.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                    case "Firmware:":
                        if (tokens.Length > 2)
                        {
                            config.FirmwareID = Int32.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                            config.FittingBreakingVersion = Int32.Parse(tokens[2], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                    case "End of Header.":
                        parsing = false;
                        break;
                }

            }
            return config;
        }

        /// <summary>
        /// Wait for a Start of Block marker and try to read block information.
        /// If the block information defines a Block that matches the target
        /// MemoryBlock, copy the rest of the class to that MemoryBlock.
        /// </summary>
        /// <param name="memoryBlock">Target MemoryBlock.</param>
        public void Read(MemoryBlockDefinition memoryBlock)
        {
            char[] delimiters = new char[] { '\t', ',' };
            EEPROMBlockInfo bi = null;

            bi = ReadBlockInfo();

            //**determine if the read block info applies to the passed memory block**

            if (memoryBlock.MemoryType == bi.MemoryType && memoryBlock.MemoryGroup == bi.MemoryGroup)
                //all active marked blocks get loaded with the last read settings.
                ReadBlock(memoryBlock);            
        }

        /// <summary>
        /// Returns the next line that does not start with "#", split on the given delimiters. At
        /// end of file it closes the reader and throws ApplicationException.
        /// </summary>
        public string[] ReadNextLine(char[] delimiters)
        {
            string[] tokens = { "" }; 
            bool parsing = true;

            //Use this method to avoid comments and end of file errors
            while (parsing)
            {
                try
                {
                    string line = ReadLine();

                    if (line != null)
                    {

                        //get next non commented string
                        tokens = line.Split(delimiters);
                    }
                    else
                    {
                        parsing = false;
                        Close();

                        throw new ApplicationException("SettingsFileReader.ReadNextLine: Unexpected end of file .");
                    }
                }
                catch (IOException ex)
                {
                    Close();
                    throw new ApplicationException("Unexpected file read error.", ex);
                }

                if (tokens.Length > 0 && !tokens[0].StartsWith("#"))
                    parsing = false;
            }
            return tokens;
        }
    }
}
