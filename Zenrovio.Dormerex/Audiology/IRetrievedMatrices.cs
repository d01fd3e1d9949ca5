namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// The three matrices an interpolator was built from (T, W and b), as stored and read back so
	/// the interpolator can be set up again without recalculating them.
	/// </summary>
	public interface IRetrievedMatrices
	{
		MatrixConstructionData T { get; }
		MatrixConstructionData W { get; }
		MatrixConstructionData b { get; }
	}
}
