/*
 * Builds and immediately shows a three-step paged coachmark sequence over a given layout, with
 * each label placed below-centered on the layout's rectangle. The first step's text depends on the
 * Android version, and the other two are fixed strings. The factory created from the activity
 * renders the sequence with the shared paging options.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Coachmarks.Android;
using Coachmarks.Core;
using System.Collections.Generic;
using Android.Widget;
using Coachmarks.Core.UI;
using evlaLio.Common.Android;

namespace AndroidApp
{
    public static class ReplacementScenarioCoachmarks
    {
        /// <summary>
        /// Holds the factory from the latest call; each call replaces it with one bound to that
        /// call's activity.
        /// </summary>
        private static AndroidCoachmarkFactory _factory;


        public static void ShowCoachmarks(Activity activity, View layout)
        {
            _factory = new AndroidCoachmarkFactory(activity);

            var statement1 = string.Empty;
            // Compares API levels as integers. LollipopMr1 is level 22, so Android 6.0 (level 23)
            // and later use the first string, while Android 5.1 and earlier use the second.
            if ((int)Build.VERSION.SdkInt > (int)Android.OS.BuildVersionCodes.LollipopMr1)
            {
                statement1 = activity.Resources.GetString(Resource.String.replacementscenariomarksm);
            }
            else
            {
                statement1 = activity.Resources.GetString(Resource.String.replacementscenariomarklm);
            }
            // The frame spans the layout's current size, so the layout should already be measured;
            // before layout, Width and Height are 0.
            _factory.Create(new Sequence {
                Scences = new List<Scene> {
                    new Scene {
                        Elements = new List<Coachmarks.Core.Abstract.IElement> {
                            new Coachmarks.Core.UI.Label(statement1, new ElementPosition
                            {
                                RelativeParent = layout.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions())
                        }
                    },

                    new Scene {
                        Elements = new List<Coachmarks.Core.Abstract.IElement> {
                            new Coachmarks.Core.UI.Label(activity.Resources.GetString(Resource.String.replacementscenariomarktwo), new ElementPosition
                            {
                                RelativeParent = layout.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions()) }
                    },

                    new Scene {
                        Elements = new List<Coachmarks.Core.Abstract.IElement> {
                            new Coachmarks.Core.UI.Label(activity.Resources.GetString(Resource.String.replacementscenariomarkthree), new ElementPosition
                            {
                                RelativeParent = layout.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions()) }
                    }
                },

                Frame = new Rectangle(0, 0, layout.Width, layout.Height)
            }, CoachmarksHelpers.GetPagingOptions());

        }
    }
}
