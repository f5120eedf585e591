using System;

namespace Weldetra.Framework.BaseObjects.Security
{
	/// <summary>Base of the objects that hold what a user may do.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseSecurityOptions : BaseClass
	{
	}
}
