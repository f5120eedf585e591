// Part of the SQL Server stand-in (see Program.cs): writes the tokens of a TDS 7.4 answer, from
// the public protocol specification, and sends them in response packets.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A column or value type as TDS sends it.</summary>
enum TdsType : byte
{
	Guid = 0x24, IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F,
	VarBinary = 0xA5, VarChar = 0xA7, NVarChar = 0xE7
}

/// <summary>The type of a column, parameter or return value: its TDS type and declared length
/// (0xFFFF for the max types, sent in chunks).</summary>
record TdsTypeInfo(TdsType Type, int Length)
{
	public bool IsMax => Length == 0xFFFF;
}

class TdsWriter
{
	/// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
	public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	readonly MemoryStream m_buffer = new MemoryStream();
	readonly BinaryWriter m_out;

	public TdsWriter()
	{
		m_out = new BinaryWriter(m_buffer, Encoding.Unicode);
	}

	public void Byte(int p_value) => m_out.Write((byte)p_value);
	public void UShort(int p_value) => m_out.Write((ushort)p_value);
	public void Int(int p_value) => m_out.Write(p_value);
	public void Long(long p_value) => m_out.Write(p_value);
	public void Bytes(byte[] p_value) => m_out.Write(p_value);

	/// <summary>A string with its length in characters in one byte.</summary>
	public void BVarChar(string p_value)
	{
		Byte(p_value.Length);
		Bytes(Encoding.Unicode.GetBytes(p_value));
	}

	/// <summary>A token with a two-byte length before its body.</summary>
	public void Sized(int p_token, Action<TdsWriter> p_body)
	{
		TdsWriter body = new TdsWriter();
		p_body(body);
		byte[] bytes = body.ToArray();
		Byte(p_token);
		UShort(bytes.Length);
		Bytes(bytes);
	}

	public void EnvChange(int p_type, byte[] p_new, byte[] p_old) => Sized(0xE3, w =>
	{
		w.Byte(p_type);
		w.Byte(p_new.Length);
		w.Bytes(p_new);
		w.Byte(p_old.Length);
		w.Bytes(p_old);
	});

	public void EnvChange(int p_type, string p_new, string p_old) => Sized(0xE3, w =>
	{
		w.Byte(p_type);
		w.BVarChar(p_new);
		w.BVarChar(p_old);
	});

	public void LoginAck() => Sized(0xAD, w =>
	{
		w.Byte(1);
		w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
		w.BVarChar("SQL Server stand-in");
		w.Bytes(new byte[] { 15, 0, 7, 208 });
	});

	/// <summary>An error, sent as the client raises it: as a SqlException from class 11 up.</summary>
	public void Error(int p_number, string p_message, string p_procedure = "") => Sized(0xAA, w =>
	{
		w.Int(p_number);
		w.Byte(1);
		w.Byte(16);
		w.UShort(p_message.Length);
		w.Bytes(Encoding.Unicode.GetBytes(p_message));
		w.BVarChar("stand-in");
		w.BVarChar(p_procedure);
		w.Int(1);
	});

	/// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); status 0x01 more, 0x02 error,
	/// 0x10 count, 0x20 attention.</summary>
	public void Done(int p_token, int p_status, long p_rowCount)
	{
		Byte(p_token);
		UShort(p_status);
		UShort(0xC1);
		Long(p_rowCount);
	}

	public void ReturnStatus(int p_value)
	{
		Byte(0x79);
		Int(p_value);
	}

	public void TypeInfo(TdsTypeInfo p_type)
	{
		Byte((byte)p_type.Type);
		switch (p_type.Type)
		{
			case TdsType.VarBinary:
				UShort(p_type.Length);
				break;
			case TdsType.VarChar:
			case TdsType.NVarChar:
				UShort(p_type.Length);
				Bytes(Collation);
				break;
			default:
				Byte(p_type.Length);
				break;
		}
	}

