namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
	/// <summary>
	/// Represents types of parameter sets
	/// </summary>
	public enum ParameterSetType
	{
		/// <summary>
		/// The Basic parameter set type (formerly known as Comfort Parameter Set)
		/// </summary>
		Basic = 1,
		/// <summary>
		/// The Feature parameter set type
		/// </summary>
		Feature = 2
	}
}
