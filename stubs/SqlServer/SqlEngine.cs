// Part of the SQL Server stand-in (see Program.cs): runs the T-SQL that the project sends in
// SQLite. Statements are rewritten only as far as this project's T-SQL needs; procedures are
// kept in the attached "sys" database, whose sys.objects, sys.parameters and sys.types answer
// the parameter lookups.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>A T-SQL error, sent to the client as an error token.</summary>
class SqlError(int p_number, string p_message) : Exception(p_message)
{
	public int Number { get; } = p_number;
}

/// <summary>The rows of one SELECT, with the TDS type of each column.</summary>
record ResultSet(List<(string Name, TdsTypeInfo Type)> Columns, List<object[]> Rows);

/// <summary>What a statement gave: a result set, or a count of rows changed.</summary>
record StatementResult(ResultSet Rows, int RowsAffected);

/// <summary>What a procedure or batch gave: its statements' results, return status and variables.</summary>
class ExecutionResult
{
	public List<StatementResult> Statements { get; } = new();
	public int ReturnStatus { get; set; }
	public Dictionary<string, object> Variables { get; } = new(StringComparer.OrdinalIgnoreCase);
}

/// <summary>One client session's connection to the data file.</summary>
class SqlEngine : IDisposable
{
	static readonly (int Id, string Name)[] s_types =
		{ (56, "int"), (104, "bit"), (231, "nvarchar"), (167, "varchar"), (61, "datetime"), (36, "uniqueidentifier"), (165, "varbinary"), (127, "bigint"), (62, "float"),
		  (108, "numeric"), (42, "datetime2"), (43, "datetimeoffset") };
	static readonly Regex s_procedureHeader = new(@"^\s*CREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex s_parameter = new(@"@(\w+)\s+(\w+)(?:\s*\(\s*(\w+)\s*(?:,\s*(\d+))?\s*\))?(?:\s*=\s*('(?:[^']|'')*'|[-\w.]+))?(?:\s+(OUT|OUTPUT)\b)?", RegexOptions.IgnoreCase);
	readonly SqliteConnection m_connection;
	public bool InTransaction { get; private set; }

	public SqlEngine(string p_dataFile)
	{
		m_connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = p_dataFile, DefaultTimeout = 30, Pooling = false }.ToString());
		m_connection.Open();
		Run("PRAGMA journal_mode=WAL");
		Run($"ATTACH DATABASE '{(p_dataFile + ".sys").Replace("'", "''")}' AS sys");
		Run("PRAGMA sys.journal_mode=WAL");
		// Procedure text is kept in a definition column of sys.objects here; in SQL Server,
		// sys.objects has no such column and definitions are read from sys.sql_modules.
		Run("CREATE TABLE IF NOT EXISTS sys.objects (object_id INTEGER PRIMARY KEY, name NVARCHAR(128) UNIQUE, type CHAR(2), definition NVARCHAR(-1))");
		Run("CREATE TABLE IF NOT EXISTS sys.parameters (object_id INT, parameter_id INT, name NVARCHAR(128), user_type_id INT, max_length INT, precision INT, scale INT, is_output BIT)");
		Run("CREATE TABLE IF NOT EXISTS sys.types (user_type_id INTEGER PRIMARY KEY, name NVARCHAR(128))");
		foreach (var type in s_types)
			Run("INSERT OR IGNORE INTO sys.types VALUES (@id, @name)", new() { ["id"] = type.Id, ["name"] = type.Name });
	}

	public void Dispose() => m_connection.Dispose();

	public void Begin() { Run("BEGIN"); InTransaction = true; }
	/// <summary>
	/// Commit and Rollback outside a transaction do nothing here, whereas SQL Server raises an
	/// error for a COMMIT or ROLLBACK with no matching BEGIN TRANSACTION.
	/// </summary>
	public void Commit() { if (InTransaction) Run("COMMIT"); InTransaction = false; }
	public void Rollback() { if (InTransaction) Run("ROLLBACK"); InTransaction = false; }

	/// <summary>Runs a batch: a procedure definition, or statements separated by semicolons.</summary>
	public ExecutionResult ExecuteBatch(string p_sql, Dictionary<string, object> p_variables = null)
	{
		ExecutionResult result = new();
		foreach (var variable in p_variables ?? new())
			result.Variables[variable.Key] = variable.Value;
		string sql = Regex.Replace(p_sql, @"^(\s*--[^\n]*\n)*", "");
		if (Regex.IsMatch(sql, @"^\s*CREATE\s+PROC", RegexOptions.IgnoreCase))
			CreateProcedure(sql);
		else
			RunStatements(sql, result);
		return result;
	}

