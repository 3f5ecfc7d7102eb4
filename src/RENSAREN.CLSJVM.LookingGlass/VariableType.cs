/*
 * The kinds of variable a VariableModel can hold; ParameterVariable only.
 */
namespace RENSAREN.CLSJVM.LookingGlass
{
    public enum VariableType
    {
        ParameterVariable
    }
}
