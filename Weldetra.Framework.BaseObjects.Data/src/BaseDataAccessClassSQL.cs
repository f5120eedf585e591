/*
 * Gives SQL Server data-access classes a shared base: it holds one SqlConnection and an optional
 * SqlTransaction, runs stored procedures and text statements, and manages explicit transactions.
 * For a stored procedure, ExecuteStoredProc builds a command. CreateParameterList fills that
 * command's parameters from the server catalog or the schema cache, LoadSearchParameters copies
 * SearchParameters values into them, and then the command runs and its @RETURN_VALUE becomes the
 * result. UseSharedConnection is the shared switch: while it is true, calls reuse the open
 * connection and Transaction instead of opening and closing their own. BeginTransaction must
 * precede CommitTransaction or RollbackTransaction, and Dispose releases the connection only when
 * this instance created it.
 */
using System;

using System.Data;

using System.Data.SqlClient;

using System.Collections.Generic;


using System.Reflection;

using System.Threading.Tasks;

namespace Weldetra.Framework.BaseObjects.DataAccess
{
	// Base Data Access Class.
	// Other Data Access Classes can inherit from this one to get standard behavior.

	/// <summary>Base Data Access Class.
	/// <para>Other Data Access Classes can inherit from this one to get standard behavior.</para>
	/// </summary>
	[CLSCompliant(true),Serializable()]
	public class BaseDataAccessClassSQL: BaseDataAccessClass, IDisposable
	{
	#region NonGenerator Code

		/// <summary>
		/// Created empty with the object; the options constructors set its connection string, while
		/// the sharing constructor replaces it with the caller's connection.
		/// </summary>
		private SqlConnection m_connection = new SqlConnection();

		/// <summary>
		/// Null until BeginTransaction, ExecuteSqlStatement or the sharing constructor sets it;
		/// commands are given whatever value it holds when they run.
		/// </summary>
		private SqlTransaction m_transaction = null;

		// True when the connection and transaction came from the sharing constructor: their owner
		// closes and disposes them, never Dispose.
		private Boolean m_callersConnection = false;

		/// <summary>Connection.</summary>
		public SqlConnection Connection
		{
			get { return m_connection; }
			// Replacing the connection here does not touch m_callersConnection, so Dispose still
			// decides ownership by which constructor built the object.
			set { m_connection = value; }
		}

		/// <summary>Transaction.</summary>
		public SqlTransaction Transaction
		{
			get { return m_transaction; }
			// Setting a transaction here does not set UseSharedConnection; ExecuteStoredProc
			// attaches it to its command either way, while ExecuteSqlStatement overwrites it
			// whenever UseSharedConnection is false.
			set { m_transaction = value; }
		}

		#endregion

		// Constructors

		/// <summary>Constructor.</summary>
		public BaseDataAccessClassSQL(
			SqlConnection p_sqlConnection, SqlTransaction p_sqlTransaction, BaseDataAccessOptions p_options)
			: base(p_options)
		{
			// Sharing only applies to a direct database connection; any other ConnectionType
			// throws before any field is assigned.
			if (p_options.ConnectionType != ConnectionTypeOptions.DirectToDatabase)
				throw(new Exception("Cannot share a connection/transaction using a remote data connection"));

			// The caller's objects are stored as given, with no check that the connection is open
			// or that the transaction belongs to it.
			m_connection = p_sqlConnection;
			m_transaction = p_sqlTransaction;
			m_callersConnection = true;

			// With the flag set, ExecuteStoredProc and ExecuteSqlStatement neither open nor close
			// the connection, and BeginTransaction refuses to start another transaction.
			this.UseSharedConnection = true;
		}

		/// <summary>Constructor.</summary>
		public BaseDataAccessClassSQL(BaseDataAccessOptions p_connectionOptions)
			: base(p_connectionOptions)
		{
			// Options is set by the base constructor, so the connection string is whatever the
			// supplied options carry.
			m_connection.ConnectionString =  Options.ConnectionString;
		}

		/// <summary>Constructor.</summary>
		public BaseDataAccessClassSQL() : base()
		{
			// The parameterless base constructor supplies default Options; an empty connection
			// string leaves the connection without one, so it has to be provided through
			// Connection before any command runs.
			if (Options.ConnectionString != "")
				m_connection.ConnectionString =  Options.ConnectionString;
		}

		#region Transaction Methods