	/// <summary>Runs a stored procedure with the values given by parameter name.</summary>
	public ExecutionResult ExecuteProcedure(string p_name, Dictionary<string, object> p_values)
	{
		string name = p_name.Replace("[", "").Replace("]", "");
		name = name.Substring(name.LastIndexOf('.') + 1);
		object definition = Scalar("SELECT definition FROM sys.objects WHERE name = @name AND type = 'P'", new() { ["name"] = name });
		if (definition == null)
			throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
		Match header = s_procedureHeader.Match((string)definition);
		ExecutionResult result = new();
		HashSet<string> declared = new(StringComparer.OrdinalIgnoreCase);
		foreach (Match parameter in s_parameter.Matches(header.Groups[2].Value))
		{
			string parameterName = parameter.Groups[1].Value;
			declared.Add(parameterName);
			if (p_values.TryGetValue(parameterName, out object value))
				result.Variables[parameterName] = value;
			else if (parameter.Groups[5].Success)
				result.Variables[parameterName] = Literal(parameter.Groups[5].Value);
			else
				throw new SqlError(201, $"Procedure or function '{name}' expects parameter '@{parameterName}', which was not supplied.");
		}
		foreach (string given in p_values.Keys.Where(given => !declared.Contains(given)))
			throw new SqlError(8145, $"@{given} is not a parameter for procedure {name}.");
		RunStatements(header.Groups[3].Value, result);
		return result;
	}

	void CreateProcedure(string p_sql)
	{
		Match header = s_procedureHeader.Match(p_sql);
		if (!header.Success)
			throw new SqlError(102, "Incorrect syntax near 'CREATE PROCEDURE'.");
		long id = Convert.ToInt64(Scalar("INSERT INTO sys.objects (name, type, definition) VALUES (@name, 'P', @definition) RETURNING object_id",
			new() { ["name"] = header.Groups[1].Value, ["definition"] = p_sql.Trim() }));
		int ordinal = 0;
		foreach (Match parameter in s_parameter.Matches(header.Groups[2].Value))
		{
			string type = parameter.Groups[2].Value.ToLowerInvariant();
			var known = s_types.FirstOrDefault(t => t.Name == type);
			if (known.Name == null)
				throw new SqlError(2715, $"Column, parameter, or variable #{ordinal + 1}: Cannot find data type {type}.");
			string length = parameter.Groups[3].Value;
			int digits = type == "numeric" ? int.Parse(length == "" ? "18" : length) : 0;
			int maxLength = type switch
			{
				"int" => 4, "bit" => 1, "datetime" => 8, "uniqueidentifier" => 16, "bigint" => 8, "float" => 8, "datetime2" => 8, "datetimeoffset" => 10,
				"numeric" => digits <= 9 ? 5 : digits <= 19 ? 9 : digits <= 28 ? 13 : 17,
				_ => length.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(length == "" ? "1" : length) * (type == "nvarchar" ? 2 : 1)
			};
			(int precision, int scale) = type switch { "int" => (10, 0), "bit" => (1, 0), "datetime" => (23, 3), "bigint" => (19, 0), "float" => (53, 0),
				"numeric" => (digits, int.Parse(parameter.Groups[4].Success ? parameter.Groups[4].Value : "0")), "datetime2" => (27, 7), "datetimeoffset" => (34, 7), _ => (0, 0) };
			Run("INSERT INTO sys.parameters VALUES (@id, @ordinal, @name, @type, @length, @precision, @scale, @output)", new()
			{
				["id"] = id, ["ordinal"] = ++ordinal, ["name"] = "@" + parameter.Groups[1].Value, ["type"] = known.Id,
				["length"] = maxLength, ["precision"] = precision, ["scale"] = scale, ["output"] = parameter.Groups[6].Success
			});
		}
	}

