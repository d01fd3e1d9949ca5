/*
 * Builds coachmark tutorials for the Bluetooth settings screen as Sequence objects of three
 * Scenes, each Scene holding a single Label whose text is loaded from Android string resources
 * through Application.Context. Both public methods take the root View of the screen and use it
 * twice: its rectangle from GetViewRectangle anchors each label, and its Width and Height size the
 * sequence Frame. The two sequences share their first two scenes and differ only in the resource
 * used for the third. Text and background styling for every label come from CoachmarksHelpers, so
 * a styling change there affects both tutorials.
 */
using Android.App;
using Android.Views;
using System;
using System.Collections.Generic;
using Coachmarks.Core;
using Coachmarks.Core.UI;
using Coachmarks.Android;
using evlaLio.Common.Android;

namespace AndroidApp
{
    /// <summary>
    /// Holds no state; each call creates new Scene and Label objects and resolves the strings at
    /// that moment, so a returned sequence reflects the resources current when it was built.
    /// </summary>
    public static class BluetoothSettingsCoachmarks
    {
        /// <summary>
        /// Three scenes for first setup; the last one explains how to pair.
        /// </summary>
        public static Sequence GetInitialSetupCoachmarks(View root)
        {
            // root.Width and root.Height are 0 until the view has been laid out, which would give
            // a zero-sized Frame, so this should be called after layout.
            var sequence = new Sequence
            {
                Scences = new List<Scene>
            {
                new Scene
                {
                    // Each scene holds one label placed below the centre of the root view.
                    Elements = new List<Coachmarks.Core.Abstract.IElement>
                    {
                        new Coachmarks.Core.UI.Label(Application.Context.Resources.GetString(Resource.String.bluetoothsettings_description),new ElementPosition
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
                            new Coachmarks.Core.UI.Label(Application.Context.Resources.GetString(Resource.String.bluetoothsettings_scan_Description),new ElementPosition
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
                            new Coachmarks.Core.UI.Label(Application.Context.Resources.GetString(Resource.String.bluetoothsettings_howto_Description),new ElementPosition
                            {
                                RelativeParent = root.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions())
                    }
                },

                },
                Frame = new Rectangle(0, 0, root.Width, root.Height)
            };

            // Nothing is displayed here; presenting the returned sequence is left to the caller.
            return sequence;
        }

        /// <summary>
        /// Same first two scenes as the initial setup; only the last message differs, telling the
        /// user the help is available at any time.
        /// </summary>
        public static Sequence GetHelpCoachmarks(View root)
        {
            // Built separately rather than by reusing GetInitialSetupCoachmarks, so a change to
            // either of the first two scenes must be made in both methods to keep them matching.
            var sequence = new Sequence
            {
                Scences = new List<Scene>
            {
                new Scene
                {
                    // Label takes the text, then the position, then the text options and
                    // background options; across all scenes only the resource id changes.
                    Elements = new List<Coachmarks.Core.Abstract.IElement>
                    {
                            new Coachmarks.Core.UI.Label(Application.Context.Resources.GetString(Resource.String.bluetoothsettings_description),new ElementPosition
                            {
                                RelativeParent = root.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions() )
                    }
                },

                new Scene
                {
                    Elements = new List<Coachmarks.Core.Abstract.IElement>
                    {
                            new Coachmarks.Core.UI.Label(Application.Context.Resources.GetString(Resource.String.bluetoothsettings_scan_Description),new ElementPosition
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
                            new Coachmarks.Core.UI.Label(Application.Context.Resources.GetString(Resource.String.bluetoothsettings_howto_anytime_Description),new ElementPosition
                            {
                                RelativeParent = root.GetViewRectangle(),
                                RelativeLocation = RelativeLocation.BelowCentered
                            }, CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions())
                    }
                },

                },
                Frame = new Rectangle(0, 0, root.Width, root.Height)
            };

            // The Frame set above starts at the view's top-left corner, so a 1080 by 1920 root
            // gives Rectangle(0, 0, 1080, 1920) and the overlay spans the whole root view.
            return sequence;
        }
    }
}
