#region Using Directives

using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This class is the one which is instantiated per channel and per memory.
    /// </summary>
    public abstract class HIAChannelAdjustmentBase : HIAAdjustmentBase, IChannelAdjustment
    {
        #region Constructors

        protected HIAChannelAdjustmentBase()
            : base()
        {
        }

        #endregion

        #region Public SetParentChannel method

        /// <summary>
        /// Populates the ParentChannel property of the instance.
        /// 
        /// This method is called during initialization, so MethodInvokationSuppressor and
        /// MethodInvokationEventDisabler have no effect.
        /// </summary>
        /// <param name="parentChannel"></param>
        public void SetParentChannel(IChannel parentChannel)
        {
            // The channel has to be stored before the instrument is passed to the base class,
            // because OnParentSet overrides read ParentChannel.
            _parentChannel = parentChannel;
            PassInstrumentToBaseClass(parentChannel.ParentMemory.ParentInstrument);
        }
        #endregion

        #region Protected fields and Methods

        protected IChannel _parentChannel;

        protected abstract double GetPerformanceValue();

        #endregion

        #region Public properties
        /// <summary>
        /// Gets the parent object of this object.
        /// </summary>
        public IChannel ParentChannel
        {
            get { return _parentChannel; }
        }

        /// <summary>
        /// Gets the current performance value for this adjustment.  If the value is not calculated, it may be Double.NaN.
        /// </summary>
        public double PerformanceValue
        {
            get
            {
                // Recomputed on every read. The value held by the setter is never returned here.
                return this.GetPerformanceValue();
            }
            protected set
            {
                if (this._performanceValue != value)
                {
                    this._performanceValue = value;
                }
            }
        }
        #endregion

        #region IChannelAdjustment Members
        public virtual void SetMaxGainValuesPerChannel(double[] defaultMaxGainValuesFromProductCatalog)
        {
        }

        public virtual double[] DefaultMaxGainValuesFromProductCatalog
        {
            get { return this._defaultMaxGainValuesFromProductCatalog; }
        }
        #endregion

		#region Protected Fields

		double _performanceValue = double.NaN;

        private double[] _defaultMaxGainValuesFromProductCatalog;

		#endregion
		#region IChannelAdjustment Members

        /// <summary>
        /// This property is obsolete.  This behavior is now tied to the IGainControllConstraintsSuppressor
        /// interface.
        /// </summary>
        [Obsolete("This property is obsolete.  Use gain control constraints suppressor on the memory instead",true)]
        public bool SuppressWithinChannelGainLimiting
        {
            get;
            set;
        }

		#endregion
	}
}
