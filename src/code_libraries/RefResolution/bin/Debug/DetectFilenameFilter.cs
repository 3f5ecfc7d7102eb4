/*
 * Filter contract in which Accept decides whether a name within a directory item qualifies.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public interface DetectFilenameFilter {
		bool Accept(FileSystemItem dir, string name);
	}
}
