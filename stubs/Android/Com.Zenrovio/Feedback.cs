// Stands in for the maker's feedback binding (Com.Zenrovio.Feedback) and analytics tracker interface
// (Com.Zenrovio.Zenrovioanalytictracker): the feedback prompt is a fragment with a title and two buttons
// (the platform ids button1 = positive, button2 = negative) that report to the activity's listener.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Com.Zenrovio.Zenrovioanalytictracker
{
	public interface IZenrovioAnalyticTracker : IJavaObject
	{
		void SendEvent(string category, string action);
		void SendEvent(string category, string action, string label);
	}
}

namespace Com.Zenrovio.Feedback
{
	/// <summary>The feedback library's resources, merged into the app's.</summary>
	public static class Feedback
	{
		/// <summary>The library's app name string (app_name in the app's string resources).</summary>
		public static int AppNameResId
		{
			get { return Android.App.Application.Context.Resources.GetIdentifier("app_name", "string", Android.App.Application.Context.PackageName); }
		}
	}

	public static class FeedbackPrompt
	{
		public static Com.Zenrovio.Zenrovioanalytictracker.IZenrovioAnalyticTracker Tracker { get; private set; }

		public static void Initialize(Com.Zenrovio.Zenrovioanalytictracker.IZenrovioAnalyticTracker tracker) { Tracker = tracker; }
	}

	public class FeedbackFragment : Android.Support.V4.App.Fragment
	{
		const string TitleKey = "title";
		const string NegativeKey = "negative";
		const string PositiveKey = "positive";

		public interface IFeedbackListener : IJavaObject
		{
			void NegativeClicked();
			void PositiveClicked();
		}

		public static FeedbackFragment NewInstance(string title, string negativeText, string positiveText, Java.Lang.Boolean showClose, int colorResId)
		{
			var args = new Bundle();
			args.PutString(TitleKey, title);
			args.PutString(NegativeKey, negativeText);
			args.PutString(PositiveKey, positiveText);
			return new FeedbackFragment { Arguments = args };
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var context = inflater.Context;
			var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
			root.AddView(new TextView(context) { Id = Android.Resource.Id.Title, Text = Arguments?.GetString(TitleKey) });
			var negative = new Button(context) { Id = Android.Resource.Id.Button2, Text = Arguments?.GetString(NegativeKey) };
			negative.Click += (s, e) => (Activity as IFeedbackListener)?.NegativeClicked();
			var positive = new Button(context) { Id = Android.Resource.Id.Button1, Text = Arguments?.GetString(PositiveKey) };
			positive.Click += (s, e) => (Activity as IFeedbackListener)?.PositiveClicked();
			root.AddView(negative);
			root.AddView(positive);
			return root;
		}
	}
}
