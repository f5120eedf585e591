using System;

namespace Weldetra.Framework.BaseObjects
{
	/// <summary>An error recorded by a business or data-access object.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseErrorMessage
	{
		private String m_message;

		/// <summary>Constructor.</summary>
		public BaseErrorMessage(String p_message)
		{
			m_message = p_message;
		}

		/// <summary>Message.</summary>
		public String Message
		{
			get { return m_message; }
		}

		/// <summary>The message.</summary>
		public override String ToString()
		{
			return m_message;
		}
	}
}
