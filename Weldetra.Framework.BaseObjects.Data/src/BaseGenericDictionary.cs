using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Weldetra.Framework.BaseObjects
{
	/// <summary>Dictionary with a Set method that adds or replaces a value.</summary>
	[Serializable()]
	public class BaseGenericDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		/// <summary>Constructor.</summary>
		public BaseGenericDictionary()
		{
		}

		/// <summary>Serialization constructor.</summary>
		protected BaseGenericDictionary(SerializationInfo p_info, StreamingContext p_context) : base(p_info, p_context)
		{
		}

		/// <summary>Adds the value under the key, or replaces the value the key has.</summary>
		public void Set(TKey p_key, TValue p_value)
		{
			this[p_key] = p_value;
		}
	}
}
