using System;

namespace Weldetra.Framework.BaseObjects.DataAccess
{
	/// <summary>How a data-access class reaches its data.</summary>
	[CLSCompliant(true)]
	public enum ConnectionTypeOptions
	{
		/// <summary>Straight to the database server, with a connection string.</summary>
		DirectToDatabase,
		/// <summary>Through a remote data connection (a data service); no connection or
		/// transaction can be shared.</summary>
		RemoteDataConnection
	}

	/// <summary>Connection options of a data-access class.</summary>
	[CLSCompliant(true),Serializable()]
	public class BaseDataAccessOptions
	{
		private ConnectionTypeOptions m_connectionType = ConnectionTypeOptions.DirectToDatabase;
		private String m_connectionString = "";
		private Boolean m_ignoreFieldSizeCheck = false;
		private Boolean m_cacheSchema = false;
		private Int32 m_commandTimeout = 30;

		/// <summary>Connection Type.</summary>
		public ConnectionTypeOptions ConnectionType
		{
			get { return m_connectionType; }
			set { m_connectionType = value; }
		}

		/// <summary>Connection String.</summary>
		public String ConnectionString
		{
			get { return m_connectionString; }
			set { m_connectionString = value; }
		}

		/// <summary>When true, values longer than their parameter are not refused.</summary>
		public Boolean IgnoreFieldSizeCheck
		{
			get { return m_ignoreFieldSizeCheck; }
			set { m_ignoreFieldSizeCheck = value; }
		}

		/// <summary>When true, a procedure's parameter list is read from the server once and
		/// kept in BaseDataAccessSchemaCache.</summary>
		public Boolean CacheSchema
		{
			get { return m_cacheSchema; }
			set { m_cacheSchema = value; }
		}

		/// <summary>Command Timeout, in seconds.</summary>
		public Int32 CommandTimeout
		{
			get { return m_commandTimeout; }
			set { m_commandTimeout = value; }
		}

		/// <summary>True when the options name something to connect to.</summary>
		public Boolean IsValid()
		{
			return String.IsNullOrEmpty(m_connectionString) == false;
		}
	}
}
