/*
 * A method argument wraps one expression, exposed through the settable Prime property.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public interface IMethodArgument
	{
		IExpression Prime { get; set; }

	}
}
