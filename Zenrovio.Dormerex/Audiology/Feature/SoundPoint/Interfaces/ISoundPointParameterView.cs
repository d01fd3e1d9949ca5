using System.ComponentModel;

namespace Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces
{
    /// <summary>
    /// One tracked device parameter; it raises PropertyChanged so bound views can follow value
    /// changes.
    /// </summary>
    public interface ISoundPointParameterView : INotifyPropertyChanged
    {
        /// <summary>
        /// <para>Gets a value indicating the identifier for the parameter.</para>
        /// </summary>
        int ParamID { get; }

        /// <summary>
        /// <para>Gets a value indicating the channel index corresponding to the channel that this parameter value affects.</para>
        /// </summary>
        int ChannelIndex { get; }

        /// <summary>
        /// <para>Gets or sets a value indicating the numeric value of the parameter.</para>
        /// </summary>
        double ParamValue { get; set; }

        /// <summary>
        /// <para>Gets a value indicating the name of the parameter.</para>
        /// </summary>
        string ParamName { get; }

        /// <summary>
        /// <para>Gets a value indicating the default value of the parameter.</para>
        /// </summary>
        double DefaultParamValue { get; }
    }
}
