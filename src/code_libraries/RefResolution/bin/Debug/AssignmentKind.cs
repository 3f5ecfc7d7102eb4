/*
 * Enumerates the kinds of assignment and cast conversion, such as widening, boxing, unboxing and
 * reference casts; None is the zero default.
 */
namespace RENSAREN.CLSJVM.RefResolution
{
	public enum AssignmentKind
	{
		None,
		Identity,
		WideningPrimitive,
		NarrowingConstant,
		ToSuperClass,
		ToInterface,
		WideningArrayReference,
		Boxing,
		BoxingThenWideningReference,
		Unboxing,
		UnboxingThenWideningPrimitive,
		NullToReference,
		NarrowingPrimitiveCast,
		ToSubClassByCast,
		ToInterfaceByCast,
		ArrayByCast,
		Unchecked,
		UnboxingThenNarrowingPrimitiveCast,
		NarrowingPrimitiveThenBoxingCast
	}
}
