/*
 * Declares the autostreaming contract: an automatic memory changer that also toggles
 * autostreaming, reads its per-side state and manages autostream memories. FeatureSupport and
 * AutostreamingState put Unknown first, so an unset value reads as Unknown.
 */
using System;
using evlaLio.Data;
using evlaLio.Common;

namespace evlaLio.Logic
{
	public interface IAutostream:IChangeMemoriesAutomatically
	{
		event EventHandler<EventArgs> AutostreamToggled;
		IGeoMemory DefaultAutostreamingMemory { get; }
		void SwitchAutostreamMemories (FeatureState state, FittingSide side);
		void DeleteMemoriesIfNeeded (int memoryIndex);
		bool IsAutostreaming ();
		void GetAutostreamingStateAndUpdateModel (HearingAid aid, FittingSide fittingSide);
		void TurnAutostreamingOffIfInconsistentPerSide ();
		void ToggleAutostreaming (bool enable, bool refreshActiveMemory);	
		void SaveApplicableAutostreamMemoriesAsCurrentActiveMemory (); 
	}

	public enum FeatureSupport
	{
		Unknown,
		NotSupported,
		Supported
	}

	public enum AutostreamingState
	{
		Unknown,
		Off,
		On
	}
}
