/*
 * Creates objects, reads and writes properties by name, and gets type default values, all through
 * a per-type TypeInfoItem that is built once and then reused. The cache is thread-static, so each
 * thread builds and keeps its own entries without locking.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DevExpress.XtraScheduler.Internal;

namespace DevExpress.XtraScheduler.Utils {
	#region ReflectionUtils
	public static class ReflectionUtils {
		#region Static Fields
		/// <summary>
		/// ThreadStatic gives every thread its own field, which starts as null. That is why the
		/// getter below creates the dictionary lazily instead of relying on the initializer.
		/// </summary>
		[ThreadStatic]
		static Dictionary<Type, TypeInfoItem> typeCache = null;
		#endregion
		#region Properties
		private static Dictionary<Type, TypeInfoItem> TypeCache {
			get {
				if (typeCache == null)
					typeCache = new Dictionary<Type, TypeInfoItem>();
				return typeCache;
			}
		}
		#endregion
		public static object CreateInstance(Type type) {
			TypeInfoItem typeInfo = GetTypeInfo(type);
			return typeInfo.CreateInstance();
		}
		public static object CreateInstance(Type type, object arg) {
			TypeInfoItem typeInfo = GetTypeInfo(type);
			return typeInfo.CreateInstance(arg);
		}
		public static object CreateInstance(Type type, object arg1, object arg2) {
			TypeInfoItem typeInfo = GetTypeInfo(type);
			return typeInfo.CreateInstance(arg1, arg2);
		}
		public static object GetPropertyValue(object instance, string propertyName) {
			// The cache entry is chosen by the instance's runtime type, so a null instance throws
			// before any lookup.
			TypeInfoItem typeInfo = GetTypeInfo(instance.GetType());
			return typeInfo.GetPropertyValue(instance, propertyName);
		}
		public static void SetPropertyValue(object instance, string propertyName, object value) {
			TypeInfoItem typeInfo = GetTypeInfo(instance.GetType());
			typeInfo.SetPropertyValue(instance, propertyName, value);
		}
		public static object GetDefaultValue(Type type) {
			TypeInfoItem typeInfo = GetTypeInfo(type);
			return typeInfo.GetDefaultValue();
		}
		private static TypeInfoItem GetTypeInfo(Type type) {
			// The factory runs only when the type is missing from this thread's cache. Later calls
			// reuse the same TypeInfoItem.
			TypeInfoItem typeInfo = TypeCache.GetOrAdd(type, () => new TypeInfoItem(type));
			return typeInfo;
		}
	}
	#endregion
}
