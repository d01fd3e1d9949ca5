using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
   /// <summary>
   /// Extension methods on the UserControlFunction enumeration for easy manipulation of groups of the enumed values. 
   /// These extensions should be the only common access method for packages to group these funcitons together.
   /// </summary>
   public static class UserControlFunctionExtensionMethods
   {
      #region Singular Group Methods

      /// <summary>
      /// Returns true if the function is Disabled for either E2E or Basic.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function a Disabled or not. True means 'yes'. False means 'no'.</returns>
      public static bool IsDisabled( this UserControlFunction function )
      {
         return function == UserControlFunction.Disabled;
      }

      /// <summary>
      /// Returns true if the function is Memory Increase
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is Memory. True means 'yes'. False means 'no'.</returns>
      public static bool IsMemoryChange( this UserControlFunction function )
      {
         return function == UserControlFunction.MemoryIncrease;
      }

      /// <summary>
      /// Returns true if the function is a volume control direction of increase or decrease.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a volume control direction 'yes'. False means 'no'.</returns>
      public static bool IsVolumeControl( this UserControlFunction function )
      {
         // This group includes both sprinkler directions and the composite directions, so each of
         // them counts as volume control.
         return function == UserControlFunction.Volume
            || function == UserControlFunction.VolumeRightRaiseLeftLower
            || function == UserControlFunction.VolumeLeftRaiseRightLower
            || function == UserControlFunction.VolumeDownUp
            || function == UserControlFunction.VolumeUpDown
            || function == UserControlFunction.VolumeSprinklerIncrease
            || function == UserControlFunction.VolumeSprinklerDecrease;
      }

      /// <summary>
      /// Returns true if the function is a composite volume control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a composite volume control direction 'yes'. False means 'no'.</returns>
      public static bool IsCompositeVolumeControlDirection( this UserControlFunction function )
      {
         return function.IsBinauralCompositeVolumeControlDirection() || function.IsSameSideCompositeVolumeControlDirection();
      }

      /// <summary>
      ///  Returns true if the function is a binaural composite volume control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a binaural volume control direction 'yes'. False means 'no'.</returns>
      public static bool IsBinauralCompositeVolumeControlDirection( this UserControlFunction function )
      {
         return function == UserControlFunction.VolumeRightRaiseLeftLower || function == UserControlFunction.VolumeLeftRaiseRightLower;
      }

      /// <summary>
      ///  Returns true if the function is a same sided composite volume control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a same sided volume control direction 'yes'. False means 'no'.</returns>
      public static bool IsSameSideCompositeVolumeControlDirection( this UserControlFunction function )
      {
         return function == UserControlFunction.VolumeUpDown || function == UserControlFunction.VolumeDownUp;
      }
      /// <summary>
      /// Returns true if the function is a tinnitus control direction of increase or decrease.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a tinnitus control direction 'yes'. False means 'no'.</returns>
      public static bool IsTinnitusLevelControl( this UserControlFunction function )
      {
         return function == UserControlFunction.TinnitusLevel
            || function == UserControlFunction.TinnitusRightRaiseLeftLower
            || function == UserControlFunction.TinnitusLeftRaiseRightLower
            || function == UserControlFunction.TinnitusDownUp
            || function == UserControlFunction.TinnitusUpDown
            || function == UserControlFunction.TinnitusLevelSprinklerIncrease
            || function == UserControlFunction.TinnitusLevelSprinklerDecrease;
      }
      /// <summary>
      /// Returns true if the function is a composite tinnitus control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a composite tinnitus control direction 'yes'. False means 'no'.</returns>
      public static bool IsCompositeTinnitusLevelControlDirection( this UserControlFunction function )
      {
         return function.IsBinauralCompositeTinnitusLevelControlDirection() || function.IsSameSideCompositeTinnitusLevelControlDirection();
      }
      /// <summary>
      /// Returns true if the function is a binaural composite tinnitus control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a binaural tinnitus control direction 'yes'. False means 'no'.</returns>
      public static bool IsBinauralCompositeTinnitusLevelControlDirection( this UserControlFunction function )
      {
         return function == UserControlFunction.TinnitusRightRaiseLeftLower || function == UserControlFunction.TinnitusLeftRaiseRightLower;
      }
      /// <summary>
      /// Returns true if the ufunction is a same side tinnitus control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the functionis a same side composite tinnitus control direction 'yes'. False means 'no'.</returns>
      public static bool IsSameSideCompositeTinnitusLevelControlDirection( this UserControlFunction function )
      {
         return function == UserControlFunction.TinnitusUpDown || function == UserControlFunction.TinnitusDownUp;
      }

      /// <summary>
      /// Returns true if the function is a balance control direction of increase or decrease.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a balance control direction 'yes'. False means 'no'.</returns>
      public static bool IsBalanceControl( this UserControlFunction function )
      {
         // Balance has a sprinkler decrease but no sprinkler increase, so the group holds only
         // four members.
         return (function == UserControlFunction.Balance
            || function == UserControlFunction.BalanceTransmitterRaiseReceiverLower
            || function == UserControlFunction.BalanceReceiverRaiseTransmitterLower
            || function == UserControlFunction.BalanceSprinklerDecrease);
      }

      /// <summary>
      /// Returns true if the function is a binaural composite balance control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a balance control direction 'yes'. False means 'no'.</returns>
      public static bool IsBinauralCompositeBalanceControlDirection( this UserControlFunction function )
      {
         return function == UserControlFunction.BalanceTransmitterRaiseReceiverLower || function == UserControlFunction.BalanceReceiverRaiseTransmitterLower;
      }

      /// <summary>
      /// Returns true if the function is a composite balance control direction.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a balance control direction 'yes'. False means 'no'.</returns>
      public static bool IsCompositeBalanceControlDirection( this UserControlFunction function )
      {
         // Balance has no same-side composite, so only the binaural pair counts as composite here.
         return function.IsBinauralCompositeBalanceControlDirection();
      }

      /// <summary>
      /// Returns true if the function is a Mute Toggle
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a Mute toggle 'yes' or 'no'.</returns>
      public static bool IsMuteToggle( this UserControlFunction function )
      {
         return function == UserControlFunction.Mute;
      }

      /// <summary>
      /// Returns true if the function is a Power Off.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a Power Off 'yes' or 'no'.</returns>
      public static bool IsPowerOff( this UserControlFunction function )
      {
         return function == UserControlFunction.PowerOff;
      }

      /// <summary>
      /// Returns true if the function is an Accessory Stream.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is an Accessory Stream 'yes' or 'no'.</returns>
      public static bool IsAccessoryStream( this UserControlFunction function )
      {
         return function == UserControlFunction.AccessoryStream;
      }

      /// <summary>
      /// Returns true is the function is a sprinkler.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a sprinkler 'yes' or 'no'.</returns>
      public static bool IsSprinkler( this UserControlFunction function )
      {
         // Uses the SprinklerFunctions array, which must stay in step with IsSprinklerIncrease and
         // IsSprinklerDecrease.
         return SprinklerFunctions.Contains( function );
      }

      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a same side composite direction 'yes' or 'no'.</returns>
      public static bool IsSameSideCompositeDirection( this UserControlFunction function )
      {
         return function.IsSameSideCompositeVolumeControlDirection()
                || function.IsSameSideCompositeTinnitusLevelControlDirection();
      }

      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a binaural composite direction 'yes' or 'no'.</returns>
      public static bool IsBinauralCompositeDirection( this UserControlFunction function )
      {
         // Unlike the same-side check, this one also covers balance.
         return function.IsBinauralCompositeVolumeControlDirection()
                || function.IsBinauralCompositeTinnitusLevelControlDirection()
                || function.IsBinauralCompositeBalanceControlDirection();
      }

      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is a composite direction 'yes' or 'no'.</returns>
      public static bool IsCompositeDirection( this UserControlFunction function )
      {
         return function.IsCompositeVolumeControlDirection()
                || function.IsCompositeTinnitusLevelControlDirection()
                || function.IsCompositeBalanceControlDirection();
      }

      /// <summary>
      /// A function outside the volume, tinnitus and balance groups is returned unchanged.
      /// </summary>
      public static UserControlFunction ToSprinklerDecrease( this UserControlFunction function )
      {
         if ( function.IsVolumeControl() ) {
            return UserControlFunction.VolumeSprinklerDecrease;
         }
         if ( function.IsTinnitusLevelControl() ) {
            return UserControlFunction.TinnitusLevelSprinklerDecrease;
         }
         if ( function.IsBalanceControl() ) {
            return UserControlFunction.BalanceSprinklerDecrease;
         }
         return function;
      }

      /// <summary>
      /// Balance has no sprinkler increase, so a balance function is returned unchanged here, just
      /// like any other function outside the groups.
      /// </summary>
      public static UserControlFunction ToSprinklerIncrease( this UserControlFunction function )
      {
         if ( function.IsVolumeControl() ) {
            return UserControlFunction.VolumeSprinklerIncrease;
         }
         if ( function.IsTinnitusLevelControl() ) {
            return UserControlFunction.TinnitusLevelSprinklerIncrease;
         }
         return function;
      }

      public static bool IsSprinklerIncrease( this UserControlFunction function )
      {
         return function == UserControlFunction.VolumeSprinklerIncrease
                || function == UserControlFunction.TinnitusLevelSprinklerIncrease;
      }
      public static bool IsSprinklerDecrease( this UserControlFunction function )
      {
         return function == UserControlFunction.VolumeSprinklerDecrease
                || function == UserControlFunction.TinnitusLevelSprinklerDecrease
                || function == UserControlFunction.BalanceSprinklerDecrease;
      }

      #endregion

      #region Composite Group Methods

      /// <summary>
      /// All actions that can be performed within E2E mode.
      /// </summary>
      /// <param name="function">A UserControlFunction</param>
      /// <returns>Value indicating whether the function is contained in a group 'yes' or 'no'.</returns>
      public static bool IsEligibleForE2E( this UserControlFunction function )
      {
         // Every function except Disabled and PowerOff is eligible, including functions added to
         // the enum later.
         return function != UserControlFunction.Disabled
                && function != UserControlFunction.PowerOff;
      }

      /// <summary>
      /// Returns a value indicating whether a function passed in is part of an overall grouping as designated by this overall function.
      /// </summary>
      /// <param name="thisFunction">A UserControlFunction as the controlling grouping function.</param>
      /// <param name="thatFunction">A UserControlFunction to compare to the controling parent function.</param>
      /// <returns>Value indicating whether this function is contained in the same group as that function 'yes' or 'no'.</returns>
      public static bool IsSameGroupAs( this UserControlFunction thisFunction, UserControlFunction thatFunction )
      {
         // Two functions share a group only when both pass the same check; functions outside every
         // check, including a function with itself, give false.
         return
            thisFunction.IsDisabled() && thatFunction.IsDisabled()
            || thisFunction.IsMemoryChange() && thatFunction.IsMemoryChange()
            || thisFunction.IsVolumeControl() && thatFunction.IsVolumeControl()
            || thisFunction.IsTinnitusLevelControl() && thatFunction.IsTinnitusLevelControl()
            || thisFunction.IsBalanceControl() && thatFunction.IsBalanceControl()
            || thisFunction.IsMuteToggle() && thatFunction.IsMuteToggle()
            || thisFunction.IsPowerOff() && thatFunction.IsPowerOff()
            || thisFunction.IsAccessoryStream() && thatFunction.IsAccessoryStream();
      }

      #endregion
      /// <summary>
      /// The checks in IsSprinkler read this field; it must list every sprinkler member so that
      /// both sprinkler directions are recognized.
      /// </summary>
      private static readonly UserControlFunction[] SprinklerFunctions = { UserControlFunction.VolumeSprinklerDecrease, UserControlFunction.VolumeSprinklerIncrease, UserControlFunction.BalanceSprinklerDecrease, UserControlFunction.TinnitusLevelSprinklerDecrease, UserControlFunction.TinnitusLevelSprinklerIncrease };
   }
}
