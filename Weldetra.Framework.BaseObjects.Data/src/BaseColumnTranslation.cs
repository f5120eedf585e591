using System;
using System.Collections.Generic;

namespace Weldetra.Framework.BaseObjects.DataAccess
{
	/// <summary>Maps a column or parameter name to the property that holds its value.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseColumnTranslation
	{
		private String m_columnName;
		private String m_propertyName;

		/// <summary>Constructor.</summary>
		public BaseColumnTranslation(String p_columnName, String p_propertyName)
		{
			m_columnName = p_columnName;
			m_propertyName = p_propertyName;
		}

		/// <summary>Column Name.</summary>
		public String ColumnName
		{
			get { return m_columnName; }
		}

		/// <summary>Property Name.</summary>
		public String PropertyName
		{
			get { return m_propertyName; }
		}
	}

	/// <summary>Column translations of a data-access class.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseColumnTranslationCollection : List<BaseColumnTranslation>
	{
		/// <summary>The translation of a column (the case of its name aside), or null.</summary>
		public BaseColumnTranslation GetTranslation(String p_columnName)
		{
			return Find(t => String.Equals(t.ColumnName, p_columnName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
