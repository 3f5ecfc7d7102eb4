/*
 * Event-handler signature for notifications that carry library state change event arguments.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
    public delegate void LibraryStateChangeHandler(
        object sender,
        LibraryStateChangeEventArgs e);
}