		/// <summary>Begin a Transaction</summary>
		public Boolean BeginTransaction()
		{
			// Failures are reported through Errors and a false return rather than an exception,
			// the same pattern the commit and rollback methods follow.
			if (Options.ConnectionType != ConnectionTypeOptions.DirectToDatabase)
			{
				Errors.Add(new BaseErrorMessage("CommitTransaction only works with DirectToDatabase connection types."));
				return false;
			}

			// Any connection that is not closed, or a shared state already in place (including one
			// from the sharing constructor), counts as a transaction in progress, so a nested
			// begin returns false.
			if (Connection.State != ConnectionState.Closed || this.UseSharedConnection == true)
			{
				Errors.Add(new BaseErrorMessage("Transaction already started"));
				return false;
			}

			try
			{
				if (UseSharedConnection == false)
				{
					// Open, BeginTransaction and the flag are set in this order, so a failure in
					// either call leaves UseSharedConnection false and puts the exception text in
					// Errors.
					Connection.Open();
					this.Transaction = Connection.BeginTransaction();
					// From here on ExecuteStoredProc and ExecuteSqlStatement reuse this open
					// connection and Transaction until a commit or rollback.
					this.UseSharedConnection = true;
				}
			}
			catch (Exception e)
			{
				Errors.Add(new BaseErrorMessage(e.ToString()));
				return false;
			}

			return true;
		}

		/// <summary>Commit a Transaction</summary>
		public Boolean CommitTransaction()
		{
			if (Options.ConnectionType != ConnectionTypeOptions.DirectToDatabase)
			{
				Errors.Add(new BaseErrorMessage("CommitTransaction only works with DirectToDatabase connection types."));
				return false;
			}

			// With no transaction active there is nothing to commit, so the call succeeds as a
			// no-op.
			if (UseSharedConnection == false)
				return true;

			try
			{
				if (UseSharedConnection == true)
				{
					// If the connection was already closed, the commit is skipped but the shared
					// flag is still cleared below, ending the transaction state.
					if (Connection.State != ConnectionState.Closed)
					{
						// The commit happens before Close because closing a connection with a
						// pending transaction rolls that work back.
						Transaction.Commit();
						Connection.Close();
						Transaction.Dispose();
					}

					// Clearing the flag returns later calls to opening and closing a connection of
					// their own.
					this.UseSharedConnection = false;
				}
			}
			catch (Exception e)
			{
				// An exception from Commit skips the steps above, so UseSharedConnection stays
				// true and the connection is left as it was.
				Errors.Add(new BaseErrorMessage(e.ToString()));
				return false;
			}

			return true;
		}

		/// <summary>Rollback a Transaction</summary>
		public Boolean RollbackTransaction()
		{
			if (Options.ConnectionType != ConnectionTypeOptions.DirectToDatabase)
			{
				Errors.Add(new BaseErrorMessage("CommitTransaction only works with DirectToDatabase connection types."));
				return false;
			}

			if (UseSharedConnection == false)
				return true;

			try
			{
				if (UseSharedConnection == true)
				{
					if (Connection.State != ConnectionState.Closed)
					{
						// Mirrors CommitTransaction step for step; only the outcome on the server
						// differs.
						Transaction.Rollback();
						Connection.Close();
						Transaction.Dispose();
					}

					this.UseSharedConnection = false;
				}
			}
			catch (Exception e)
			{
				Errors.Add(new BaseErrorMessage(e.ToString()));
				return false;
			}

			return true;
		}
		#endregion

		// Helper Methods.

		// Fill the SqlParameter Collection with the data from the object

		/// <summary>Fill the SqlParameter Collection with the data from the object.</summary>
		/// <param name="p_sourceObject">Source Object</param>
		/// <param name="p_parameterCollection">SqlParameter Collection</param>
		protected void LoadParametersFromObject(
			Object p_sourceObject, SqlParameterCollection p_parameterCollection, BaseColumnTranslationCollection p_columnTranslations)
		{
			// The async version does all its work before returning an already-completed task, so
			// this call finishes loading, or throws its truncation BaseException straight to the
			// caller, before it returns.
			this.LoadParametersFromObjectAsync(p_sourceObject, p_parameterCollection,
				p_columnTranslations);
		}
		
		/// <summary>Fill the SqlParameter Collection with the data from the object.</summary>
		/// <param name="p_sourceObject">Source Object</param>
		/// <param name="p_parameterCollection">SqlParameter Collection</param>

