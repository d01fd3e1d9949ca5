/*
 * Builds, but does not show, a two-step coachmark sequence over a given view. The first scene
 * describes the force-stop action plan, and the second tells the user to find the app in contacts,
 * with the application title formatted in. Each label sits below-centered on the view's rectangle,
 * and the sequence frame spans the view's full size.
 */
using Android.Views;
using System.Collections.Generic;
using Coachmarks.Android;
using Coachmarks.Core;
using Coachmarks.Core.UI;

namespace AndroidApp
{
    public static class ForceStopCoachmarks
    {
        public static Sequence GetForceStopCoachmarks(View root)
        {
            // Width and Height are 0 until the view has been laid out, so calling this earlier
            // gives an empty frame. The title lookup also requires Application.Context to be a
            // GlobalApplication, or the cast throws.
            var sequence = new Sequence
            {
                Scences = new List<Scene>
            {
                new Scene
                {
                    Elements = new List<Coachmarks.Core.Abstract.IElement>
                    {
                        new Coachmarks.Core.UI.Label(Android.App.Application.Context.Resources.GetString(Resource.String.forcestop_actionplan_description),new ElementPosition
                            {
                                RelativeParent = root.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions())
                    }
                },

                new Scene
                {
                    Elements = new List<Coachmarks.Core.Abstract.IElement>
                    {
                        new Coachmarks.Core.UI.Label(string.Format(Android.App.Application.Context.Resources.GetString(Resource.String.forcestop_findincontacts_description),
                    ((GlobalApplication)Android.App.Application.Context).AppInfo.Title),new ElementPosition
                            {
                                RelativeParent = root.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions())
                    }
                },

                },
                Frame = new Rectangle(0, 0, root.Width, root.Height)
            };

            return sequence;
        }
    }
}
