using System;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering model of an instrument: the measurement data its acoustic responses are
    /// calculated from. ModelChanged tells, per memory index, that responses must be calculated
    /// again.
    /// </summary>
    public interface IModel
    {
        event EventHandler<ModelChangedEventArgs> ModelChanged;

        ModelData ModelData { get; }
    }
}
