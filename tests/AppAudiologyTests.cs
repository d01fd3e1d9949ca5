using System.Collections.Generic;
using evlaLio.Audiology;
using evlaLio.Common;
using Xunit;

namespace Tests
{
	// The app's fitting: how one noise management control on the screen reads and writes the two
	// aids behind it.
	public class AppAudiologyTests
	{
		class NoiseProvider : INoiseManagementFeatureProvider
		{
			public int Position;
			public int MaxPosition;
			public readonly List<string> Sets = new List<string>();

			public void SetNoiseManagementAdjustment(NoiseManagementType type, int memoryIndex, int position) => Sets.Add($"{(int)type} {memoryIndex} {position}");
			public int GetNoiseManagementAdjustment(NoiseManagementType type, int memoryIndex) => Position;
			public int GetNoiseManagementAdjustmentMaxPosition(NoiseManagementType type, int memoryIndex) => MaxPosition;
		}

		class Fitting : SimulatedFitting
		{
			public void Provide(FittingSide side, INoiseManagementFeatureProvider provider) => _noiseManagementFeatureProvider[side] = provider;
		}

		[Fact]
		public void BinauralNoiseManagementShowsTheGreaterSideTakesTheRightMaximumAndWritesBothSides()
		{
			var fitting = new Fitting();
			var type = NoiseManagementType.WindNoise;
			Assert.Equal(0, fitting.GetNoiseManagementAdjustment(FittingSide.Both, type, 4));
			Assert.Equal(0, fitting.GetNoiseManagementAdjustmentMaxPosition(FittingSide.Both, type, 4));

			// One side present: its values stand for both.
			var left = new NoiseProvider { Position = 3, MaxPosition = 6 };
			fitting.Provide(FittingSide.Left, left);
			Assert.Equal(3, fitting.GetNoiseManagementAdjustment(FittingSide.Both, type, 4));
			Assert.Equal(6, fitting.GetNoiseManagementAdjustmentMaxPosition(FittingSide.Both, type, 4));

			// Both present: the greater position is shown, the right side's maximum is used.
			var right = new NoiseProvider { Position = 2, MaxPosition = 4 };
			fitting.Provide(FittingSide.Right, right);
			Assert.Equal(3, fitting.GetNoiseManagementAdjustment(FittingSide.Both, type, 4));
			right.Position = 5;
			Assert.Equal(5, fitting.GetNoiseManagementAdjustment(FittingSide.Both, type, 4));
			Assert.Equal(4, fitting.GetNoiseManagementAdjustmentMaxPosition(FittingSide.Both, type, 4));
			Assert.Equal(3, fitting.GetNoiseManagementAdjustment(FittingSide.Left, type, 4));

			// A binaural write reaches both sides, a single-sided one only that side.
			fitting.SetNoiseManagementAdjustment(FittingSide.Both, type, 4, 1);
			fitting.SetNoiseManagementAdjustment(FittingSide.Right, type, 4, 2);
			Assert.Equal(new[] { "1 4 1" }, left.Sets);
			Assert.Equal(new[] { "1 4 1", "1 4 2" }, right.Sets);
		}
	}
}
