/*
 * Exposes a settable array of method arguments that is read or replaced whole.
 */
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.RefResolution
{
	public interface IArgumentList {
		IMethodArgument[] ArgumentArray {
			get;
			set;
		}
	}
}
