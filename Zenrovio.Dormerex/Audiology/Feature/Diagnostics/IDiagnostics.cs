namespace Zenrovio.Dormerex.Audiology.Feature.Diagnostics
{
	/// <summary>
	/// Marks a diagnostics object that a feature composition exports for an instrument.
	/// </summary>
	public interface IDiagnostics
	{
	}
}
