using System;

namespace Weldetra.Framework.BaseObjects
{
	/// <summary>Result of a data-access or business call: a code, a message and the data it returned.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseResult
	{
		/// <summary>Kinds of result.</summary>
		public enum ResultTypes
		{
			/// <summary>The call worked; Data holds what it returned.</summary>
			Success,
			/// <summary>The call failed (a negative code); Message tells why.</summary>
			ResultsAreInvalid
		}

		private ResultTypes m_resultType;
		private String m_message;
		private Object m_data;

		/// <summary>Constructor.</summary>
		/// <param name="p_code">Result code: negative for a failure, zero or more for success.</param>
		/// <param name="p_message">Message.</param>
		/// <param name="p_data">Data returned.</param>
		public BaseResult(Int32 p_code, String p_message, Object p_data)
		{
			m_resultType = p_code < 0 ? ResultTypes.ResultsAreInvalid : ResultTypes.Success;
			m_message = p_message;
			m_data = p_data;
		}

		/// <summary>Result Type.</summary>
		public ResultTypes ResultType
		{
			get { return m_resultType; }
		}

		/// <summary>Message.</summary>
		public String Message
		{
			get { return m_message; }
		}

		/// <summary>Data.</summary>
		public Object Data
		{
			get { return m_data; }
		}
	}
}
