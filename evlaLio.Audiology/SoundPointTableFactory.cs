/*
 * Caches sound point matrices in a database keyed by the MD5 hash of a memory footprint. A lookup
 * returns null on a miss, and storing refuses a footprint that already has a table. Extension
 * methods also require the programming service to use an AndroidBLEProgrammer.
 */
using System;
using evlaLio.Data;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.CommunicationsBase.Hia;
using Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer;

namespace evlaLio.Audiology
{	
	public static class SoundPointTableFactory
	{
		public static void CreateSoundPointTable(string memoryFootprint, IRetrievedMatrices matrices)
		{
			// A second table for the same hash is refused with InvalidOperationException.
			// SoundPointFacade stores a table only after a lookup for the same footprint has
			// returned null.
			if(SoundPointTableFactory.GetSoundPointTable(memoryFootprint) != null) throw new InvalidOperationException("Attempting to add identical SP table to database");
            string md5 = Common.MD5Generator.GetMD5Hash(memoryFootprint);
			// The T, W and b matrices are each converted with ToMD and saved under the footprint's
			// hash.
			SoundPointTableAccessPoint.SaveSoundPointTable(new SoundPointTable
			{
				MD5 = md5,
				TMatrixData = matrices.T.ToMD(),
				WMatrixData = matrices.W.ToMD(),
				bMatrixData = matrices.b.ToMD()
			});
		}
		
		public static IRetrievedMatrices GetSoundPointTable(string memoryFootprint)
		{
			var md5 = Common.MD5Generator.GetMD5Hash(memoryFootprint);
			var table = SoundPointTableAccessPoint.GetSoundPointTable(md5);
			if(table == null) return null;
			return SoundPointTableWrapper.FromSPT(table);			
		}
	}

    public static class HIAProgrammingServiceExtensions
    {
        public static void ConnectRetrievedAidsToCBProgrammer(this HIAProgrammingService hiaProgrammingService,
            Zenrovio.Programming.Communication.IBluetoothConnection leftAid, Zenrovio.Programming.Communication.IBluetoothConnection rightAid, 
            System.Threading.CancellationToken cancellationToken)
        {
            // The as cast gives null for any other programmer type, which is turned into a
            // HearingAidCommunicationException.
            Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer.AndroidBLEProgrammer programmer = hiaProgrammingService.Programmer as Zenrovio.Dormerex.HardwareProgrammer.AndroidBLEProgrammer.AndroidBLEProgrammer;
            if (null == programmer)
            {
                throw new HearingAidCommunicationException("ConnectRetrievedAidsToCBProgrammer: AndroidBLEProgrammer is null!");
            }

            programmer.ConnectAidsToProgrammer(leftAid, rightAid, cancellationToken);
        }

        public static bool AudioStreamingIsActive(this HIAProgrammingService hiaProgrammingService, Side side)
        {
            // Throws for any programmer that is not an AndroidBLEProgrammer and otherwise returns
            // true.
            if (!(hiaProgrammingService.Programmer is AndroidBLEProgrammer))
            {
                throw new HearingAidCommunicationException("AudioStreamingIsActive: AndroidBLEProgrammer is null!");
            }

            return true;
        }
    }
}
