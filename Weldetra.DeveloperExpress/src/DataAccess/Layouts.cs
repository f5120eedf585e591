using System;
using System.Data;
using System.Data.SqlClient;
using Weldetra.DeveloperExpress.BusinessObjects;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.BaseObjects.DataAccess;

namespace Weldetra.DeveloperExpress.DataAccess
{
	/// <summary>
	/// Reads and writes grid layouts through the layouts procedures (Database/Layouts.sql).
	/// </summary>
	[Serializable]
	[System.CLSCompliant(true)]
	public class Layouts : BaseDataAccessClassSQL
	{
		public Layouts(BaseDataAccessOptions p_options) : base(p_options) { }

		/// <summary>The layouts that the search values (LayoutKey, UserKey, MachineKey) select, partly
		/// loaded: without their data.</summary>
		public BaseResult Lookup()
		{
			return Execute("LayoutsLookup", null, reader =>
			{
				LayoutCollection layouts = new LayoutCollection();
				while (reader.Read())
				{
					Layout layout = Read(reader);
					layout.LoadedState = BaseClass.LoadedStates.PartiallyLoaded;
					layouts.Add(layout);
				}
				return layouts;
			});
		}

		/// <summary>One layout, fully loaded.</summary>
		public BaseResult Load(int p_layoutId)
		{
			SearchParameters.Set("LayoutID", p_layoutId.ToString());
			BaseResult result = Execute("LayoutsLoad", null, reader => reader.Read() ? Read(reader) : null);
			if (result.ResultType == BaseResult.ResultTypes.Success && result.Data == null)
				return new BaseResult(-1, string.Format("Layout {0} was not found.", p_layoutId), null);
			return result;
		}

		/// <summary>Inserts a new layout, which then has its LayoutID, or updates a stored one.</summary>
		public BaseResult Save(Layout p_layout)
		{
			BaseResult result = Execute(p_layout.IsNew() ? "LayoutsInsert" : "LayoutsUpdate", p_layout, null);
			if (result.ResultType == BaseResult.ResultTypes.Success)
			{
				p_layout.LayoutID = (int)result.Data;
				p_layout.Modified = false;
			}
			return result;
		}

		public BaseResult Delete(int p_layoutId)
		{
			SearchParameters.Set("LayoutID", p_layoutId.ToString());
			return ExecuteStoredProc("LayoutsDelete");
		}

		static Layout Read(SqlDataReader p_reader)
		{
			Layout layout = new Layout();
			for (int i = 0; i < p_reader.FieldCount; i++)
			{
				if (!p_reader.IsDBNull(i))
					layout.SetProperty(p_reader.GetName(i), p_reader.GetValue(i));
			}
			layout.Modified = false;
			return layout;
		}

		/// <summary>Runs a procedure with its parameters from the schema, filled from the object or,
		/// without one, from the search values. With a reader, its answer is the result's data;
		/// else the return value is, and a negative one is an error.</summary>
		BaseResult Execute(string p_procedure, object p_source, Func<SqlDataReader, object> p_read)
		{
			SqlCommand command = new SqlCommand(string.Format("[{0}]", p_procedure), Connection);
			command.CommandType = CommandType.StoredProcedure;
			command.CommandTimeout = Options.CommandTimeout;
			CreateParameterList(command);
			if (p_source == null)
				LoadSearchParameters(command.Parameters);
			else
				LoadParametersFromObject(p_source, command.Parameters, null);

			object data;
			try
			{
				if (UseSharedConnection == false)
					Connection.Open();
				command.Transaction = Transaction;
				if (p_read == null)
				{
					command.ExecuteNonQuery();
					data = command.Parameters["@RETURN_VALUE"].Value;
				}
				else
				{
					using (SqlDataReader reader = command.ExecuteReader())
						data = p_read(reader);
				}
			}
			catch (SqlException e)
			{
				return new BaseResult(-1, "Database Error Encountered.  Error: " + e.Message, null);
			}
			finally
			{
				if (UseSharedConnection == false)
					Connection.Close();
			}

			if (p_read == null && (int)data < 0)
				return new BaseResult((int)data, string.Format("Error Returned from Stored Procedure {0}", p_procedure), null);
			return new BaseResult(0, "", data);
		}
	}
}
