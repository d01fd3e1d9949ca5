using System;
using System.Reflection;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
  public enum ProgrammerChannel : ulong
  {
    #region Constants
    Left                = 0,
    Channel_1           = Left,
    Right               = 1,
    Channel_2           = Right,
    Channel_3           = 2,
    Channel_4           = 3,
    Channel_5           = 4,
    Channel_6           = 5,
    Channel_7           = 6,
    Channel_8           = 7,
    Channel_9           = 8,
    Channel_10          = 9,
    Channel_11          = 10,
    Channel_12          = 11,
    Channel_13          = 12,
    Channel_14          = 13,
    Channel_15          = 14,
    Channel_16          = 15,
    Channel_17          = 16,
    Channel_18          = 17,
    Channel_19          = 18,
    Channel_20          = 19,
    // You must add all new values before this one.
    Maximum             = 20,
    ChannelUndefined    = UInt32.MaxValue
    #endregion
  }

  public enum ProgrammerCommunicationsSpeed : byte
  {
    LOW     = 0x1,
    HIGH    = 0x2
  }

  #region Programmer Enums and Constants
  /// <summary>
  /// Programmer types that are supported in HIA.NET. If a new type of programmer is added, a copy of 
  /// this enumeration will need to be added for use in C++.
  /// For backward compatibility of saved bi files, tool streams and device lists, the non-numeric 
  /// values should be changed to integers.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public enum ProgrammerType
  {
    #region Constants
    Undefined               = 0,
    HIPRO                   = 1,
    Noahlink                = 2,
    CompactFlash2           = 3,
    USBWirelessProgrammer   = 4,
    WAMProgrammer           = 5,
    SpeedPortProgrammer     = 6,
    TurboHIPRO              = 7,
    VSpeedPortProgrammer    = 8,
    RemoteProgrammer        = 9,
    BLEProgrammer           = 10,
    BLEDualProgrammer       = 11,
    VirtualWiredProgrammer  = 12,
    VirtualWirelessProgrammer = 13,
    CBProgrammer            = 14,
    VirtualProgrammer       = 15,
    PromiraProgrammer       = 16,
    AndroidBLEProgrammer    = 17,
    DFP                     = 18,
    Ezairo500_LE_CSR        = 19,
    #endregion
  }

  public enum ProtocolIdentifier
  {
    #region Constants
    Protocol_None  = 0,
    Protocol_SSI,
    Protocol_TWSS,
    Protocol_STD,
    Protocol_Gemini
    #endregion
  }
  #endregion

  #region SSI Protocol Structures
  /// <summary>
  /// The SSI identifier indentifies the communication type that we will use 
  /// to communicate with the hearing aid.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public enum SSIDeviceID : int
  {
    #region Constants
    // BoringVanilla
    SSI_HearingAid = 0x40,
    // Surf
    SSI_SurfRadio = 0x45,
    // New FPGA setting for all chipsets
    SSI_E2M2Default = 0x46,
    #endregion
  };

  public enum SSI_Command : int
  {
    #region Constants
    SSI_NOP = 0x00,
    SSI_Identify = 0x01,
    SSI_Execute = 0x02,
    SSI_GetFirmware = 0x03,
    SSI_Status = 0x04,
    SSI_Capabilities_Tesla = 0x05,
    SSI_AbortFBCInitialization_TeslaWireless = 0x06,
    SSI_WirelessReadRtd_Tesla = 0x07,
    SSI_StopSineGen = 0x08,
    SSI_StopToneSeq = 0x09,
    #endregion
  };

  public enum SSI_Modes : int
  {
    SSI_Normal = 0x00,
    SSI_AutoExecute = 0x01
  };
  #endregion

  #region Error Enums and Constants
  /// <summary>
  /// High level programmer module errors.
  /// </summary>
  public enum ProgrammerError
  {
    #region Constants
    NoError                       = 0,
    ProgrammerNotFound            = 1,
    ProgrammerNotAvailable        = 2,
    ProgrammerCommunicationError  = 3,
    ProgrammerProtocolNotAvailable= 4,
    ProgrammerOutOfMemory         = 5,
    #endregion
  };

  /// <summary>
  /// Protocol communication errors
  /// </summary>
  public enum ProtocolError
  {
    #region Constants
    NoError = 0,
    NoInstrumentConnected = 1,
    InstrumentTimeout = 2,
    Collision = 3,
    NoAcknowledge = 4,
    MessageTooLong = 5,
    ReadError = 6,
    WriteError = 7,
    VerifyError = 8,
    CommandNotFound = 9,
    CommandError = 10
    #endregion
  };
  #endregion
}
