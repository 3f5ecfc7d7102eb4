/*
 * Message severity levels numbered 0 to 3, from Verbose up to Error.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public enum CodeAssetLibraryMessageType {
		Verbose,
		Info,
		Warning,
		Error
	}
}