	/// <summary>Runs statements one by one; SET @v = …, RETURN …, IF … statement and
	/// SET NOCOUNT are handled here, the rest runs in SQLite.</summary>
	void RunStatements(string p_sql, ExecutionResult p_result)
	{
		int rowCount = 0;
		foreach (string text in SplitStatements(p_sql))
		{
			string statement = text;
			// Only an IF followed by a single RETURN, SET, INSERT, UPDATE, DELETE or SELECT is
			// recognized, with no ELSE branch; SQL Server also takes BEGIN…END blocks and ELSE.
			Match condition = Regex.Match(statement, @"^IF\s+(.*?)\s+((?:RETURN|SET|INSERT|UPDATE|DELETE|SELECT)\b.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (condition.Success)
			{
				if (Convert.ToInt64(Evaluate($"CASE WHEN {condition.Groups[1].Value} THEN 1 ELSE 0 END", p_result, rowCount)) == 0)
					continue;
				statement = condition.Groups[2].Value;
			}
			Match set = Regex.Match(statement, @"^SET\s+@(\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Match returns = Regex.Match(statement, @"^RETURN\b\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			// SET NOCOUNT is skipped without recording anything, whereas in SQL Server ON stops
			// the row-count messages.
			if (Regex.IsMatch(statement, @"^SET\s+NOCOUNT\s+(ON|OFF)$", RegexOptions.IgnoreCase))
				continue;
			if (set.Success)
				p_result.Variables[set.Groups[1].Value] = Evaluate(set.Groups[2].Value, p_result, rowCount);
			else if (returns.Success)
			{
				p_result.ReturnStatus = returns.Groups[1].Value == "" ? 0 : Convert.ToInt32(Evaluate(returns.Groups[1].Value, p_result, rowCount));
				return;
			}
			else
			{
				StatementResult outcome = Query(statement, p_result.Variables, rowCount);
				rowCount = outcome.Rows == null ? outcome.RowsAffected : outcome.Rows.Rows.Count;
				p_result.Statements.Add(outcome);
			}
		}
	}

	object Evaluate(string p_expression, ExecutionResult p_result, int p_rowCount)
	{
		ResultSet rows = Query("SELECT " + p_expression, p_result.Variables, p_rowCount).Rows;
		return rows.Rows[0][0];
	}

	/// <summary>Splits on semicolons outside quotes and brackets.</summary>
	static IEnumerable<string> SplitStatements(string p_sql)
	{
		int start = 0;
		char quote = '\0';
		for (int i = 0; i <= p_sql.Length; i++)
		{
			char c = i < p_sql.Length ? p_sql[i] : ';';
			if (quote != '\0')
				quote = c == quote ? '\0' : quote;
			else if (c == '\'' || c == '"')
				quote = c;
			else if (c == '[')
				quote = ']';
			else if (c == ';')
			{
				string statement = p_sql.Substring(start, i - start).Trim();
				if (statement != "")
					yield return statement;
				start = i + 1;
			}
		}
	}

	/// <summary>The T-SQL that this project sends, in SQLite's words.</summary>
	static string Translate(string p_sql)
	{
		// The NOLOCK hint is dropped, so reads keep SQLite's own isolation instead of reading
		// uncommitted rows as SQL Server does under that hint.
		string sql = Regex.Replace(p_sql, @"WITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
		// The product version is a fixed string here, unlike SQL Server, which reports its own
		// build.
		sql = Regex.Replace(sql, @"SERVERPROPERTY\s*\(\s*'productversion'\s*\)", "'15.0.2000.5'", RegexOptions.IgnoreCase);
		// Both SCOPE_IDENTITY() and @@IDENTITY become SQLite's last inserted rowid, so they agree
		// even where SQL Server's would differ, as after an insert made by a trigger.
		sql = Regex.Replace(sql, @"SCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"GETDATE\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+(NOT\s+NULL\s+)?PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "(-1)", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
		sql = Regex.Replace(sql, @"\[?dbo\]?\.", "", RegexOptions.IgnoreCase);
		return Regex.Replace(sql, "@@ROWCOUNT", "@__rowcount", RegexOptions.IgnoreCase);
	}

	StatementResult Query(string p_sql, Dictionary<string, object> p_variables, int p_rowCount = 0)
	{
		using SqliteCommand command = Command(Translate(p_sql), p_variables, p_rowCount);
		try
		{
			using SqliteDataReader reader = command.ExecuteReader();
			if (reader.FieldCount == 0)
				return new StatementResult(null, reader.RecordsAffected);
			// Declared types only; an expression's type comes from its values.
			string[] declared = reader.GetSchemaTable().Rows.Cast<System.Data.DataRow>().Select(row => row["DataTypeName"] as string ?? "").ToArray();
			List<object[]> raw = new();
			while (reader.Read())
			{
				object[] values = new object[reader.FieldCount];
				reader.GetValues(values);
				raw.Add(values.Select(v => v is DBNull ? null : v).ToArray());
			}
			List<(string, TdsTypeInfo)> columns = new();
			for (int i = 0; i < reader.FieldCount; i++)
				columns.Add((reader.GetName(i), ColumnType(declared[i], raw.Select(row => row[i]))));
			foreach (object[] row in raw)
				for (int i = 0; i < row.Length; i++)
					row[i] = ToTdsValue(columns[i].Item2, row[i]);
			return new StatementResult(new ResultSet(columns, raw), -1);
		}
		catch (SqliteException e)
		{
			// Every SQLite failure becomes error 50000, whereas SQL Server gives each error its
			// own number.
			throw new SqlError(50000, e.Message.Replace("SQLite Error", "Error"));
		}
	}

	object Scalar(string p_sql, Dictionary<string, object> p_parameters)
	{
		using SqliteCommand command = Command(p_sql, p_parameters, 0);
		return command.ExecuteScalar() is object value && value is not DBNull ? value : null;
	}

	void Run(string p_sql, Dictionary<string, object> p_parameters = null)
	{
		using SqliteCommand command = Command(p_sql, p_parameters ?? new(), 0);
		command.ExecuteNonQuery();
	}

	/// <summary>A command with the variables that its text names bound.</summary>
	SqliteCommand Command(string p_sql, Dictionary<string, object> p_variables, int p_rowCount)
	{
		SqliteCommand command = m_connection.CreateCommand();
		command.CommandText = p_sql;
		foreach (string name in Regex.Matches(p_sql, @"(?<!@)@(\w+)").Select(m => m.Groups[1].Value).Distinct(StringComparer.OrdinalIgnoreCase))
		{
			if (name.Equals("__rowcount", StringComparison.OrdinalIgnoreCase))
				command.Parameters.AddWithValue("@" + name, p_rowCount);
			else if (p_variables.TryGetValue(name, out object value))
				command.Parameters.AddWithValue("@" + name, ToSqliteValue(value));
			else if (!Regex.IsMatch(p_sql, $"'[^']*@{name}[^']*'"))
				throw new SqlError(137, $"Must declare the scalar variable \"@{name}\".");
		}
		return command;
	}

	static object ToSqliteValue(object p_value) => p_value switch
	{
		null => DBNull.Value,
		Guid guid => guid.ToString("D").ToUpperInvariant(),
		DateTime date => date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
		bool flag => flag ? 1 : 0,
		_ => p_value
	};

	/// <summary>A declared default: NULL, a quoted string or a number.</summary>
	static object Literal(string p_text)
	{
		if (p_text.StartsWith("'"))
			return p_text.Substring(1, p_text.Length - 2).Replace("''", "'");
		if (p_text.Equals("NULL", StringComparison.OrdinalIgnoreCase))
			return null;
		return long.TryParse(p_text, out long number) ? number : double.Parse(p_text, CultureInfo.InvariantCulture);
	}

	/// <summary>The TDS type of a column from its declared type, else from its values.</summary>
	static TdsTypeInfo ColumnType(string p_declared, IEnumerable<object> p_values)
	{
		string declared = p_declared.ToUpperInvariant();
		object sample = p_values.FirstOrDefault(v => v != null);
		if (declared.Contains("UNIQUEIDENTIFIER"))
			return new(TdsType.Guid, 16);
		if (declared.StartsWith("DATE"))
			return new(TdsType.DateTimeN, 8);
		if (declared == "BIT")
			return new(TdsType.BitN, 1);
		if (declared.Contains("INT") || (declared == "" && sample is long))
			return new(TdsType.IntN, p_values.All(v => v == null || v is not long l || (l >= int.MinValue && l <= int.MaxValue)) && declared != "BIGINT" ? 4 : 8);
		if (declared.Contains("FLOAT") || declared.Contains("REAL") || declared.Contains("DOUBLE") || (declared == "" && sample is double))
			return new(TdsType.FloatN, 8);
		if (declared.Contains("BINARY") || declared.Contains("BLOB") || (declared == "" && sample is byte[]))
			return new(TdsType.VarBinary, 0xFFFF);
		return new(TdsType.NVarChar, 0xFFFF);
	}

	static object ToTdsValue(TdsTypeInfo p_type, object p_value)
	{
		if (p_value == null)
			return null;
		return p_type.Type switch
		{
			TdsType.Guid => p_value is byte[] bytes ? new Guid(bytes) : Guid.Parse(p_value.ToString()),
			TdsType.DateTimeN => DateTime.Parse(p_value.ToString(), CultureInfo.InvariantCulture),
			TdsType.BitN => Convert.ToInt64(p_value) != 0,
			TdsType.VarBinary => p_value as byte[] ?? System.Text.Encoding.UTF8.GetBytes(p_value.ToString()),
			TdsType.NVarChar => Convert.ToString(p_value, CultureInfo.InvariantCulture),
			_ => p_value
		};
	}
}
