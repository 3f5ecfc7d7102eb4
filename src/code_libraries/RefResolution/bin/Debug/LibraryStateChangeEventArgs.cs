/*
 * Kinds of library state change, numbered from 1, so zero matches no member.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public enum LibraryStateChangeEventType {
		SessionReset = 1,
		SessionResetPlus = 2,
		LibraryInitialized = 3,
		LibraryReinitialized = 4
	}
}
