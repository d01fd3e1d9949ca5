/*
 * Loads a text object file into contiguous memory ranges and exposes them as flash memory blocks.
 * The constructor only chooses between the given path and the path with an .enc suffix, from a
 * configuration flag and from which files exist; nothing is read until Load runs. Load decrypts
 * the file into a stream and parses each line into a type letter, a hex address and a hex data
 * word. It opens a new RCoreObjectRange whenever the type changes or the addresses stop being
 * consecutive. SubProgramEntryPoint and MemoryBlocks read the ranges Load built, so Load must run
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using System.Xml.Serialization;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework.Encryption;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.IO
{
    public class RCoreObjectFile : IFlashMemoryImage
    {
        private String m_FilePath;
        private RCoreObjectRangeCollection m_RangeCollection;

        
        public RCoreObjectFile(String filepath)
            : base()
        {

            // The flag is matched case-insensitively against true. With it set, the plain path is
            // kept, and the .enc path is used only when the plain file is missing but the
            // encrypted one exists.
            if (String.Compare(ConfigurationManagerProxy.GetConfigurationValue("PreferUnencryptedFWDEF"), "true", true, CultureInfo.InvariantCulture) == 0)
            {
                if (!File.Exists(filepath))
                {
                    if (File.Exists(filepath + ".enc"))
                    {
                        filepath += ".enc";
                    }
                }
            }
            else
            {
                // Without the flag the .enc path wins whenever it exists, and it is also chosen
                // when the plain file is missing, even if neither file exists; Load then reports
                // the missing file.
                if (File.Exists(filepath + ".enc") || !File.Exists(filepath))
                {
                    filepath += ".enc";
                }
            }

            m_FilePath = filepath;
        }

        public String FilePath
        {
            get
            {
                return m_FilePath;
            }
        }

        public RCoreObjectRangeCollection RangeCollection
        {
            get
            {
                return m_RangeCollection;
            }
        }

        public UInt32 SubProgramEntryPoint
        {
            get
            {
                // Returns the start address of the first PRAM range in file order, or 0 when there
                // is none; RangeCollection is null until Load has run.
                foreach (RCoreObjectRange range in this.RangeCollection)
                {
                    if (range.MemoryTypeID == MemoryTypeID.PRAM)
                    {
                        return range.StartAddress;
                    }
                }
                return 0;
            }
        }

        public void Load()
        {
            FileStream rcoreObjectFileEncrypted = null;
            StreamReader reader = null;
            Stream rcoreObjectFileDecrypted = null;
            try
            {
                if (!File.Exists(m_FilePath))
                {
                    throw new FileNotFoundException("RCoreObjectFile not found!", m_FilePath);
                }

                // Reusing and clearing the collection lets Load be called again without keeping
                // ranges from an earlier load.
                if (m_RangeCollection == null)
                {
                    m_RangeCollection = new RCoreObjectRangeCollection();
                }
                else
                {
                    m_RangeCollection.Clear();
                }
                // the file is stored encrypted so we have to decrypt it to memory before reading it using the StreamReader
                rcoreObjectFileEncrypted = new FileStream(m_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                rcoreObjectFileDecrypted = new DataEncryptor().Decrypt(rcoreObjectFileEncrypted, "ENCRYPTION_KEY_PLACEHOLDER");
                reader = new StreamReader(rcoreObjectFileDecrypted);
               
                
                String streamData;
                // Starting at -1 with the code A makes the first P, X or Y line open a new range,
                // because its letter differs from A.
                int currentAddress = -1;
                int currentLengthInWords = -1;
                UInt32 encodedAddress, encodedData;
                String[] parsedLine;
                String lastMemoryTypeCode = "A";
                RCoreObjectRange lastObjectFileRange = null;
                // hashtables would be better performance-wise, but lists are easier to load into the array
                ArrayList currentObjectFileData = new ArrayList();

                while ((streamData = reader.ReadLine()) != null)
                {
                    parsedLine = streamData.Split(' ');
                    // An N line ends parsing: the open range receives its final length and a
                    // UInt16 copy of the collected words, and any later lines are ignored. If the
                    // file ends without an N line, the last open range never gets its length or
                    // data assigned.
                    if (parsedLine[0] == "N")
                    {
                        if (lastObjectFileRange == null)
                        {
                            break;
                        }
                        lastObjectFileRange.LengthInWords = (UInt32)currentLengthInWords;
                        lastObjectFileRange.Data = new UInt16[currentLengthInWords];
                        currentObjectFileData.CopyTo(lastObjectFileRange.Data);
                        // clear the list to release memory, it will be reused in the next iteration
                        currentObjectFileData.Clear();
                        break;
                    }
                    // The first token is a type letter followed by four hex address digits, so
                    // P00A0 gives address 0xA0; characters after the fifth are ignored and a
                    // shorter token throws.
                    encodedAddress = UInt32.Parse(parsedLine[0].Substring(1, 4),NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    encodedData = UInt32.Parse(parsedLine[1],NumberStyles.HexNumber,CultureInfo.InvariantCulture);
                    //detect a new data block
                    if (((parsedLine[0].Substring(0, 1) != lastMemoryTypeCode) || (int)encodedAddress != (currentAddress + 1)))
                    {
                        if (lastObjectFileRange != null)
                        {
                            lastObjectFileRange.LengthInWords = (UInt32)currentLengthInWords;
                            lastObjectFileRange.Data = new UInt16[currentLengthInWords];
                            currentObjectFileData.CopyTo(lastObjectFileRange.Data);
                            // clear the list to release memory, it will be reused in the next iteration
                            currentObjectFileData.Clear();
                        }

                        lastObjectFileRange = new RCoreObjectRange();
                        m_RangeCollection.Add(lastObjectFileRange);
                        lastObjectFileRange.StartAddress = encodedAddress;
                        lastMemoryTypeCode = parsedLine[0].Substring(0, 1);
                        // Only P, X and Y are accepted; any other letter throws, and the catch
                        // below wraps it with the file path.
                        switch (lastMemoryTypeCode)
                        {
                            case "P": lastObjectFileRange.MemoryTypeID = MemoryTypeID.PRAM;
                                break;
                            case "X": lastObjectFileRange.MemoryTypeID = MemoryTypeID.XRAM;
                                break;
                            case "Y": lastObjectFileRange.MemoryTypeID = MemoryTypeID.YRAM;
                                break;
                            default: 
                                throw new ApplicationException("Invalid memory type code in " + m_FilePath);
                        }
                        currentAddress = (int)encodedAddress;
                        currentLengthInWords = 0;
                    }
                    // Words are stored as UInt16 so the boxed values in the ArrayList can be
                    // copied into the range's UInt16 array.
                    currentObjectFileData.Add((UInt16) encodedData);
                    currentLengthInWords++;
                    currentAddress = (int)encodedAddress;
                }
            }
            catch (Exception exception)
            {
                // Every failure, including the missing-file and invalid-type exceptions thrown
                // above, reaches the caller as an ApplicationException naming the file, with the
                // original exception as its inner exception.
                throw new ApplicationException("Error reading object file: " + m_FilePath, exception);
            }
            finally
            {
                // Each stream is closed only if it was created, so a failure part way through
                // setup closes just what was opened.
                if (rcoreObjectFileDecrypted != null)
                {
                    rcoreObjectFileDecrypted.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (rcoreObjectFileEncrypted != null)
                {
                    rcoreObjectFileEncrypted.Close();
                }
            }
        }

        #region IFlashMemoryImage Members

        public MemoryBlockDefinition[] MemoryBlocks
        {
            get
            {
                // Builds new blocks on every read, so changes made to the returned blocks do not
                // reach the parsed ranges.
                MemoryBlockDefinition[] flashMemoryBlocks = new MemoryBlockDefinition[m_RangeCollection.Count];
                int i = 0;
                foreach (RCoreObjectRange objectFileRange in m_RangeCollection)
                {
                    // The first argument is twice the word count, so a three-word range passes 6,
                    // consistent with two bytes per 16-bit word.
                    MemoryBlockDefinition flashMemoryBlock = new MemoryBlockDefinition(objectFileRange.LengthInWords * 2, 16, false);

                    flashMemoryBlock.BaseInstrumentAddress = objectFileRange.StartAddress;
                    flashMemoryBlock.MemoryType = objectFileRange.MemoryTypeID;
                    flashMemoryBlock.ParentMemoryType = MemoryTypeID.None;
                    flashMemoryBlock.VirtualAddress = 0;
                    // Maps each range type to the memory group of the same name; any other type,
                    // which Load never assigns, throws.
                    switch (objectFileRange.MemoryTypeID)
                    {
                        case MemoryTypeID.PRAM: flashMemoryBlock.MemoryGroup = MemoryGroupID.PRAM;
                            break;
                        case MemoryTypeID.XRAM: flashMemoryBlock.MemoryGroup = MemoryGroupID.XRAM;
                            break;
                        case MemoryTypeID.YRAM: flashMemoryBlock.MemoryGroup = MemoryGroupID.YRAM;
                            break;
                        default: throw new ApplicationException("MemoryTypeID must be = { PRAM, XRAM, YRAM }");
                    }

                    for (uint i2 = 0; i2 < objectFileRange.LengthInWords; i2++)
                    {
                        flashMemoryBlock.Data(i2, objectFileRange.Data[i2]);
                    }

                    flashMemoryBlocks[i++] = flashMemoryBlock;
                }
                return flashMemoryBlocks;
            }
            set
            {
                throw new ArgumentException("The object does not support setting of MemoryBlocks.");
            }
        }

        #endregion
    }

    /// <summary>
    /// Same shape as ObjectFileRange but holds 16-bit data words, the form that Load fills in.
    /// </summary>
    public class RCoreObjectRange
    {
        private MemoryRange m_Range = new MemoryRange();
        private UInt16[] m_Data;


        public RCoreObjectRange()
            : base()
        {

        }

        public MemoryRange Range
        {
            get
            {
                return m_Range;
            }
        }

        public UInt16[] Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        public UInt32 StartAddress
        {
            get
            {
                return m_Range.StartAddress;
            }

            set
            {
                m_Range.StartAddress = value;
            }
        }

        public UInt32 LengthInWords
        {
            get
            {
                return m_Range.Length;
            }

            set
            {
                m_Range.Length = value;
            }
        }

        public MemoryTypeID MemoryTypeID
        {
            get
            {
                return m_Range.MemoryTypeID;
            }

            set
            {
                m_Range.MemoryTypeID = value;
            }
        }
    }

    public class RCoreObjectRangeCollection : List<RCoreObjectRange>
    {
        public RCoreObjectRangeCollection()
            : base()
        {
        }
    }
}
