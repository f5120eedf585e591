using System;
using System.Collections.Generic;

namespace DevExpress.XtraScheduler.Utils {
	public static class DateTimeHelper {
		public static DateTime Max(DateTime first, DateTime second) {
			return first > second ? first : second;
		}
		public static DateTime Min(DateTime first, DateTime second) {
			return first < second ? first : second;
		}
	}
	public static class DictionaryExtensions {
		/// <summary>
		/// The value of the key, or the type's default when the key is missing.
		/// </summary>
		public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) {
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : default(TValue);
		}
		/// <summary>
		/// The value of the key; a missing one is created and added first.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TValue> createValue) {
			TValue value;
			if (!dictionary.TryGetValue(key, out value))
				dictionary.Add(key, value = createValue());
			return value;
		}
	}
}
