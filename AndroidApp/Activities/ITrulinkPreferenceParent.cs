using System;
using Android.Views;

namespace AndroidApp.Activities
{
	/// <summary>
	/// The settings screen as its preference list sees it: the screens the list opens and what
	/// happens on leaving after demo mode was switched.
	/// </summary>
	public interface ITrulinkPreferenceParent
	{
		/// <summary>
		/// The activity to start on leaving settings, or null to go back.
		/// </summary>
		Type ForceActivityAfterChange { get; set; }

		/// <summary>
		/// True when the demo mode choice must be applied on leaving settings.
		/// </summary>
		bool NeedsToSetDemoState { get; set; }

		View GetViewForCoachmarks();

		void StartSettings();

		void StartFindMyHearingAid();

		void StartHelp();

		void StartManuals();

		void StartAbout();

		void StartFeedback();
	}
}
