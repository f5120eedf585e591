using System;

namespace Weldetra.Framework.Enums
{
	/// <summary>Sort Order.</summary>
	[CLSCompliant(true)]
	public enum SortOrder
	{
		/// <summary>Smallest first.</summary>
		Ascending,
		/// <summary>Largest first.</summary>
		Descending
	}
}
