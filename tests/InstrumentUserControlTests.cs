using Zenrovio.Dormerex.Audiology.Instrument;
using Xunit;

namespace Tests
{
    // The rules by which an instrument reads what a button, rocker or touch control on the aid does:
    // which functions change the volume or the memory (program), which belong together, and which
    // gestures are taken for the same press.
    public class InstrumentUserControlTests
    {
        [Fact]
        public void FunctionsFallIntoVolumeMemoryTinnitusAndBalanceGroups()
        {
            // Every volume direction, sprinkler and composite alike, is a volume control, and none
            // of them changes the memory.
            foreach (var f in new[] { UserControlFunction.Volume, UserControlFunction.VolumeSprinklerIncrease, UserControlFunction.VolumeSprinklerDecrease,
                                      UserControlFunction.VolumeRightRaiseLeftLower, UserControlFunction.VolumeUpDown })
            {
                Assert.True(f.IsVolumeControl());
                Assert.False(f.IsMemoryChange());
                Assert.True(f.IsSameGroupAs(UserControlFunction.Volume));
            }
            Assert.True(UserControlFunction.MemoryIncrease.IsMemoryChange());
            Assert.False(UserControlFunction.MemoryIncrease.IsVolumeControl());
            Assert.False(UserControlFunction.MemoryIncrease.IsSameGroupAs(UserControlFunction.Volume));
            Assert.False(UserControlFunction.TinnitusLevel.IsSameGroupAs(UserControlFunction.Volume));

            // Rocker directions: left/right pairs are binaural composites, up/down pairs same-side.
            Assert.True(UserControlFunction.VolumeLeftRaiseRightLower.IsBinauralCompositeDirection());
            Assert.False(UserControlFunction.VolumeDownUp.IsBinauralCompositeDirection());
            Assert.True(UserControlFunction.VolumeDownUp.IsSameSideCompositeDirection());
            Assert.True(UserControlFunction.BalanceTransmitterRaiseReceiverLower.IsCompositeDirection());
            Assert.False(UserControlFunction.Volume.IsCompositeDirection());

            // Only Disabled and PowerOff stay out of ear-to-ear control.
            Assert.False(UserControlFunction.Disabled.IsEligibleForE2E());
            Assert.False(UserControlFunction.PowerOff.IsEligibleForE2E());
            Assert.True(UserControlFunction.MemoryIncrease.IsEligibleForE2E());
            Assert.True(UserControlFunction.Mute.IsEligibleForE2E());
        }

        [Fact]
        public void SprinklerDirectionsFollowTheFunctionGroup()
        {
            Assert.Equal(UserControlFunction.VolumeSprinklerDecrease, UserControlFunction.VolumeUpDown.ToSprinklerDecrease());
            Assert.Equal(UserControlFunction.VolumeSprinklerIncrease, UserControlFunction.Volume.ToSprinklerIncrease());
            Assert.Equal(UserControlFunction.TinnitusLevelSprinklerIncrease, UserControlFunction.TinnitusDownUp.ToSprinklerIncrease());
            Assert.Equal(UserControlFunction.BalanceSprinklerDecrease, UserControlFunction.Balance.ToSprinklerDecrease());
            // Balance has no sprinkler increase, and a memory change has no sprinkler at all.
            Assert.Equal(UserControlFunction.Balance, UserControlFunction.Balance.ToSprinklerIncrease());
            Assert.Equal(UserControlFunction.MemoryIncrease, UserControlFunction.MemoryIncrease.ToSprinklerDecrease());

            Assert.True(UserControlFunction.BalanceSprinklerDecrease.IsSprinkler());
            Assert.True(UserControlFunction.BalanceSprinklerDecrease.IsSprinklerDecrease());
            Assert.False(UserControlFunction.BalanceSprinklerDecrease.IsSprinklerIncrease());
            Assert.False(UserControlFunction.Volume.IsSprinkler());
        }

        [Fact]
        public void GesturesAreSimilarByPressLengthAndRotatesOnlyToThemselves()
        {
            Assert.True(UserControlGesture.RockerShortPress.IsGestureSimilar(UserControlGesture.PushButtonShortPress));
            Assert.True(UserControlGesture.CapacativeExtendedPress.IsGestureSimilar(UserControlGesture.RockerExtendedPress));
            Assert.False(UserControlGesture.PushButtonShortPress.IsGestureSimilar(UserControlGesture.PushButtonLongPress));
            // A rocker has no long press.
            Assert.False(UserControlGesture.RockerExtendedPress.IsLongPress());
            Assert.True(UserControlGesture.DigitalRotate.IsGestureSimilar(UserControlGesture.DigitalRotate));
            Assert.False(UserControlGesture.DigitalRotate.IsGestureSimilar(UserControlGesture.AnalogRotate));
        }
    }
}