		protected Task LoadParametersFromObjectAsync(
			Object p_sourceObject,
			SqlParameterCollection p_parameterCollection,
			BaseColumnTranslationCollection p_columnTranslations)
		{		

			// Validate that the object has a property for each stored procedure parameter
			String sourceColumn;
			String propertyName;
			Object propertyValue;
			BaseColumnTranslation translation;

			// For each parameter, retrieve the corresponding property value from the 
			// object, validate the type, and add it to the parameterlist
			foreach (SqlParameter sqlParameter in p_parameterCollection)
			{
				// Every parameter starts as DBNull, so return-value and output-only parameters,
				// and properties that yield null, are sent as SQL NULL.
				sqlParameter.Value = DBNull.Value;

				if (sqlParameter.Direction == ParameterDirection.ReturnValue)
				{
					continue;
				}
				if (sqlParameter.Direction == ParameterDirection.Input ||
					sqlParameter.Direction == ParameterDirection.InputOutput)
				{
					// CreateParameterList sets SourceColumn to the parameter name without its
					// leading '@', so it is the key into the translations and the basis for the
					// property name.
					sourceColumn = sqlParameter.SourceColumn;

					if (p_columnTranslations != null)
					{
						// A translation entry overrides the default mapping; columns without one
						// fall back to FixFieldName, as do all columns when no collection is
						// passed.
						translation = p_columnTranslations.GetTranslation(sourceColumn);

						if (translation == null)
						{
							propertyName = this.FixFieldName(sourceColumn);
						}
						else
						{
							propertyName = translation.PropertyName;
						}
					}
					else
					{
						propertyName = this.FixFieldName(sourceColumn);
					}

					// Reads the named property from the source object; a null result skips the
					// type handling and leaves DBNull.
					propertyValue = this.GetPropertyValue(p_sourceObject, propertyName);

					// Any Length checks
					if (propertyValue != null)
					{
						// The switch uses the server-declared SqlDbType, not the runtime type of
						// the value, so the casts below expect the property to hold a matching
						// .NET type.
						switch (sqlParameter.SqlDbType)
						{
							case SqlDbType.Char:
							case SqlDbType.NChar:
							case SqlDbType.NText:
							case SqlDbType.NVarChar:
							case SqlDbType.Text:
							case SqlDbType.VarChar:
							case SqlDbType.Xml:
								
								// A Size of -1 marks max-length types, which are never
								// size-checked; otherwise a string longer than Size throws instead
								// of being cut. Example: Size 50 with a 60-character value throws,
								// while Size -1 with the same value passes.
								if (Options.IgnoreFieldSizeCheck == false)
								{
									if (propertyValue.ToString().Length > sqlParameter.Size && sqlParameter.Size > -1)
									{
										// Values over 1000 characters are quoted in the message by
										// their first 1000 characters only, which keeps the
										// exception text bounded.
										if (propertyValue.ToString().Length > 1000)
										{
											throw new BaseException(String.Format("Value Would be Truncated!  Database only supports up to {0} characters, string is {1} characters long.  FieldName was {2}, Value was \"{3} ...\"", sqlParameter.Size, propertyValue.ToString().Length, sourceColumn, propertyValue.ToString().Substring(0,1000)));
										}
										throw new BaseException(String.Format("Value Would be Truncated!  Database only supports up to {0} characters, string is {1} characters long.  FieldName was {2}, Value was \"{3}\"", sqlParameter.Size, propertyValue.ToString().Length, sourceColumn, propertyValue.ToString()));
									}
								}

								sqlParameter.Value = propertyValue;

								break;

							case SqlDbType.DateTime:
							case SqlDbType.SmallDateTime:
							case SqlDbType.Date:
							case SqlDbType.DateTime2:
							case SqlDbType.DateTimeOffset:

								// DateTime.MinValue stands for an unset date and is sent as NULL;
								// the cast requires the property to hold a DateTime.
								if ((DateTime)propertyValue == DateTime.MinValue)
								{
									sqlParameter.Value = DBNull.Value;
								}
								else
								{
									sqlParameter.Value = propertyValue;
								}

								break;

							case SqlDbType.Time:
								if ((DateTime)propertyValue == DateTime.MinValue)
								{
									sqlParameter.Value = DBNull.Value;
								}
								else
								{
									// Time parameters receive the time of day as a
									// culture-formatted long time string rather than a DateTime.
									sqlParameter.Value = ((DateTime)propertyValue).ToLongTimeString();
								}

								break;

							case SqlDbType.Binary:
							case SqlDbType.Image:
							case SqlDbType.VarBinary:

								if (Options.IgnoreFieldSizeCheck == false)
								{
									// Uses the same -1 rule as strings, but measures the byte
									// array's length.
									if (((Byte[])propertyValue).Length > sqlParameter.Size && sqlParameter.Size > -1)
										throw new BaseException(String.Format("Value Would be Truncated!  Database only supports up to {0} bytes, data is {1} bytes long.  FieldName was {2}",
											sqlParameter.Size,
											((Byte[])propertyValue).Length,
											sourceColumn));
								}

								sqlParameter.Value = (Byte[])propertyValue;

								break;

							default:

								// Numeric, bit, GUID and other types are passed through unchanged.
								sqlParameter.Value = propertyValue;

								break;
						}
					}
					else
					{
						sqlParameter.Value = DBNull.Value;
					}
				}

			}

			// The result is already set, so the returned task is complete and awaiting it never
			// yields.
			TaskCompletionSource<Boolean> ts = new TaskCompletionSource<Boolean>();
			ts.SetResult(true);
			return ts.Task;

		}

