/*
 * Turns reflection over one type into compiled expression-tree delegates for construction and
 * property access. Each delegate is cached in a dictionary keyed by a string, so later calls with
 * the same key skip both the lookup and the compile. Constructor keys come from the runtime types
 * of the arguments; getter and setter keys are property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DevExpress.XtraScheduler.Utils;

namespace DevExpress.XtraScheduler.Internal {
	/// <summary>
	/// What ReflectionUtils knows of one type: compiled constructors by their argument types, and
	/// compiled property getters and setters by name, each built on first use. One instance
	/// serves one thread.
	/// </summary>
	class TypeInfoItem {
		readonly Type type;
		readonly Dictionary<string, Func<object[], object>> constructors = new Dictionary<string, Func<object[], object>>();
		readonly Dictionary<string, Func<object, object>> getters = new Dictionary<string, Func<object, object>>();
		readonly Dictionary<string, Action<object, object>> setters = new Dictionary<string, Action<object, object>>();
		public TypeInfoItem(Type type) {
			this.type = type;
		}
		public object CreateInstance(params object[] args) {
			// The key joins the arguments' full runtime type names, with "null" for a null
			// argument: (5, null) gives "System.Int32,null" and no arguments give "". Equal values
			// of other types therefore compile separate delegates.
			Type[] argTypes = args.Select(arg => arg == null ? null : arg.GetType()).ToArray();
			return constructors.GetOrAdd(string.Join(",", argTypes.Select(argType => argType == null ? "null" : argType.FullName)), () => CompileConstructor(argTypes))(args);
		}
		public object GetPropertyValue(object instance, string propertyName) {
			return getters.GetOrAdd(propertyName, () => {
				ParameterExpression target = Expression.Parameter(typeof(object));
				Expression value = Expression.Property(Expression.Convert(target, type), GetProperty(propertyName));
				return Expression.Lambda<Func<object, object>>(Expression.Convert(value, typeof(object)), target).Compile();
			})(instance);
		}
		public void SetPropertyValue(object instance, string propertyName, object value) {
			setters.GetOrAdd(propertyName, () => {
				PropertyInfo property = GetProperty(propertyName);
				ParameterExpression target = Expression.Parameter(typeof(object));
				ParameterExpression newValue = Expression.Parameter(typeof(object));
				// A value type is reached through Unbox rather than Convert, so the assignment
				// acts on the boxed instance passed in instead of on a copy.
				Expression assign = Expression.Assign(Expression.Property(type.IsValueType ? Expression.Unbox(target, type) : Expression.Convert(target, type), property), Expression.Convert(newValue, property.PropertyType));
				return Expression.Lambda<Action<object, object>>(assign, target, newValue).Compile();
			})(instance, value);
		}
		/// <summary>
		/// What a field of the type holds before it is set: null, or a value type's zero.
		/// </summary>
		public object GetDefaultValue() {
			// With no arguments the key is "" and CompileConstructor takes its value-type branch,
			// giving a boxed zero.
			return type.IsValueType ? CreateInstance() : null;
		}
		PropertyInfo GetProperty(string propertyName) {
			PropertyInfo property = type.GetProperty(propertyName);
			if (property == null)
				throw new ArgumentException(string.Format("{0} has no property {1}.", type.FullName, propertyName), "propertyName");
			return property;
		}
		/// <summary>
		/// A call of the first public constructor whose parameters take arguments of these types
		/// (null for a null argument).
		/// </summary>
		Func<object[], object> CompileConstructor(Type[] argTypes) {
			ParameterExpression args = Expression.Parameter(typeof(object[]));
			Expression create;
			// Expression.New(type) builds a struct's default value without looking for a
			// parameterless constructor.
			if (argTypes.Length == 0 && type.IsValueType)
				create = Expression.New(type);
			else {
				// A null argument fits only a parameter whose type is not a value type, so a
				// Nullable<T> parameter never matches it. With several fits, the first in
				// GetConstructors order wins: ("a", null) matches (string, object) but not
				// (string, int).
				ConstructorInfo constructor = type.GetConstructors().FirstOrDefault(info => info.GetParameters().Length == argTypes.Length &&
					info.GetParameters().Zip(argTypes, (parameter, argType) => argType == null ? !parameter.ParameterType.IsValueType : parameter.ParameterType.IsAssignableFrom(argType)).All(fits => fits));
				if (constructor == null)
					throw new MissingMethodException(string.Format("{0} has no public constructor for {1} arguments of these types.", type.FullName, argTypes.Length));
				create = Expression.New(constructor, constructor.GetParameters().Select((parameter, i) =>
					Expression.Convert(Expression.ArrayIndex(args, Expression.Constant(i)), parameter.ParameterType)));
			}
			return Expression.Lambda<Func<object[], object>>(Expression.Convert(create, typeof(object)), args).Compile();
		}
	}
}
