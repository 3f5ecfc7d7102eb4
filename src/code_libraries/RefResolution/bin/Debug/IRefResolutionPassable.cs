/*
 * Read-only access to an item's name, type, descriptor and integer dimension.
 */
using System;

namespace RENSAREN.CLSJVM.RefResolution
{
	public interface IRefResolutionPassable
	{
		string Type { get; }
		int Dimension { get; }
		string Descriptor { get; }
		string Name { get; }

	}
}
