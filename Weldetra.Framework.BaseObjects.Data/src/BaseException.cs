using System;
using System.Runtime.Serialization;

namespace Weldetra.Framework.BaseObjects
{
	/// <summary>Exception thrown by the framework's objects.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseException : Exception
	{
		/// <summary>Constructor.</summary>
		public BaseException(String p_message) : base(p_message)
		{
		}

		/// <summary>Serialization constructor.</summary>
		protected BaseException(SerializationInfo p_info, StreamingContext p_context) : base(p_info, p_context)
		{
		}
	}
}