		/// <summary>Load Search Parameters</summary>
		protected void LoadSearchParameters(SqlParameterCollection p_sqlParameterCollection)
		{
			// As with LoadParametersFromObject, the async method completes synchronously, so the
			// values are loaded, or an exception is thrown, before this returns.
			this.LoadSearchParametersAsync(p_sqlParameterCollection);
		}


		/// <summary>Load Search Parameters</summary>
		protected Task LoadSearchParametersAsync(SqlParameterCollection p_sqlParameterCollection)
		{
			String fieldName = "";
			// Records each SearchParameters key that matched a procedure parameter; only its keys
			// matter, and they are used at the end to find unused search values.
			Dictionary <String, String> parameterSet = new Dictionary<String, String>();
			String parameters = "";
			String propertyValue = "";

			foreach (SqlParameter sqlParameter in p_sqlParameterCollection)
			{
				sqlParameter.Value = DBNull.Value;

				if (sqlParameter.Direction == ParameterDirection.ReturnValue)
				{
					continue;
				}

				if (sqlParameter.Direction == ParameterDirection.Input ||
					sqlParameter.Direction == ParameterDirection.InputOutput)
				{
					fieldName = sqlParameter.SourceColumn;

					// SearchParameters is keyed by SourceColumn, the parameter name without '@'.
					// Example: the key "CustomerId" fills @CustomerId.
					if (SearchParameters.ContainsKey(fieldName))
					{
						propertyValue = SearchParameters[fieldName];
						if (propertyValue != null)
						{
							// Unlike LoadParametersFromObjectAsync, this length check ignores
							// Options.IgnoreFieldSizeCheck and covers only the String and
							// StringFixedLength DbTypes, which SqlClient maps from nvarchar and
							// nchar.
							if (sqlParameter.DbType == DbType.String ||
								sqlParameter.DbType == DbType.StringFixedLength)
							{
								if (propertyValue.ToString().Length > sqlParameter.Size && sqlParameter.Size > -1)
									throw new BaseException(String.Format("Value Truncated!  Database only supports up to {0} characters, string is {1} characters long.  FieldName was {2}", 
										sqlParameter.Size,
										propertyValue.ToString().Length,
										fieldName));
							}

							if (sqlParameter.DbType == DbType.Guid)
							{
								// Search values are strings, so uniqueidentifier parameters need
								// parsing; a malformed value makes Guid.Parse throw a
								// FormatException out of this method.
								sqlParameter.Value = Guid.Parse(propertyValue);
							}
							else
							{
								// Other types receive the string itself and rely on SqlClient to
								// convert it when the command runs.
								sqlParameter.Value = propertyValue;
							}
						}

						// Parameter names are unique within a procedure, so each key is added
						// at most once and Add cannot meet a duplicate. A null value leaves DBNull.
						parameterSet.Add(fieldName, "");
					}
				} // if Direction
			} // Foreach
			
			// Check to make sure we used all the search parameters
			if (parameterSet.Count != SearchParameters.Count)
			{
				// Find the Guilty Parameters

				foreach (String nameCheck in SearchParameters.Keys)
				{
					// Each unmatched key both adds an entry to Errors and joins the comma list.
					// Example: the unmatched keys "Name" and "Zip" produce "Name, Zip".
					if (parameterSet.ContainsKey(nameCheck) == false)
					{
						Errors.Add(new BaseErrorMessage("Parameter " + nameCheck + " is not being used by the stored procedure."));
						
						if (parameters != "")
							parameters += ", ";

						parameters += nameCheck;
					}
				}

				// Reached whenever the counts differ, so a search value with no matching procedure
				// parameter aborts the call instead of being ignored.
				throw new BaseException("There are Parameter Values (" + parameters + ") that were set, but not used by the stored procedure.");
			}

			TaskCompletionSource<Boolean> ts = new TaskCompletionSource<Boolean>();
			ts.SetResult(true);
			return ts.Task;

		}

		/// <summary>Create Parameter List for a SQL Command.</summary>
		/// <param name="p_command">Sql Command</param>
		protected void CreateParameterList(SqlCommand p_command)
        {
			// The async method completes synchronously, so the parameters are on p_command when
			// this returns.
			this.CreateParameterListAsync(p_command);
		}

