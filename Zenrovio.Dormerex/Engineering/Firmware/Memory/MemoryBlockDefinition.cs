/*
 * Models one block of firmware memory as a byte buffer addressed in words of 8, 16, 24 or 32 bits.
 * A block either owns its buffers (Allocated) or is a child view that forwards reads, writes and
 * state queries to a parent block, found through m_ParentBlock or by type id in its
 * MemoryBlockCollection. An allocated block holds three parallel per-byte stores: the current
 * buffer of edited values, the instrument buffer shadowing the device, and a BitArray saying which
 * shadow bytes are known. A byte counts as dirty when it is known and the two buffers differ.
 * Child blocks convert word addresses and lengths to the parent's word width on the way down, and
 * ParentBlock_MemoryBlockDataChanged converts parent change events back into their own address
 * space on the way up. A top-level block must be allocated, through Allocate or SetParentBlock
 * with id 0, before ReadWord or WriteWord can work, because both throw while the current buffer is
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using System.Linq;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Definition class describing a memory block's properties.
    /// </summary>
    public class MemoryBlockDefinition : IByteBuffer, IMemoryBlockSpecification, IMemoryBlockData
    {
        /// <summary>
        ///
        /// </summary>
        public event MemoryBlockIdChangedEventHandler MemoryBlockIdChanged;
        /// <summary>
        ///
        /// </summary>
        public event MemoryBlockDataChangedEventHandler MemoryBlockDataChanged;

        #region Property name string

        /// <summary>
        ///
        /// </summary>
        [ObfuscationAttribute(Exclude = true)]
        public enum Properties
        {
            /// <summary>
            /// Each member matches, by name and order, one of the PROPERTY_ string constants that
            /// follow.
            /// </summary>
            Unknown = 0,
            Allocated = 1,
            BaseInstrumentAddress = 2,
            ParentMemoryType = 3,
            BitsPerWord = 4,
            BufferLengthInWords = 5,
            IsBigEndian = 6,
            Length = 7,
            MemoryGroup = 8,
            MemoryType = 9,
            VirtualAddress = 10,
            ParamSetLink = 11,
            Description = 12,
            DeviceAddress = 13
        };

        //! Unknown property used for validation
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_UNKNOWNSTRING = "Unknown";
        //! Allocated property
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_ALLOCATEDSTRING = "Allocated";
        //! Instrument Address of this block
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_BASE_INSTRUMENT_ADDRESSSTRING = "BaseInstrumentAddress";
        //! Memory ID of the parent memory block
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_PARENT_MEMORY_TYPESTRING = "ParentMemoryType";
        //! Bit size of words
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_BITS_PER_WORDSTRING = "BitsPerWord";
        //! Length of the buffer in words
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_BUFFER_LENGTH_IN_WORDSSTRING = "BufferLengthInWords";
        //! Endianness of this Block
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_IS_BIGENDIANSTRING = "IsBigEndian";
        //! Length in Bytes
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_LENGTHSTRING = "Length";
        //! String name for the memory group
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_MEMORY_GROUPSTRING = "MemoryGroup";
        //! Memory ID of this Block
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_MEMORY_TYPESTRING = "MemoryType";
        //! Virtual Address of this Block (translation to Instrument Addr)
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_VIRTUAL_ADDRESSSTRING = "VirtualAddress";
        //! Registry key for the associated Param Set
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_PARAMSET_LINKSTRING = "ParamSetLink";
        //! Description of the Memory Block, it's contents, or usage.
        /// <summary>
        ///
        /// </summary>
        public const string PROPERTY_DESCRIPTIONSTRING = "Description";

        /// <summary>
        /// Text name of the DeviceAddress property, paired with Properties.DeviceAddress.
        /// </summary>
        public const string PROPERTY_DEVICEADDRESS = "DeviceAddress";

        #endregion

        #region Private Fields

        /// <summary>
        /// Default device address; InitializeMembers assigns the same value again, so both
        /// constructors start with it.
        /// </summary>
        uint m_DeviceAddress = 64;

        /// <summary>
        /// Gate read by FireDataChangedEvent and by the child-event branches of the Data setter.
        /// SuspendMemoryBlockDataChangedEvent and ResumeMemoryBlockDataChangedEvent toggle it so
        /// that a write spanning several parent words raises one event instead of one per word.
        /// </summary>
        bool _enableFireDataChangedEvent = true;

        /// <summary>
        /// Block length in bytes. BufferLengthInWords is recomputed from it and BitsPerWord on
        /// every read, and Allocate sizes all three buffers from it.
        /// </summary>
        private uint m_Length;
        /// <summary>
        /// True when this block owns m_currentBuffer, m_instrumentBuffer and
        /// m_instrumentBufferStateKnown. When false, data and state operations are forwarded to a
        /// parent block and the local buffers, if any, are ignored.
        /// </summary>
        private bool m_Allocated;
        private int m_BitsPerWord;
        private bool m_IsBigEndian;

        /// <summary>
        /// Holds every integer value of MemoryTypeID, with each key mapped to itself, and is used
        /// only as a membership set by IsDefinedMemoryTypeID.
        /// </summary>
        private static readonly Dictionary<int, int> MemoryTypeIDValues;

        // the memory typeID of this block.
        private MemoryTypeID m_MemoryType;
        /// <summary>
        /// Integer id of this block's memory type. It can hold ids registered at run time through
        /// MemoryTypeIDStrings that have no named MemoryTypeID member.
        /// </summary>
        private int m_MemoryId;
        // name of the memory type this block is based on.
        private string m_MemoryName;

        /// <summary>
        /// The id of my parent memory type.
        /// </summary>
        private MemoryTypeID m_ParentMemoryType;

        /// <summary>
        /// Cached property value of ParentMemoryId as type MemoryTypeID, useful
        /// because MemoryTypeID is scattered all over the code and ParentMemoryId 
        /// is the defacto going forward.
        /// </summary>
        private bool m_parentMemoryTypeStale = true;

        /// <summary>
        /// Parent id as an int and the source from which the ParentMemoryType getter rebuilds its
        /// cached value. It is -1 before a parent is set; SetParentBlock treats 0 as top level and
        /// allocates the block.
        /// </summary>
        private int m_ParentMemoryId;
        /// <summary>
        /// Text returned by ParentMemoryName; it starts as the placeholder "InvalidType" until a
        /// name is set or ParentMemoryType changes.
        /// </summary>
        private string m_ParentMemoryTypeString;

        /// <summary>
        /// Word address of this block's first word in instrument address space. Data and WriteWord
        /// add it and CalcByteAddress subtracts it, which turns block-relative word addresses into
        /// buffer byte offsets.
        /// </summary>
        private uint m_BaseInstAddress;

        /// <summary>
        /// Word-count cache; the BufferLengthInWords getter overwrites it from m_Length on every
        /// read.
        /// </summary>
        private int m_BufferLengthInWords;

        /// <summary>
        /// These three group fields are kept in step by the MemoryGroup and MemoryGroupName
        /// setters.
        /// </summary>
        private MemoryGroupID m_MemoryGroup;
        private string m_MemoryGroupName;
        private int m_MemoryGroupID;

        private uint m_VirtualAddress;

        /// <summary>
        /// Directly linked parent. When it is set and this block is not allocated, the Data
        /// overloads, IsLocationDirty and IsLocationStateKnown go through it. Linking also
        /// subscribes this block to the parent's MemoryBlockDataChanged.
        /// </summary>
        private MemoryBlockDefinition m_ParentBlock;

        /// <summary>
        /// Used to look up the parent by type or id when m_ParentBlock is null. Several forwarding
        /// methods, such as GetDataRange and MarkLocationClean, use only this lookup.
        /// </summary>
        private MemoryBlockCollection m_ParentCollection;

        /// <summary>
        /// Edited word data. Reading through its indexer or through Buffer runs any
        /// IMemoryBlockUpdater registered for the bytes read.
        /// </summary>
        private UpdatingByteBuffer m_currentBuffer;

        /// <summary>
        /// Shadow of the device contents, compared byte by byte with m_currentBuffer to decide
        /// which locations are dirty.
        /// </summary>
        private byte[] m_instrumentBuffer;

        /// <summary>
        /// One flag per byte of m_instrumentBuffer. A byte whose flag is false is never reported as
        /// dirty, and its word is reported as having an unknown state.
        /// </summary>
        private BitArray m_instrumentBufferStateKnown;

        private string m_Description;

        private bool m_DefinitionModified;

        /// <summary>
        /// The name of the file from which this block was derived.
        /// </summary>
        private string m_SourceFile;

        /// <summary>
        /// Parent found by the first CalcChildAddress call and reused on later calls; nothing in
        /// this class resets it.
        /// </summary>
        private MemoryBlockDefinition _cachedParentBlock;
        /// <summary>
        /// One handler slot per word, indexed by block-relative word address. The Length setter
        /// sizes it, FireChildDataChangedEvent invokes one slot, and callers assign handlers to
        /// slots directly because it is a public array.
        /// </summary>
        public MemoryBlockDataChangedEventHandler[] ChildMemoryBlockDataChanged;

        #endregion

        #region Constructor / Initializers

        /// <summary>
        ///
        /// </summary>
        public MemoryBlockDefinition()
        {
            // Leaves the block with length 0, unallocated and unlinked, carrying the defaults from
            // InitializeMembers.
            InitializeMembers();
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="Length"></param>
        /// <param name="BitsPerWord"></param>
        /// <param name="IsBigEndian"></param>
        public MemoryBlockDefinition(uint Length, int BitsPerWord, bool IsBigEndian)
        {
            // InitializeMembers runs first so that the arguments override its word-size and
            // endianness defaults.
            InitializeMembers();

            m_BitsPerWord = BitsPerWord;
            m_IsBigEndian = IsBigEndian;
            // Assigns the field directly, bypassing the Length setter, so
            // ChildMemoryBlockDataChanged is not sized and DefinitionModified is not set here.
            m_Length = Length;
            // Goes through the ParentMemoryType setter. Because InitializeMembers left the cached
            // parent type at -1, the setter calls SetParentBlock whenever NotDefined has a
            // different value. SetParentBlock allocates m_Length bytes when that value is 0, and
            // throws when it is nonzero and no collection or parent block is set.
            ParentMemoryType = MemoryTypeID.NotDefined;
        }

        static MemoryBlockDefinition()
        {
            MemoryTypeIDValues = new Dictionary<int, int>();
            // Dictionary.Add throws on a repeated key, so two MemoryTypeID members sharing one
            // value would make this type initializer fail.
            foreach (int value in Enum.GetValues(typeof(MemoryTypeID)))
            {
                MemoryTypeIDValues.Add(value, value);
            }
        }

        /// <summary>
        /// Sets the default values of the block definition.
        /// </summary>
        protected void InitializeMembers()
        {
            // The cached parent type starts at -1 rather than a named member. Because
            // m_parentMemoryTypeStale starts true, the first read of ParentMemoryType recomputes
            // it from m_ParentMemoryId.
            m_ParentMemoryType = ((MemoryTypeID)(-1));

            // Parent of top level Memory Type is Not Defined.
            m_ParentMemoryId = -1;
            m_ParentMemoryTypeString = "InvalidType";

            // Defaults: 16-bit big-endian words, memory type EEPROM with id 1, and group name
            // "EEPROM_Group". m_MemoryGroup and m_MemoryGroupID are not touched here and keep
            // their default zero until MemoryGroup or MemoryGroupName is set.
            m_BitsPerWord = 16;
            m_IsBigEndian = true;

            m_MemoryGroupName = "EEPROM_Group";
            m_MemoryType = MemoryTypeID.EEPROM;
            m_MemoryId = 1;
            m_MemoryName = "EEPROM";
            m_Description = string.Empty;
            m_DeviceAddress = 64;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Compares the data of two blocks with the same word size and length.
        /// </summary>
        /// <param name="block1"></param>
        /// <param name="block2"></param>
        /// <returns></returns>
        public static bool CompareData(MemoryBlockDefinition block1, MemoryBlockDefinition block2)
        {
            // Blocks of different word width or word count never match. Otherwise every word is
            // read through Data(i) with updaters running and compared, stopping at the first
            // difference. A zero-length pair of equal width compares as true.
            bool match = false;
            if ((block1.BitsPerWord == block2.BitsPerWord) && (block1.BufferLengthInWords == block2.BufferLengthInWords))
            {
                match = true;
                for (uint i = 0; i < block1.BufferLengthInWords; i++)
                {
                    if (block1.Data(i) != block2.Data(i))
                    {
                        match = false;
                        break;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// Reads the data word at the given address.
        /// </summary>
        /// <param name="dspAddress"></param>
        public virtual ulong Data(uint dspAddress)
        {
            // Reads with updateBuffer true, so updaters registered for the word's bytes run before
            // the value is taken.
            return Data(dspAddress, true);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="DSPAddress"></param>
        /// <param name="updateBuffer"></param>
        /// <returns></returns>
        public virtual ulong Data(uint DSPAddress, bool updateBuffer)
        {
            // Picks one of four paths: an own buffer, a parent of the same width, a wider parent,
            // or a narrower parent. An unallocated block with no m_ParentBlock returns 0.
            ulong value = 0;
            if (m_Allocated)
            {
                // ReadWord takes an absolute word address, because CalcByteAddress subtracts the
                // base again. For example, base 0x100 and address 3 in a 16-bit block give
                // ReadWord(0x103), which reads bytes 6 and 7.
                value = ReadWord(DSPAddress + BaseInstrumentAddress, updateBuffer);
            }
            else if (m_ParentBlock != null)
            {
                // For equal widths the word maps one to one: address plus this block's base, minus
                // the parent's base.
                if (m_ParentBlock.BitsPerWord == BitsPerWord)
                {
                    value = m_ParentBlock.Data(CalcParentAddress(DSPAddress), updateBuffer);
                }
                else if (m_ParentBlock.BitsPerWord > BitsPerWord)
                {
                    // Bytes per child word, rounded up; for example, 12 bits gives 2 bytes.
                    int destByteLength = BitsPerWord / 8;
                    if (BitsPerWord % 8 != 0)
                    {
                        destByteLength++;
                    }

                    // Byte offsets are taken in the parent's byte space. For example, an 8-bit
                    // child at base 0x10 over a 16-bit parent, reading address 5, gets
                    // destByteOffset 5 and srcByteOffset 0x10*16/8 = 32, so parent byte 37 is
                    // read.
                    uint destByteOffset = (DSPAddress * (uint)BitsPerWord) / 8;
                    uint srcByteOffset = (BaseInstrumentAddress * (uint)m_ParentBlock.BitsPerWord) / 8;

                    byte[] data = new byte[destByteLength];
                    // With updateBuffer false the parent copy skips updaters, matching the
                    // caller's choice.
                    if (!updateBuffer)
                    {
                        m_ParentBlock.GetDataRangeWithoutUpdate((int)(srcByteOffset + destByteOffset), ref data, 0, destByteLength);
                    }
                    else
                    {
                        m_ParentBlock.GetDataRange((int)(srcByteOffset + destByteOffset), ref data, 0, destByteLength);
                    }

                    // Only 8- and 16-bit child words are decoded from the copied bytes; any other
                    // width narrower than the parent returns 0.
                    if (BitsPerWord == 8)
                    {
                        value = data[0];
                    }
                    else if (BitsPerWord == 16)
                    {
                        if (m_ParentBlock.IsBigEndian)
                        {
                            // A big-endian parent stores the high byte first. The bytes 0x12, 0x34
                            // therefore read as 0x1234, while a little-endian parent would give
                            // 0x3412.
                            value = (ulong)(data[1] + (data[0] << 8));
                        }
                        else
                        {
                            value = (ulong)(data[0] + (data[1] << 8));
                        }
                    }
                }
                else
                {
                    // The child word spans several parent words. parentLength counts them,
                    // including a partial word at the start; see CalcParentRangeLength.
                    uint parentAddress = CalcParentAddress(DSPAddress);
                    uint parentLength = CalcParentRangeLength(DSPAddress, 1);

                    switch (m_ParentBlock.BitsPerWord)
                    {
                        case 8:
                            // Parent bytes are assembled low byte first, and SwapData then
                            // reorders the result only when this block is big-endian. For example,
                            // a little-endian 16-bit child over parent bytes 0x34, 0x12 gets
                            // 0x1234.
                            for (int i = 0; i < parentLength; i++)
                            {
                                value += (m_ParentBlock.Data((uint)(parentAddress + i), updateBuffer)) << (8 * i);
                            }
                            value = SwapData(value);
                            break;
                        case 16:
                            for (int i = 0; i < parentLength; i++)
                            {
                                // Each 16-bit parent word goes through UintBE16.SwapBytes when
                                // this block, not the parent, is big-endian.
                                ulong parentData = m_ParentBlock.Data((uint)(parentAddress + i), updateBuffer);
                                if (IsBigEndian)
                                {
                                    parentData = UintBE16.SwapBytes((ushort)parentData);
                                }

                                // 24-bit words pack two to three parent words. An even address
                                // starts on a word boundary and takes a whole word plus the low
                                // byte of the next. An odd address, for example address 1 mapping
                                // to parent word 1 with an 8-bit remainder, takes the high byte of
                                // word 1 and then all of word 2.
                                if (BitsPerWord == 24)
                                {
                                    if ((DSPAddress % 2) == 0)
                                    {
                                        if (i % 2 == 1)
                                        {
                                            parentData &= 0xff;
                                            value += (parentData << 16);
                                        }
                                        else
                                        {
                                            value += parentData;
                                        }
                                    }
                                    else
                                    {
                                        if (i % 2 == 0)
                                        {
                                            parentData &= 0xff00;
                                            parentData >>= 8;
                                            value += (parentData);
                                        }
                                        else
                                        {
                                            value += (parentData << 8);
                                        }
                                    }
                                }
                                // A 32-bit word is two parent words, the second placed in bits 16
                                // to 31 before SwapData.
                                if (BitsPerWord == 32)
                                {
                                    value += (parentData << (16 * i));
                                }
                            }
                            value = SwapData(value);
                            break;
                        default:
                            // Parents wider than the child are handled above, so this branch is
                            // reached only for narrower parents whose width is neither 8 nor 16
                            // bits.
                            throw new EngineeringException("No Conversion available for large data types.");
                    }
                }
            }
            return value;
        }

        /// <summary>
        ///
        /// </summary>
        public virtual void Data(uint DSPAddress, ulong Value)
        {
            // Writes use the same four paths as the read overload; an unallocated block with no
            // m_ParentBlock ignores the write.
            ulong val = Value;

            if (m_Allocated)
            {
                // The old value is read without running updaters. A location whose state is known
                // and whose value is unchanged is not rewritten and raises no event.
                ulong oldVal = Data(DSPAddress, false);

                if (!IsLocationStateKnown(DSPAddress) || oldVal != Value)
                {
                    // WriteWord takes the absolute address, but the change event reports the
                    // block-relative address with a length of one word.
                    WriteWord(DSPAddress + BaseInstrumentAddress, Value);
                    FireDataChangedEvent((int)DSPAddress, 1);
                }
            }
            else if (m_ParentBlock != null)
            {
                if (m_ParentBlock.BitsPerWord == BitsPerWord)
                {
                    // The parent raises its own change event, and that event reaches this block
                    // through ParentBlock_MemoryBlockDataChanged.
                    m_ParentBlock.Data(CalcParentAddress(DSPAddress), Value);
                }
                else if (m_ParentBlock.BitsPerWord > BitsPerWord)
                {
                    int destByteLength = BitsPerWord / 8;
                    if (BitsPerWord % 8 != 0)
                    {
                        destByteLength++;
                    }

                    uint destByteOffset = (DSPAddress * (uint)BitsPerWord) / 8;
                    uint srcByteOffset = (BaseInstrumentAddress * (uint)m_ParentBlock.BitsPerWord) / 8;

                    byte[] data = new byte[destByteLength];

                    // Read-modify-write: the child's bytes are fetched from the parent without
                    // updaters, patched, then written back.
                    m_ParentBlock.GetDataRangeWithoutUpdate((int)(srcByteOffset + destByteOffset), ref data, 0, destByteLength);

                    if (BitsPerWord == 8)
                    {
                        data[0] = (byte)(val & 0xff);
                    }
                    else if (BitsPerWord == 16)
                    {
                        // Byte order inside the parent follows the parent's endianness, mirroring
                        // the read overload.
                        if (m_ParentBlock.IsBigEndian)
                        {
                            data[1] = (byte)(val & 0xff);
                            data[0] = (byte)((val >> 8) & 0xff);
                        }
                        else
                        {
                            data[0] = (byte)(val & 0xff);
                            data[1] = (byte)((val >> 8) & 0xff);
                        }
                    }
                    // SetDataRange always copies into the parent's current buffer and fires the
                    // parent's change event in parent word units, with no unchanged-value check
                    // like the allocated path has.
                    m_ParentBlock.SetDataRange((int)(srcByteOffset + destByteOffset), data, 0, destByteLength);
                }
                else
                {
                    ulong parentData = 0;

                    uint parentAddress = CalcParentAddress(DSPAddress);
                    uint parentLength = CalcParentRangeLength(DSPAddress, 1);

                    // Indicates if the parent block should fire a MemoryBlockDataChanged event.  
                    // Maincompiler programmers seem to depend on this event to update a UI dialog after a setting is applied.
                    bool fireParentEvent = m_ParentBlock.DataChangedEventEnable;

                    // If the parent's events are on, they are suspended during the word-by-word
                    // writes and one event is fired for the whole span afterwards. If a caller had
                    // already suspended them, they stay suspended and this block fires its own
                    // per-address child handler instead.
                    switch (m_ParentBlock.BitsPerWord)
                    {
                        case 8:
                            // After SwapData the value is written low byte first. Each parent
                            // write passes the whole shifted value, and the parent's 8-bit
                            // WriteWord keeps only the low byte.
                            val = SwapData(Value);
                            if (fireParentEvent)
                            {
                                m_ParentBlock.SuspendMemoryBlockDataChangedEvent();
                            }
                            for (int i = 0; i < parentLength; i++)
                            {
                                m_ParentBlock.Data((uint)(parentAddress + i), (val >> (8 * i)));
                            }
                            if (fireParentEvent)
                            {
                                m_ParentBlock.ResumeMemoryBlockDataChangedEvent();
                                // A single parent event covering parentLength parent words; this
                                // block receives it back through its handler, translated into its
                                // own addresses.
                                m_ParentBlock.FireDataChangedEvent((int)parentAddress, (int)parentLength);
                            }
                            else
                            {
                                if (_enableFireDataChangedEvent)
                                {
                                    this.FireChildDataChangedEvent((int)DSPAddress);
                                }
                            }
                            break;
                        case 16:
                            val = SwapData(Value);
                            // Odd 24-bit addresses start halfway into a parent word, so the value
                            // is shifted up 8 bits before it is split into two 16-bit parent
                            // words.
                            if (BitsPerWord == 24)
                            {
                                if ((DSPAddress % 2) == 1)
                                {
                                    val <<= 8;
                                }

                                ulong dataH = (val & 0xffff);
                                ulong dataL = ((val >> 16) & 0xffff);
                                // The two halves are reordered with UintBE16.SwapBytes according
                                // to the parent's endianness here, while the 32-bit branch below
                                // uses this block's endianness.
                                if (m_ParentBlock.IsBigEndian)
                                {
                                    dataH = UintBE16.SwapBytes((ushort)dataH);
                                    dataL = UintBE16.SwapBytes((ushort)dataL);
                                }

                                // ORs in the 0xff00 byte of the existing word at parentAddress for
                                // odd addresses, or the 0xff byte of the word at parentAddress + 1
                                // for even ones. Both are read without updaters, so that byte's
                                // current contents are carried into the write.
                                if ((DSPAddress % 2) == 1)
                                {
                                    parentData = m_ParentBlock.Data(parentAddress, false);
                                    dataH |= parentData & 0xff00;
                                }
                                else
                                {
                                    parentData = m_ParentBlock.Data(parentAddress + 1, false);
                                    dataL |= parentData & 0xff;
                                }
                                if (fireParentEvent)
                                {
                                    m_ParentBlock.SuspendMemoryBlockDataChangedEvent();
                                }
                                m_ParentBlock.Data(parentAddress, dataH);
                                m_ParentBlock.Data(parentAddress + 1, dataL);
                                if (fireParentEvent)
                                {
                                    m_ParentBlock.ResumeMemoryBlockDataChangedEvent();
                                    m_ParentBlock.FireDataChangedEvent((int)parentAddress, 2);
                                }
                                else if (_enableFireDataChangedEvent)
                                {
                                    this.FireChildDataChangedEvent((int)DSPAddress);
                                }
                            }
                            // A 32-bit word splits into two 16-bit parent words, low half first,
                            // each reordered when this block is big-endian.
                            if (BitsPerWord == 32)
                            {
                                ulong data0 = (val & 0xffff);
                                ulong data1 = ((val >> 16) & 0xffff);
                                if (this.IsBigEndian)
                                {
                                    data0 = UintBE16.SwapBytes((ushort)data0);
                                    data1 = UintBE16.SwapBytes((ushort)data1);
                                }
                                if (fireParentEvent)
                                {
                                    m_ParentBlock.SuspendMemoryBlockDataChangedEvent();
                                }
                                m_ParentBlock.Data(parentAddress, data0);
                                m_ParentBlock.Data(parentAddress + 1, data1);
                                if (fireParentEvent)
                                {
                                    m_ParentBlock.ResumeMemoryBlockDataChangedEvent();
                                    m_ParentBlock.FireDataChangedEvent((int)parentAddress, 2);
                                }
                                else
                                {
                                    if (_enableFireDataChangedEvent)
                                    {
                                        this.FireChildDataChangedEvent((int)DSPAddress);
                                    }
                                }
                            }
                            break;
                        default:
                            throw new EngineeringException("No Conversion available for large data types.");
                    }
                }
            }
        }

        /// <summary>
        /// Assign the parent block for a memory block that is part of a MemoryBlockCollection.  This establishes an event
        /// handler for parent block change events.
        /// </summary>
        /// <param name="parentblock"></param>
        public void AssignBlock(MemoryBlockDefinition parentblock)
        {
            if (this.m_ParentBlock != null)
            {
                // The old parent is unsubscribed before the new one is subscribed, so this block
                // listens to at most one parent through this method.
                m_ParentBlock.MemoryBlockDataChanged -= new MemoryBlockDataChangedEventHandler(this.ParentBlock_MemoryBlockDataChanged);
            }
            this.m_ParentBlock = parentblock;
            if (parentblock != null)
            {
                m_ParentBlock.MemoryBlockDataChanged += new MemoryBlockDataChangedEventHandler(this.ParentBlock_MemoryBlockDataChanged);

                //there is no reason to set the ParentMemoryType, since it will
                //be looking at the ParentBlock for looking up its parent memory
                //type, but if the id's don't match things will start to look a 
                //bit off.  To add robustness we'll set it here anyway.
                if (parentblock.m_MemoryId != this.m_ParentMemoryId)
                {
                    // Takes the parent's id and marks the cached ParentMemoryType stale, so the
                    // getter rebuilds it from the new id.
                    this.m_ParentMemoryId = parentblock.MemoryID;
                    this.m_parentMemoryTypeStale = true;
                }
            }
            // Clears the flag without releasing buffers; any local buffers stay in memory but are
            // bypassed. Passing null detaches and still leaves the block unallocated.
            this.m_Allocated = false;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public uint CalcChildAddress(uint address)
        {
            // Maps a word address reported by the parent into this block's word address, and
            // serves ParentBlock_MemoryBlockDataChanged.
            if (this._cachedParentBlock == null)
            {
                _cachedParentBlock = this.GetParentBlock();
            }
            // For example, a 16-bit parent at base 0 with an 8-bit child at base 4 maps parent
            // address 6 to (6 - 4) * 2 / 1 + 4 - 4 = 4. Addresses before the child's base wrap
            // around as uint and read back as negative once cast to int.
            uint addr = address + _cachedParentBlock.BaseInstrumentAddress;
            if (this.BitsPerWord != _cachedParentBlock.BitsPerWord)
            {
                addr = (uint)((((int)addr - (int)this.BaseInstrumentAddress) * (_cachedParentBlock.BitsPerWord / 8) / (this.BitsPerWord / 8)) + this.BaseInstrumentAddress);
            }
            addr -= this.BaseInstrumentAddress;
            return addr;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="parentLength"></param>
        /// <returns></returns>
        public uint CalcChildRangeLength(uint parentLength)
        {
            // Converts a parent word count into this block's words, rounding up. For example, 5
            // words of an 8-bit parent are 5 bytes, which for a 16-bit child gives 5 / 2 = 2
            // remainder 1, so 3 words.
            MemoryBlockDefinition parentBlock = this.GetParentBlock();
            int actualByteLength = (int)(parentLength * (parentBlock.BitsPerWord / 8));
            int divisor = this.BitsPerWord / 8;
            uint retVal = (uint)(actualByteLength / divisor);
            if (actualByteLength % divisor != 0)
            {
                retVal++;
            }

            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public uint CalcParentAddress(uint address)
        {
            // Returns the parent word holding the first bit of this block's word, relative to the
            // parent's base. For widths that differ, this block's base is counted in parent words.
            uint addr = address + BaseInstrumentAddress;
            MemoryBlockDefinition parent = GetParentBlock();
            if (BitsPerWord != parent.BitsPerWord)
            {
                // For example, a 24-bit child at address 3 over a 16-bit parent, with both bases
                // 0, gives 72 / 16 = 4. Word 3 starts 8 bits into parent word 4.
                addr = (uint)((BitsPerWord * address) / parent.BitsPerWord);
                addr += BaseInstrumentAddress;
            }
            // take out the parent's base address to give me my real address.
            addr -= parent.BaseInstrumentAddress;
            return addr;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="address"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public uint CalcParentRangeLength(uint address, uint length)
        {
            // Counts the parent words touched by length child words, including a partial leading
            // word. Equal widths return length unchanged.
            uint result = length;
            MemoryBlockDefinition parent = GetParentBlock();
            if (BitsPerWord != parent.BitsPerWord)
            {
                uint addr = address + BaseInstrumentAddress;

                double totalBits = Convert.ToDouble(BitsPerWord * addr);
                double addrOffet = Math.Floor(totalBits / parent.BitsPerWord);

                // remainder is the bit position, inside its parent word, where this word starts,
                // taken from address + base. For example, 24-bit address 1 over a 16-bit parent
                // gives 24 % 16 = 8, and the result is ceil((24 + 8) / 16) = 2. Length 2 at the
                // same address gives ceil(56 / 16) = 4.
                double remainder = totalBits % parent.BitsPerWord;

                result = Convert.ToUInt32(Math.Ceiling((Convert.ToDouble(length * BitsPerWord) + remainder) / parent.BitsPerWord));
            }
            return result;
        }

        /// <summary>
        /// Copies the differing data words into a block of the same size and word width.
        /// </summary>
        /// <returns></returns>
        public void CopyTo(MemoryBlockDefinition dest)
        {
            // Copies nothing, without an error, when the two blocks differ in word count or width.
            // Only words that differ are written, so equal words raise no change events. Both
            // sides are read with updaters running.
            if ((this.BufferLengthInWords == dest.BufferLengthInWords) && (this.BitsPerWord == dest.BitsPerWord))
            {
                for (uint i = 0; i < this.BufferLengthInWords; i++)
                {
                    if (this.Data(i) != dest.Data(i))
                    {
                        try
                        {
                            dest.Data(i, this.Data(i));
                        }
                        catch (Exception exc)
                        {
                            // Wraps the failure with the word index as four hex digits; for
                            // example, index 26 shows as 001A.
                            throw new EngineeringException("Memory block copy failed at source address " + i.ToString("X4", CultureInfo.InvariantCulture), exc);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void CopyFrom(MemoryBlockDefinition source)
        {
            // Copies only the words whose instrument addresses both blocks cover. srcEndAddress is
            // this block's last address and destEndAddress is the source's.
            uint srcBaseAddress = 0;
            int copyLength = 0;

            uint srcEndAddress = BaseInstrumentAddress + (uint)this.BufferLengthInWords - 1;
            uint destEndAddress = source.BaseInstrumentAddress + (uint)source.BufferLengthInWords - 1;
            // The overlap starts at the higher base. For example, this block at 0x100 with 0x20
            // words and a source at 0x110 with 0x20 words overlap from 0x110 to 0x11F, giving 0x10
            // words.
            if (source.BaseInstrumentAddress > this.BaseInstrumentAddress)
            {
                srcBaseAddress = source.BaseInstrumentAddress;
                if (destEndAddress <= srcEndAddress)
                {
                    copyLength = source.BufferLengthInWords;
                }
                else
                {
                    // When the blocks do not overlap, this uint subtraction wraps and the int cast
                    // gives a negative length, so the copyLength > 0 test skips the copy.
                    copyLength = (int)(srcEndAddress - srcBaseAddress) + 1;
                }
            }
            else
            {
                srcBaseAddress = this.BaseInstrumentAddress;
                if (srcEndAddress <= destEndAddress)
                {
                    copyLength = this.BufferLengthInWords;
                }
                else
                {
                    copyLength = (int)(destEndAddress - srcBaseAddress) + 1;
                }
            }
            if (copyLength > 0)
            {
                uint destAddress = srcBaseAddress;
                for (uint i = 0; i < copyLength; i++)
                {
                    // destAddress is absolute, so each block's own base is subtracted to obtain
                    // its block-relative address.
                    this.Data(destAddress - BaseInstrumentAddress, source.Data(destAddress - source.BaseInstrumentAddress));
                    destAddress++;
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void CopyFrom(ushort[] source, uint DSPAddress)
        {
            uint length = 0;
            bool fShortage = false;

            uint sourceLength = (uint)source.Length;
            // Example: a 10-word block with DSPAddress 2 gives borderLength 10-2 = 8. A longer
            // source writes 8 words, at addresses 2 to 9, before the exception below is thrown.
            uint borderLength = ((uint)BufferLengthInWords) - DSPAddress;

            // fShortage defers the exception until the words that fit have been written, as the
            // example above shows.
            if (sourceLength > borderLength)
            {
                length = borderLength;
                fShortage = true;
            }
            else
            {
                length = sourceLength;
            }
            if (length > 0)
            {
                uint destAddress = DSPAddress;
                for (uint i = 0; i < length; i++)
                {
                    try
                    {
                        // Each ushort becomes one word through the Data setter, so unchanged known
                        // words are skipped and changed ones raise events as usual.
                        Data(destAddress, source[i]);
                        destAddress++;
                    }
                    catch (Exception exc)
                    {
                        throw new EngineeringException("Memory block copy failed at source address " + destAddress.ToString("X4", CultureInfo.InvariantCulture), exc);
                    }
                }
            }
            if (fShortage)
            {
                throw new EngineeringException("Memory block copy failed source data size too large: source data size ->" + sourceLength.ToString("X4", CultureInfo.InvariantCulture) + " destination data size -> " + borderLength.ToString("X4", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void GetDataRange(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length)
        {
            // byteOffset counts bytes of this block's buffer, or of the same bytes as seen from
            // the parent.
            if (m_Allocated)
            {
                // CurrentBuffer runs the updaters for exactly the bytes being copied, then returns
                // the whole live array for the copy.
                Buffer.BlockCopy(this.CurrentBuffer(byteOffset, length), byteOffset, destBuffer, destByteOffset, length);
            }
            else
            {
                // Unallocated blocks look the parent up in ParentCollection by ParentMemoryType,
                // ignoring m_ParentBlock, so ParentCollection must be set.
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    // For example, a 16-bit parent at base 0x100 with a child at base 0x108 gives
                    // CalcByteAddress = 8 * 16 / 8 = 16, so child byte 3 is parent byte 19. The
                    // recursion continues until an allocated block is reached.
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parentBlock.GetDataRange(parentOffset, ref destBuffer, destByteOffset, length);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.GetDataRange() - Child Memory Block has no parent.\n");
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void GetDataRangeWithoutUpdate(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length)
        {
            if (m_Allocated)
            {
                // Same path as GetDataRange, but the bytes are copied without running any
                // updaters.
                Buffer.BlockCopy(this.CurrentBufferWithoutUpdates(), byteOffset, destBuffer, destByteOffset, length);
            }
            else
            {
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parentBlock.GetDataRangeWithoutUpdate(parentOffset, ref destBuffer, destByteOffset, length);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.GetDataRange() - Child Memory Block has no parent.\n");
                }
            }
        }


        /// <summary>
        ///
        /// </summary>
        public MemoryBlockDefinition GetParentBlock()
        {
            // Returns this block when no parent type is defined, or when neither m_ParentBlock nor
            // ParentCollection is set.
            MemoryBlockDefinition parentBlock = this;
            if (this.ParentMemoryType != MemoryTypeID.NotDefined)
            {
                if (m_ParentBlock != null)
                {
                    // A directly linked parent is returned as is, without walking further up.
                    parentBlock = m_ParentBlock;
                }
                else if (this.ParentCollection != null)
                {
                    // A parent found through the collection is followed up to the block whose
                    // ParentMemoryType is NotDefined. The collection must contain every type on
                    // that chain for the lookup to resolve.
                    parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                    if (parentBlock.ParentMemoryType != MemoryTypeID.NotDefined)
                    {
                        parentBlock = parentBlock.GetParentBlock();
                    }
                }
            }
            return parentBlock;
        }

        /// <summary>
        ///
        /// </summary>
        public uint GetRangeEffectiveStart(MemoryRange memRange)
        {
            // Returns the range start in parent word units, counted from this block's base,
            // because CalcParentAddress adds this block's base and takes off the parent's. For
            // example, a 24-bit start of 3 over a 16-bit parent becomes 4.
            uint start = memRange.StartAddress;
            if (this.ParentMemoryType != MemoryTypeID.NotDefined)
            {
                MemoryBlockDefinition parent = this.GetParentBlock();
                start = this.CalcParentAddress(memRange.StartAddress);
                start += parent.BaseInstrumentAddress;
                start -= this.BaseInstrumentAddress;
            }
            return start;
        }

        /// <summary>
        /// effective range length in terms of my own address space.
        /// </summary>
        /// <returns></returns>
        public uint GetRangeLengthInWords(MemoryRange memRange)
        {
            uint length = memRange.Length;
            if (this.ParentMemoryType != MemoryTypeID.NotDefined)
            {
                MemoryBlockDefinition parent = this.GetParentBlock();
                if (BitsPerWord != parent.BitsPerWord)
                {
                    // Rounds up while ignoring where in a parent word the range starts. For
                    // example, 24-bit length 3 over 16-bit gives ceil(72 / 16) = 5. The long cast
                    // keeps the product from overflowing int.
                    length = Convert.ToUInt32(Math.Ceiling((double)(BitsPerWord * (long)length) / parent.BitsPerWord));
                }
            }
            return length;
        }

        /// <summary>
        /// effective range length in words of the parent block.
        /// </summary>
        public uint GetEffectiveRangeLengthInWords(MemoryRange memRange)
        {
            uint length = memRange.Length;
            if (this.ParentMemoryType != MemoryTypeID.NotDefined)
            {
                MemoryBlockDefinition parent = this.GetParentBlock();
                if (BitsPerWord != parent.BitsPerWord)
                {
                    // Unlike GetRangeLengthInWords, this counts the partial leading parent word. A
                    // 24-bit range at start 1 with length 2 gives 4 parent words here but 3 there.
                    length = this.CalcParentRangeLength(memRange.StartAddress, memRange.Length);
                }
            }
            return length;
        }


        /// <summary>
        /// This will create a list of all the modified regions, consisting
        /// of a start address, a length, and a reference to the memory type
        /// that this is defined for.
        /// </summary>
        public List<MemoryRange> FindModifiedRanges()
        {
            List<MemoryRange> ranges = new List<MemoryRange>();

            // IsDataModified scans every byte first, so a block with nothing dirty returns an
            // empty list without the per-word loop.
            if (this.IsDataModified)
            {
                uint blockLen = (uint)this.BufferLengthInWords;
                for (uint address = 0; address < blockLen; address++)
                {
                    // don't compare any data that are in an unknown state
                    if (IsLocationStateKnown(address) && IsLocationDirty(address))
                    {
                        // automatically add a range, then add additional addresses
                        // on the end if they are dirty.
                        MemoryRange modifiedRange = new MemoryRange();

                        // The new range is added before its fields are filled in.
                        ranges.Add(modifiedRange);
                        modifiedRange.MemoryTypeName = this.MemoryName;
                        modifiedRange.StartAddress = address;

                        uint len = 1;

                        // Extends the run while the following words are dirty. IsLocationDirty
                        // already returns false on unknown bytes, so a run also stops there. For
                        // example, dirty words 2, 3, 4 and 7 give the ranges (2, 3) and (7, 1).
                        address++;
                        while ((address < blockLen) && IsLocationDirty(address))
                        {
                            ++len;
                            address++;
                        }
                        // Steps back one word so the for loop's increment resumes at the first
                        // word after the run.
                        address--;
                        modifiedRange.Length = len;
                    }
                }
            }
            return ranges;
        }

        /// <summary>
        ///
        /// </summary>
        public MemoryRange FindSmallestModifiedRange()
        {
            MemoryRange modifiedRange = new MemoryRange();

            modifiedRange.MemoryTypeName = this.MemoryName;

            bool startFound = false;
            uint address = 0;

            // Finds the first word that is both known and dirty.
            for (address = 0; address < this.BufferLengthInWords; address++)
            {
                if (IsLocationStateKnown(address) && IsLocationDirty(address))
                {
                    modifiedRange.StartAddress = address;
                    startFound = true;
                    break;
                }
            }

            if (startFound)
            {
                modifiedRange.Length = 1;

                startFound = false;
                address = (uint)(BufferLengthInWords - 1);
                // Scans down from the last word to the last known dirty word. If none lies after
                // the start, Length stays 1. For example, dirty words 3 and 9 give start 3 and
                // length 7; clean words in between are included.
                for (; address > modifiedRange.StartAddress; address--)
                {
                    if (IsLocationStateKnown(address) && IsLocationDirty(address))
                    {
                        modifiedRange.Length = (address - modifiedRange.StartAddress) + 1;
                        break;
                    }
                }

                address = modifiedRange.StartAddress;

                // Every word inside the range must have a known state. Clean words are allowed,
                // but an unknown one throws with the memory type and address.
                for (uint len = 0; len < modifiedRange.Length; len++)
                {
                    uint tempaddress = address + len;
                    if (this.IsLocationStateKnown(tempaddress) == false)
                    {
                        throw new EngineeringException("Addresses within the modified range are in an unknown state." + this.MemoryType.ToString() + " " + tempaddress.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            else
            {
                // When nothing is dirty the result has Length 0, and StartAddress keeps whatever
                // default MemoryRange gives it.
                modifiedRange.Length = 0;
            }
            return modifiedRange;
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsLocationModified(uint address)
        {
            return IsLocationDirty(address);
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsLocationDirty(uint address)
        {
            bool retVal = false;
            if (m_Allocated)
            {
                // For example, a 24-bit word at address 2 with base 0 covers bytes 6, 7 and 8.
                // Adding the base is needed because CalcByteAddress subtracts it.
                uint byteAddress = this.CalcByteAddress(address + this.BaseInstrumentAddress);
                uint byteLength = this.CalcByteLength(1);

                int index = (int)byteAddress;
                for (uint i = 0; i < byteLength; i++)
                {
                    // An unknown byte ends the check with false even if a later byte of the same
                    // word differs.
                    if (m_instrumentBufferStateKnown[index] == false)
                    {
                        retVal = false;
                        break;
                    }
                    // Reading m_currentBuffer through its indexer runs the updaters registered for
                    // that byte before the comparison.
                    if (m_currentBuffer[(uint)index] != m_instrumentBuffer[index])
                    {
                        retVal = true;
                        break;
                    }
                    index++;
                }
            }
            else
            {
                // The parent is taken from m_ParentBlock first, falling back to a collection
                // lookup. With no parent found the word reads as clean.
                MemoryBlockDefinition parent = m_ParentBlock;
                if ((parent == null) && (this.ParentCollection != null) && (this.ParentMemoryType != MemoryTypeID.NotDefined))
                {
                    parent = this.ParentCollection.Find(this.ParentMemoryType);
                }
                if (parent != null)
                {
                    uint parentAddress = this.CalcParentAddress(address);
                    uint parentLength = this.CalcParentRangeLength(address, 1);
                    retVal = false;
                    // The child word is dirty if any parent word covering it is dirty. A 24-bit
                    // word over 16-bit parent words, for example, checks two parent words.
                    for (int i = 0; i < parentLength; i++)
                    {
                        retVal = parent.IsLocationDirty(parentAddress++);
                        if (retVal == true)
                        {
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsRangeDirty(int byteOffset, int length)
        {
            bool retVal = false;
            if (m_Allocated)
            {
                // Byte-based form used by IsDataModified. It stops with false at the first unknown
                // byte, even when later bytes in the range differ.
                for (int i = byteOffset; i < byteOffset + length; ++i)
                {
                    if (m_instrumentBufferStateKnown[i] == false)
                    {
                        break;
                    }
                    if (m_currentBuffer[(uint)i] != m_instrumentBuffer[i])
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            else
            {
                MemoryBlockDefinition parent = m_ParentBlock;
                if ((parent == null) && (this.ParentCollection != null) && (this.ParentMemoryType != MemoryTypeID.NotDefined))
                {
                    parent = this.ParentCollection.Find(this.ParentMemoryType);
                }
                if (parent != null)
                {
                    // Shifts the byte range by this block's start within the parent's buffer, as
                    // GetDataRange does.
                    int parentOffset = (int)parent.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    retVal = parent.IsRangeDirty(parentOffset, length);
                }
            }
            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsLocationStateKnown(uint address)
        {
            bool retVal = false;
            if (m_Allocated)
            {
                uint byteAddress = this.CalcByteAddress(address + this.BaseInstrumentAddress);
                uint byteLength = this.CalcByteLength(1);
                int index = (int)byteAddress;
                retVal = true;
                for (uint i = 0; i < byteLength; i++)
                {
                    // The word is known only if every one of its bytes is known.
                    retVal &= m_instrumentBufferStateKnown[index];
                    index++;
                }
            }
            else
            {
                MemoryBlockDefinition parent = m_ParentBlock;
                if ((parent == null) && (this.ParentCollection != null) && (this.ParentMemoryType != MemoryTypeID.NotDefined))
                {
                    parent = this.ParentCollection.Find(this.ParentMemoryType);
                }
                if (parent != null)
                {
                    uint parentAddress = this.CalcParentAddress(address);
                    uint parentLength = this.CalcParentRangeLength(address, 1);
                    retVal = true;
                    for (int i = 0; i < parentLength; i++)
                    {
                        // The child word is known only if every parent word covering it is known.
                        // A block with no parent reports false.
                        retVal = parent.IsLocationStateKnown(parentAddress++);
                        if (retVal == false)
                        {
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsBlockStateKnown()
        {
            // A zero-length block has no words to check and counts as known.
            bool retVal = true;

            for (uint address = 0; address < this.BufferLengthInWords; address++)
            {
                if (!IsLocationStateKnown(address))
                {
                    retVal = false;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsRangeStateKnown(MemoryRange range)
        {
            bool retVal = true;

            // The range must name this block's memory; a range for another memory reports false,
            // and a zero-length range for this block reports true.
            if (range.MemoryTypeName == this.MemoryName)
            {
                for (uint address = range.StartAddress; address < (range.StartAddress + range.Length); address++)
                {
                    if (IsLocationStateKnown(address) == false)
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        public void MarkLocationClean(uint address)
        {
            if (m_Allocated)
            {
                uint byteAddress = this.CalcByteAddress(address + this.BaseInstrumentAddress);
                uint byteLength = this.CalcByteLength(1);
                int index = (int)byteAddress;
                for (uint i = 0; i < byteLength; i++)
                {
                    // Marks every byte of the word known and copies the current byte, with
                    // updaters running, into the shadow, so the word no longer counts as dirty.
                    m_instrumentBufferStateKnown[index] = true;
                    m_instrumentBuffer[index] = m_currentBuffer[(uint)index];
                    index++;
                }
            }
            else
            {
                // Unallocated blocks look the parent up through ParentCollection only, and do
                // nothing if it is not found.
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    uint parentAddress = 0;
                    // For block widths that don't match, we need to converte the data to that represented on the parent's address space.
                    uint calcAddr = address;
                    if (parentBlock.BitsPerWord != BitsPerWord)
                    {
                        calcAddr = (address * (uint)BitsPerWord) / (uint)parentBlock.BitsPerWord;
                    }
                    // Converts the address into one parent word address and cleans only that
                    // parent word. For example, 24-bit address 3 over a 16-bit parent becomes
                    // parent word 4 plus the base difference.
                    parentAddress = calcAddr + this.BaseInstrumentAddress - parentBlock.BaseInstrumentAddress;
                    parentBlock.MarkLocationClean(parentAddress);
                }
            }
        }

        /// <summary>
        /// Overloaded to allow a source buffer position offset and a destination buffer position offset.
        /// Setting the data range flags the block as modified.  This method will convert the data in the destination block
        /// into the size determinted by the block bitsize
        /// </summary>
        public void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length)
        {
            // Writes only the current buffer and leaves the shadow and known flags unchanged.
            SetDataRange(byteOffset, srcbuffer, srcbyteOffset, length, false);
        }

        /// <summary>
        /// Overloaded to allow setting the source data into the instrument cache.
        /// </summary>
        public void SetDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length, bool copyInstrumentState)
        {
            if (m_Allocated)
            {
                // Copies without running updaters. Bytes whose state is unknown stay unknown, so
                // they are not reported dirty until marked known.
                Buffer.BlockCopy(srcbuffer, srcbyteOffset, this.CurrentBufferWithoutUpdates(), byteOffset, length);

                // set the new data and mark it as the instrumentState so it won't be updated.
                if (copyInstrumentState)
                {
                    // Copying the same bytes into the shadow and marking them known leaves the
                    // range clean rather than dirty.
                    Buffer.BlockCopy(srcbuffer, srcbyteOffset, this.InstrumentBuffer, byteOffset, length);
                    SetStateKnownFlags((uint)byteOffset, (uint)length, true);
                }

                // Converts the byte range into words for the event, rounding the length up. For
                // example, 16-bit words with byteOffset 4 and length 3 give start 2 and length 2.
                int dataChangedStart = (byteOffset * 8) / this.BitsPerWord;
                int dataChangedLength = (length * 8) / this.BitsPerWord;

                if ((length * 8) % this.BitsPerWord != 0)
                {
                    dataChangedLength += 1;
                }

                FireDataChangedEvent(dataChangedStart, dataChangedLength);
            }
            else
            {
                // Unlike GetDataRange, the parent here comes from GetParentBlock. That parent may
                // be m_ParentBlock or the top of a collection chain, and getting this block back
                // means no parent exists.
                MemoryBlockDefinition parentBlock = this.GetParentBlock();
                if (parentBlock == this)
                {
                    throw new EngineeringException("MemoryBlockDefinition.GetDataRange() - Child Memory Block has no parent.\n");
                }
                else
                {
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parentBlock.SetDataRange(parentOffset, srcbuffer, srcbyteOffset, length, copyInstrumentState);
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void UpdateInstrumentState(int byteOffset, int length, bool forceWrite)
        {
            if (m_Allocated)
            {
                // forceWrite marks the range known and copies the current bytes, with updaters
                // running, into the shadow, so the whole range reads clean.
                if (forceWrite)
                {
                    SetStateKnownFlags((uint)byteOffset, (uint)length, true);
                    Buffer.BlockCopy(this.CurrentBuffer(byteOffset, length), byteOffset, this.InstrumentBuffer, byteOffset, length);
                }
                else
                {
                    // Without forceWrite only bytes already known are synchronised; unknown bytes
                    // stay unknown.
                    for (int i = byteOffset; i < byteOffset + length; ++i)
                    {
                        if (m_instrumentBufferStateKnown[i])
                        {
                            m_instrumentBuffer[i] = m_currentBuffer[(uint)i];
                        }
                    }
                }
            }
            else
            {
                MemoryBlockDefinition parent = m_ParentBlock;
                if ((parent == null) && (this.ParentCollection != null) && (this.ParentMemoryType != MemoryTypeID.NotDefined))
                {
                    parent = this.ParentCollection.Find(this.ParentMemoryType);
                }
                if (parent != null)
                {
                    int parentOffset = (int)parent.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parent.UpdateInstrumentState(parentOffset, length, forceWrite);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.UpdateInstrumentState() - Child Memory Block has no parent.\n");
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public void UpdateInstrumentState(MemoryRange range, bool forceWrite)
        {
            if (range.MemoryTypeName == this.MemoryName)
            {
                // Does nothing when the range names another memory. Word addresses become a byte
                // offset and length, with the length rounded up by CalcByteLength.
                this.UpdateInstrumentState((int)this.CalcByteAddress(range.StartAddress + this.BaseInstrumentAddress), (int)this.CalcByteLength(range.Length), forceWrite);
            }
        }

        /// <summary>
        ///
        /// </summary>
        public override string ToString()
        {
            // Prefers MemoryName. Only when it is null does it fall back to the name registered
            // for the id, or to "MemoryBlock #" followed by the id, for example "MemoryBlock #12".
            string retVal = this.MemoryName;
            if (retVal == null)
            {
                if (MemoryTypeIDStrings.Instance.EnumToStringMap.Contains(this.MemoryID))
                {
                    retVal = GetMemoryTypeName((MemoryTypeID)m_MemoryId);
                }
                else
                {
                    retVal = String.Format(CultureInfo.InvariantCulture, "MemoryBlock #{0}", this.MemoryID);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Manually sets the source file, used when a memory block is added but no
        /// source file can be determined (this should be avoided).
        /// </summary>
        /// <param name="sourceFile"></param>
        public void SetSourcefile(String sourceFile)
        {
            m_SourceFile = sourceFile;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        protected void AddMemoryType(int id, string name)
        {
            // Writes both lookup directions into the shared MemoryTypeIDStrings instance, so the
            // name and id become known to every block, to ToString and to the MemoryName setter.
            MemoryTypeIDStrings.Instance.EnumToStringMap[id] = name;
            MemoryTypeIDStrings.Instance.StringToEnumMap[name] = id;
        }

        /// <summary>
        ///
        /// </summary>
        protected void Allocate(uint bytelength)
        {
            // Replaces any earlier buffers, so reallocating discards the current data, the shadow
            // and the known flags.
            this.m_currentBuffer = new UpdatingByteBuffer(bytelength);

            this.m_instrumentBuffer = new byte[bytelength];
            this.m_instrumentBufferStateKnown = new BitArray((int)bytelength);

            // Sets the fields directly, bypassing the Length setter, so
            // ChildMemoryBlockDataChanged is not resized. The stored word count is rounded down,
            // while the BufferLengthInWords getter rounds up.
            this.m_Length = bytelength;
            this.m_BufferLengthInWords = (int)((m_Length * 8) / m_BitsPerWord);

            this.m_Allocated = true;

            m_currentBuffer.InitializeMembers();

            // Every byte starts unknown. The Data setter therefore writes the first value it is
            // given even when it equals the stored one, and no word counts as dirty until it is
            // marked known.
            for (int i = 0; i < m_Length; i++)
            {
                m_instrumentBuffer[i] = 0x00;
                m_instrumentBufferStateKnown[i] = false;
            }
        }

        /// <summary>
        /// Calculates the byte address into the buffer of this block.
        /// </summary>
        public virtual uint CalcByteAddress(uint DSPAddress)
        {
            // Takes an absolute word address and returns this block's buffer byte offset. For
            // example, base 0x100 with 24-bit words maps 0x105 to 5 * 24 / 8 = 15.
            return (uint)(((DSPAddress - m_BaseInstAddress) * m_BitsPerWord) / 8);
        }

        /// <summary>
        ///
        /// </summary>
        protected virtual uint CalcByteLength(uint lengthInWords)
        {
            // Rounds up to whole bytes. For example, 3 words of 12 bits are 36 bits, which needs 5
            // bytes.
            uint retVal = (uint)((lengthInWords * this.BitsPerWord) / 8);
            if (((lengthInWords * this.BitsPerWord) % 8) != 0)
            {
                retVal += 1;
            }
            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="startAddress"></param>
        /// <param name="length"></param>
        internal void FireDataChangedEvent(int startAddress, int length)
        {
            // Returns early while events are suspended or no handler is attached. startAddress and
            // length are in this block's words.
            if (!_enableFireDataChangedEvent)
                return;
            if (this.MemoryBlockDataChanged != null)
            {
                MemoryBlockDataChangedEventArgs args = new MemoryBlockDataChangedEventArgs(startAddress, length);
                args.StartAddress = startAddress;
                args.Length = length;
                MemoryBlockDataChanged(this, args);
            }
        }

        /// <summary>
        /// Fires the child data changed handler registered for a single address.
        /// </summary>
        protected void FireChildDataChangedEvent(int startAddress)
        {
            try
            {
                // Invokes only the handler registered for that word. It is not gated by the
                // suspend flag, so callers check that themselves where needed.
                if ((this.ChildMemoryBlockDataChanged != null) && (this.ChildMemoryBlockDataChanged[startAddress] != null))
                {
                    MemoryBlockDataChangedEventArgs args = new MemoryBlockDataChangedEventArgs(startAddress, 1);
                    args.StartAddress = startAddress;
                    args.Length = 1;
                    this.ChildMemoryBlockDataChanged[startAddress](this, args);
                }
            }
            catch (IndexOutOfRangeException exc)
            {
                // An address outside the handler array, including a negative one, is logged as a
                // swallowed exception and not rethrown.
                BasicLogManager.GetLogger(this.GetType()).SwallowedExceptionDebug(exc);
                int len = this.ChildMemoryBlockDataChanged.Length;

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(CultureInfo.InvariantCulture,
                                    "{2}:Range Length = {0}, Address = {1}",
                                    len, startAddress, this.MemoryType.ToString());

            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="bufferaddress"></param>
        /// <param name="data"></param>
        protected void SetByteData(uint bufferaddress, byte data)
        {
            // Does nothing while the block has no buffer. The byte is written when its state is
            // unknown or its value differs, compared without running updaters.
            if (m_currentBuffer != null)
            {
                if (m_instrumentBufferStateKnown[(int)bufferaddress] == false || data != m_currentBuffer.GetByteWithoutUpdate(bufferaddress))
                {
                    m_currentBuffer[bufferaddress] = data;
                    // The known flag is not set here. The inverted shadow makes the byte compare
                    // as dirty once it is marked known without a copy, for example by
                    // SetInstrumentKnownRange.
                    if (m_instrumentBufferStateKnown[(int)bufferaddress] == false)
                    {
                        //shadow copy initialized as bitwise inverted to enable fullprogramming.
                        m_instrumentBuffer[bufferaddress] = (byte)~data;
                    }
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        protected void WriteWord(uint DSPAddress, ulong Value)
        {
            // Takes an absolute word address and stores the word low byte first, after UintBE16,
            // UintBE24 or UintBE32 SwapBytes for big-endian blocks. For example, a little-endian
            // 16-bit value 0x1234 is stored as 0x34, 0x12.
            ulong val = Value;
            if (m_currentBuffer == null)
            {
                throw new System.NullReferenceException(string.Format("{0} Memory block is not allocated.", this.MemoryType.ToString()));
            }
            uint bufferBytePosition = CalcByteAddress(DSPAddress);
            switch (BitsPerWord)
            {
                case 8:
                    SetByteData(bufferBytePosition, (byte)(val & 0xff));
                    break;
                case 16:
                    if (m_IsBigEndian)
                    {
                        val = UintBE16.SwapBytes((ushort)val);
                    }
                    SetByteData(bufferBytePosition, (byte)(val & 0xff));
                    SetByteData(bufferBytePosition + 1, (byte)((val & 0xff00) >> 8));
                    break;
                case 24:
                    if (m_IsBigEndian)
                    {
                        val = UintBE24.SwapBytes(val);
                    }
                    SetByteData(bufferBytePosition, (byte)(val & 0xff));
                    SetByteData(bufferBytePosition + 1, (byte)((val & 0xff00) >> 8));
                    SetByteData(bufferBytePosition + 2, (byte)((val & 0xff0000) >> 16));
                    break;
                case 32:
                    if (m_IsBigEndian)
                    {
                        val = UintBE32.SwapBytes(val);
                    }
                    SetByteData(bufferBytePosition, (byte)(val & 0xff));
                    SetByteData(bufferBytePosition + 1, (byte)((val & 0xff00) >> 8));
                    SetByteData(bufferBytePosition + 2, (byte)((val & 0xff0000) >> 16));
                    SetByteData(bufferBytePosition + 3, (byte)((val & 0xff000000) >> 24));
                    break;
                default:
                    throw new EngineeringException("Unsupported Data Word size in " + this.MemoryType.ToString());
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="DSPAddress"></param>
        /// <returns></returns>
        protected ulong ReadWord(uint DSPAddress)
        {
            // Runs updaters for each byte read.
            return this.ReadWord(DSPAddress, true);
        }
        /// <summary>
        /// checkSetting false reads bytes without running updaters. The last byte of the word must
        /// lie inside the buffer or IndexOutOfRangeException is thrown.
        /// </summary>
        protected ulong ReadWord(uint DSPAddress, bool checkSetting)
        {
            ulong retVal = 0;
            if (m_currentBuffer == null)
            {
                throw new System.NullReferenceException(string.Format(CultureInfo.InvariantCulture,
                                "Memory block {0} is not allocated.", this.MemoryType.ToString()));
            }
            uint bufferBytePosition = CalcByteAddress(DSPAddress);

            switch (BitsPerWord)
            {
                case 8:
                    if (bufferBytePosition < m_currentBuffer.Length)
                    {
                        if (checkSetting == false)
                        {
                            retVal = m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition);
                        }
                        else
                        {
                            retVal = m_currentBuffer[bufferBytePosition];
                        }
                    }
                    else
                    {
                        throw new System.IndexOutOfRangeException(String.Format(CultureInfo.InvariantCulture,
                                            "Block Address {0} is out of bounds for {1}, Length = {2}",
                                            bufferBytePosition, this.MemoryType.ToString(), m_currentBuffer.Length));
                    }
                    break;
                case 16:
                    if ((bufferBytePosition + 1) < m_currentBuffer.Length)
                    {
                        if (checkSetting == false)
                        {
                            retVal = m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition);
                            retVal += (ulong)(m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition + 1)) * 256;
                        }
                        else
                        {
                            // Bytes are combined low byte first, so little-endian bytes 0x34, 0x12
                            // read as 0x1234, and big-endian blocks then pass the result through
                            // UintBE16.SwapBytes.
                            retVal = m_currentBuffer[bufferBytePosition];
                            retVal += (ulong)(m_currentBuffer[bufferBytePosition + 1]) * 256;
                        }
                        if (this.m_IsBigEndian)
                        {
                            retVal = UintBE16.SwapBytes((ushort)retVal);
                        }
                    }
                    else
                    {
                        throw new System.IndexOutOfRangeException(String.Format(CultureInfo.InvariantCulture,
                                            "Block Address {0} is out of bounds for {1}, Length = {2}",
                                            bufferBytePosition, this.MemoryType.ToString(), m_currentBuffer.Length));
                    }
                    break;
                case 24:
                    if ((bufferBytePosition + 2) < m_currentBuffer.Length)
                    {
                        if (!checkSetting)
                        {
                            retVal = m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition);
                            retVal += (ulong)(m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition + 1)) * 256;
                            retVal += (ulong)(m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition + 2)) * 65536;
                        }
                        else
                        {
                            retVal = m_currentBuffer[bufferBytePosition];
                            retVal += (ulong)(m_currentBuffer[bufferBytePosition + 1]) * 256;
                            retVal += (ulong)(m_currentBuffer[bufferBytePosition + 2]) * 65536;
                        }
                        if (IsBigEndian)
                        {
                            retVal = UintBE24.SwapBytes(retVal);
                        }
                    }
                    else
                    {
                        throw new System.IndexOutOfRangeException(String.Format(CultureInfo.InvariantCulture,
                                            "Block Address {0} is out of bounds for {1}, Length = {2}",
                                            bufferBytePosition, this.MemoryType.ToString(), m_currentBuffer.Length));
                    }
                    break;
                case 32:
                    if ((bufferBytePosition + 3) < m_currentBuffer.Length)
                    {
                        if (!checkSetting)
                        {
                            retVal = m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition);
                            retVal += (ulong)(m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition + 1)) * 256;
                            retVal += (ulong)(m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition + 2)) * (256 * 256);
                            retVal += (ulong)(m_currentBuffer.GetByteWithoutUpdate(bufferBytePosition + 3)) * (256 * 256 * 256);
                        }
                        else
                        {
                            retVal = m_currentBuffer[bufferBytePosition];
                            retVal += (ulong)(m_currentBuffer[bufferBytePosition + 1]) * 256;
                            retVal += (ulong)(m_currentBuffer[bufferBytePosition + 2]) * (256 * 256);
                            retVal += (ulong)(m_currentBuffer[bufferBytePosition + 3]) * (256 * 256 * 256);
                        }
                        if (IsBigEndian)
                        {
                            retVal = UintBE32.SwapBytes(retVal);
                        }
                    }
                    else
                    {
                        throw new System.IndexOutOfRangeException(String.Format(CultureInfo.InvariantCulture,
                                            "Block Address {0} is out of bounds for {1}, Length = {2}",
                                            bufferBytePosition, this.MemoryType.ToString(), m_currentBuffer.Length));
                    }
                    break;
                default:
                    throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
                                        "Unsupported Data Word size in {0}.", this.MemoryType.ToString()));
            }

            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="Value"></param>
        private ulong SwapData(ulong Value)
        {
            // Changes the value only for big-endian blocks of 16, 24 or 32 bits; 8-bit and other
            // widths pass through unchanged.
            ulong val = Value;
            if (IsBigEndian)
            {
                switch (BitsPerWord)
                {
                    case 16:
                        val = UintBE16.SwapBytes((ushort)Value);
                        break;
                    case 24:
                        val = UintBE24.SwapBytes(Value);
                        break;
                    case 32:
                        val = UintBE32.SwapBytes(Value);
                        break;
                    default:
                        val = Value;
                        break;
                }
            }
            return val;
        }


        #endregion

        #region Internal Interface for Transactions

        /// <summary>
        ///
        /// </summary>
        int IByteBuffer.Length
        {
            // Exposes the byte length, narrowing uint to int.
            get { return (int)Length; }
        }

        /// <summary>
        ///
        /// </summary>
        void IByteBuffer.Write(byte[] sourceData, int destinationStartByte)
        {
            // Writes the whole array without copying it into the shadow, so bytes already known
            // and now different become dirty.
            SetDataRange(destinationStartByte, sourceData, 0, sourceData.Length, false);
        }

        /// <summary>
        ///
        /// </summary>
        byte[] IByteBuffer.Read(int startByte, int length)
        {
            byte[] temp = new byte[length];

            // Reads with updaters running, through the same parent forwarding as GetDataRange.
            GetDataRange(startByte, ref temp, 0, length);

            return temp;
        }

        /// <summary>
        ///
        /// </summary>
        internal void AddTransactionCloneToCollection(MemoryBlockCollection transactionCollection)
        {
            // MemberwiseClone shares every reference field, including event handlers,
            // ChildMemoryBlockDataChanged, ParentCollection and _cachedParentBlock. Subscribers of
            // this block therefore also receive the clone's events.
            MemoryBlockDefinition cloneBlock = (MemoryBlockDefinition)this.MemberwiseClone();

            if (m_currentBuffer != null)
            {
                // The data buffers are copied so the clone can be changed on its own.
                // UpdatingByteBuffer.Clone runs all updaters first and returns a buffer with no
                // updaters attached.
                cloneBlock.m_currentBuffer = m_currentBuffer.Clone();
            }
            if (m_instrumentBuffer != null)
            {
                cloneBlock.m_instrumentBuffer = (byte[])m_instrumentBuffer.Clone();
            }
            if (m_instrumentBufferStateKnown != null)
            {
                cloneBlock.m_instrumentBufferStateKnown = (BitArray)m_instrumentBufferStateKnown.Clone();
            }

            // The clone's parent is whatever transactionCollection.Find returns for the parent id
            // at this moment, set without subscribing to its events. The order in which blocks are
            // cloned therefore decides whether a parent clone is there to be found.
            cloneBlock.m_ParentBlock = transactionCollection.Find(this.m_ParentMemoryId);

            transactionCollection.Add(cloneBlock);
        }

        /// <summary>
        ///
        /// </summary>
        internal void GetInstrumentDataRange(int byteOffset, ref byte[] destBuffer, int destByteOffset, int length)
        {
            if (m_Allocated)
            {
                // Copies from the shadow buffer without running updaters; unallocated blocks
                // forward through ParentCollection like GetDataRange.
                Buffer.BlockCopy(this.InstrumentBuffer, byteOffset, destBuffer, destByteOffset, length);
            }
            else
            {
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parentBlock.GetInstrumentDataRange(parentOffset, ref destBuffer, destByteOffset, length);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.GetInstrumentDataRange() - Child Memory Block has no parent.\n");
                }
            }
        }

        /// <summary>
        /// Sets the instrument state buffer, Does not take care of markup.
        /// </summary>
        internal void SetInstrumentDataRange(int byteOffset, byte[] srcbuffer, int srcbyteOffset, int length)
        {
            if (m_Allocated)
            {
                // Known flags and current data are left as they are, and no event is raised.
                Buffer.BlockCopy(srcbuffer, srcbyteOffset, this.InstrumentBuffer, byteOffset, length);
            }
            else
            {
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parentBlock.SetInstrumentDataRange(parentOffset, srcbuffer, srcbyteOffset, length);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.SetInstrumentDataRange() - Child Memory Block has no parent.\n");
                }
            }
        }

        /// <summary>
        /// Gets the instrument state buffer, Does not take care of markup.
        /// </summary>
        internal BitArray GetInstrumentKnownRange(int byteOffset, int length)
        {
            BitArray retVal = null;
            if (m_Allocated)
            {
                // Returns a new BitArray holding a copy of the flags, so changes to it do not
                // reach the block.
                retVal = new BitArray(length);
                int index = byteOffset;
                for (int i = 0; i < length; i++)
                {
                    retVal[i] = this.InstrumentBufferStateKnown[index++];
                }

            }
            else
            {
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    retVal = parentBlock.GetInstrumentKnownRange(parentOffset, length);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.GetInstrumentKnownRange() - Child Memory Block has no parent.\n");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sets the instrument state buffer, Does not take care of markup.
        /// </summary>
        internal void SetInstrumentKnownRange(BitArray sourceData, int byteOffset, int length)
        {
            if (m_Allocated)
            {
                for (int i = 0, index = byteOffset; i < length; i++, index++)
                {
                    // Marks bytes known without copying data, so any byte whose shadow differs
                    // from the current value becomes dirty at once.
                    this.InstrumentBufferStateKnown[index] = sourceData[i];
                }
            }
            else
            {
                MemoryBlockDefinition parentBlock = this.ParentCollection.Find(this.ParentMemoryType);
                if (parentBlock != null)
                {
                    int parentOffset = (int)parentBlock.CalcByteAddress(this.BaseInstrumentAddress) + byteOffset;
                    parentBlock.SetInstrumentKnownRange(sourceData, parentOffset, length);
                }
                else
                {
                    throw new EngineeringException("MemoryBlockDefinition.SetInstrumentKnownRange() - Child Memory Block has no parent.\n");
                }
            }
        }

        /// <summary>
        /// This is a private internal use method, and as such there is no protection for the [] to
        /// ensure enough memory has actually been allocated.
        /// </summary>
        /// <param name="startAddress"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        internal byte[] CurrentBuffer(int startAddress, int offset)
        {
            // offset is a length. Updaters run for bytes startAddress up to startAddress + offset
            // - 1, but only when that span fits the buffer, and the whole live array is returned
            // either way.
            return m_currentBuffer.Buffer((uint)startAddress, (uint)offset);
        }

        /// <summary>
        ///
        /// </summary>
        internal byte[] CurrentBufferWithoutUpdates()
        {
            // Returns the live array, so writes into it change the block directly and skip
            // updaters and events.
            return m_currentBuffer.BufferWithoutUpdates();
        }

        /// <summary>
        ///
        /// </summary>
        internal byte[] InstrumentBuffer
        {
            get
            {
                return m_instrumentBuffer;
            }
        }

        /// <summary>
        ///
        /// </summary>
        internal BitArray InstrumentBufferStateKnown
        {
            get
            {
                return m_instrumentBufferStateKnown;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Whether this block holds its own data buffer.
        /// </summary>
        public bool Allocated
        {
            get
            {
                return m_Allocated;
            }
            set
            {
                // Changes only the flag. Setting it true without Allocate leaves m_currentBuffer
                // null, and ReadWord and WriteWord then throw.
                if (value != m_Allocated)
                {
                    this.DefinitionModified = true;
                    m_Allocated = value;
                }
            }
        }

        public uint BaseInstrumentAddress
        {
            get
            {
                return m_BaseInstAddress;
            }
            set
            {
                // Moving the base changes how addresses map into this buffer and into a parent,
                // but leaves the stored bytes where they are.
                if (value != m_BaseInstAddress)
                {
                    this.DefinitionModified = true;
                    m_BaseInstAddress = value;
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        private static bool IsDefinedMemoryTypeID(int memoryTypeID)
        {
            return MemoryTypeIDValues.ContainsKey(memoryTypeID);
        }

        /// <summary>
        /// Block that I am the child of, used for linking memory blocks.
        /// </summary>
        public MemoryTypeID ParentMemoryType
        {
            get
            {
                // Returns the cached value until it is marked stale. Then it rebuilds the value
                // from m_ParentMemoryId, and ids without a MemoryTypeID member read as Unknown
                // rather than NotDefined, so they still count as a defined parent.
                if (!m_parentMemoryTypeStale)
                    return m_ParentMemoryType;

                m_ParentMemoryType = IsDefinedMemoryTypeID(m_ParentMemoryId) ? (MemoryTypeID)m_ParentMemoryId : MemoryTypeID.Unknown;
                m_parentMemoryTypeStale = false;
                return m_ParentMemoryType;
            }
            set
            {
                // The comparison uses the cached field, which may be stale after AssignBlock or
                // ParentMemoryName.
                if (value != m_ParentMemoryType)
                {
                    if (this.m_ParentBlock != null)
                    {
                        // The old subscription is dropped first because SetParentBlock subscribes
                        // again to whichever parent it links, which can be the same block, so the
                        // handler is never attached twice.
                        m_ParentBlock.MemoryBlockDataChanged -= new MemoryBlockDataChangedEventHandler(this.ParentBlock_MemoryBlockDataChanged);
                    }

                    this.DefinitionModified = true;

                    // in order to assign the block here we need to know the name so we can find it in the collection
                    this.SetParentBlock((int)value);
                    // Marking the cache stale right after setting it makes the next read rebuild
                    // from the id SetParentBlock stored. A value with no MemoryTypeID member
                    // therefore reads back as Unknown.
                    m_ParentMemoryType = value;
                    m_parentMemoryTypeStale = true;
                    m_ParentMemoryTypeString = GetMemoryTypeName(value);
                }
            }
        }

        /// <summary>
        /// Immutable
        /// </summary>
        public int ParentMemoryId
        {
            // Read-only from outside; AssignBlock, ParentMemoryName and SetParentBlock change it
            // internally.
            get
            {
                return m_ParentMemoryId;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public string ParentMemoryName
        {
            get
            {
                return m_ParentMemoryTypeString;
            }
            set
            {
                // The text is always stored. A null or empty name stops there, while any other
                // name resolves to an id, registering unknown names through AddStringIfNeeded, and
                // relinks through SetParentBlock, which can throw.
                m_ParentMemoryTypeString = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (MemoryTypeIDStrings.Instance.StringToEnumMap.Contains(value))
                    {
                        m_ParentMemoryId = (int)MemoryTypeIDStrings.Instance.StringToEnumMap[value];
                        m_parentMemoryTypeStale = true;
                    }
                    else
                    {
                        m_ParentMemoryId = MemoryTypeIDStrings.Instance.AddStringIfNeeded(value);
                        m_parentMemoryTypeStale = true;
                    }

                    SetParentBlock(m_ParentMemoryId);
                }
            }
        }

        /// <summary>
        /// Length of memory data words in bits.
        /// </summary>
        public int BitsPerWord
        {
            get
            {
                return m_BitsPerWord;
            }
            set
            {
                // Changing the width does not reallocate; BufferLengthInWords and every address
                // calculation follow the new value immediately.
                if (value != m_BitsPerWord)
                {
                    this.DefinitionModified = true;
                    m_BitsPerWord = value;
                }
            }
        }

        /// <summary>
        /// Number of memory words in this block.
        /// </summary>
        public int BufferLengthInWords
        {
            get
            {
                // Rounds up to whole words. For example, a 5-byte block of 16-bit words gives 40 /
                // 16 = 2.5, so 3 words.
                float bytelength = ((float)m_Length * 8) / m_BitsPerWord;
                m_BufferLengthInWords = (int)bytelength;
                m_BufferLengthInWords += ((bytelength - m_BufferLengthInWords) > 0 ? 1 : 0);
                return m_BufferLengthInWords;
            }
            set
            {
                if (value != m_BufferLengthInWords)
                {
                    this.DefinitionModified = true;
                    m_BufferLengthInWords = value;
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public bool DefinitionModified
        {
            get
            {
                return m_DefinitionModified;
            }
            set
            {
                m_DefinitionModified = value;
            }
        }

        /// <summary>
        /// Memory Block endian-ness.
        /// </summary>
        public bool IsBigEndian
        {
            get
            {
                return m_IsBigEndian;
            }
            set
            {
                if (value != m_IsBigEndian)
                {
                    this.DefinitionModified = true;
                    m_IsBigEndian = value;
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsDataModified
        {
            get
            {
                // Checks every byte of the block, or of its span in the parent for an unallocated
                // block, and stops with false at the first unknown byte.
                return (this.IsRangeDirty(0, (int)m_Length));
            }
        }

        /// <summary>
        /// Length of the block in bytes.
        /// Setting the length resizes the child data changed handler list.
        /// </summary>
        public uint Length
        {
            get
            {
                return m_Length;
            }
            set
            {
                // Changing the length does not reallocate buffers. It resizes
                // ChildMemoryBlockDataChanged to the new word count and keeps handlers in the
                // slots both sizes share; for example, going from 8 to 4 bytes of 16-bit words
                // keeps slots 0 and 1.
                if (value != m_Length)
                {
                    this.DefinitionModified = true;
                    m_Length = value;

                    int newBufferLength = this.BufferLengthInWords;
                    MemoryBlockDataChangedEventHandler[] oldBlocks = ChildMemoryBlockDataChanged;
                    ChildMemoryBlockDataChanged = new MemoryBlockDataChangedEventHandler[newBufferLength];
                    if (oldBlocks != null)
                    {
                        int arrayLimit = Math.Min(oldBlocks.Length, newBufferLength);
                        for (int i = 0; i < arrayLimit; i++)
                        {
                            ChildMemoryBlockDataChanged[i] = oldBlocks[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Memory Block Group.
        /// </summary>
        public MemoryGroupID MemoryGroup
        {
            get
            {
                return m_MemoryGroup;
            }
            set
            {
                if (value != m_MemoryGroup)
                {
                    this.DefinitionModified = true;
                    this.m_MemoryGroup = value;
                    this.m_MemoryGroupID = (int)this.m_MemoryGroup;
                    // The group name is looked up by enum key, then by integer key, and falls back
                    // to "Memory_Group_" plus the id; for example, unregistered id 7 gives
                    // "Memory_Group_7".
                    if (MemoryGroupIDStrings.Instance.EnumToStringMap.Contains(this.m_MemoryGroup))
                    {
                        this.m_MemoryGroupName = (string)MemoryGroupIDStrings.Instance.EnumToStringMap[this.m_MemoryGroup];
                    }
                    else
                    {
                        if (MemoryGroupIDStrings.Instance.EnumToStringMap.Contains(this.m_MemoryGroupID))
                        {
                            this.m_MemoryGroupName = (string)MemoryGroupIDStrings.Instance.EnumToStringMap[this.m_MemoryGroupID];
                        }
                        else
                        {
                            this.m_MemoryGroupName = string.Format(CultureInfo.InvariantCulture,
                                "Memory_Group_{0}", m_MemoryGroupID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Immutable
        /// </summary>
        public int MemoryGroupID
        {
            get
            {
                return m_MemoryGroupID;
            }
        }

        /// <summary>
        /// Memory Group Type independent of the group type enumeration.
        /// </summary>
        public string MemoryGroupName
        {
            get
            {
                return m_MemoryGroupName;
            }
            set
            {
                if (value != m_MemoryGroupName)
                {
                    // Registered names take their id from the shared map. New names are registered
                    // through AddStringIfNeeded and take the id it returns, so group and id stay
                    // paired with the name.
                    if (MemoryGroupIDStrings.Instance.StringToEnumMap.Contains(value))
                    {
                        m_MemoryGroup = (MemoryGroupID)MemoryGroupIDStrings.Instance.StringToEnumMap[value];
                        m_MemoryGroupID = (int)m_MemoryGroup;
                    }
                    else
                    {
                        m_MemoryGroup = (MemoryGroupID)MemoryGroupIDStrings.Instance.AddStringIfNeeded(value);
                        m_MemoryGroupID = (int)m_MemoryGroup;
                    }

                    m_MemoryGroupName = value;
                }
            }
        }

        /// <summary>
        /// Memory Block Type.
        /// </summary>
        public MemoryTypeID MemoryType
        {
            get
            {
                return m_MemoryType;
            }
            set
            {
                if (value != m_MemoryType)
                {
                    MemoryTypeID oldValue = MemoryType;
                    // The old id and name are captured for MemoryBlockIdChanged before they are
                    // overwritten.
                    int oldId = this.MemoryID;
                    string oldMemName = m_MemoryName;
                    this.DefinitionModified = true;

                    m_MemoryType = value;
                    String newMemName = GetMemoryTypeName(m_MemoryType);
                    // The name changes only if a name is registered for the new type; otherwise
                    // the old name is kept beside the new id.
                    if (m_MemoryName != newMemName && newMemName != null)
                    {
                        m_MemoryName = newMemName;
                    }
                    m_MemoryId = (int)m_MemoryType;

                    if (this.MemoryBlockIdChanged != null)
                    {
                        MemoryBlockIdChangedEventArgs args = new MemoryBlockIdChangedEventArgs(oldId, m_MemoryId,
                                                                         oldMemName, m_MemoryName);
                        this.MemoryBlockIdChanged(this, args);
                    }
                }
            }
        }

        /// <summary>
        /// Immutable
        /// </summary>
        public int MemoryID
        {
            get
            {
                return m_MemoryId;
            }
        }

        /// <summary>
        /// Memory Block Type independent of the memory type enumeration.
        /// </summary>
        public string MemoryName
        {
            get
            {
                return m_MemoryName;
            }
            set
            {
                if (value != m_MemoryName)
                {
                    string oldValue = m_MemoryName;

                    this.DefinitionModified = true;

                    m_MemoryName = value;

                    // A null or empty name leaves the id and type unchanged.
                    if (!string.IsNullOrEmpty(value))
                    {
                        int newId = this.MemoryID;

                        if (MemoryTypeIDStrings.Instance.StringToEnumMap.Contains(value))
                        {
                            newId = (int)MemoryTypeIDStrings.Instance.StringToEnumMap[value];
                            // Registered names go through the MemoryType setter, so
                            // MemoryBlockIdChanged fires when the type actually changes.
                            this.MemoryType = (MemoryTypeID)MemoryTypeIDStrings.Instance.StringToEnumMap[value];
                        }
                        else
                        {
                            // Unknown names are registered and the type field is set directly, so
                            // no MemoryBlockIdChanged event is raised on this path.
                            newId = MemoryTypeIDStrings.Instance.AddStringIfNeeded(value);
                            m_MemoryType = (MemoryTypeID)newId;
                        }
                        m_MemoryId = newId;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual address as used by Field and firmware tools.
        /// </summary>
        public uint VirtualAddress
        {
            get
            {
                return m_VirtualAddress;
            }
            set
            {
                if (value != m_VirtualAddress)
                {
                    this.DefinitionModified = true;
                    m_VirtualAddress = value;
                }
            }
        }

        /// <summary>
        /// Collection that I belong to.  Used to locate my parent memory information when
        /// the parent memory information type in the definition object is used.
        /// </summary>
        public MemoryBlockCollection ParentCollection
        {
            get
            {
                return m_ParentCollection;
            }
            set
            {
                // Setting the collection does not relink the parent; lookups through it happen on
                // demand.
                if (value != m_ParentCollection)
                {
                    this.DefinitionModified = true;
                    m_ParentCollection = value;
                }
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (value != m_Description)
                {
                    this.m_Description = value;
                    this.DefinitionModified = true;
                }
            }
        }
        public uint DeviceAddress
        {
            get
            {
                return m_DeviceAddress;
            }
            set
            {
                if (value != m_DeviceAddress)
                {
                    m_DeviceAddress = value;
                    this.DefinitionModified = true;
                }
            }
        }

        /// <summary>
        /// SourceFile read-only property coming from the source that this memory description came from.
        /// </summary>
        public string SourceFile
        {
            get
            {
                return m_SourceFile;
            }
        }


        /// <summary>
        /// This method is used to denote locations where list of memory block updaters will be created.
        /// </summary>
        /// <param name="dspAddress">DSPAddress</param>
        /// <param name="value">Memory block updater object</param>
        public void SetMemoryBlockUpdater(uint dspAddress, IMemoryBlockUpdater value)
        {
            if (m_Allocated)
            {
                // The updater is attached to the first byte of the word only, and the base is
                // added because CalcByteAddress subtracts it. It runs whenever that byte is read
                // with updates, as ReadWord, GetDataRange and IsLocationDirty do.
                uint byteAddress = this.CalcByteAddress(dspAddress + this.m_BaseInstAddress);
                if (this.m_currentBuffer.MemoryBlockUpdater[byteAddress] == null)
                {
                    this.m_currentBuffer.MemoryBlockUpdater[byteAddress] = new List<IMemoryBlockUpdater>();
                }
                this.m_currentBuffer.MemoryBlockUpdater[byteAddress].Add(value);
            }
            else
            {
                // Unallocated blocks pass the parent-relative word address to m_ParentBlock.
                // Without a direct parent link nothing is registered.
                if (m_ParentBlock != null)
                {
                    uint parentAddress = CalcParentAddress(dspAddress);
                    m_ParentBlock.SetMemoryBlockUpdater(parentAddress, value);
                }
            }

        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        ///
        /// </summary>
        private class UpdatingByteBuffer
        {
            /// <summary>
            /// Byte array paired with an optional list of IMemoryBlockUpdater per byte. Reads that
            /// ask for updates call UpdateMyMemory on every updater of each byte read before
            /// returning data.
            /// </summary>
            private byte[] m_buffer;

            public uint Length
            {
                get
                {
                    return m_bufferLength;
                }
            }

            private uint m_bufferLength;

            public byte[] Buffer(uint startAddress, uint offset)
            {
                // For example, startAddress 4 with offset 2 runs the updaters for bytes 4 and 5. A
                // span past the end runs none but still returns the array.
                if ((startAddress + offset) <= m_bufferLength)
                {
                    for (uint address = startAddress; address < startAddress + offset; address++)
                    {
                        CheckAddressForUpdate(address);
                    }
                }
                return m_buffer;
            }

            public byte[] BufferWithoutUpdates()
            {
                return m_buffer;
            }

            private List<IMemoryBlockUpdater>[] m_MemoryBlockUpdater;

            /// <summary>
            /// Property carrying mapping of MemoryBlockUpdaters
            /// </summary>
            public List<IMemoryBlockUpdater>[] MemoryBlockUpdater
            {
                get { return m_MemoryBlockUpdater; }
                set { m_MemoryBlockUpdater = value; }
            }

            /// <summary>
            ///
            /// </summary>
            public UpdatingByteBuffer(uint bufferLength)
            {
                // Every updater slot starts null; SetMemoryBlockUpdater creates lists on demand.
                m_buffer = new byte[(int)bufferLength];
                m_MemoryBlockUpdater = new List<IMemoryBlockUpdater>[(int)bufferLength];
                m_bufferLength = bufferLength;
            }

            /// <summary>
            ///
            /// </summary>
            public void InitializeMembers()
            {
                // Resets both arrays so the buffer starts zeroed with no updaters.
                for (int counter = 0;
                    counter < m_bufferLength;
                    counter++)
                {
                    m_buffer[counter] = 0;
                    m_MemoryBlockUpdater[counter] = null;
                }
            }

            /// <summary>
            ///
            /// </summary>
            public byte GetByteWithoutUpdate(uint index)
            {
                try
                {
                    // An out-of-range index writes a message to the console and returns 0 instead
                    // of throwing to the caller.
                    if (index < m_buffer.Length)
                    {
                        return m_buffer[index];
                    }
                    throw new System.IndexOutOfRangeException();
                }
                catch (Exception exc)
                {
                    Console.WriteLine("{0} Exception caught. Index {1} greater than buffer length {2}",
                                exc, index, m_bufferLength);
                }
                return 0;
            }

            /// <summary>
            ///
            /// </summary>
            private void CheckAddressForUpdate(uint byteAddress)
            {
                // Updaters run in the order they were registered.
                if (byteAddress < m_MemoryBlockUpdater.Length)
                {
                    List<IMemoryBlockUpdater> updaters = m_MemoryBlockUpdater[byteAddress];
                    if (updaters != null)
                    {
                        foreach (IMemoryBlockUpdater updater in updaters)
                        {
                            updater.UpdateMyMemory();
                        }
                    }
                }
            }

            /// <summary>
            ///
            /// </summary>
            public byte this[uint index]
            {
                get
                {
                    try
                    {
                        // Updaters for the byte run before it is returned. An out-of-range index
                        // prints a console message and returns 0.
                        if (index < m_buffer.Length)
                        {
                            CheckAddressForUpdate(index);
                            return m_buffer[index];
                        }
                        throw new System.IndexOutOfRangeException();
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine("{0} Exception caught. Index {1} greater than buffer length {2}",
                                    exc, index, m_bufferLength);
                    }
                    return 0;
                }
                set
                {
                    try
                    {
                        // Writes do not run updaters. An out-of-range index prints a console
                        // message and the value is dropped.
                        if (index < m_buffer.Length)
                        {
                            m_buffer[index] = value;
                        }
                        else
                        {
                            throw new System.IndexOutOfRangeException();
                        }
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine("{0} Exception caught. Index {1} greater than buffer length {2}",
                                    exc, index, m_bufferLength);
                        return;
                    }
                }
            }

            /// <summary>
            ///
            /// </summary>
            public UpdatingByteBuffer Clone()
            {
                // Runs every updater first so the copy holds refreshed data. The copy gets fresh,
                // empty updater slots, so no updaters carry over.
                for (int index = 0; index < m_bufferLength; index++)
                {
                    CheckAddressForUpdate((uint)index);
                }

                UpdatingByteBuffer cloneData = new UpdatingByteBuffer(m_bufferLength);

                cloneData.m_buffer = (byte[])m_buffer.Clone();

                return cloneData;
            }
        }

        #endregion

        /// <summary>
        ///
        /// </summary>
        protected virtual void SetParentBlock(int value)
        {
            // Define the parent by the ID number instead of the string.
            m_ParentMemoryId = value;

            // Id 0 makes this a top-level block. Any parent link is dropped and, when the block
            // has a length, Allocate builds fresh, fully unknown buffers.
            if (m_ParentMemoryId == 0)
            {
                m_ParentBlock = null;
                m_Allocated = false;
                if (m_Length > 0)
                {
                    // since we have a length but no parent block we need to allocate.
                    this.Allocate(m_Length);
                }
            }
            // link up the memory block parent if we are defined in the definition object.
            else if (m_ParentCollection != null)
            {
                // Looks the parent up by id. When it is found, this block subscribes and becomes
                // unallocated; when it is not, m_ParentBlock ends up null and m_Allocated is left
                // unchanged. The old parent is not unsubscribed here, which is why the
                // ParentMemoryType setter does that before calling.
                this.m_ParentBlock = this.m_ParentCollection.Find(m_ParentMemoryId);
                if (m_ParentBlock != null)
                {
                    m_ParentBlock.MemoryBlockDataChanged += new MemoryBlockDataChangedEventHandler(this.ParentBlock_MemoryBlockDataChanged);
                    m_Allocated = false;
                }
            }
            // otherwise we've set to explicitly set the block, simply register for the MemoryBlockDataChanged event.
            else
            {
                // Without a collection, only an existing m_ParentBlock can be relinked; with none,
                // the link fails with ApplicationException.
                if (this.m_ParentBlock != null)
                {
                    m_ParentBlock.MemoryBlockDataChanged += new MemoryBlockDataChangedEventHandler(this.ParentBlock_MemoryBlockDataChanged);
                    m_Allocated = false;
                }
                else
                {
                    throw new ApplicationException("Unable to link a memory block.");
                }
            }
        }

        /// <summary>
        /// Translates a parent block data change into this block's address space and fires the change events.
        /// </summary>
        protected void ParentBlock_MemoryBlockDataChanged(object sender, MemoryBlockDataChangedEventArgs args)
        {
            MemoryBlockDefinition block = (MemoryBlockDefinition)sender;
            // Parent word addresses and lengths are converted into this block's words.
            int newBlockStartAddress = (int)CalcChildAddress((uint)args.StartAddress);
            int newBlockLength = (int)CalcChildRangeLength((uint)args.Length);

            // Clips the range to this block. For example, a 16-bit child at base 4 with 4 words,
            // over a same-width parent at base 0, turns a parent change at 2 with length 4 into
            // start 0 with length 2, and a change at 6 with length 4 into start 2 with length 2.
            if (newBlockStartAddress < 0)
            {
                newBlockLength += newBlockStartAddress;
                newBlockStartAddress = 0;
            }
            if (newBlockStartAddress + newBlockLength > this.BufferLengthInWords)
            {
                int delta = ((newBlockStartAddress + newBlockLength) - BufferLengthInWords);
                newBlockLength -= delta;
            }
            if (newBlockLength > 0)
            {
                // Raises this block's own event, subject to suspension, so blocks linked below it
                // hear the change too, then calls the per-word handlers for each address in the
                // range.
                FireDataChangedEvent(newBlockStartAddress, newBlockLength);
                for (int index = 0; index < newBlockLength; ++index)
                {
                    FireChildDataChangedEvent(newBlockStartAddress + index);
                }
            }
        }

        protected void SetStateKnownFlags(uint byteAddress, uint byteLength, bool value)
        {
            // Does nothing for a block without its own buffers. Only the flags change; data and
            // shadow bytes are left alone.
            if (m_instrumentBufferStateKnown != null)
            {
                int index = (int)byteAddress;
                if (value)
                {
                    for (uint i = 0; i < byteLength; i++)
                    {
                        if (!m_instrumentBufferStateKnown[index])
                        {
                            m_instrumentBufferStateKnown[index] = true;
                        }
                        index++;
                    }
                }
                else
                {
                    for (uint i = 0; i < byteLength; i++)
                    {
                        m_instrumentBufferStateKnown[index] = false;
                        index++;
                    }
                }
            }
        }
        public void SuspendMemoryBlockDataChangedEvent()
        {
            // Suspension does not nest: one Resume re-enables events however many Suspend calls
            // came before. The Data setter suspends only when events were on, so a caller's
            // suspension survives its writes.
            _enableFireDataChangedEvent = false;
        }

        public void ResumeMemoryBlockDataChangedEvent()
        {
            _enableFireDataChangedEvent = true;
        }

        public bool DataChangedEventEnable
        {
            get { return _enableFireDataChangedEvent; }
        }

        public static String GetMemoryTypeName(MemoryTypeID typeid)
        {
            // The shared map is tried with the enum as key and then with its integer value,
            // because AddMemoryType registers integer keys. The result is null when neither is
            // present.
            String typeString = (string)MemoryTypeIDStrings.Instance.EnumToStringMap[typeid];
            if (typeString == null)
            {
                typeString = (string)MemoryTypeIDStrings.Instance.EnumToStringMap[(int)typeid];
            }
            return typeString;
        }

        public static int GetIdOfMemoryString(string memTypeStr)
        {
            // Returns -1 for a name that has not been registered.
            int memoryType = -1;
            if (MemoryTypeIDStrings.Instance.StringToEnumMap.Contains(memTypeStr))
            {
                memoryType = (int)MemoryTypeIDStrings.Instance.StringToEnumMap[memTypeStr];
            }
            return memoryType;
        }

        public IMemoryBlockSpecification MemoryBlockSpecification
        {
            get { return this; }
        }

        public IMemoryBlockData ParentBlockData
        {
            // Returns this block itself when no parent is defined or none can be linked, as
            // GetParentBlock does.
            get { return this.GetParentBlock(); }
        }

        public IMemoryBlockSpecification GetParentBlockSpecification()
        {
            return this.GetParentBlock();
        }

        public IMemoryBlockSpecifications ParentBlockCollection
        {
            get { return this.ParentCollection; }
        }
    }
}
