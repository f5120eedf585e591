using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Weldetra.Framework.BaseObjects.DataAccess
{
	/// <summary>Parameter lists of stored procedures, read once from the server and shared by
	/// every data-access class and thread.</summary>
	public static class BaseDataAccessSchemaCache
	{
		private static readonly ConcurrentDictionary<String, List<SqlParameter>> m_parameterCache =
			new ConcurrentDictionary<String, List<SqlParameter>>();

		/// <summary>Parameter lists by command text.</summary>
		public static ConcurrentDictionary<String, List<SqlParameter>> ParameterCache
		{
			get { return m_parameterCache; }
		}

		/// <summary>Keeps the parameter list of a command, replacing the one it had.</summary>
		public static void AddParameterListToCache(String p_commandText, List<SqlParameter> p_parameters)
		{
			m_parameterCache[p_commandText] = p_parameters;
		}
	}
}
