using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Weldetra.Framework.BaseObjects
{
	/// <summary>Base of every business object: change tracking, notifications, errors and
	/// access to properties by name.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseClass : ICloneable, INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>How much of an object was read from its store.</summary>
		public enum LoadedStates
		{
			/// <summary>Every field is there.</summary>
			Loaded,
			/// <summary>Only the fields of a lookup are there; the rest must be loaded by id.</summary>
			PartiallyLoaded
		}

		private Boolean m_modified = false;
		private LoadedStates m_loadedState = LoadedStates.Loaded;
		private List<BaseErrorMessage> m_errors = new List<BaseErrorMessage>();

		/// <summary>Raised before a property changes.</summary>
		[field: NonSerialized]
		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>Raised after a property changed.</summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>True once a property was changed since the object was cleared or loaded.</summary>
		public Boolean Modified
		{
			get { return m_modified; }
			set { m_modified = value; }
		}

		/// <summary>Loaded State.</summary>
		public LoadedStates LoadedState
		{
			get { return m_loadedState; }
			set { m_loadedState = value; }
		}

		/// <summary>Errors found by IsValid or by the last operation.</summary>
		public List<BaseErrorMessage> Errors
		{
			get { return m_errors; }
		}

		/// <summary>Raises PropertyChanging.</summary>
		protected void NotifyPropertyChanging(String p_propertyName)
		{
			PropertyChangingEventHandler handler = PropertyChanging;
			if (handler != null)
				handler(this, new PropertyChangingEventArgs(p_propertyName));
		}

		/// <summary>Raises PropertyChanged.</summary>
		protected void NotifyPropertyChanged(String p_propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(p_propertyName));
		}

		/// <summary>Clears the errors and the modified flag; subclasses reset their fields.</summary>
		public virtual void Clear()
		{
			m_errors.Clear();
			m_modified = false;
			m_loadedState = LoadedStates.Loaded;
		}

		/// <summary>Copies the state of another object; subclasses copy their fields.</summary>
		public virtual void Assign(BaseClass p_item)
		{
			if (p_item == null)
				throw new BaseException("No object passed to the assign method.");

			m_loadedState = p_item.LoadedState;
		}

		/// <summary>A new object of the same type with this object's values.</summary>
		public virtual Object Clone()
		{
			BaseClass item = (BaseClass)Activator.CreateInstance(GetType());
			item.Assign(this);
			return item;
		}

		/// <summary>True when the object has no errors.</summary>
		public virtual Boolean IsValid()
		{
			return m_errors.Count == 0;
		}

		/// <summary>True while the object has not been stored.</summary>
		public virtual Boolean IsNew()
		{
			return true;
		}

		/// <summary>Value of the named public property.</summary>
		public Object GetPropertyValue(String p_propertyName)
		{
			return FindProperty(GetType(), p_propertyName).GetValue(this, null);
		}

		/// <summary>Sets the named public property, through its setter.</summary>
		public void SetProperty(String p_propertyName, Object p_value)
		{
			FindProperty(GetType(), p_propertyName).SetValue(this, p_value, null);
		}

		/// <summary>The named public property of a type; throws when the type has none.</summary>
		internal static PropertyInfo FindProperty(Type p_type, String p_propertyName)
		{
			PropertyInfo property = p_type.GetProperty(p_propertyName);
			if (property == null)
				throw new BaseException(String.Format("{0} has no property {1}.", p_type.Name, p_propertyName));
			return property;
		}
	}
}
