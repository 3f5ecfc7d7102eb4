/*
 * Phase of a state change, before or after it, with None as the zero default.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public enum StateChangePhase {
		None,
		Before,
		After
	}
}
