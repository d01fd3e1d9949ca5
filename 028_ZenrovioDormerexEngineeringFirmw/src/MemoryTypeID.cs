namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Identifies a memory block type of the instrument firmware. Values are unique (the block
    /// definitions map each value to itself) and are stored by number in exported image files.
    /// NotDefined (-1) is the parent id a block starts with; a block whose parent is None (0) owns
    /// its data (see MemoryBlockDefinition.SetParentBlock). Ids added by name at run time (see
    /// MemoryTypeIDStrings) lie outside these values.
    /// </summary>
    public enum MemoryTypeID
    {
        NotDefined = -1,
        None = 0,
        EEPROM = 1,
        PRAM = 2,
        XRAM = 3,
        YRAM = 4,
        FLASH = 5,
        MTI_DATASPACE_XRAM = 6,
        MTI_DATASPACE_YRAM = 7,
        IDENTITY = 8,
        ENGINEERING = 9,
        CRITICAL_IDENTITY = 10,
        CRITICAL_ENGINEERING = 11,
        CAL = 12,
        TATRA_ENGINEERING = 13,
        ROXO_ENGINEERING = 14,
        GlobalParams = 15,
        GlobalParamsMemory = 16,
        HA_PARAMS_IN = 17,
        HA_PARAMS_OUT = 18,
        HA_STATUS_IN = 19,
        RECEIVER_DEFAULT = 20,
        FBCInit = 21,
        FBCInitData = 22,
        FBC_SteeringVector = 23,
        FBC_TapLength = 24,
        BulkDelay = 25,
        CalFBCBulkDelay = 26,
        JMA_Weights = 27,
        MSGData = 28,
        AdaptivityVals = 29,
        NoMemType = 30,
        Unknown = 31
    }
}
