/*
 * Checks rules that the SQL data-access base class applies while it fills SqlParameter values,
 * checks search values and handles transactions, with no server opened by the calls asserted on.
 * Probe exposes the protected methods that fill parameters from an object's properties or from
 * SearchParameters. Parameters builds a collection shaped like a stored procedure's, with a
 * return-value parameter first. Each test fills such a collection from a Row or from search
 * values, then inspects the values, the Errors list or the BaseException thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.BaseObjects.DataAccess;
using Xunit;

namespace Weldetra.Tests
{
	/// <summary>Rules of BaseDataAccessClassSQL that need no server.</summary>
	public class DataAccessRuleTests
	{
		class Probe : BaseDataAccessClassSQL
		{
			public Probe(BaseDataAccessOptions p_options) : base(p_options) { }
			public void Fill(Object p_source, SqlParameterCollection p_parameters, BaseColumnTranslationCollection p_translations)
			{
				LoadParametersFromObject(p_source, p_parameters, p_translations);
			}
			public void Search(SqlParameterCollection p_parameters) { LoadSearchParameters(p_parameters); }
			/// <summary>
			/// No translations are passed, and the tests check the task's status straight after the
			/// call, so these fills must already be complete when the task is returned.
			/// </summary>
			public Task FillAsync(Object p_source, SqlParameterCollection p_parameters) { return LoadParametersFromObjectAsync(p_source, p_parameters, null); }
			public Task SearchAsync(SqlParameterCollection p_parameters) { return LoadSearchParametersAsync(p_parameters); }
		}

		class Row
		{
			public String Title { get; set; }
			public Byte[] Data { get; set; }
			public DateTime Created { get; set; }
		}

		static Probe NewProbe(ConnectionTypeOptions p_type = ConnectionTypeOptions.DirectToDatabase)
		{
			return new Probe(new BaseDataAccessOptions { ConnectionType = p_type, ConnectionString = "Data Source=127.0.0.1,9" });
		}

		static SqlParameterCollection Parameters(params SqlParameter[] p_parameters)
		{
			SqlCommand command = new SqlCommand();
			// The return value comes first, as it does in a collection read from a stored
			// procedure; the Row has no property of that name.
			command.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
			command.Parameters.AddRange(p_parameters);
			return command.Parameters;
		}

		[Fact]
		public void SizeChecksRefuseLongValuesUnlessSizeIsMinusOne()
		{
			// 1200 characters against a 50-character parameter: the message must give both lengths
			// and quote only the first 1000 characters, followed by " ...".
			Row row = new Row { Title = new String('x', 1200), Data = new Byte[3] };
			BaseException e = Assert.Throws<BaseException>(() => NewProbe().Fill(row, Parameters(new SqlParameter("@Title", SqlDbType.NVarChar, 50, "Title")), null));
			Assert.Contains("up to 50 characters, string is 1200", e.Message);
			Assert.Contains("\"" + new String('x', 1000) + " ...\"", e.Message);

			// Binary values are measured too: 3 bytes against a size of 2 throws.
			Assert.Throws<BaseException>(() => NewProbe().Fill(row, Parameters(new SqlParameter("@Data", SqlDbType.VarBinary, 2, "Data")), null));

			// A size of -1 turns the check off; Assert.Same shows that the very same byte array
			// becomes the value.
			SqlParameterCollection parameters = Parameters(new SqlParameter("@Title", SqlDbType.NVarChar, -1, "Title"), new SqlParameter("@Data", SqlDbType.VarBinary, -1, "Data"));
			NewProbe().Fill(row, parameters, null);
			Assert.Equal(row.Title, parameters["@Title"].Value);
			Assert.Same(row.Data, parameters["@Data"].Value);
		}

		[Fact]
		public void MinDateIsSentAsNullAndTranslationsPickTheProperty()
		{
			// DateTime.MinValue stands for no date, so @Created must get DBNull. The translation
			// makes @Caption, whose source column is Caption, take its value from the Title
			// property.
			Row row = new Row { Title = "kept", Created = DateTime.MinValue };
			BaseColumnTranslationCollection translations = new BaseColumnTranslationCollection();
			translations.Add(new BaseColumnTranslation("Caption", "Title"));
			SqlParameterCollection parameters = Parameters(new SqlParameter("@Caption", SqlDbType.NVarChar, 10, "Caption"), new SqlParameter("@Created", SqlDbType.DateTime, 8, "Created"));

			NewProbe().Fill(row, parameters, translations);
			Assert.Equal("kept", parameters["@Caption"].Value);
			Assert.Equal(DBNull.Value, parameters["@Created"].Value);

			// A real date passes through unchanged, and filling the same collection again replaces
			// the earlier DBNull.
			row.Created = new DateTime(2020, 5, 1);
			NewProbe().Fill(row, parameters, translations);
			Assert.Equal(row.Created, parameters["@Created"].Value);
			Assert.Equal(TaskStatus.RanToCompletion, NewProbe().FillAsync(row, Parameters(new SqlParameter("@Title", SqlDbType.NVarChar, 10, "Title"))).Status);
		}

		[Fact]
		public void UnusedSearchValueIsListedAndThrownAndGuidIsParsed()
		{
			Probe probe = NewProbe();
			Guid id = Guid.NewGuid();
			// The Guid is set as text, and @Key is UniqueIdentifier, so the search loader must
			// parse it back into a Guid.
			probe.SearchParameters.Set("Key", id.ToString());
			// No parameter is named Nobody, so the loader records one error naming it and throws a
			// message listing "(Nobody)"; @Key is still checked after the throw, so values matched
			// before the failure stay set.
			probe.SearchParameters.Set("Nobody", "1");
			SqlParameterCollection parameters = Parameters(new SqlParameter("@Key", SqlDbType.UniqueIdentifier, 16, "Key"));

			BaseException e = Assert.Throws<BaseException>(() => probe.Search(parameters));
			Assert.Contains("(Nobody)", e.Message);
			Assert.Equal("Parameter Nobody is not being used by the stored procedure.", Assert.Single(probe.Errors).Message);
			Assert.Equal(id, parameters["@Key"].Value);

			// With the unmatched value removed, the async search must complete at once.
			probe.SearchParameters.Remove("Nobody");
			Assert.Equal(TaskStatus.RanToCompletion, probe.SearchAsync(parameters).Status);
		}

		[Fact]
		public void TransactionsAreRefusedForARemoteConnection()
		{
			// On a remote data connection each of the three transaction calls returns false and
			// adds one error, three in all.
			Probe probe = NewProbe(ConnectionTypeOptions.RemoteDataConnection);
			Assert.False(probe.BeginTransaction());
			Assert.False(probe.CommitTransaction());
			Assert.False(probe.RollbackTransaction());
			Assert.Equal(3, probe.Errors.Count);
		}
	}
}
