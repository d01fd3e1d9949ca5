namespace Zenrovio.Dormerex.Audiology.Instrument
{
  /// <summary>
  /// Loud fine-tuning adjustment for music channels. The music values read as 0.0 when the basic
  /// adjustment is not an IMusicChannelAdjustment.
  /// </summary>
  internal class FineTuningMusicAdjustmentLoud : FineTuningAdjustmentDualCompRatioLoud, IMusicFineTuningAdjustment
  {
    internal FineTuningMusicAdjustmentLoud(IChannel parentChannel, IAdjustment gloudAdjustment)
      : base(parentChannel, gloudAdjustment)
    {
      // Set the parentChannel variable in addition to the copy passed to the base class
      // because this var is of a type which will not convert to a base type
      m_parentChannel = parentChannel;
    }

    /// <summary>
    /// 0.0 stands in when the basic adjustment carries no music data, so callers cannot tell it
    /// apart from a real zero target.
    /// </summary>
    public double GainTarget
    {
      get
      {
        IMusicChannelAdjustment bloudAdjustment = BasicAdjustment as IMusicChannelAdjustment;
        return (bloudAdjustment == null) ? 0.0 : bloudAdjustment.GainTarget;
      }
    }

    public double AverageGainResponse
    {
      get
      {
        IMusicChannelAdjustment bloudAdjustment = BasicAdjustment as IMusicChannelAdjustment;
        return (bloudAdjustment == null) ? 0.0 : bloudAdjustment.AverageGain;
      }
    }
  }

  /// <summary>
  /// Soft counterpart of FineTuningMusicAdjustmentLoud, with the same 0.0 fallback.
  /// </summary>
  internal class FineTuningMusicAdjustmentSoft : FineTuningAdjustmentDualCompRatioSoft, IMusicFineTuningAdjustment
  {
    internal FineTuningMusicAdjustmentSoft(IChannel parentChannel, IAdjustment gsoftAdjustment)
      : base(parentChannel, gsoftAdjustment)
    {
      // Set the parentChannel variable in addition to the copy passed to the base class
      // because this var is of a type which will not convert to a base type
      m_parentChannel = parentChannel;
    }

    public double GainTarget
    {
      get
      {
        IMusicChannelAdjustment bsoftAdjustment = BasicAdjustment as IMusicChannelAdjustment;
        return (bsoftAdjustment == null) ? 0.0 : bsoftAdjustment.GainTarget;
      }
    }

    public double AverageGainResponse
    {
      get
      {
        IMusicChannelAdjustment bsoftAdjustment = BasicAdjustment as IMusicChannelAdjustment;
        return (bsoftAdjustment == null) ? 0.0 : bsoftAdjustment.AverageGain;
      }
    }
  }
}
