namespace Zenrovio.Dormerex.Audiology.Instrument
{
   public static class UserControlGestureExtensions
   {
      /// <summary>
      /// Gestures that can rotate. Rotate gestues only and only work with VC funcations.
      /// </summary>
      /// <param name="userControlGesture">User control gesture.</param>
      /// <returns></returns>
      public static bool IsRotate( this UserControlGesture userControlGesture )
      {
         // Two rotate gestures are similar only when they are the same gesture.
         return userControlGesture == UserControlGesture.AnalogRotate
                || userControlGesture == UserControlGesture.DigitalRotate;
      }
      /// <summary>
      /// Gestures that are short presses
      /// </summary>
      /// <param name="userControlGesture">User control gesture.</param>
      /// <returns></returns>
      public static bool IsShortPress( this UserControlGesture userControlGesture )
      {
         return userControlGesture == UserControlGesture.PushButtonShortPress
                || userControlGesture == UserControlGesture.RockerShortPress
                || userControlGesture == UserControlGesture.CapacativeShortPress;
      }
      /// <summary>
      /// Gestures that are extended presses.
      /// </summary>
      /// <param name="userControlGesture">User control gesture.</param>
      /// <returns></returns>
      public static bool IsExtendedPress( this UserControlGesture userControlGesture )
      {
         return userControlGesture == UserControlGesture.PushButtonExtendedPress
                || userControlGesture == UserControlGesture.RockerExtendedPress
                || userControlGesture == UserControlGesture.CapacativeExtendedPress;
      }
      /// <summary>
      /// Gestures that are long presses
      /// </summary>
      /// <param name="userControlGesture">User control gesture.</param>
      /// <returns></returns>
      public static bool IsLongPress( this UserControlGesture userControlGesture )
      {
         // Rocker has no long press, so rocker gestures never match this group.
         return userControlGesture == UserControlGesture.PushButtonLongPress
                || userControlGesture == UserControlGesture.CapacativeLongPress;
      }



      /// <summary>
      /// Determines whether this gesture is the same type of gesture as the one passed in
      /// (e.g. [PushButtonShortPress is same group as PushButtonShortPress] and
      ///       [RockerShortPress is same group as PushButtonShortPress] but
      ///       [PushButtonShortPress not same group as PushButtonLongPress]).
      /// These gestures all relate to the same functional groups, 
      /// and some firmware versions use the kind of functional group as a method 
      /// to identify which gestures to apply settings to.
      /// </summary>
      /// <param name="userControlGesture">The gesture to test.</param>
      /// <param name="gesture">A gesture to compare to the test gesture.</param>
      /// <returns><c>true</c> if these gesture are the same type of gesture; otherwise, <c>false</c>.</returns>
      public static bool IsGestureSimilar( this UserControlGesture userControlGesture, UserControlGesture gesture )
      {
         // Press gestures match by press length across button types; for example, RockerShortPress
         // matches CapacativeShortPress.
         return
            userControlGesture.IsExtendedPress() && gesture.IsExtendedPress()
            || userControlGesture.IsLongPress() && gesture.IsLongPress()
            || userControlGesture.IsShortPress() && gesture.IsShortPress()
            || userControlGesture.IsRotate() && gesture.IsRotate() && userControlGesture == gesture;
      }

      /// <summary>
      /// Sets the control gesture at the hardware model level to default values for a given user control
      /// that are mutually exlusive to other possible functions of that time.
      /// 
      /// If no action taken, return false.
      /// </summary>
      public static bool TrySetGestureToUserControlFunctionGroup( this IGestureAdjustment gesture, UserControlFunction function )
      {
         // Balance is checked first; since the groups do not overlap, the order only matters if a
         // function is added to more than one group.
         if ( function.IsBalanceControl() )
         {
            // The result of the Try call is ignored, so true means only that a group was
            // recognized, not that the default was applied.
            gesture.TrySetToDefaultBalanceControl();

            return true;
         }

         if ( function.IsVolumeControl() )
         {
            gesture.TrySetToDefaultVolumeControl();

            return true;
         }

         if ( function.IsTinnitusLevelControl() )
         {
            gesture.TrySetToDefaultTinnitusLevelControl();

            return true;
         }

         return false;
      }

   }
}
