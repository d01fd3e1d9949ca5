using System;
using System.Collections.Generic;
using Xunit;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Fake = Tests.EngineeringInstrumentTests;

namespace Tests
{
    // The best fit's rule for which memories it may fit.
    public class BestFitTests
    {
        private static IMemory Memory(int index, bool enabled, bool indicatorPlayback = false)
        {
            return Fake.Fake<IMemory>.Create(new Dictionary<string, Func<object[], object>>
            {
                ["get_MemoryIndex"] = a => index,
                ["get_Enabled"] = a => enabled,
                ["get_NeedsToBeConfiguredForIndicatorPlayback"] = a => indicatorPlayback,
            });
        }

        [Fact]
        public void ValidBestFitMemoryIsAnEnabledUnlinkedVisibleOrANonVisibleMemory()
        {
            var visible = new Memories();
            var hidden = new Memories();
            IMemory normal = Memory(0, true), linked = Memory(1, true), off = Memory(2, false), playback = Memory(3, false, true), tcoil = Memory(4, true);
            visible.AddRange(new[] { normal, linked, off, playback });
            hidden.Add(tcoil);
            // A chain of two: memory 0 and memory 1 linked
            ((List<IMemory>)visible.LinkedMemories).AddRange(new[] { normal, linked });
            var all = new[] { normal, linked, off, playback, tcoil, Memory(5, true) };
            IAudiologyInstrument instrument = Fake.Fake<IAudiologyInstrument>.Create(new Dictionary<string, Func<object[], object>>
            {
                ["GetMemory"] = a => (int)a[0] < all.Length ? all[(int)a[0]] : null,
                ["get_Memories"] = a => visible,
                ["get_NonVisibleMemories"] = a => hidden,
            });

            Assert.False(BestFitService.IsValidBestFitMemory(null, 0));
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 9));
            // Linked memories are fitted only when the caller allows linked memories
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 1));
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 1, true));
            ((List<IMemory>)visible.LinkedMemories).Remove(normal);
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 1));
            // A disabled memory is not fitted, unless it is set up for indicator playback
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 2, true));
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 3));
            // A memory outside the visible ones counts only when the instrument keeps it as non-visible
            Assert.True(BestFitService.IsValidBestFitMemory(instrument, 4));
            Assert.False(BestFitService.IsValidBestFitMemory(instrument, 5));
        }
    }
}