	public void ColumnMetadata(IList<(string Name, TdsTypeInfo Type)> p_columns)
	{
		Byte(0x81);
		UShort(p_columns.Count);
		foreach (var column in p_columns)
		{
			Int(0);
			UShort(0x0001);
			TypeInfo(column.Type);
			BVarChar(column.Name);
		}
	}

	public void Row(IList<TdsTypeInfo> p_types, object[] p_values)
	{
		Byte(0xD1);
		for (int i = 0; i < p_types.Count; i++)
			Value(p_types[i], p_values[i]);
	}

	public void ReturnValue(int p_ordinal, string p_name, TdsTypeInfo p_type, object p_value)
	{
		Byte(0xAC);
		UShort(p_ordinal);
		BVarChar(p_name);
		Byte(1);
		Int(0);
		UShort(0x0001);
		TypeInfo(p_type);
		Value(p_type, p_value);
	}

	/// <summary>A value in the form of its type; null as that type's null.</summary>
	public void Value(TdsTypeInfo p_type, object p_value)
	{
		byte[] bytes = p_value == null ? null : p_type.Type switch
		{
			TdsType.IntN => p_type.Length == 8 ? BitConverter.GetBytes(Convert.ToInt64(p_value)) : BitConverter.GetBytes(Convert.ToInt32(p_value)),
			TdsType.BitN => new[] { (byte)(Convert.ToBoolean(p_value) ? 1 : 0) },
			TdsType.FloatN => BitConverter.GetBytes(Convert.ToDouble(p_value)),
			TdsType.Guid => ((Guid)p_value).ToByteArray(),
			TdsType.DateTimeN => DateTimeBytes((DateTime)p_value),
			TdsType.VarBinary => (byte[])p_value,
			TdsType.VarChar => Encoding.UTF8.GetBytes(p_value.ToString()),
			_ => Encoding.Unicode.GetBytes(p_value.ToString())
		};
		if (p_type.IsMax)
		{
			// Partly length-prefixed: the total, one chunk, and a zero chunk that ends it.
			Long(bytes == null ? -1 : bytes.Length);
			if (bytes == null)
				return;
			if (bytes.Length > 0)
			{
				Int(bytes.Length);
				Bytes(bytes);
			}
			Int(0);
		}
		else if (p_type.Type is TdsType.VarBinary or TdsType.VarChar or TdsType.NVarChar)
		{
			UShort(bytes == null ? 0xFFFF : bytes.Length);
			if (bytes != null)
				Bytes(bytes);
		}
		else
		{
			Byte(bytes == null ? 0 : bytes.Length);
			if (bytes != null)
				Bytes(bytes);
		}
	}

	/// <summary>Days since 1900-01-01, then three-hundredths of a second since midnight.</summary>
	static byte[] DateTimeBytes(DateTime p_value)
	{
		byte[] bytes = new byte[8];
		BitConverter.GetBytes((int)(p_value.Date - new DateTime(1900, 1, 1)).TotalDays).CopyTo(bytes, 0);
		BitConverter.GetBytes((uint)Math.Round(p_value.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(bytes, 4);
		return bytes;
	}

	public byte[] ToArray() => m_buffer.ToArray();

	/// <summary>Sends the tokens as a tabular-result message, in packets of the agreed size.</summary>
	public void Send(Stream p_stream, int p_packetSize = 4096, byte p_type = 0x04)
	{
		byte[] data = ToArray();
		int offset = 0, packetId = 1;
		do
		{
			int count = Math.Min(p_packetSize - 8, data.Length - offset);
			bool last = offset + count == data.Length;
			byte[] packet = new byte[count + 8];
			packet[0] = p_type;
			packet[1] = (byte)(last ? 1 : 0);
			packet[2] = (byte)(packet.Length >> 8);
			packet[3] = (byte)packet.Length;
			packet[6] = (byte)packetId++;
			Array.Copy(data, offset, packet, 8, count);
			p_stream.Write(packet);
			offset += count;
		} while (offset < data.Length);
		p_stream.Flush();
	}
}