		/// <summary>Create Parameter List for a SQL Command.</summary>
		/// <param name="p_command">Sql Command</param>
		protected Task<Boolean> CreateParameterListAsync(SqlCommand p_command)
		{
			// A separate connection built from the same connection string, so schema lookups
			// neither change m_connection's state nor join its transaction.
			SqlConnection connection = new SqlConnection(m_connection.ConnectionString);
			SqlCommand cmd = new SqlCommand();
			SqlDataReader reader;
			SqlParameter param, paramForCache;

			String parameterName;
			String sqlType;
			int size, precision, scale;

			String parameterDescription;
			Boolean isSql2K = false;
			String dbVersion = "";
			Int32 isOutput = 0;

			TaskCompletionSource<Boolean> ts = new TaskCompletionSource<Boolean>();


			// Stays null unless CacheSchema is on, and it is only used under that same condition.
			List<SqlParameter> parameterCache = null;

			// The cache is keyed by the command text exactly as given, including the brackets
			// ExecuteStoredProc adds, so "[Proc]" and "Proc" are separate entries.
			if (Options.CacheSchema == true && BaseDataAccessSchemaCache.ParameterCache.ContainsKey(p_command.CommandText))
			{
				// Add parameters from cache

				param = new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
					false, 0, 0, "", DataRowVersion.Current, null);
				// @RETURN_VALUE is not stored in the cache, so it is rebuilt first here to keep
				// the same order as the server path.
				p_command.Parameters.Add(param);

				foreach (SqlParameter parameterToCopy in BaseDataAccessSchemaCache.ParameterCache[p_command.CommandText])
				{
					// A new SqlParameter is built from each cached entry, so commands never share
					// parameter instances; only the name, type, size, source column and direction
					// carry over.
					param = new SqlParameter(parameterToCopy.ParameterName, parameterToCopy.SqlDbType,
						parameterToCopy.Size, parameterToCopy.SourceColumn);

					param.Direction = parameterToCopy.Direction;
					p_command.Parameters.Add(param);

				}

				ts.SetResult(true);
				return ts.Task;
			}

			// else get parameters from SQL server

			ParameterDirection Direction = ParameterDirection.Input;

			if (Options.CacheSchema == true)
			{
				parameterCache = new List<SqlParameter>();
			}

			cmd.CommandTimeout = Options.CommandTimeout;
			cmd.CommandType = CommandType.Text;
			cmd.Connection = connection;
			// The product version comes back as a dotted string, and its first two characters
			// choose which catalog query is used below.
			cmd.CommandText = "SELECT  SERVERPROPERTY('productversion')";

			// Find out if the sever is SQL 20000 or something else
			// If the version cannot be read, we are trapping the error
			// and setting the dbVersion string to "2005".
			try
			{
				try
				{
					connection.Open();
					dbVersion = (String)cmd.ExecuteScalar();

					// Only two characters are compared, so "8." and "9." match one-digit major
					// versions and "10" and "11" match two-digit ones; any other prefix leaves the
					// raw string in dbVersion, which still selects the sys.parameters query.
					switch (dbVersion.Substring(0, 2))
					{
						case "8.":
							dbVersion = "2000";
							break;

						case "9.":
							dbVersion = "2005";
							break;

						case "10":
							dbVersion = "2008";
							break;

						case "11":
							dbVersion = "2012";
							break;
					}
				}
				catch
				{
					// Any failure here falls back to the sys.parameters query, including a null
					// result on which Substring throws.
					dbVersion = "2005";
				}
			}
			finally
			{
				// Closed here so the parameter query below can open the same connection object
				// again.
				connection.Close();
			}

			// Now that we know the SQL Server version, we can get the parameter information for the
			// command specified in the original sql command (p_command).
			// We have 2 possible ways to create the parameters: if it's an SQL 2000 server we use the
			// syscolumns/systypes system table and join with the sysobjects system table, otherwise,
			// we use the newly defined (SQL 2005) sys objects, and join the same way (sys.parameters,
			// sys.objects and sys.types)

			if (dbVersion == "2000")
			{
				cmd.CommandText = "SELECT";
				cmd.CommandText = cmd.CommandText + "   sc.[name] as ParameterName,";
				cmd.CommandText = cmd.CommandText + "   st.[name] as DataType,";
				cmd.CommandText = cmd.CommandText + "   sc.[length],";
				cmd.CommandText = cmd.CommandText + "   sc.[xprec],";
				cmd.CommandText = cmd.CommandText + "	  sc.[xscale],";
				cmd.CommandText = cmd.CommandText + "	  sc.[isoutparam]";
				cmd.CommandText = cmd.CommandText + " FROM";
				cmd.CommandText = cmd.CommandText + "   syscolumns sc WITH (NOLOCK)";
				cmd.CommandText = cmd.CommandText + "   LEFT OUTER JOIN sysobjects so WITH (NOLOCK) ON so.[id] = sc.[id]";
				cmd.CommandText = cmd.CommandText + "   LEFT OUTER JOIN systypes st WITH (NOLOCK) ON st.[xusertype] = sc.[xtype]";
				cmd.CommandText = cmd.CommandText + " WHERE";
				cmd.CommandText = cmd.CommandText + "   so.[name]  = @ObjectName";
			}
			else
			{
				cmd.CommandText = "SELECT sp.[name] as ParameterName, st.[name] as DataType, sp.[max_length] AS [Length], sp.[precision] AS [xprec], sp.[scale] AS [xscale], sp.[is_output] FROM ";
				cmd.CommandText = cmd.CommandText + " sys.parameters sp WITH (NOLOCK) LEFT OUTER JOIN sys.objects so WITH (NOLOCK) ON so.[object_id] = sp.[object_id]";
				cmd.CommandText = cmd.CommandText + " LEFT OUTER JOIN sys.types st WITH (NOLOCK) ON st.[user_type_id] = sp.[user_type_id] ";
				cmd.CommandText = cmd.CommandText + " WHERE";
				cmd.CommandText = cmd.CommandText + " so.[name]  = @ObjectName";
			}

