using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// A Firmware-specific base class upon which all recommendations are built.
	/// </summary>
	public abstract class RecommendationBase : IRecommendation, IComparable
	{
		#region Constructor

		public RecommendationBase( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog )
		{
			_DataLog = dataLog;
			_AudiologyInstrument = audiologyInstrument;
			// New recommendations start checked, and the handlers are not attached yet, so no
			// event is raised here.
			Checked = true;
		}

		#endregion //Constructor

		#region Constants

		/// <summary>
		/// Shares of logged time (0 to 1) the recommendations compare against: a few, a moderate and
		/// a high share of the time.
		/// </summary>
		protected const double DOUBLE_FEW_THRESHOLD = 0.05;
		protected const double DOUBLE_MODERATE_THRESHOLD = 0.20;
		protected const double DOUBLE_HIGH_THRESHOLD = 0.40;

		/// <summary>
		/// Added to a memory index to give the memory's number as the user sees it (index 0 is memory 1).
		/// </summary>
		protected const int INDEX_TO_MEMORY_PROPERTY = 1;

		/// <summary>
		/// Self diagnostics percent-good of a part found open (failed): none of it is good.
		/// </summary>
		protected const int SELF_TEST_OPEN = 0;

		#endregion //Constants

		#region Properties

		private bool _ConditionMet;
		/// <summary>
		/// True if the recommendation condition has been met.
		/// </summary>
		public bool ConditionMet
		{
			get
			{
				return _ConditionMet;
			}
			set
			{
				bool lastConditionMetValue = _ConditionMet;

				_ConditionMet = value;

				// Only a false-to-true change of ConditionMet re-checks the item. A condition that
				// stays true keeps the user's unchecked choice.
				if( !lastConditionMetValue && _ConditionMet )
				{
					Checked = true;
				}
			}
		}

		private bool _Checked;
		/// <summary>
		/// Gets or sets the checked.
		/// </summary>
		public bool Checked
		{
			get
			{
				return _Checked;
			}
			set
			{
				// The event is raised only on a real change, which stops the conflict handlers
				// from looping on repeated sets.
				if( _Checked != value )
				{
					_Checked = value;
					OnCheckStateChanged( EventArgs.Empty );
				}
			}
		}

		protected bool _Counseling;
		/// <summary>
		/// READ ONLY, No Setter
		/// </summary>
		public bool Counseling
		{
			get
			{
				return _Counseling;
			}
		}

		protected RecommendationCategory _Category;
		/// <summary>
		/// READ ONLY, No Setter
		/// </summary>
		public RecommendationCategory Category
		{
			get
			{
				return _Category;
			}
		}

		private readonly IDataLogV1 _DataLog;
		/// <summary>
		/// Provides access to the recommendations DataLog belonging to a Recommendation.
		/// </summary>
		protected IDataLogV1 DataLog
		{
			get { return _DataLog; }
		}

		/// <summary>
		/// Gets the audiology instrument.
		/// </summary>
		/// <value>
		/// The audiology instrument.
		/// </value>
		private readonly IAudiologyInstrument _AudiologyInstrument;
		protected IAudiologyInstrument AudiologyInstrument
		{
			get { return _AudiologyInstrument; }
		}

		/// <summary>
		/// The string that is displayed with the recommendation change
		/// </summary>
		protected string _displayText = string.Empty;
		/// <summary>
		/// READ ONLY, No Setter
		/// </summary>
		public virtual string DisplayText
		{
			get { return _displayText; }
		}

		protected string _undoText = string.Empty;
		/// <summary>
		/// READ ONLY - No Setter
		/// </summary>
		public virtual string UndoText
		{
			get { return _undoText; }
		}
		#endregion //Properties

		/// <summary>
		/// Get enum value associated with the memory index.
		/// </summary>
		/// <param name="memoryIndex">Memory Index</param>
		/// <returns>The memory category for the given memory index</returns>
		protected static RecommendationCategory RecommendationCategoryForMemoryIndex( int memoryIndex )
		{
			switch( memoryIndex )
			{
				case 0:
					return RecommendationCategory.Memory1;
				case 1:
					return RecommendationCategory.Memory2;
				case 2:
					return RecommendationCategory.Memory3;
				case 3:
					return RecommendationCategory.Memory4;
				default:
					throw new Exception( "Unknown memory index: " + memoryIndex );
			}
		}

		/// <summary>
		/// Fires when CheckState changes.
		/// </summary>
		public event EventHandler CheckStateChanged;

		/// <summary>
		/// Called when CheckState changes.
		/// </summary>
		/// <param name="e">Event argments for changing check state</param>
		protected virtual void OnCheckStateChanged( EventArgs e )
		{
			if( CheckStateChanged != null )
			{
				CheckStateChanged( this, e );
			}
		}

		#region IComparable Members

		private readonly Type recommendationsBaseType = typeof( RecommendationBase );
		private readonly Type memoryRecommendationsBaseType = typeof( MemoryRecommendationBase );

		/// <summary>
		/// Compaeres the specified object using the priority of the calling object versus the submitted object using the getPriority Function
		/// </summary>
		/// <param name="obj">caller object</param>
		/// <returns>the comparison result of the caller priority versus the submitted object priority</returns>
		public int CompareTo( object obj )
		{
			Type objType = obj.GetType();

			// Any comparison with something other than a RecommendationBase subclass throws,
			// including during List.Sort.
			if( !objType.IsSubclassOf( recommendationsBaseType ) )
			{
				throw new Exception( string.Format( CultureInfo.CurrentCulture, "invalid type submitted for comparison:{0}", objType ) );
			}

			// The difference of priorities gives an ascending sort. Priorities stay below about
			// 12000, so the subtraction cannot overflow.
			return this.GetPriority( this, GetType() ) - ( (RecommendationBase) obj ).GetPriority( obj, objType );
		}

		/// <summary>
		/// Gets the memory factor which is used to control the sorting order of the recommendations
		/// </summary>
		/// <param name="recommendationObject">caller object</param>
		/// <param name="type">type of object</param>
		/// <returns>memory factor value to be return or 0 if type is not a subclass of memoryRecommendationsBaseType</returns>
		protected int GetMemoryFactor( object recommendationObject, Type type )
		{
			int memoryFactor = 0;

			if( type.IsSubclassOf( memoryRecommendationsBaseType ) )
			{
				MemoryRecommendationBase memoryRecommendationBase = (MemoryRecommendationBase) recommendationObject;

				// Memory index 2 gives 2000, so that memory's items sort after memories 0 and 1.
				// Memory-specific priorities stay under 1000, so the blocks per memory never
				// overlap.
				memoryFactor = 1000 * ( memoryRecommendationBase.MemoryIndex );
			}

			return memoryFactor;
		}

		/// <summary>
		/// Gets the counseling factor which is used to control the sorting order of the recommendations
		/// </summary>
		protected int CounselingFactor
		{
			get
			{
				return 10000;
			}
		}

		/// <summary>
		/// Gets the non memory factor which is used to control the sorting order of the recommendations
		/// </summary>
		/// <returns>a non memory factor value</returns>
		protected int GetNonMemoryFactor()
		{
			return 7000;
		}

		/// <summary>
		/// Gets the priority of the submitted recommendationObject which is used to control the sorting order of the recommendations
		/// </summary>
		/// <param name="recommendationObject">recommendationObject</param>
		/// <param name="type">type</param>
		/// <returns>an associated priorty value</returns>
		protected virtual int GetPriority( object recommendationObject, Type type )
		{
			int counselingFactor = CounselingFactor;
			int memoryFactor = GetMemoryFactor( recommendationObject, type );

			//AllMemoriesToDirectionalRecommendation
			if( type == typeof( AllMemoriesToDirectionalRecommendation ) )
			{
				// 5200 places this after every memory block (the highest is memory 3, from 3000)
				// and before counselling (from 10100).
				return 5200;
			}
			//AllMemoriesToOmniRecommendation
			else if( type == typeof( AllMemoriesToOmniRecommendation ) )
			{
				return 5201;
			}
			//DisableMemoryRecommendation
			else if( type == typeof( DisableMemoryRecommendation ) )
			{
				// Disable memory 1 gives 205 + 1000 = 1205, so it sorts first within its memory's
				// block.
				return 205 + memoryFactor;
			}
			//QuietToMinActiveRecommendation
			else if( type == typeof( QuietToMinActiveRecommendation ) )
			{
				return 220 + memoryFactor;
			}
			//QuietToMaxRecommendation
			else if( type == typeof( QuietToMaxRecommendation ) )
			{
				return 225 + memoryFactor;
			}
			//OmniToDynamicRecommendation
			else if( type == typeof( OmniToDynamicRecommendation ) )
			{
				return 260 + memoryFactor;
			}
			//DirectionalToDynamicRecommendation
			else if( type == typeof( DirectionalToDynamicRecommendation ) )
			{
				return 270 + memoryFactor;
			}
			//remaining recommendations
			else if( type == typeof( UseAidMoreRecommendation ) )
			{
				return 100 + counselingFactor;
			}
			else if( type == typeof( TurnOffAidRecommendation ) )
			{
				return 110 + counselingFactor;
			}
			else if( type == typeof( BatteryLifeRecommendation ) )
			{
				return 120 + counselingFactor;
			}
			else if( type == typeof( InitializeAFIRecommendation ) )
			{
				return 125 + counselingFactor;
			}
			else if( type == typeof( CompleteBaselineRecommendation ) )
			{
				return 130 + counselingFactor;
			}
			else if( type == typeof( DirMicFailedCleanAidRecommendation ) )
			{
				return 135 + counselingFactor;
			}
			else if( type == typeof( DirMicFailedConsiderRepairRecommendation ) )
			{
				return 140 + counselingFactor;
			}
			else if( type == typeof( OmniMicFailedCleanAidRecommendation ) )
			{
				return 145 + counselingFactor;
			}
			else if( type == typeof( OmniMicFailedConsiderRepairRecommendation ) )
			{
				return 150 + counselingFactor;
			}
			else if( type == typeof( ReceiverFailedCleanAidRecommendation ) )
			{
				return 155 + counselingFactor;
			}
			else if( type == typeof( OmniMicFailedRepairAidRecommendation ) )
			{
				return 160 + counselingFactor;
			}
			else if( type == typeof( ReceiverFailedRepairAidRecommendation ) )
			{
				return 165 + counselingFactor;
			}
			else if( type == typeof( CircuitFailedRepairAidRecommendation ) )
			{
				return 170 + counselingFactor;
			}
			else if( type == typeof( BothMicsFailedRepairAidRecommendation ) )
			{
				return 175 + counselingFactor;
			}
			//the rest of the un-handled non-memory recommendations are GREATER THEN zero
			else
			{
				// Every unlisted type lands here, including memory recommendations not named
				// above, so they sort after all counselling items with priority 11000, whatever
				// their memory.
				return 1000 + counselingFactor;
			}
		}
		#endregion //IComparable Members

		/// <summary>
		/// Reevaluates the recommendation based on the datalog.
		/// </summary>
		public abstract void ReevaluateRecommendation();

		/// <summary>
		/// Applies the recommendation.
		/// </summary>
		public abstract void ApplyRecommendation();
	}
}
