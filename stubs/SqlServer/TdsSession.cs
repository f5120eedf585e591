// Part of the SQL Server stand-in (see Program.cs): one client connection, read as TDS
// messages (pre-login, login, SQL batch, RPC, transaction manager, attention) and answered.
using System.Text;

namespace SqlServerStandIn;

class TdsSession(Stream p_stream, string p_dataFile)
{
	const int PacketSize = 4096;
	const ushort ExecuteSqlProcId = 10;
	long m_transactionId;

	public void Run()
	{
		using SqlEngine engine = new SqlEngine(p_dataFile);
		while (ReadMessage(out byte type, out byte status, out byte[] data))
		{
			TdsWriter answer = new TdsWriter();
			if ((status & 0x18) != 0)
			{
				// The client reuses a pooled connection: its open work is dropped.
				engine.Rollback();
				answer.EnvChange(18, Array.Empty<byte>(), Array.Empty<byte>());
			}
			switch (type)
			{
				case 0x12: PreLoginAnswer().Send(p_stream); continue;
				case 0x10: Login(answer, data); break;
				case 0x01: Batch(answer, engine, data); break;
				case 0x03: Rpc(answer, engine, data); break;
				case 0x0E: TransactionRequest(answer, engine, data); break;
				case 0x06: answer.Done(0xFD, 0x20, 0); break;
				default: return;
			}
			answer.Send(p_stream, PacketSize);
		}
	}

	bool ReadMessage(out byte p_type, out byte p_status, out byte[] p_data)
	{
		MemoryStream data = new MemoryStream();
		byte[] header = new byte[8];
		p_type = p_status = 0;
		do
		{
			if (!ReadExactly(header))
			{
				p_data = null;
				return false;
			}
			p_type = header[0];
			p_status = (byte)(p_status | header[1]);
			byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
			if (!ReadExactly(body))
			{
				p_data = null;
				return false;
			}
			data.Write(body);
		} while ((header[1] & 0x01) == 0);
		p_data = data.ToArray();
		return true;
	}

	bool ReadExactly(byte[] p_buffer)
	{
		try
		{
			p_stream.ReadExactly(p_buffer);
			return true;
		}
		catch (Exception e) when (e is EndOfStreamException or IOException)
		{
			return false;
		}
	}

	/// <summary>Version 15.0, no encryption (the client then sends the login in the clear), no
	/// instance, no MARS.</summary>
	static TdsWriter PreLoginAnswer()
	{
		TdsWriter w = new TdsWriter();
		byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
		int offset = options.Length * 5 + 1;
		for (int i = 0; i < options.Length; i++)
		{
			w.Byte(i);
			w.Byte(offset >> 8); w.Byte(offset);
			w.Byte(options[i].Length >> 8); w.Byte(options[i].Length);
			offset += options[i].Length;
		}
		w.Byte(0xFF);
		foreach (byte[] option in options)
			w.Bytes(option);
		return w;
	}

	void Login(TdsWriter p_answer, byte[] p_data)
	{
		int offset = BitConverter.ToUInt16(p_data, 68), length = BitConverter.ToUInt16(p_data, 70);
		string database = length == 0 ? "master" : Encoding.Unicode.GetString(p_data, offset, length * 2);
		p_answer.EnvChange(1, database, "master");
		p_answer.EnvChange(7, TdsWriter.Collation, Array.Empty<byte>());
		p_answer.LoginAck();
		p_answer.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
		p_answer.Done(0xFD, 0, 0);
	}

	/// <summary>The message after its ALL_HEADERS.</summary>
	static int SkipHeaders(byte[] p_data) => BitConverter.ToInt32(p_data, 0);

	void Batch(TdsWriter p_answer, SqlEngine p_engine, byte[] p_data)
	{
		int start = SkipHeaders(p_data);
		string sql = Encoding.Unicode.GetString(p_data, start, p_data.Length - start);
		Answer(p_answer, () => p_engine.ExecuteBatch(sql), false, null);
	}

	void Rpc(TdsWriter p_answer, SqlEngine p_engine, byte[] p_data)
	{
		TdsReader reader = new TdsReader(p_data, SkipHeaders(p_data));
		int nameLength = reader.UShort();
		string procedure = nameLength == 0xFFFF ? null : reader.String(nameLength);
		int procId = nameLength == 0xFFFF ? reader.UShort() : 0;
		reader.UShort();
		List<(string Name, bool ByRef, TdsTypeInfo Type, object Value)> parameters = new();
		while (!reader.AtEnd)
			parameters.Add(reader.Parameter());
		Dictionary<string, object> values = parameters.Where(p => p.Name != "").ToDictionary(p => p.Name.TrimStart('@'), p => p.Value, StringComparer.OrdinalIgnoreCase);
		Func<ExecutionResult> run;
		if (procedure == null && procId == ExecuteSqlProcId)
		{
			string statement = (string)parameters[0].Value;
			values.Remove("stmt");
			values.Remove("params");
			run = () => p_engine.ExecuteBatch(statement, values);
		}
		else if (procedure == null)
			run = () => throw new SqlError(2812, $"Could not find stored procedure with id {procId}.");
		else
			run = () => p_engine.ExecuteProcedure(procedure, values);
		Answer(p_answer, run, true, parameters);
	}

