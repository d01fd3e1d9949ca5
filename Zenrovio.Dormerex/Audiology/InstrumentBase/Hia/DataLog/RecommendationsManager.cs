using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// Abstract Non Firmware-specific class that holds and applies recommendations used in conjunction with an IDataLogV1.
	/// </summary>
	public abstract class RecommendationsManager : IRecommendationsManager
	{
		/// <summary>
		/// Category flags that select the memories a recommendation applies to
		/// </summary>
		private const RecommendationCategory MemoryCategories = RecommendationCategory.Always | RecommendationCategory.Memory1 | RecommendationCategory.Memory2 | RecommendationCategory.Memory3 | RecommendationCategory.Memory4;

		/// <summary>
		/// Category flags that describe the kind of recommendation, up to and including Comfort
		/// </summary>
		private const RecommendationCategory TypeCategories = ( ( RecommendationCategory.Comfort - 1 ) | RecommendationCategory.Comfort ) & ~MemoryCategories;

		/// <summary>
		/// Audiology instrument set used to generate Recommendations
		/// </summary>
		protected IAudiologyInstrument _audiologyInstrument;

		/// <summary>
		/// Datalog used to generate Recommendations
		/// </summary>
		protected IDataLogV1 _dataLog;

		/// <summary>
		/// A list of Memory-specific Recommendation Objects
		/// </summary>
		protected List<RecommendationBase> _recommendationsArray = new List<RecommendationBase>( 75 );

		/// <summary>
		/// A list of DisableMemoryRecommendations
		/// </summary>
		protected List<DisableMemoryRecommendation> disableMemoryRecommendations = new List<DisableMemoryRecommendation>( 4 );

		/// <summary>
		/// Constructor that takes a parameter of an audiology instrument and a datalog and creates a list of Recomendations
		/// </summary>
		/// <param name="audiologyInstrument">Audiology instrument to generate Recommendations for.</param>
		/// <param name="dataLog">Datalog to use to generate recommendations from.</param>
		public RecommendationsManager( IAudiologyInstrument audiologyInstrument, IDataLog dataLog )
			: this( audiologyInstrument, dataLog, MemoryType.AllMemories )
		{
		}

		/// <summary>
		/// Constructor that takes a parameter of an audiology instrument and a datalog and creates a list of Recomendations
		/// </summary>
		/// <param name="audiologyInstrument">Audiology instrument to generate Recommendations for.</param>
		/// <param name="dataLog">Datalog to use to generate recommendations from.</param>
		/// <param name="memoryType">Type of memory to generate memory</param>
		public RecommendationsManager( IAudiologyInstrument audiologyInstrument, IDataLog dataLog, MemoryType memoryType )
		{
			// The cast fails at construction if the log passed in does not implement IDataLogV1.
			_audiologyInstrument = audiologyInstrument;
			_dataLog = (IDataLogV1) dataLog;
			// Recommendations are added before handlers are attached and before sorting, so every
			// recommendation gets a handler and takes part in the priority order.
			AddAllRecommendations( memoryType );
			AddEventHandlersForRecommendations();
			// The sort uses RecommendationBase.CompareTo, so the list ends up ordered by
			// GetPriority: memory recommendations first, then the all-memory ones, then
			// counselling.
			_recommendationsArray.Sort();
		}

		/// <summary>
		/// Adds all Recommendations to the _recommendationsArray
		/// </summary>
		/// <param name="memoryType">Type of memory to generate memory for</param>
		protected void AddAllRecommendations( MemoryType memoryType )
		{
			// Non-memory recommendations are added first, but the sort in the constructor reorders
			// them, so the order of adding does not set the display order.
			AddAllNonMemoryRecommendations( _audiologyInstrument );
			AddAllMemoryRecommendations( memoryType );
		}

		/// <summary>
		/// Adds all Recommendations that are not Memory-specific to the _recommendationsArray
		/// </summary>
		/// <param name="audiologyInstrument">Instrument to generate recommendations against</param>
		protected virtual void AddAllNonMemoryRecommendations( IAudiologyInstrument audiologyInstrument )
		{
			_recommendationsArray.Add( new TurnOffAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new UseAidMoreRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new AllMemoriesToDirectionalRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new AllMemoriesToOmniRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new BothMicsFailedRepairAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new CircuitFailedRepairAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new CompleteBaselineRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new DirMicFailedCleanAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new DirMicFailedConsiderRepairRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new InitializeAFIRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new OmniMicFailedCleanAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new OmniMicFailedConsiderRepairRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new OmniMicFailedRepairAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new ReceiverFailedCleanAidRecommendation( _audiologyInstrument, _dataLog ) );
			_recommendationsArray.Add( new ReceiverFailedRepairAidRecommendation( _audiologyInstrument, _dataLog ) );
		}

		/// <summary>
		/// Adds all Memory-specific Recommendations to the _recommendationsArray
		/// </summary>
		/// <param name="memoryType">MemoryType to add Recommendations for</param>
		protected void AddAllMemoryRecommendations( MemoryType memoryType )
		{
			// With All, one set of memory recommendations is added for each memory the instrument
			// reports. Otherwise the enum value is cast straight to a memory index, which must
			// fall in 0 to 3 or the memory recommendation constructors throw.
			if( memoryType == MemoryType.AllMemories )
			{
				foreach( IMemory memory in _audiologyInstrument.BaseMemories )
				{
					AddMemoryRecommendations( _audiologyInstrument, memory.MemoryIndex );
				}
			}
			else
			{
				AddMemoryRecommendations( _audiologyInstrument, (int) memoryType );
			}
		}

		/// <summary>
		/// Implemented by specific IRecommendationsManager to add recommendation objects
		/// </summary>
		/// <param name="audiologyInstrument">Instrument to generate recommendations against</param>
		/// <param name="memoryIndex">Index of the memory to add recommendations for</param>
		protected abstract void AddMemoryRecommendations( IAudiologyInstrument audiologyInstrument, int memoryIndex );

		/// <summary>
		/// Adds Event Handlers for CheckStateChanged for all the recommendations added to the _recommendationsArray
		/// </summary>
		protected void AddEventHandlersForRecommendations()
		{
			foreach( RecommendationBase recommendation in _recommendationsArray )
			{
				recommendation.CheckStateChanged += new EventHandler( Recommendation_CheckStateChanged );
			}
		}

		/// <summary>
		/// Raises an OnRecommendationsChanged event
		/// </summary>
		/// <param name="e">EventArg object hold data needed for this event</param>
		protected virtual void OnRecommendationsChanged( EventArgs e )
		{
			if( RecommendationsChanged != null )
			{
				RecommendationsChanged( this, e );
			}
		}

		/// <summary>
		/// Event raised when certain properties on the RecommendationManager have changed
		/// </summary>
		public event EventHandler RecommendationsChanged;

		/// <summary>
		/// Retrieves an ArrayList of recommendations
		/// </summary>
		/// <param name="recommendationCategory">Category to filter the list of recommendations by</param>
		/// <returns>ArrayList that contains all recommendations for a given category</returns>
		public ArrayList GetRecommendations( RecommendationCategory recommendationCategory )
		{
			ArrayList displayEligibleRecs = new ArrayList();

			if( _dataLog.SufficientDataLogged() )
			{
				// Handlers are detached while re-evaluating, because a false-to-true ConditionMet
				// change sets Checked and would otherwise run conflict handling and raise
				// RecommendationsChanged once for each recommendation.
				RemoveEventHandlersForRecommendations();

				//loop through the array list of recommendations and find the eligible recommendations for display
				foreach( RecommendationBase rec in _recommendationsArray )
				{
					rec.ReevaluateRecommendation();

					if( RecommendationIsDisplayEligible( rec, recommendationCategory ) )
					{
						displayEligibleRecs.Add( rec );
					}
				}
				// Conflicts are resolved after every condition has been refreshed, so a checked
				// disable-memory recommendation unchecks the other recommendations for its memory.
				UpdateForRecommendationConflictsOnRefresh();

				AddEventHandlersForRecommendations();
			}

			// An empty list is returned when too little data has been logged; nothing is
			// re-evaluated in that case.
			return displayEligibleRecs;
		}

		/// <summary>
		/// Applies every checked, non-counseling recommendation that is display eligible for the given category
		/// </summary>
		/// <param name="recommendationCategory">Category of Recommendations to display</param>
		public void ApplyRecommendations( RecommendationCategory recommendationCategory )
		{
			// All selected changes are made inside one adjustment transaction. Counselling items
			// are skipped because they change no setting.
			using( _audiologyInstrument.BeginAdjustmentChangeTransaction() )
			{
				foreach( RecommendationBase rec in _recommendationsArray )
				{
					// Eligibility is checked against the ConditionMet from the last refresh;
					// nothing is re-evaluated here.
					if( RecommendationIsDisplayEligible( rec, recommendationCategory ) )
					{
						if( rec.Checked && rec.Counseling == false )
						{
							rec.ApplyRecommendation();
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets recommendations when the datalog has been cleared.
		/// </summary>
		public virtual void UpdateRecommendationsForDataLogReset()
		{

		}

		/// <summary>
		/// Gets whether the data log reset recommendation is checked
		/// </summary>
		public virtual bool DataLogResetRecommendationIsChecked()
		{
			return false;
		}

		#region CheckStateChanged_work
		/// <summary>
		/// Removes Event Handlers on all Recommendations for CheckStateChanged
		/// </summary>
		private void RemoveEventHandlersForRecommendations()
		{
			foreach( RecommendationBase recommendation in _recommendationsArray )
			{
				recommendation.CheckStateChanged -= new EventHandler( Recommendation_CheckStateChanged );
			}
		}
		#endregion //CheckStateChanged_work

		#region Events_handler
		/// <summary>
		/// Event handler for the CheckStateChanged event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Recommendation_CheckStateChanged( object sender, EventArgs e )
		{
			// Handlers are detached while resolving conflicts, so unchecking other recommendations
			// does not re-enter this handler.
			RemoveEventHandlersForRecommendations();

			UpdateForRecommendationConflictsOnChange( (RecommendationBase) sender );

			AddEventHandlersForRecommendations();

			// One change notification is raised per user-driven check change, after conflicts have
			// been resolved.
			OnRecommendationsChanged( EventArgs.Empty );
		}
		#endregion //Events_handler

		/// <summary>
		/// Determines if recommendation is display eligible.
		/// </summary>
		/// <param name="recommendation">The recommendation.</param>
		/// <param name="recommendationCategory">The recommendation category.</param>
		/// <returns>
		/// 	<c>true</c> if [is display eligible] [the specified recommendation]; otherwise, <c>false</c>.
		/// </returns>
		private bool RecommendationIsDisplayEligible( RecommendationBase recommendation, RecommendationCategory recommendationCategory )
		{
			// A recommendation must share both a type flag and a memory flag with the requested
			// category, and its condition must be met. For example, Memory2|Change matches a wind
			// recommendation for memory 2, but not the same one for memory 1.
			return
				( ( recommendation.Category & recommendationCategory ) & TypeCategories ) != 0 &&
				( ( recommendation.Category & recommendationCategory ) & MemoryCategories ) != 0 &&
				recommendation.ConditionMet;
		}

		/// <summary>
		/// Updates for recommendation conflicts when the checkstate of a recommendation is changed.
		/// </summary>
		/// <param name="changedRecommendation">The changed recommendation.</param>
		protected virtual void UpdateForRecommendationConflictsOnChange( RecommendationBase changedRecommendation )
		{
			//if the changedRecommendation has been checked and the conditions are met and it is a subclass of  MemoryRecommendationBase and it is not a DisableMemoryRecommendation
			if( changedRecommendation.Checked && changedRecommendation.ConditionMet && changedRecommendation.GetType().IsSubclassOf( typeof( MemoryRecommendationBase ) ) && changedRecommendation.GetType() != disableMemoryRecommendations[0].GetType() )
			{
				int changedRecommendationMemoryIndex = ( (MemoryRecommendationBase) changedRecommendation ).MemoryIndex;
				// The list is indexed by memory index, so it must hold one entry per memory in
				// index order.
				DisableMemoryRecommendation correspondingDisableMemoryRecommendation = disableMemoryRecommendations[changedRecommendationMemoryIndex];

				//if corresponding disable memory recommendation condition is met and checked uncheck the DisableMemoryRecommendation
				if( correspondingDisableMemoryRecommendation.ConditionMet && correspondingDisableMemoryRecommendation.Checked )
				{
					correspondingDisableMemoryRecommendation.Checked = false;
				}
			}
			//else the changedRecommendation has been checked and the conditions are met and it is a DisableMemoryRecommendation then check for conflicts in one of the four memory recommendations
			else if( changedRecommendation.Checked && changedRecommendation.ConditionMet && changedRecommendation.GetType() == disableMemoryRecommendations[0].GetType() )
			{
				DisableMemoryRecommendation disableRec = (DisableMemoryRecommendation) changedRecommendation;

				foreach( RecommendationBase memoryBase in _recommendationsArray )
				{
					if( memoryBase.GetType().IsSubclassOf( typeof( MemoryRecommendationBase ) ) )
					{
						MemoryRecommendationBase memoryRec = (MemoryRecommendationBase) memoryBase;

						if( memoryRec.MemoryIndex == disableRec.MemoryIndex && memoryRec != disableRec && memoryBase.Checked )
						{
							memoryBase.Checked = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates for recommendation conflicts when there is a refresh.
		/// </summary>
		protected virtual void UpdateForRecommendationConflictsOnRefresh()
		{
			// This does the same as the change-time rule, but for every checked disable
			// recommendation, because a refresh may re-check items through ConditionMet.
			foreach( DisableMemoryRecommendation disableMemRec in disableMemoryRecommendations )
			{
				if( disableMemRec.Checked && disableMemRec.ConditionMet )
				{
					foreach( RecommendationBase memoryBase in _recommendationsArray )
					{
						if( memoryBase.GetType().IsSubclassOf( typeof( MemoryRecommendationBase ) ) )
						{
							MemoryRecommendationBase memoryRec = (MemoryRecommendationBase) memoryBase;

							if( memoryRec.MemoryIndex == disableMemRec.MemoryIndex && memoryRec != disableMemRec && memoryBase.Checked )
							{
								memoryBase.Checked = false;
							}
						}
					}
				}
			}
		}
	}

	#region Recommendations_definitions
	// Recommendations which do not use Memory-specific attributes.
	#region TurnOffAidRecommendation
	public class TurnOffAidRecommendation : RecommendationBase
	{
		public TurnOffAidRecommendation( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog )
			: base( audiologyInstrument, dataLog )
		{
			_Category = RecommendationCategory.Always | RecommendationCategory.Memory1 | RecommendationCategory.Memory2 | RecommendationCategory.Memory3 | RecommendationCategory.Memory4 | RecommendationCategory.Counseling;

			_Counseling = true;
			_displayText = AudiologyTranslator.GetString( AudiologyStringKeys.TAL_S_RECENTLYLOGGED_FITTING_012_logged_fittings_0_TURNOFF_recommendations );
		}

		public override void ReevaluateRecommendation()
		{
			// When the daily average is over 18 hours, any value over 24 is also over 18, so the
			// first test never decides the result.
			ConditionMet = DataLog.AverageDailyUsageInHoursPerDay.TotalHours > 24 || DataLog.AverageDailyUsageInHoursPerDay.TotalHours > 18;
		}

		public override void ApplyRecommendation()
		{
			// Do Nothing
		}
	}
	#endregion //TurnOffAidRecommendation

	#region UseAidMoreRecommendation
	public class UseAidMoreRecommendation : RecommendationBase
	{
		public UseAidMoreRecommendation( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog )
			: base( audiologyInstrument, dataLog )
		{
			_Category = RecommendationCategory.Always | RecommendationCategory.Memory1 | RecommendationCategory.Memory2 | RecommendationCategory.Memory3 | RecommendationCategory.Memory4 | RecommendationCategory.Counseling;

			_Counseling = true;
			_displayText = AudiologyTranslator.GetString( AudiologyStringKeys.TAL_S_RECENTLYLOGGED_FITTING_012_logged_fittings_0_USEAIDS_recommendations );
		}

		public override void ReevaluateRecommendation()
		{
			// Fewer than 4 hours of average daily wear meets the condition.
			ConditionMet = DataLog.AverageDailyUsageInHoursPerDay.TotalHours < 4;
		}

		public override void ApplyRecommendation()
		{
			// Do Nothing
		}
	}
	#endregion //UseAidMoreRecommendation

	#endregion //Recommendations_definitions
}
