using System;
using System.Collections.Generic;
using System.Text;

namespace Weldetra.Framework.BaseObjects.DataAccess
{
	/// <summary>Base of the data-access classes: options, errors and search values.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseDataAccessClass
	{
		private BaseDataAccessOptions m_options;
		private List<BaseErrorMessage> m_errors = new List<BaseErrorMessage>();
		private BaseGenericDictionary<String, String> m_searchParameters = new BaseGenericDictionary<String, String>();
		private Boolean m_useSharedConnection = false;

		/// <summary>Constructor.</summary>
		public BaseDataAccessClass(BaseDataAccessOptions p_options)
		{
			m_options = p_options;
		}

		/// <summary>Constructor with default options.</summary>
		public BaseDataAccessClass() : this(new BaseDataAccessOptions())
		{
		}

		/// <summary>Options.</summary>
		public BaseDataAccessOptions Options
		{
			get { return m_options; }
		}

		/// <summary>Errors of the last calls.</summary>
		public List<BaseErrorMessage> Errors
		{
			get { return m_errors; }
		}

		/// <summary>Search values by parameter name (without '@').</summary>
		public BaseGenericDictionary<String, String> SearchParameters
		{
			get { return m_searchParameters; }
		}

		/// <summary>True while the connection is opened and closed by someone else (a caller's or a
		/// begun transaction).</summary>
		public Boolean UseSharedConnection
		{
			get { return m_useSharedConnection; }
			set { m_useSharedConnection = value; }
		}

		/// <summary>The property name for a field name: characters that a name cannot hold are dropped.</summary>
		protected String FixFieldName(String p_fieldName)
		{
			StringBuilder name = new StringBuilder();
			foreach (Char c in p_fieldName)
			{
				if (Char.IsLetterOrDigit(c) || c == '_')
					name.Append(c);
			}
			return name.ToString();
		}

		/// <summary>Value of the named public property of an object.</summary>
		protected Object GetPropertyValue(Object p_object, String p_propertyName)
		{
			return BaseClass.FindProperty(p_object.GetType(), p_propertyName).GetValue(p_object, null);
		}
	}
}
