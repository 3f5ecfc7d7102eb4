/*
 * Event-handler signature that receives the sender and the library message arguments.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public delegate void CodeLibraryMessageHandler(object sender, CodeAssetsLibraryMessageEventArgs message);
}
