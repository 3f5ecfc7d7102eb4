/*
 * Outcome of a lookup: Success is zero, otherwise multiple matches or none found.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public enum QueryResult
	{
		Success,
		MultipleMatches,
		NotFound
	}
}
