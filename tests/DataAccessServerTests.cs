/*
 * Runs the SQL data-access base class against the server of the shared SqlServerFixture, using the
 * Layouts table and the LayoutsInsert and LayoutsDelete procedures. Calls exposes the protected
 * methods that run a stored procedure, run a SQL statement or fill a procedure's parameters from
 * an object. New gives a fresh instance, optionally with procedure schemas cached. Each test tags
 * the rows it inserts with its own LayoutKey in m_key, and Titles reads back only those rows, so
 * tests sharing the database see none of each other's rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.BaseObjects.DataAccess;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>BaseDataAccessClassSQL against the SQL Server stand-in.</summary>
	[Collection("SqlServer")]
	public class DataAccessServerTests
	{
		class Calls : BaseDataAccessClassSQL
		{
			public Calls(BaseDataAccessOptions p_options) : base(p_options) { }
			public Calls(SqlConnection p_connection, SqlTransaction p_transaction, BaseDataAccessOptions p_options) : base(p_connection, p_transaction, p_options) { }
			public BaseResult Proc(String p_name) { return ExecuteStoredProc(p_name); }
			public BaseResult Sql(String p_sql) { return ExecuteSqlStatement(p_sql); }
			public SqlParameterCollection Fill(String p_name, Object p_source)
			{
				// CreateParameterList puts the procedure's parameters into the command, and they
				// then take values from the object's properties of the same names; the test below
				// checks their SQL types.
				SqlCommand command = new SqlCommand("[" + p_name + "]");
				CreateParameterList(command);
				LoadParametersFromObject(p_source, command.Parameters, null);
				return command.Parameters;
			}
		}

		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test gets its own key.
		/// </summary>
		readonly String m_key = "Tests." + Guid.NewGuid().ToString("N");
		readonly BaseDataAccessOptions m_options;

		public DataAccessServerTests(SqlServerFixture p_server)
		{
			m_options = new BaseDataAccessOptions { ConnectionString = p_server.ConnectionString };
		}

		Calls New(Boolean p_cacheSchema = false)
		{
			return new Calls(new BaseDataAccessOptions { ConnectionString = m_options.ConnectionString, CacheSchema = p_cacheSchema });
		}

		Object Titles()
		{
			// Joins the titles under this test's key into one comma-separated value, e.g. "A,B".
			return New().Sql("SELECT STRING_AGG(LayoutTitle, ',') FROM Layouts WHERE LayoutKey = '" + m_key + "'").Data;
		}

		String Insert(String p_title)
		{
			return "INSERT INTO Layouts (LayoutTitle, LayoutKey) VALUES ('" + p_title + "', '" + m_key + "')";
		}

		[Fact]
		public void StoredProcedureGetsItsParametersFromTheSchemaWithAndWithoutCache()
		{
			Calls insert = New();
			insert.SearchParameters.Set("LayoutTitle", "Mine");
			insert.SearchParameters.Set("LayoutKey", m_key);
			// Search values are all text; the procedure's DefaultLayout and DateCreated parameters
			// must turn "True" and "2026-12-14 10:30:00" into a bool and a DateTime, as the reads
			// below check.
			insert.SearchParameters.Set("DefaultLayout", "True");
			insert.SearchParameters.Set("DateCreated", "2026-12-14 10:30:00");
			BaseResult inserted = insert.Proc("LayoutsInsert");
			Assert.Equal(BaseResult.ResultTypes.Success, inserted.ResultType);
			// Without CacheSchema, the procedure's parameters are not kept in the static
			// ParameterCache.
			Assert.False(BaseDataAccessSchemaCache.ParameterCache.ContainsKey("[LayoutsInsert]"));
			Assert.Equal(true, New().Sql("SELECT DefaultLayout FROM Layouts WHERE LayoutID = " + inserted.Data).Data);
			Assert.Equal(new DateTime(2026, 12, 14, 10, 30, 0), New().Sql("SELECT DateCreated FROM Layouts WHERE LayoutID = " + inserted.Data).Data);

			// The same row is deleted twice with caching on: the first delete succeeds and the
			// second gives ResultsAreInvalid. After that the cache holds "[LayoutsDelete]" with
			// the single entry @LayoutID.
			for (Int32 i = 0; i < 2; i++)
			{
				Calls delete = New(true);
				delete.SearchParameters.Set("LayoutID", inserted.Data.ToString());
				BaseResult deleted = delete.Proc("LayoutsDelete");
				Assert.Equal(i == 0 ? BaseResult.ResultTypes.Success : BaseResult.ResultTypes.ResultsAreInvalid, deleted.ResultType);
			}
			Assert.Equal("@LayoutID", Assert.Single(BaseDataAccessSchemaCache.ParameterCache["[LayoutsDelete]"]).ParameterName);
		}

		[Fact]
		public void StringParametersAreCheckedInCharactersAndMaxLengthIsNotChecked()
		{
			String procedure = "Sized" + Guid.NewGuid().ToString("N");
			// The procedure limits LayoutTitle to nvarchar(5) and leaves LayoutKey at
			// nvarchar(max), so the 5000-character key must pass unchecked.
			New().Sql("CREATE PROCEDURE " + procedure + " @LayoutTitle nvarchar(5), @LayoutKey nvarchar(max) AS " +
				"INSERT INTO Layouts (LayoutTitle, LayoutKey) VALUES (@LayoutTitle, @LayoutKey); RETURN SCOPE_IDENTITY()");
			String key = m_key + new String('k', 5000);

			Calls insert = New();
			insert.SearchParameters.Set("LayoutTitle", "Fives");
			insert.SearchParameters.Set("LayoutKey", key);
			BaseResult inserted = insert.Proc(procedure);
			Assert.Equal(BaseResult.ResultTypes.Success, inserted.ResultType);
			Assert.Equal(key, New().Sql("SELECT LayoutKey FROM Layouts WHERE LayoutID = " + inserted.Data).Data);

			insert = New();
			insert.SearchParameters.Set("LayoutTitle", "Sixes!");
			// Running the procedure reports "Value Truncated!": nvarchar(5) is 10 bytes, yet 6
			// characters fail, so the length is counted in characters.
			Assert.Contains("Value Truncated!  Database only supports up to 5 characters, string is 6", Assert.Throws<BaseException>(() => insert.Proc(procedure)).Message);

			New().Fill(procedure, new { LayoutTitle = "Fives", LayoutKey = key });
			BaseException e = Assert.Throws<BaseException>(() => New().Fill(procedure, new { LayoutTitle = "Sixes!", LayoutKey = key }));
			// Filling from an object applies the same limit with the "Value Would be Truncated!"
			// wording.
			Assert.Contains("Value Would be Truncated!  Database only supports up to 5 characters, string is 6", e.Message);

			procedure = "Typed" + Guid.NewGuid().ToString("N");
			New().Sql("CREATE PROCEDURE " + procedure + " @Price numeric(10, 2), @Born datetime2, @Seen datetimeoffset AS RETURN 0");
			// Parameters keep the SQL types given by the schema (numeric becomes Decimal, and so
			// on), and a DateTime is accepted for the datetimeoffset parameter.
			SqlParameterCollection filled = New().Fill(procedure, new { Price = 12.5m, Born = new DateTime(2020, 1, 2), Seen = new DateTime(2026, 12, 14) });
			Assert.Equal(new[] { SqlDbType.Decimal, SqlDbType.DateTime2, SqlDbType.DateTimeOffset }, new[] { "@Price", "@Born", "@Seen" }.Select(name => filled[name].SqlDbType).ToArray());
			Assert.Equal(12.5m, filled["@Price"].Value);
			Assert.Equal(new DateTime(2020, 1, 2), filled["@Born"].Value);
		}

		[Fact]
		public void NegativeReturnValueAndDatabaseErrorBecomeInvalidResults()
		{
			Calls delete = New();
			// LayoutsDelete with id -5 must give ResultsAreInvalid, a message naming the
			// procedure, and null Data.
			delete.SearchParameters.Set("LayoutID", "-5");
			BaseResult result = delete.Proc("LayoutsDelete");
			Assert.Equal(BaseResult.ResultTypes.ResultsAreInvalid, result.ResultType);
			Assert.Equal("Error Returned from Stored Procedure LayoutsDelete", result.Message);
			Assert.Null(result.Data);

			Calls insert = New();
			// LayoutTitle is left out, so the server's error, which names it, comes back as an
			// invalid result, not as an exception.
			insert.SearchParameters.Set("LayoutKey", m_key);
			result = insert.Proc("LayoutsInsert");
			Assert.Equal(BaseResult.ResultTypes.ResultsAreInvalid, result.ResultType);
			Assert.StartsWith("Database Error Encountered.  Error: ", result.Message);
			Assert.Contains("LayoutTitle", result.Message);
		}

		[Fact]
		public void SqlStatementIsCommittedOrRolledBackOnItsOwn()
		{
			Assert.Equal(BaseResult.ResultTypes.Success, New().Sql(Insert("Kept")).ResultType);
			// The failing batch is undone as a whole, so "Lost" disappears while "Kept", run as a
			// statement of its own before it, remains.
			BaseResult failed = New().Sql(Insert("Lost") + "; INSERT INTO NoSuchTable VALUES (1)");
			Assert.Equal(BaseResult.ResultTypes.ResultsAreInvalid, failed.ResultType);
			Assert.Contains("NoSuchTable", failed.Message);
			Assert.Equal("Kept", Titles());
		}

		[Fact]
		public void TransactionOverSeveralCallsIsCommittedOrRolledBack()
		{
			Calls calls = New();
			Assert.True(calls.BeginTransaction());
			// A second BeginTransaction on the same instance returns false and records exactly one
			// error.
			Assert.False(calls.BeginTransaction());
			Assert.Equal("Transaction already started", Assert.Single(calls.Errors).Message);
			calls.Sql(Insert("A"));
			calls.Sql(Insert("B"));
			Assert.True(calls.CommitTransaction());

			Assert.True(calls.BeginTransaction());
			calls.Sql(Insert("C"));
			calls.SearchParameters.Set("LayoutID", "-1");
			// A failed procedure does not end the transaction: the SELECT on the same instance
			// still sees C, and the rollback removes only C.
			Assert.Equal(BaseResult.ResultTypes.ResultsAreInvalid, calls.Proc("LayoutsDelete").ResultType);
			Assert.Equal("A,B,C", calls.Sql("SELECT STRING_AGG(LayoutTitle, ',') FROM Layouts WHERE LayoutKey = '" + m_key + "'").Data);
			Assert.True(calls.RollbackTransaction());
			Assert.Equal("A,B", Titles());

			// Given a connection and transaction from outside, the instance uses them and leaves
			// the connection open after it is disposed; the caller's commit keeps D.
			using (SqlConnection connection = new SqlConnection(m_options.ConnectionString))
			{
				connection.Open();
				SqlTransaction transaction = connection.BeginTransaction();
				using (Calls shared = new Calls(connection, transaction, m_options))
					shared.Sql(Insert("D"));
				Assert.Equal(ConnectionState.Open, connection.State);
				transaction.Commit();
			}
			Assert.Equal("A,B,D", Titles());
		}
	}
}
