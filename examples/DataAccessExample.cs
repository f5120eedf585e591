/*
 * Runs layout rows of one grid key through a local subclass of the SQL data-access base: it
 * inserts a row by statement, counts it, deletes it twice through the LayoutsDelete procedure,
 * then inserts rows across a committed and a rolled-back transaction and reads their titles back.
 * Each run uses a new key, so the queries see only that run's rows. It returns 1 when the first
 * insert fails or when the transaction instance recorded errors, else 0.
 */
using System;
using System.Configuration;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.BaseObjects.DataAccess;

namespace Weldetra.Examples
{
	/// <summary>A data-access class of the caller's, run against the SQL Server stand-in.</summary>
	static class DataAccessExample
	{
		/// <summary>Layout rows of one grid key, through the layouts procedures and plain statements.</summary>
		class LayoutRows : BaseDataAccessClassSQL
		{
			public LayoutRows(BaseDataAccessOptions p_options) : base(p_options) { }

			public BaseResult Delete(Int32 p_layoutId)
			{
				SearchParameters.Set("LayoutID", p_layoutId.ToString());
				return ExecuteStoredProc("LayoutsDelete");
			}

			public BaseResult Run(String p_sql)
			{
				return ExecuteSqlStatement(p_sql);
			}
		}

		public static int Run()
		{
			BaseDataAccessOptions options = new BaseDataAccessOptions { ConnectionString = ConfigurationManager.ConnectionStrings["Weldetra"].ConnectionString };
			// "N" gives 32 hex digits with no braces, so the 40-character key can sit inside the
			// templates without disturbing String.Format, whose only placeholder is the title.
			String key = "Example." + Guid.NewGuid().ToString("N");
			String insert = "INSERT INTO Layouts (LayoutTitle, LayoutKey) VALUES ('{0}', '" + key + "')";
			String titles = "SELECT STRING_AGG(LayoutTitle, ', ') FROM Layouts WHERE LayoutKey = '" + key + "'";

			BaseResult result = new LayoutRows(options).Run(String.Format(insert, "First") + "; SELECT SCOPE_IDENTITY()");
			if (result.ResultType != BaseResult.ResultTypes.Success)
			{
				Console.WriteLine(result.Message);
				return 1;
			}
			Console.WriteLine("Statement inserted layout {0}", result.Data);
			// The statement ends with SELECT SCOPE_IDENTITY(), and the code takes Data as that new
			// id.
			Int32 id = Convert.ToInt32(result.Data);
			Console.WriteLine("Layouts with the key: {0}", new LayoutRows(options).Run("SELECT COUNT(*) FROM Layouts WHERE LayoutKey = '" + key + "'").Data);

			result = new LayoutRows(options).Delete(id);
			Console.WriteLine("LayoutsDelete {0}: {1}, return value {2}", id, result.ResultType, result.Data);
			// Repeats the delete on an id already deleted, and prints the result type and message
			// instead of the return value.
			result = new LayoutRows(options).Delete(id);
			Console.WriteLine("LayoutsDelete {0} again: {1}, \"{2}\"", id, result.ResultType, result.Message);

			LayoutRows rows = new LayoutRows(options);
			rows.BeginTransaction();
			rows.Run(String.Format(insert, "Kept"));
			rows.Run(String.Format(insert, "Also kept"));
			rows.CommitTransaction();
			rows.BeginTransaction();
			rows.Run(String.Format(insert, "Rolled back"));
			// This query runs on rows between its insert and the rollback; the last query uses a
			// new instance, outside that transaction.
			Console.WriteLine("Inside the second transaction: {0}", rows.Run(titles).Data);
			rows.RollbackTransaction();
			Console.WriteLine("After commit and rollback: {0}", new LayoutRows(options).Run(titles).Data);
			foreach (BaseErrorMessage error in rows.Errors)
				Console.WriteLine("Error: " + error.Message);
			return rows.Errors.Count == 0 ? 0 : 1;
		}
	}
}
