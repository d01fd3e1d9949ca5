/*
 * Extends the aid interface with fitting operations: soundpoint, custom memory creation, naming
 * and deletion, per-side tinnitus speed and gain, ANCS notifications, indicator tones and
 * noise-management levels. Most writes return Task<bool>.
 */
using System.Threading;
using System.Threading.Tasks;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Logic
{
	public interface IFittingDispenser : IBringTheGeoAidsToTheParty
	{
		ISoundpoint GetSoundpoint ();

		bool CanSoundpoint ();

		void CancelBackgroundInitialization ();

		Task<bool> WriteCustomMemoryNameToAllPeripherals (string name);

		Task<bool> DeleteCustomMemory (IGeoMemory memory, CancellationToken cancellationToken);

		void CreateNewCustomMemoryFromAnotherMemory (int memoryIndex, string memoryName);

		double GetPowerOnGainPercentage (FittingSide side);

		string GetHearingAidStyle (FittingSide side);

		int GetTinnitusSelectedSpeed (FittingSide side, int memoryIndex);

		Task<bool> SetTinnitusSelectedSpeed (FittingSide side, int memoryIndex, int speed);

		bool IsMusicMemoryAndSoundSpaceNotAllowed ();

		bool IsSoundspaceFeatureAvailable ();

		Task<bool> EnableANCSNotifications (bool enable);

		bool IsANCSNotificationsEnabled ();

		/// <summary>
		/// PhoneMemoryStrategy passes IndicatorTone.Phone here, with playRepeat false for the first
		/// ring and true from the repeat timer.
		/// </summary>
		void PlayTone (IndicatorTone tone, bool playRepeat);

		int GetNoiseManagementLevel (NoiseManagementType type, int memoryIndex);

		int GetNoiseManagementMaxLevel (NoiseManagementType type, int memoryIndex);

		Task<bool> SetNoiseManagementLevel (NoiseManagementType type, int memoryIndex, int level);
	}
}
