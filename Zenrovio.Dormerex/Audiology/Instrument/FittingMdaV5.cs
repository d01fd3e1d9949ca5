/*
 * Extends the version 2 fitting MDA layout with a two-bit music adaptation level for each of five
 * memories and four single-bit E2E flags, all packed into the shared byte buffer. Getters read the
 * bit fields directly, and setters write them and call OnChanged only when the stored value
 * differs. The same values are written to and read from XML under fixed element names. The music
 * level of one memory is carried in the per-memory state list used to copy fields between
 * memories, and CurrentBreakingVersion reports 5 for this layout.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using Zenrovio.Framework;
using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
  [Obfuscation(Exclude = true, ApplyToMembers = false)]
  internal class FittingMdaV5 : FittingMdaV2, IFittingMdaV5
  {
    /// <summary>
    /// Each memory's level is two bits wide, so it holds 0 to 3.
    /// </summary>
    protected BitMaskField _musicAdaptationLevelMemory0;
    protected BitMaskField _musicAdaptationLevelMemory1;
    protected BitMaskField _musicAdaptationLevelMemory2;
    protected BitMaskField _musicAdaptationLevelMemory3;
    protected BitMaskField _musicAdaptationLevelMemory4;
    protected BitMaskField _e2eMemoryEnabled;
    protected BitMaskField _e2eVolumeControlEnabled;
    protected BitMaskField _e2eMuteEnabled;
    protected BitMaskField _e2eTinnitusEnabled;
    protected override void BindFields(uint developmentVersion)
    {
      // The base binds first so its fields and base.ByteBuffer are set up before these fields are
      // placed in the same buffer.
      base.BindFields(developmentVersion);
      bool useAsCriteria = true;
      // Arguments read as name, byte offset, bit offset and bit width: the first three flags fill
      // bits 5 to 7 of byte 45 and the fourth sits in bit 0 of byte 46.
      _e2eMemoryEnabled = new BitMaskField("E2EMemoryEnabled", 45, 5, 1, useAsCriteria, base.ByteBuffer);
      _e2eVolumeControlEnabled = new BitMaskField("E2EVolumeControlEnabled", 45, 6, 1, useAsCriteria, base.ByteBuffer);
      _e2eMuteEnabled = new BitMaskField("E2EMuteEnabled", 45, 7, 1, useAsCriteria, base.ByteBuffer);
      _e2eTinnitusEnabled = new BitMaskField("E2ETinnitusEnabled", 46, 0, 1, useAsCriteria, base.ByteBuffer);
      // Memories 0 to 3 take bits 0-1, 2-3, 4-5 and 6-7 of byte 106, so memory 4 continues at bit
      // 0 of byte 107.
      _musicAdaptationLevelMemory0 = new BitMaskField("MusicAdaptationLevelMemory0", 106, 0, 2, useAsCriteria, base.ByteBuffer);
      _musicAdaptationLevelMemory1 = new BitMaskField("MusicAdaptationLevelMemory1", 106, 2, 2, useAsCriteria, base.ByteBuffer);
      _musicAdaptationLevelMemory2 = new BitMaskField("MusicAdaptationLevelMemory2", 106, 4, 2, useAsCriteria, base.ByteBuffer);
      _musicAdaptationLevelMemory3 = new BitMaskField("MusicAdaptationLevelMemory3", 106, 6, 2, useAsCriteria, base.ByteBuffer);
      _musicAdaptationLevelMemory4 = new BitMaskField("MusicAdaptationLevelMemory3", 107, 0, 2, useAsCriteria, base.ByteBuffer);
    }

    protected override bool WriteXmlElements(XmlWriter writer)
    {
      // Base elements are written first and its result is passed through unchanged; ReadXml
      // expects the same element names.
      bool ret = base.WriteXmlElements(writer);
      writer.WriteElementString("MusicAdaptationLevelMemory0", XmlConvert.ToString(this.GetMusicAdaptationLevel(0)));
      writer.WriteElementString("MusicAdaptationLevelMemory1", XmlConvert.ToString(this.GetMusicAdaptationLevel(1)));
      writer.WriteElementString("MusicAdaptationLevelMemory2", XmlConvert.ToString(this.GetMusicAdaptationLevel(2)));
      writer.WriteElementString("MusicAdaptationLevelMemory3", XmlConvert.ToString(this.GetMusicAdaptationLevel(3)));
      writer.WriteElementString("MusicAdaptationLevelMemory4", XmlConvert.ToString(this.GetMusicAdaptationLevel(4)));

      writer.WriteElementString("E2EMemoryEnabled", XmlConvert.ToString(this.E2EMemoryEnabled));
      writer.WriteElementString("E2EVolumeControlEnabled", XmlConvert.ToString(this.E2EVolumeControlEnabled));
      writer.WriteElementString("E2EMuteEnabled", XmlConvert.ToString(this.E2EMuteEnabled));
      writer.WriteElementString("E2ETinnitusEnabled", XmlConvert.ToString(this.E2ETinnitusEnabled));

      return ret;
    }

    protected override void ReadXml(XmlElement mdaElement)
    {
      base.ReadXml(mdaElement);
      // Values go through the setters, so reading XML raises OnChanged for each field whose value
      // differs from the buffer.
      this.SetMusicAdaptationLevel(0, mdaElement.ConvertChildText<int>("MusicAdaptationLevelMemory0", XmlConvert.ToInt32));
      this.SetMusicAdaptationLevel(1, mdaElement.ConvertChildText<int>("MusicAdaptationLevelMemory1", XmlConvert.ToInt32));
      this.SetMusicAdaptationLevel(2, mdaElement.ConvertChildText<int>("MusicAdaptationLevelMemory2", XmlConvert.ToInt32));
      this.SetMusicAdaptationLevel(3, mdaElement.ConvertChildText<int>("MusicAdaptationLevelMemory3", XmlConvert.ToInt32));
      this.SetMusicAdaptationLevel(4, mdaElement.ConvertChildText<int>("MusicAdaptationLevelMemory4", XmlConvert.ToInt32));

      this.E2EMemoryEnabled = mdaElement.ConvertChildText<bool>("E2EMemoryEnabled", Convert.ToBoolean);
      this.E2EVolumeControlEnabled = mdaElement.ConvertChildText<bool>("E2EVolumeControlEnabled", Convert.ToBoolean);
      this.E2EMuteEnabled = mdaElement.ConvertChildText<bool>("E2EMuteEnabled", Convert.ToBoolean);
      this.E2ETinnitusEnabled = mdaElement.ConvertChildText<bool>("E2ETinnitusEnabled", Convert.ToBoolean);
    }

    #region FittingSessionFields implementation
    protected override IList<int> OnGetFittingMDAMemorySpecificFields(int sourceMemoryIndex)
    {
      IList<int> state = base.OnGetFittingMDAMemorySpecificFields(sourceMemoryIndex);
      // The level is appended after the base entries, landing at index 4 when the base contributes
      // four.
      state.Add(this.GetMusicAdaptationLevel(sourceMemoryIndex));
      return state;
    }

    protected override void OnSetFittingMDAMemorySpecificFields(int destMemoryIndex, IList<int> state)
    {
      base.OnSetFittingMDAMemorySpecificFields(destMemoryIndex, state);
      // Index 4 matches the entry appended in OnGetFittingMDAMemorySpecificFields only while the
      // base list holds exactly four values ahead of it.
      this.SetMusicAdaptationLevel(destMemoryIndex, state[4]);
    }
    #endregion

    protected override uint CurrentBreakingVersion
    {
      get { return 5; }
    }

    public virtual int GetMusicAdaptationLevel(int memoryIndex)
    {
      // Only indexes 0 to 4 are mapped; any other index throws ArgumentException.
      switch (memoryIndex)
      {
        case 0:
          return (int)_musicAdaptationLevelMemory0.ValueAsUInt;
        case 1:
          return (int)_musicAdaptationLevelMemory1.ValueAsUInt;
        case 2:
          return (int)_musicAdaptationLevelMemory2.ValueAsUInt;
        case 3:
          return (int)_musicAdaptationLevelMemory3.ValueAsUInt;
        case 4:
          return (int)_musicAdaptationLevelMemory4.ValueAsUInt;
        default:
          throw new System.ArgumentException("Only support memory index up to 4 for music adaptation level. Sent in " + memoryIndex);
      }
    }

    public virtual void SetMusicAdaptationLevel(int memoryIndex, int value)
    {
      // Example: SetMusicAdaptationLevel(1, 2) writes 2 into bits 2-3 of byte 106; calling it
      // again with 2 leaves the buffer alone and skips OnChanged.
      uint numVal = (uint)value;
      BitMaskField mask = null;
      switch (memoryIndex)
      {
        case 0:
          mask = _musicAdaptationLevelMemory0;
          break;
        case 1:
          mask = _musicAdaptationLevelMemory1;
          break;
        case 2:
          mask = _musicAdaptationLevelMemory2;
          break;
        case 3:
          mask = _musicAdaptationLevelMemory3;
          break;
        case 4:
          mask = _musicAdaptationLevelMemory4;
          break;
        default:
          throw new System.ArgumentException("Only support memory index up to 4 for music adaptation level. Sent in " + memoryIndex);
      }

      // The comparison keeps repeated writes of the same value from marking the MDA as changed.
      if (mask.ValueAsUInt != numVal)
      {
        mask.ValueAsUInt = numVal;
        OnChanged();
      }
    }

    /// <summary>
    /// The four E2E flags share this pattern: read the bit, and write plus OnChanged only on a real
    /// change.
    /// </summary>
    public bool E2EMemoryEnabled
    {
      get
      {
        return _e2eMemoryEnabled.ValueAsBool;
      }
      set
      {
        if (_e2eMemoryEnabled.ValueAsBool != value)
        {
          _e2eMemoryEnabled.ValueAsBool = value;
          OnChanged();
        }
      }
    }
    public bool E2EVolumeControlEnabled
    {
      get
      {
        return _e2eVolumeControlEnabled.ValueAsBool;
      }
      set
      {
        if (_e2eVolumeControlEnabled.ValueAsBool != value)
        {
          _e2eVolumeControlEnabled.ValueAsBool = value;
          OnChanged();
        }
      }
    }
    public bool E2EMuteEnabled
    {
      get
      {
        return _e2eMuteEnabled.ValueAsBool;
      }
      set
      {
        if (_e2eMuteEnabled.ValueAsBool != value)
        {
          _e2eMuteEnabled.ValueAsBool = value;
          OnChanged();
        }
      }
    }
    public bool E2ETinnitusEnabled
    {
      get
      {
        return _e2eTinnitusEnabled.ValueAsBool;
      }
      set
      {
        if (_e2eTinnitusEnabled.ValueAsBool != value)
        {
          _e2eTinnitusEnabled.ValueAsBool = value;
          OnChanged();
        }
      }
    }

    #region Construction/init

    ///<summary>
    /// This constructs the Mda.
    ///</summary>
    public FittingMdaV5()
      : base()
    {
    }
    ///<summary>
    /// This constructs the Mda based on an array of bytes.
    ///</summary>
    ///<param name="byteBuffer">
    /// This is the array of bytes upon which this FittingMda object will be based.
    ///</param>
    public FittingMdaV5(IByteBuffer byteBuffer)
      : base(byteBuffer)
    {
    }
    #endregion
  }
}