			// Brackets are stripped because ExecuteStoredProc wraps names in them, while the
			// catalog stores bare names. Example: "[GetCustomer]" becomes "GetCustomer".
			cmd.Parameters.AddWithValue("@ObjectName", p_command.CommandText.Replace("[", "").Replace("]", ""));

			// Create the first parameter (@RETURN_VALUE) for the SpCommand that was suppled. Server
			// sps usually include a return value parameter.
			param = new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
				false, 0, 0, "", DataRowVersion.Current, null);
			// Added before the catalog rows so it is always the first parameter; ExecuteStoredProc
			// reads it by name after the procedure runs.
			p_command.Parameters.Add(param);

			// Get the parameter list from the database using the above query.
			try
			{
				connection.Open();
				if (isSql2K == true)
				{
					// If it's an SQL2K server, we don't need to consider a much more complicated join (just a left
					// join will do).
					reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
				}
				else
				{
					reader = cmd.ExecuteReader(CommandBehavior.SingleResult);
				}

				// For each parameter, create the https://msdn.microsoft.com/en-us/library/System.Data.SqlClient.SqlParameter(v=vs.110).aspx
				while (reader.Read())
				{
					// We need the parameter name, sql type, size, precision, scale and the parameter description.
					parameterName = (String)reader[0];
					// The columns are read by position, in the SELECT order: name, type, length,
					// precision, scale and the output flag.
					sqlType = (String)reader[1];
					size = Convert.ToInt32(reader[2]);
					precision = Convert.ToInt32(reader[3]);
					scale = Convert.ToInt32(reader[4]);

					isOutput = Convert.ToInt32(reader[5]); //changed to an integer so it can be assigned on the next line
					// Removing the leading '@' gives the SourceColumn that both load methods use
					// as their key. Example: "@OrderId" becomes "OrderId".
					parameterDescription = parameterName.Substring(1);

					// The catalog only flags a parameter as output; such parameters become
					// InputOutput, so a value can still be sent in and the load methods fill them.
					if (isOutput == 0)
					{
						Direction = ParameterDirection.Input;
					}
					else
					{
						Direction = ParameterDirection.InputOutput;
					}

					// Now we need to create the specific https://msdn.microsoft.com/en-us/library/System.Data.SqlClient.SqlParameter(v=vs.110).aspx
					// This will result in a large switch statement with a case for each SQLDataType.
					// The sqlType is converted into lowercase, so that this switch statement is not affected
					// by casing differences between server versions.
					switch (sqlType.ToLower())
					{
						case "image":
							// Large-object types get Int32.MaxValue as their size, so the
							// truncation checks compare against that rather than the catalog
							// length.
							param = new SqlParameter(parameterName, SqlDbType.Image, Int32.MaxValue, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Image, Int32.MaxValue, parameterDescription);
							break;
						case "text":
							param = new SqlParameter(parameterName, SqlDbType.Text, Int32.MaxValue, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Text, Int32.MaxValue, parameterDescription);
							break;
						case "uniqueidentifier":
							param = new SqlParameter(parameterName, SqlDbType.UniqueIdentifier, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.UniqueIdentifier, size, parameterDescription);
							break;
						case "tinyint":
							param = new SqlParameter(parameterName, SqlDbType.TinyInt, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.TinyInt, size, parameterDescription);
							break;
						case "smallint":
							param = new SqlParameter(parameterName, SqlDbType.SmallInt, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.SmallInt, size, parameterDescription);
							break;
						case "int":
							param = new SqlParameter(parameterName, SqlDbType.Int, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Int, size, parameterDescription);
							break;
						case "smalldatetime":
							param = new SqlParameter(parameterName, SqlDbType.SmallDateTime, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.SmallDateTime, size, parameterDescription);
							break;
						case "real":
							param = new SqlParameter(parameterName, SqlDbType.Real, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Real, size, parameterDescription);
							break;
						case "money":
							param = new SqlParameter(parameterName, SqlDbType.Money, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Money, size, parameterDescription);
							break;
						case "datetime":
							param = new SqlParameter(parameterName, SqlDbType.DateTime, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.DateTime, size, parameterDescription);
							break;
						case "datetime2":
							param = new SqlParameter(parameterName, SqlDbType.DateTime2, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.DateTime2, size, parameterDescription);
							break;
						case "datetimeoffset":
							param = new SqlParameter(parameterName, SqlDbType.DateTimeOffset, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.DateTimeOffset, size, parameterDescription);
							break;
						case "date":
							param = new SqlParameter(parameterName, SqlDbType.Date, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Date, size, parameterDescription);
							break;
						case "time":
							param = new SqlParameter(parameterName, SqlDbType.Time, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Time, size, parameterDescription);
							break;
						case "float":
							param = new SqlParameter(parameterName, SqlDbType.Float, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Float, size, parameterDescription);
							break;
						case "sql_variant":
							param = new SqlParameter(parameterName, SqlDbType.Variant, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Variant, size, parameterDescription);
							break;
						case "ntext":
							param = new SqlParameter(parameterName, SqlDbType.NText, Int32.MaxValue, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.NText, Int32.MaxValue, parameterDescription);
							break;
						case "bit":
							param = new SqlParameter(parameterName, SqlDbType.Bit, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Bit, size, parameterDescription);
							break;
						case "decimal":
							param = new SqlParameter(parameterName, SqlDbType.Decimal, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Decimal, size, parameterDescription);
							break;
						case "numeric":

							param = new SqlParameter(parameterName, SqlDbType.Decimal, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Decimal, size, parameterDescription);
							break;
						case "smallmoney":
							param = new SqlParameter(parameterName, SqlDbType.SmallMoney, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.SmallMoney, size, parameterDescription);
							break;
						case "bigint":
							param = new SqlParameter(parameterName, SqlDbType.BigInt, Int32.MaxValue, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.BigInt, Int32.MaxValue, parameterDescription);
							break;
						case "varbinary":
							param = new SqlParameter(parameterName, SqlDbType.VarBinary, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.VarBinary, size, parameterDescription);
							break;
						case "varchar":
							param = new SqlParameter(parameterName, SqlDbType.VarChar, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.VarChar, size, parameterDescription);
							break;
						case "binary":
							param = new SqlParameter(parameterName, SqlDbType.Binary, Int32.MaxValue, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Binary, Int32.MaxValue, parameterDescription);
							break;
						case "char":
							param = new SqlParameter(parameterName, SqlDbType.Char, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Char, size, parameterDescription);
							break;
						case "timestamp":
							param = new SqlParameter(parameterName, SqlDbType.Timestamp, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Timestamp, size, parameterDescription);
							break;
						case "nvarchar":
							// max_length counts bytes, two a character; -1 (max) stays.
							size = size > 0 ? size / 2 : size;
							param = new SqlParameter(parameterName, SqlDbType.NVarChar, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.NVarChar, size, parameterDescription);
							break;
						case "nchar":
							size = size > 0 ? size / 2 : size;
							param = new SqlParameter(parameterName, SqlDbType.NChar, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.NChar, size, parameterDescription);
							break;
						case "xml":
							param = new SqlParameter(parameterName, SqlDbType.Xml, size, parameterDescription);
							paramForCache = new SqlParameter(parameterName, SqlDbType.Xml, size, parameterDescription);
							break;

						// The "sysname" type and any unlisted type name throw with the type,
						// parameter and command text, so one unsupported parameter stops the whole
						// lookup and nothing is cached for that command.
						case "sysname":
							throw new BaseException(string.Format("{0} Data Type not supported. Parameter: {1}, Command Text:{2}", sqlType, parameterName, p_command.CommandText));
						default:
							throw new BaseException(string.Format("{0} Data Type not supported. Parameter: {1}, Command Text:{2}", sqlType, parameterName, p_command.CommandText));
					}

					// Both objects get the direction; param goes on the command now, while
					// paramForCache is kept apart so later commands built from the cache do not
					// share this instance.
					param.Direction = Direction;
					paramForCache.Direction = Direction;
					p_command.Parameters.Add(param);

					if (Options.CacheSchema == true)
					{
						parameterCache.Add(paramForCache);
					}
				}

				if (Options.CacheSchema == true)
				{
					// Stored under the same CommandText key that the cache check at the top of
					// this method looks up.
					BaseDataAccessSchemaCache.AddParameterListToCache(p_command.CommandText, parameterCache);
				}
			}
			finally
			{
				// The finally block closes the lookup connection even when the reader or the type
				// switch throws.
				if (connection.State != ConnectionState.Closed)
					connection.Close();
			}

