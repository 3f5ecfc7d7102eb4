using System.Linq;
using RENSAREN.CLSJVM.RefResolution;

namespace RENSAREN.CLSJVM.Tests
{
    /// <summary>
    /// The caller's part of a call: its arguments, one expression of a given type each.
    /// </summary>
    public class Arguments : IArgumentList
    {
        public Arguments(params string[] types)
        {
            ArgumentArray = types.Select(type => (IMethodArgument)new Argument(TypeData.Parse(type))).ToArray();
        }

        public IMethodArgument[] ArgumentArray { get; set; }

        /// <summary>
        /// An argument that is its own expression.
        /// </summary>
        private class Argument : IMethodArgument, IExpression
        {
            public Argument(TypeData type)
            {
                Prime = this;
                ExpressionType = type;
            }

            public IExpression Prime { get; set; }

            public bool Literal { get; set; }

            public string BasicValue { get; set; }

            public int CheckedState { get; set; }

            public bool Checked { get; set; }

            public bool DataSource { get; set; }

            public TypeData ExpressionType { get; set; }
        }
    }
}
