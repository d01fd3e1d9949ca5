using System;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Groups several position adjustments, possibly from both ears, so they move together as one
    /// undoable step. IsMin and IsMax hold only when every member is at its limit.
    /// </summary>
    public abstract class MultiAdjustmentBase : IMultiAdjustment, IDisposable, IUpDownAdjustment, IToolTipAdjustment
    {   
        protected string m_toolTipTextWithSide = string.Empty;      

        protected string m_undoText = string.Empty;       
        
        protected string m_baseToolTipText = string.Empty;  
        
        #region Private Fields

        private readonly Adjustments<IPositionAdjustment> m_adjustments;        

        protected bool m_isMax;

        protected bool m_isMin;

        protected string m_name;

        protected bool m_suppressMinMaxCalculations;       
         
        protected int m_modelCenterFrequency;

        protected int m_highFrequency;

        protected int m_lowFrequency;

        protected string m_text;

        /// <summary>
        /// Each handler is kept in one field so the same instance can be unsubscribed later. A
        /// fresh lambda passed to -= would not match the one that was added, and removal would do
        /// nothing.
        /// </summary>
        private readonly EventHandler RecalculateIsMaxDelegate;

        private readonly EventHandler RecalculateIsMinDelegate;

        protected readonly IMemory m_parentMemory;

        private bool _disposing;        

        #endregion

        #region Constructors
        /// <summary>
        /// The constructor for the MultiAdjustmentBase class
        /// </summary>
        public MultiAdjustmentBase(IMemory parentMemory)
        {
            m_adjustments = new Adjustments<IPositionAdjustment>();
            m_name = string.Empty;
            m_parentMemory = parentMemory;
            // This is subscribed before any member exists, so every later Add or Remove hooks or
            // unhooks that member's IsMin and IsMax events.
            m_adjustments.AdjustmentAddedOrRemoved += m_adjustments_AdjustmentAddedOrRemoved;

            RecalculateIsMaxDelegate = (a, b) => OnRecalculateIsMax();
            RecalculateIsMinDelegate = (a, b) => OnRecalculateIsMin();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Begin the Undo transaction.
        /// </summary>
        /// <param name="increasing">true if undoText for increase is required</param>
        private void BeginUndoTransaction(bool increasing)
        {
            if (ParentInstrumentCasted != null)
            {
                string text = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, increasing);
                ParentInstrumentCasted.FireUndoTransactionBegin(text);
            }
        }

        /// <summary>
        /// End the UndoTransaction
        /// </summary>
        private void EndUndoTransaction()
        {
            if (ParentInstrumentCasted != null)
            {
                ParentInstrumentCasted.FireUndoTransactionEnd();
            }
        }

        /// <summary>
        /// Create Adjustment Transaction
        /// Usage
        /// using(CreateAdjustmentTransaction()){//Perform Activity } .. so instrument can set Side to which activity were re-written to "BOTH".
        /// </summary>
        /// <returns>AdjustmentChangeTransaction</returns>
        private AdjustmentChangeTransaction CreateAdjustmentTransaction()
        {
            // Returns null when there is no parent memory. A using block accepts a null resource
            // and simply skips Dispose.
            if (ParentInstrumentCasted != null)
            {
                return ParentInstrumentCasted.BeginAdjustmentChangeTransaction();
            }
            return null;
        }

        /// <summary>
        /// Recalculate if all the member adjustments are at their maximum values
        /// </summary>
        public virtual void OnRecalculateIsMax()
        {
            // While a multi-step change is running, member events fire for each member. This flag
            // skips those intermediate results, and Increment and Decrement recalculate once at
            // the end.
            if (!m_suppressMinMaxCalculations)
            {
                // Starts at true, so an empty group counts as at maximum. The same holds for the
                // minimum.
                bool isMax = true;
                foreach (IPositionAdjustment adjustment in m_adjustments)
                {
                    if (!adjustment.IsMax)
                    {
                        isMax = false;
                        break;
                    }
                }

                // The event is raised only when the aggregate state actually flips, not on every
                // member event.
                if (isMax != m_isMax)
                {
                    m_isMax = isMax;
                    OnIsMaxChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Recalculate if all the member adjustments are at their minimum values
        /// </summary>
        public virtual void OnRecalculateIsMin()
        {
            if (!m_suppressMinMaxCalculations)
            {
                bool isMin = true;
                foreach (IPositionAdjustment adjustment in m_adjustments)
                {
                    if (!adjustment.IsMin)
                    {
                        isMin = false;
                        break;
                    }
                }

                if (isMin != m_isMin)
                {
                    m_isMin = isMin;
                    OnIsMinChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Function call when IsMin changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument</param>
        protected virtual void OnIsMinChanged(object sender, EventArgs e)
        {
            if (IsMinChanged != null)
            {
                IsMinChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Function call when IsMax changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument</param>
        protected virtual void OnIsMaxChanged(object sender, EventArgs e)
        {
            if (IsMaxChanged != null)
            {
                IsMaxChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// This function increments the position of all the adjustments by the amount indicated in 
        /// the input parameter. The position will not increase above the maximum allowable for a given
        /// adjustment. 
        /// </summary>
        /// <param name="incrementCount">Number of increment to be performed.</param>
        /// <returns>Flag whether or not the adjustment position changed.</returns>
        protected virtual bool OnIncrement(int incrementCount)
        {
            bool adjChanged = false;
            if (Adjustments != null)
            {
                // First, store the old positions
                var oldPosition = new System.Collections.Generic.Dictionary<string, int>();
                foreach (var key in Adjustments.Keys)
                {
                    oldPosition[key] = Adjustments[key].Position;
                }
                
                // Then, make the changes
                foreach (var key in Adjustments.Keys)
                {
                    // Incrementing subtracts from Position, so here a lower position is the higher
                    // setting. Example: old position 5 with incrementCount 2 gives 3. Per the
                    // summary, the member clamps at its limit, which is why the result is compared
                    // afterwards.
                    Adjustments[key].Position = oldPosition[key] - incrementCount;
                }
                
                // Compare the new position and old position
                adjChanged = (this.Adjustments.Keys.Any(key => Adjustments[key].Position != oldPosition[key]));
            }

            return adjChanged;
        }

        /// <summary>
        /// This function decrements the position of all the adjustments by the amount indicated in 
        /// the input parameter. The position will not decrement below the minimum allowable for a given
        /// adjustment. 
        /// </summary>
        /// <param name="decrementCount">Number of decrement to be performed.</param>
        /// <returns>Flag whether or not the adjustment position changed.</returns>
        protected virtual bool OnDecrement(int decrementCount)
        {
            bool adjChanged = false;
            if (Adjustments != null)
            {
                // First, store the old positions
                var oldPosition = new System.Collections.Generic.Dictionary<string, int>();
                foreach (var key in Adjustments.Keys)
                {
                    oldPosition[key] = Adjustments[key].Position;
                }
                
                // Then, make the changes
                foreach (var key in Adjustments.Keys)
                {
                    // This is the mirror of OnIncrement. Decrementing adds to Position, so old
                    // position 5 with decrementCount 2 gives 7, limited by each member's own
                    // range.
                    Adjustments[key].Position = oldPosition[key] + decrementCount;
                }
                
                // Compare the new position and old position
                adjChanged = (this.Adjustments.Keys.Any(key => Adjustments[key].Position != oldPosition[key]));
            }

            return adjChanged;
        }
        #endregion      

        #region Methods

        /// <summary>
        /// Build tool tip text with side.
        /// </summary>
        /// <param name="BaseToolTip">original base tool tip</param>
        /// <param name="SideToAppend">side to be appended to base tool tip.</param>
        /// <returns>updated tooltip string containing side info</returns>
        internal static string BuildToolTipWithSide(string BaseToolTip, Side SideToAppend)
        {
            string s = "{0} {1}";

            // The text is trimmed, so an empty base tooltip leaves only the side word with no
            // leading space. The side word is lower-cased with the invariant culture.
            return string.Format(CultureInfo.CurrentCulture, s, BaseToolTip,
                                        SideEnumTranslator.GetTranslatedAudiologySide(SideToAppend).ToLower(CultureInfo.InvariantCulture)).Trim();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Events that are fired to let the adjustment controls know to update themselves.
        /// </summary>
        public event EventHandler IsMaxChanged;

        public event EventHandler IsMinChanged;
        /// <summary>
        /// Gets ToolTipTextWithSide of this multi adjustment.
        /// </summary>
        public string ToolTipTextWithSide
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Exclude errors from Microsoft")]
            get
            {
                // Each member is counted on the side of the instrument that owns it. Any side
                // other than Right counts as left.
                int leftAdjCount = 0;
                int rightAdjCount = 0;
                string toolTip = string.Empty;
                foreach (IAdjustment adjustment in m_adjustments)
                {
                    if (adjustment is IChannelAdjustment)
                    {
                        if ((adjustment as IChannelAdjustment).ParentChannel.ParentMemory.ParentInstrument.Side ==
                            Side.Right)
                        {
                            rightAdjCount++;
                        }
                        else
                        {
                            leftAdjCount++;
                        }
                    }
                    if (adjustment is IMemoryAdjustment)
                    {
                        if ((adjustment as IMemoryAdjustment).ParentMemory.ParentInstrument.Side == Side.Right)
                        {
                            rightAdjCount++;
                        }
                        else
                        {
                            leftAdjCount++;
                        }
                    }
                    if (adjustment is IInstrumentAdjustment)
                    {
                        if ((adjustment as IInstrumentAdjustment).ParentInstrument.Side == Side.Right)
                        {
                            rightAdjCount++;
                        }
                        else
                        {
                            leftAdjCount++;
                        }
                    }
                    // Only the last member's base tooltip is kept, so members are assumed to share
                    // the same base text.
                    toolTip = adjustment.ToolTipTextBase;   // Get base tool tip
                }

                // A non-empty m_baseToolTipText overrides the members' text. The side suffix is
                // still derived from the members.
                if (m_baseToolTipText.Equals(string.Empty))     // No Override specified.
                {
                    if (leftAdjCount > 0 && rightAdjCount > 0)  // Build Base tool tip with Both side.
                    {
                        return MultiAdjustmentBase.BuildToolTipWithSide(toolTip, Side.Both);
                    }
                    else if (leftAdjCount > 0)                  // Build Base tool tip with Left side.
                    {
                        return MultiAdjustmentBase.BuildToolTipWithSide(toolTip, Side.Left);
                    }
                    else if (rightAdjCount > 0)                 // Build Base tool tip with Right side.
                    {
                        return MultiAdjustmentBase.BuildToolTipWithSide(toolTip, Side.Right);
                    }
                    else                                        // No adjustment present, return string empty.
                    {
                        // A member that is none of the three parent kinds adds to neither count.
                        // If no member is counted, the result is empty even when a tooltip exists.
                        return string.Empty;
                    }
                }
                else                                            // Build base override tool tip
                {
                    if (leftAdjCount > 0 && rightAdjCount > 0)  // with Both Side
                    {
                        return MultiAdjustmentBase.BuildToolTipWithSide(m_baseToolTipText, Side.Both);
                    }
                    else if (leftAdjCount > 0)                  // with Left Side
                    {
                        return MultiAdjustmentBase.BuildToolTipWithSide(m_baseToolTipText, Side.Left);
                    }
                    else if (rightAdjCount > 0)                 // with Right Side
                    {
                        return MultiAdjustmentBase.BuildToolTipWithSide(m_baseToolTipText, Side.Right);
                    }
                    else                                        // No adjustment present, return string empty.
                    {
                        return string.Empty;
                    }
                }
            }
        }

        public string ToolTipTextBase
        {
            get
            {
                if (m_baseToolTipText.Equals(string.Empty))
                {
                    // Takes the first member's text. An empty group gives an empty string.
                    foreach (IPositionAdjustment adjustment in m_adjustments)
                    {
                        return adjustment.ToolTipTextBase;
                    }
                    return string.Empty;
                } 
                return m_baseToolTipText;
            }
        }

        /// <summary>
        /// Gets the data adjusted by the multi adjustment.
        /// </summary>
        /// <value>
        /// The data adjusted by the multi adjustment.
        /// </value>
        public Adjustments<IPositionAdjustment> Adjustments
        {
            get { return m_adjustments; }
        }

        /// <summary>
        /// Gets the user friendly name of this multi adjustment.
        /// </summary>
        /// <value>
        /// The name {get;}
        /// </value>
        public virtual string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets UndoText of this multi adjustment.
        /// </summary>
        public virtual string UndoText
        {
            get
            {
                // Same fallback as ToolTipTextBase: the override first, then the first member,
                // then empty.
                if (m_undoText.Equals(string.Empty))
                {
                    foreach (IPositionAdjustment pa in m_adjustments)
                    {
                        return pa.UndoText;
                    }
                    return string.Empty; 
                } 
                return m_undoText;
            }
        }

        /// <summary>
        /// Read-only property stating whether or not the adjustment has reached its minimum
        /// </summary>
        /// <value><c>true</c> if this instance is at minimum; otherwise, <c>false</c>.</value>
        public virtual bool IsMin
        {
            get { return m_isMin; }
        }

        /// <summary>
        /// Read-only property stating whether or not the adjustment has reached its maximum
        /// </summary>
        /// <value><c>true</c> if this instance is at maximum; otherwise, <c>false</c>.</value>
        public virtual bool IsMax
        {
            get { return m_isMax; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Function to decrement multiadjustment by 1 step
        /// </summary>
        public virtual void Decrement()
        {
            Decrement(1);            
        }

        /// <summary>
        /// Function to increment multiadjustment by 1 step.
        /// </summary>
        public virtual void Increment()
        {
            Increment(1); 
        }

        /// <summary>
        /// Function to decrement multiadjustment by some steps
        /// </summary>
        public virtual bool Decrement(int decrementCount)
        {
            // Order matters here. The undo transaction wraps everything. The adjustment
            // transaction lets the instrument record the edit as affecting both sides. Suppression
            // is lifted in finally blocks even if a member throws.
            BeginUndoTransaction(false);
            bool adjChanged;
            try
            {
                m_suppressMinMaxCalculations = true;

                try
                {
                    using (CreateAdjustmentTransaction())
                    {
                        adjChanged = OnDecrement(decrementCount);
                    }
                }
                finally
                {
                    m_suppressMinMaxCalculations = false;
                }
            }
            finally
            {
                EndUndoTransaction();
            }

            // The recalculation runs after suppression is lifted, so the events from the whole
            // step fire at most once each.
            OnRecalculateIsMax();
            OnRecalculateIsMin();

            return adjChanged;
        }

        /// <summary>
        /// Function to increment multiadjustment by some steps
        /// </summary>
        public virtual bool Increment(int incrementCount)
        {
            // Same nesting as Decrement, with the increase wording for the undo text.
            BeginUndoTransaction(true);
            bool adjChanged;
            try
            {
                m_suppressMinMaxCalculations = true;

                try
                {
                    using (CreateAdjustmentTransaction())
                    {
                        adjChanged = OnIncrement(incrementCount);
                    }
                }
                finally
                {
                    m_suppressMinMaxCalculations = false;
                }
            }
            finally
            {
                EndUndoTransaction();
            }

            OnRecalculateIsMax();
            OnRecalculateIsMin();

            return adjChanged;
        }

        public int ModelCenterFrequency
        {
            get { return m_modelCenterFrequency; }
        }

        public int HighFrequency
        {
            get { return m_highFrequency; }
        }

        public int LowFrequency
        {
            get { return m_lowFrequency; }
        }

        public string Text
        {
            get { return m_text; }
        }
        #endregion      
        
        #region Private Methods

        /// <summary>
        /// Handles adjustment added or removed events
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The Event Args</param>
        private void m_adjustments_AdjustmentAddedOrRemoved(object sender, AdjustmentAddedOrRemovedEventArgs<IPositionAdjustment> e)
        {
            // After hooking or unhooking a member, the aggregate is recomputed. Adding a non-max
            // member can clear IsMax, and removing one can set it.
            if (e.Added)
            {
                e.Adjustment.IsMaxChanged += RecalculateIsMaxDelegate;
                e.Adjustment.IsMinChanged += RecalculateIsMinDelegate;
            }
            else
            {
                e.Adjustment.IsMaxChanged -= RecalculateIsMaxDelegate;
                e.Adjustment.IsMinChanged -= RecalculateIsMinDelegate;
            }
            OnRecalculateIsMax();
            OnRecalculateIsMin();
        }
        #endregion      

        #region Implementation of IDisposable

        protected AudiologyInstrumentBase ParentInstrumentCasted
        {
            get
            {
                // This throws InvalidCastException if the parent instrument is not an
                // AudiologyInstrumentBase.
                return m_parentMemory == null ? null : (AudiologyInstrumentBase)m_parentMemory.ParentInstrument;
            }
        }

        protected void SuppressCalculatingMinMaxDuringAdjustmentPositionChange(bool suppress)
        {
            // This is dereferenced without a null check, so it requires a parent memory.
            ParentInstrumentCasted.SuppressCalculatingMinMaxDuringAdjustmentPositionChange = suppress;
        }

        /// <summary>
        /// gets Disposed state
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        protected bool Disposed { get; private set; }

        /// <summary>
        /// IDisposable interface implementation
        /// </summary>
        public void Dispose()
        {
            // Make sure Dispose does not get called more than once
            // to do this, check to see if the "disposing" flag has been set
            if (!_disposing && !Disposed)
            {
                // New request to Dispose alert the object that it is being dispoed of
                _disposing = true;

                // perform dispose on disposible components contained within
                PerformDispose();
            }
        }

        /// <summary>
        /// performs disposing of disposible components within.
        /// </summary>
        protected virtual void PerformDispose()
        {
            // Handlers are removed explicitly before Clear. Clear may not raise the removal event,
            // and members would otherwise keep this object reachable through their events.
            if (Adjustments != null)
            {
                foreach (IPositionAdjustment positionAdjustment in Adjustments)
                {
                    positionAdjustment.IsMaxChanged -= RecalculateIsMaxDelegate;
                    positionAdjustment.IsMinChanged -= RecalculateIsMinDelegate;
                }
            }
            Adjustments.Clear();

            // This is unhooked last, so Clear above could still reach the handler if the
            // collection raises events on Clear.
            m_adjustments.AdjustmentAddedOrRemoved -= m_adjustments_AdjustmentAddedOrRemoved;

            Disposed = true;
        }
        #endregion
    }
}