			ts.SetResult(true);
			return ts.Task;
        }

	/// <summary>Execute a Stored Proc</summary>
	/// <param name="p_spName">Stored proc to execute</param>
	protected BaseResult ExecuteStoredProc(string p_spName)
	{
		// Create Command
		SqlCommand command = new SqlCommand();
		// The instance connection is used so that an active shared transaction covers this call.
		command.Connection = m_connection;
		command.CommandTimeout =  Options.CommandTimeout;
		command.CommandType = CommandType.StoredProcedure;
		// Brackets let names with spaces or reserved words run; CreateParameterListAsync strips
		// them again for the catalog lookup.
		command.CommandText = String.Format("[{0}]", p_spName);

		// The order matters: the parameters must exist before LoadSearchParameters can fill them
		// from SearchParameters.
		CreateParameterList(command);
		LoadSearchParameters(command.Parameters);

		Int32 returnValue;
		try
		{
			// Under a shared connection the connection is already open from BeginTransaction or
			// the caller; otherwise this call opens and closes it itself.
			if (UseSharedConnection == false)
			{
					m_connection.Open();
			}

			command.Transaction = this.Transaction;
			command.ExecuteNonQuery();

			// The unboxing cast requires @RETURN_VALUE to hold an Int32 after the procedure runs.
			returnValue = (Int32)command.Parameters["@RETURN_VALUE"].Value;
					
		}
		catch (SqlException e)
		{
			// Only a SqlException becomes a -1 result; other exceptions propagate, after the
			// finally block closes a non-shared connection.
			return new BaseResult(-1, "Database Error Encountered.  Error: " + e.Message, MethodInfo.GetCurrentMethod().Name);
		}
		finally
		{
			if (UseSharedConnection == false)
			{
				m_connection.Close();
			}
		}

		// A negative return code is treated as a failure reported by the procedure: RETURN -2
		// yields a result with code -2 and a message naming the procedure, while zero or a
		// positive value becomes code 0 with the return value as its payload.
		if (returnValue < 0)
		{
			return new BaseResult(returnValue, string.Format("Error Returned from Stored Procedure {0}", p_spName), null);
		}

		return new BaseResult(0, "", returnValue);

	}

	/// <summary>Execute a SQL Statment</summary>
	/// <param name="p_sqlStatment">SQL statement to execute</param>
	protected BaseResult ExecuteSqlStatement(string p_sqlStatment)
	{
		// Create Command
		SqlCommand command = new SqlCommand();
		// The instance connection lets an active shared transaction cover this statement.
		command.Connection = m_connection;
		command.CommandTimeout =  Options.CommandTimeout;
		command.CommandType = CommandType.Text;

		command.CommandText = p_sqlStatment;

		object value;
		try
		{
			// Each non-shared call wraps its statement in a transaction of its own, committed
			// after success and rolled back on a SqlException.
			if (UseSharedConnection == false)
			{
					// An earlier call's transaction is finished, so a failed Open rolls nothing back.
					m_transaction = null;
					m_connection.Open();
					m_transaction = m_connection.BeginTransaction();
			}

			command.Transaction = this.Transaction;
			// ExecuteScalar returns the first column of the first row, or null when the statement
			// returns no rows.
			value = command.ExecuteScalar();
					
		}
		catch (SqlException e)
		{
			// Only the transaction this method opened is rolled back; a shared one is left for its
			// owner to commit or roll back.
			if (Transaction != null && UseSharedConnection == false)
			{
				Transaction.Rollback();
				Connection.Close();
				Transaction.Dispose();
			}

			return new BaseResult(-1, "Database Error Encountered.  Error: " + e.Message, MethodInfo.GetCurrentMethod().Name);
		}

		// Commits, then closes the connection, then disposes the transaction; under a shared
		// connection none of this happens and the transaction stays with its owner.
		if (Transaction != null && UseSharedConnection == false)
		{
			Transaction.Commit();
			Connection.Close();
			Transaction.Dispose();
		}

		return new BaseResult(0, "", value);
	}

	#region Destructors

		/// <summary>
		/// Set by the first Dispose call so that later calls do nothing.
		/// </summary>
		private bool disposedValue;
		
		/// <summary>Dispose.</summary>
		/// <param name="disposing">Dispose</param>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				// Resources are released only when called from Dispose() and only when this
				// instance owns them; a connection from the sharing constructor is left to the
				// caller.
				if (disposing && m_callersConnection == false)
				{
					// dispose cached objects
					if (m_transaction != null)
					{
						m_transaction.Dispose();
					}

					if (m_connection != null)
					{
						if (m_connection.State == ConnectionState.Open)
							m_connection.Close();

						m_connection.Dispose();
					}
				}
			}
			// Set even when nothing was released, so every later call skips the release.
			this.disposedValue = true;
		}

		/// <summary>Dispose.</summary>
		public void Dispose()
		{
			Dispose(true);
			// The class has no finalizer work left after disposing, so the GC is told to skip
			// finalization.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
