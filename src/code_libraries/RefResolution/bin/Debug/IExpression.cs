/*
 * Describes an expression by its literal flag, text value, checked state, data-source flag and
 * resulting type.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public interface IExpression
	{
		bool Literal { get; set; }
		string BasicValue { get; set; }
		int CheckedState { get; set; }
		bool Checked { get; set; }
		bool DataSource { get; set; }
		TypeData ExpressionType { get; set; }

	}
}