	/// <summary>Writes what a batch or procedure gave, or the error it raised.</summary>
	static void Answer(TdsWriter p_answer, Func<ExecutionResult> p_run, bool p_isRpc, List<(string Name, bool ByRef, TdsTypeInfo Type, object Value)> p_parameters)
	{
		int doneToken = p_isRpc ? 0xFF : 0xFD;
		ExecutionResult result;
		try
		{
			result = p_run();
		}
		catch (SqlError e)
		{
			p_answer.Error(e.Number, e.Message);
			p_answer.Done(p_isRpc ? 0xFE : 0xFD, 0x02, 0);
			return;
		}
		foreach (StatementResult statement in result.Statements)
		{
			if (statement.Rows == null)
			{
				p_answer.Done(doneToken, 0x11, statement.RowsAffected);
				continue;
			}
			p_answer.ColumnMetadata(statement.Rows.Columns);
			List<TdsTypeInfo> types = statement.Rows.Columns.Select(c => c.Type).ToList();
			foreach (object[] row in statement.Rows.Rows)
				p_answer.Row(types, row);
			p_answer.Done(doneToken, 0x11, statement.Rows.Rows.Count);
		}
		if (!p_isRpc)
		{
			p_answer.Done(0xFD, 0, 0);
			return;
		}
		p_answer.ReturnStatus(result.ReturnStatus);
		for (int i = 0; i < p_parameters.Count; i++)
		{
			var parameter = p_parameters[i];
			if (parameter.ByRef)
				p_answer.ReturnValue(i, parameter.Name, parameter.Type, result.Variables.GetValueOrDefault(parameter.Name.TrimStart('@')));
		}
		p_answer.Done(0xFE, 0, 0);
	}

	/// <summary>Begin (5), commit (7) and rollback (8) of the session's transaction.</summary>
	void TransactionRequest(TdsWriter p_answer, SqlEngine p_engine, byte[] p_data)
	{
		int request = BitConverter.ToUInt16(p_data, SkipHeaders(p_data));
		byte[] descriptor = BitConverter.GetBytes(m_transactionId);
		try
		{
			switch (request)
			{
				case 5:
					p_engine.Begin();
					p_answer.EnvChange(8, BitConverter.GetBytes(++m_transactionId), Array.Empty<byte>());
					break;
				case 7:
					p_engine.Commit();
					p_answer.EnvChange(9, Array.Empty<byte>(), descriptor);
					break;
				case 8:
					p_engine.Rollback();
					p_answer.EnvChange(10, Array.Empty<byte>(), descriptor);
					break;
				default:
					throw new SqlError(3903, $"Transaction request {request} is not supported.");
			}
			p_answer.Done(0xFD, 0, 0);
		}
		catch (SqlError e)
		{
			p_answer.Error(e.Number, e.Message);
			p_answer.Done(0xFD, 0x02, 0);
		}
	}
}

/// <summary>Reads the parameters of an RPC request: name, status, type and value.</summary>
class TdsReader(byte[] p_data, int p_position)
{
	int m_position = p_position;

	public bool AtEnd => m_position >= p_data.Length;
	public byte Byte() => p_data[m_position++];
	public int UShort() { m_position += 2; return BitConverter.ToUInt16(p_data, m_position - 2); }
	public byte[] Bytes(int p_count) { m_position += p_count; return p_data[(m_position - p_count)..m_position]; }
	public string String(int p_chars) => Encoding.Unicode.GetString(Bytes(p_chars * 2));

	public (string, bool, TdsTypeInfo, object) Parameter()
	{
		string name = String(Byte());
		bool byRef = (Byte() & 0x01) != 0;
		byte type = Byte();
		switch (type)
		{
			case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24:
			{
				int length = Byte();
				byte[] value = Bytes(Byte());
				return (name, byRef, new TdsTypeInfo((TdsType)type, length), value.Length == 0 ? null : FixedValue(type, value));
			}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
			{
				int length = UShort();
				if (type != 0xA5 && type != 0xAD)
					Bytes(5);
				byte[] value = length == 0xFFFF ? PartlyLengthPrefixed() : (UShort() is int size && size == 0xFFFF ? null : Bytes(size));
				bool unicode = type == 0xE7 || type == 0xEF;
				TdsTypeInfo info = new TdsTypeInfo(type is 0xA5 or 0xAD ? TdsType.VarBinary : unicode ? TdsType.NVarChar : TdsType.VarChar, length);
				object text = value == null ? null : type is 0xA5 or 0xAD ? value : unicode ? Encoding.Unicode.GetString(value) : Encoding.UTF8.GetString(value);
				return (name, byRef, info, text);
			}
			default:
				throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported.");
		}
	}

	byte[] PartlyLengthPrefixed()
	{
		long total = BitConverter.ToInt64(Bytes(8));
		if (total == -1)
			return null;
		MemoryStream value = new MemoryStream();
		for (int chunk = BitConverter.ToInt32(Bytes(4)); chunk != 0; chunk = BitConverter.ToInt32(Bytes(4)))
			value.Write(Bytes(chunk));
		return value.ToArray();
	}

	static object FixedValue(byte p_type, byte[] p_value) => p_type switch
	{
		0x26 => p_value.Length switch { 1 => p_value[0], 2 => BitConverter.ToInt16(p_value), 4 => BitConverter.ToInt32(p_value), _ => BitConverter.ToInt64(p_value) },
		0x68 => p_value[0] != 0,
		0x6D => p_value.Length == 4 ? BitConverter.ToSingle(p_value) : BitConverter.ToDouble(p_value),
		0x24 => new Guid(p_value),
		_ => p_value.Length == 4
			? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(p_value)).AddMinutes(BitConverter.ToUInt16(p_value, 2))
			: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(p_value)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(p_value, 4) / 0.3))
	};
}
