/*
 * Outcome codes for the asset copy; the last two names alias earlier values.
 */
namespace AssetCopier
{
	public enum CopyResult
	{
	    Success = 0,
	    OutOfDiskSpace = 1,
	    GenericError = 2,
	    NoStorageSpace = OutOfDiskSpace,
	    UnknownError = GenericError
	}
}
