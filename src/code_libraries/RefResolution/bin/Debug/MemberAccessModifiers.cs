/*
 * Bit flags for member and class modifiers, where values combine with bitwise OR.
 */
using System;

namespace RENSAREN.CLSJVM.RefResolution
{
	[Flags]
	public enum MemberAccessModifiers
	{
		None = 0,
		Public = 1,
		Private = 2,
		Protected = 4,
		Static = 8,
		Final = 16,		
		Synchronized = 32,
		/// <summary>
		/// Super reuses bit 32, so HasFlag cannot tell it apart from Synchronized.
		/// </summary>
		Super = 32,
		Volatile = 64,
		Bridge = 64,
		Transient = 128,
		VarArgs = 128,
		Native = 256,
		Interface = 512,
		Abstract = 1024,
		Strict = 2048,
		Synthetic = 4096,
		Annotation = 8192,
		Enum = 16384,
		Module = 32768
	}
}
