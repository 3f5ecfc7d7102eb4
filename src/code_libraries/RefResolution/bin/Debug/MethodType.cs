/*
 * Distinguishes regular methods, constructors and static initializers, with Regular as the zero
 * default.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public enum MethodType {
		Regular,
		Constructor,
		StaticInitializer
	}
}
