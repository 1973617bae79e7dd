// One client connection of the SQL Server stand-in: TDS packets in, PostgreSQL statements run, TDS tokens out.
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

class TdsSession
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    readonly TcpClient _client;
    readonly string _connectionString;
    NetworkStream _stream;
    NpgsqlConnection _pg;
    byte _packetId;

    public TdsSession(TcpClient client, string connectionString)
    {
        _client = client;
        _connectionString = connectionString;
    }

    public void Run()
    {
        try
        {
            using (_client)
            {
                _stream = _client.GetStream();
                while (ReadMessage(out byte type, out byte[] payload))
                {
                    switch (type)
                    {
                        case 0x12: Send(PreloginResponse()); break;
                        case 0x10: Send(LoginResponse(payload)); break;
                        case 0x01: Send(Execute(Encoding.Unicode.GetString(payload.AsSpan(AllHeaders(payload))), new(), false)); break;
                        case 0x03: Send(Rpc(payload)); break;
                        // Every message type other than prelogin, login, SQL batch and RPC gets a
                        // lone DONE token with the attention bit (0x20) set, and its payload is
                        // ignored; SQL Server acts on such requests, for instance transaction
                        // manager requests.
                        default: Send(new TdsWriter().Done(0xFD, 0x20, 0).ToArray()); break;
                    }
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        finally
        {
            _pg?.Dispose();
        }
    }

    bool ReadMessage(out byte type, out byte[] payload)
    {
        var message = new MemoryStream();
        type = 0;
        payload = null;
        byte[] header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header))
                return false;
            type = header[0];
            byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(body))
                return false;
            message.Write(body);
            if ((header[1] & 0x01) != 0)
                break;
        }
        payload = message.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = _stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    void Send(byte[] data)
    {
        int offset = 0;
        do
        {
            int size = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + size == data.Length;
            byte[] packet = new byte[size + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((size + 8) >> 8);
            packet[3] = (byte)(size + 8);
            packet[6] = ++_packetId;
            Array.Copy(data, offset, packet, 8, size);
            _stream.Write(packet);
            offset += size;
        } while (offset < data.Length);
    }

    static byte[] PreloginResponse()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off)
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 4 };
        var ms = new MemoryStream();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            ms.WriteByte(tokens[i]);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte(0); ms.WriteByte((byte)options[i].Length);
            offset += options[i].Length;
        }
        ms.WriteByte(0xFF);
        foreach (byte[] option in options)
            ms.Write(option);
        return ms.ToArray();
    }

    /// <summary>
    /// The login is accepted without checking the user name or password, and without checking that
    /// the named database exists; SQL Server authenticates the client and answers a failed login
    /// with an error token.
    /// </summary>
    static byte[] LoginResponse(byte[] login)
    {
        int ibDatabase = BitConverter.ToUInt16(login, 68), cchDatabase = BitConverter.ToUInt16(login, 70);
        string database = cchDatabase > 0 ? Encoding.Unicode.GetString(login, ibDatabase, cchDatabase * 2) : "master";
        var w = new TdsWriter();
        w.EnvChange(1, w.BVarChar(database), w.BVarChar("master"));
        w.EnvChange(7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        var ack = new TdsWriter();
        ack.Byte(1).Bytes(0x74, 0x00, 0x00, 0x04).Bytes(ack.BVarChar("Microsoft SQL Server")).Bytes(16, 0, 0, 0);
        w.Byte(0xAD).UShort(ack.Length).Bytes(ack.ToArray());
        // The packet size reported back is always 4096, whatever size the client asked for in its
        // login; SQL Server can grant the size the client requested.
        w.EnvChange(4, w.BVarChar(PacketSize.ToString()), w.BVarChar(PacketSize.ToString()));
        return w.Done(0xFD, 0, 0).ToArray();
    }

    static int AllHeaders(byte[] payload)
    {
        return payload.Length >= 4 ? BitConverter.ToInt32(payload, 0) : 0;
    }

    /// <summary>
    /// The procedure name or ID is skipped, and the first parameter's value is always cast to a
    /// string and run as the SQL text, as if every call were sp_executesql; SQL Server runs the
    /// procedure the request names.
    /// </summary>
    byte[] Rpc(byte[] payload)
    {
        var r = new TdsReader(payload, AllHeaders(payload));
        int nameLength = r.UShort();
        if (nameLength != 0xFFFF)
            r.Skip(nameLength * 2);
        else
            r.UShort();
        r.UShort();
        var values = new List<object>();
        var parameters = new Dictionary<string, object>();
        while (!r.End)
        {
            string name = r.BVarChar();
            r.Byte();
            object value = r.Value();
            values.Add(value);
            if (name != "")
                parameters[name.ToLowerInvariant()] = value;
        }
        return Execute((string)values[0], parameters, true);
    }

    byte[] Execute(string sql, Dictionary<string, object> parameters, bool rpc)
    {
        var w = new TdsWriter();
        byte done = (byte)(rpc ? 0xFF : 0xFD);
        try
        {
            if (_pg == null)
            {
                _pg = new NpgsqlConnection(_connectionString);
                _pg.Open();
            }
            using var cmd = new NpgsqlCommand(TSql.Rewrite(sql, parameters), _pg);
            using var reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var columns = reader.GetColumnSchema();
                var types = new Type[reader.FieldCount];
                w.Byte(0x81).UShort(reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    types[i] = reader.GetFieldType(i);
                    // Every column is flagged nullable (0x0001), and any .NET type that Column
                    // does not match is sent as nvarchar(max); SQL Server describes each column by
                    // its declared type and nullability.
                    w.UInt(0).UShort(0x0001).Column(types[i], columns[i].NumericScale ?? 4).Bytes(w.BVarChar(TSql.ColumnName(reader.GetName(i), sql)));
                }
                long rows = 0;
                while (reader.Read())
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < reader.FieldCount; i++)
                        w.Value(types[i], reader.IsDBNull(i) ? null : reader.GetValue(i), columns[i].NumericScale ?? 4);
                    rows++;
                }
                w.Done(done, 0x11, rows);
            } while (reader.NextResult());
            if (reader.RecordsAffected >= 0)
                w.Done(done, 0x11, reader.RecordsAffected);
        }
        catch (Exception ex) when (ex is NpgsqlException || ex is InvalidOperationException || ex is InvalidCastException)
        {
            Console.Error.WriteLine(ex.Message + "\n  " + sql.Replace("\n", "\n  "));
            w = new TdsWriter();
            w.Error(ex is Npgsql.PostgresException pe ? pe.MessageText : ex.Message);
            if (!rpc)
                return w.Done(0xFD, 0x02, 0).ToArray();
        }
        if (!rpc)
            return w.Done(0xFD, 0, 0).ToArray();
        w.Byte(0x79).UInt(0);
        return w.Done(0xFE, 0, 0).ToArray();
    }
}

class TdsReader
{
    readonly byte[] _data;
    int _pos;

    public TdsReader(byte[] data, int pos) { _data = data; _pos = pos; }
    public bool End => _pos >= _data.Length;
    public byte Byte() => _data[_pos++];
    public int UShort() { int v = BitConverter.ToUInt16(_data, _pos); _pos += 2; return v; }
    public void Skip(int n) => _pos += n;
    byte[] Take(int n) { byte[] b = _data.AsSpan(_pos, n).ToArray(); _pos += n; return b; }
    public string BVarChar() => Encoding.Unicode.GetString(Take(Byte() * 2));

    /// <summary>TYPE_INFO then the value, for the parameter types SqlClient sends.</summary>
    public object Value()
    {
        byte type = Byte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
            {
                Byte();
                int len = Byte();
                if (len == 0)
                    return null;
                byte[] b = Take(len);
                return type switch
                {
                    0x26 => len switch { 1 => (object)(int)b[0], 2 => (int)BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                    0x68 => b[0] != 0,
                    0x6D => len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                    0x6F => len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                     : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0)),
                    0x6E => (len == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m,
                    _ => new Guid(b),
                };
            }
            case 0x6A: case 0x6C:
            {
                Byte();
                Byte();
                int scale = Byte();
                int len = Byte();
                if (len == 0)
                    return null;
                bool positive = Byte() == 1;
                var magnitude = new BigInteger(Take(len - 1), isUnsigned: true);
                decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                return positive ? value : -value;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = UShort();
                bool text = type != 0xA5 && type != 0xAD;
                if (text)
                    Skip(5);
                byte[] b;
                if (max == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(_data, _pos);
                    _pos += 8;
                    if (total == ulong.MaxValue)
                        return null;
                    var ms = new MemoryStream();
                    int chunk;
                    while ((chunk = BitConverter.ToInt32(_data, _pos)) != 0)
                    {
                        _pos += 4;
                        ms.Write(Take(chunk));
                    }
                    _pos += 4;
                    b = ms.ToArray();
                }
                else
                {
                    int len = UShort();
                    if (len == 0xFFFF)
                        return null;
                    b = Take(len);
                }
                if (!text)
                    return b;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            default:
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }
}

class TdsWriter
{
    readonly MemoryStream _ms = new();

    public int Length => (int)_ms.Length;
    public byte[] ToArray() => _ms.ToArray();
    public TdsWriter Byte(byte b) { _ms.WriteByte(b); return this; }
    public TdsWriter Bytes(params byte[] b) { _ms.Write(b); return this; }
    public TdsWriter UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
    public TdsWriter UInt(uint v) => Bytes(BitConverter.GetBytes(v));
    public byte[] BVarChar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

    public TdsWriter Done(byte token, int status, long rows)
    {
        return Byte(token).UShort(status).UShort(0xC1).Bytes(BitConverter.GetBytes(rows));
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3).UShort(1 + newValue.Length + oldValue.Length).Byte(type).Bytes(newValue).Bytes(oldValue);
    }

    public void Error(string message)
    {
        var e = new TdsWriter();
        // Every failure is reported with error number 50000, state 1 and severity 16, carrying the
        // PostgreSQL message text; SQL Server sends the number, state and severity that belong to
        // the actual error.
        e.UInt(50000).Byte(1).Byte(16).UShort(message.Length).Bytes(Encoding.Unicode.GetBytes(message))
            .Bytes(BVarChar("SqlServerStandIn")).Bytes(BVarChar("")).UInt(1);
        Byte(0xAA).UShort(e.Length).Bytes(e.ToArray());
    }

    /// <summary>TYPE_INFO of a result column of this .NET type.</summary>
    public TdsWriter Column(Type t, int scale)
    {
        if (t == typeof(int)) return Byte(0x26).Byte(4);
        if (t == typeof(long)) return Byte(0x26).Byte(8);
        if (t == typeof(short) || t == typeof(bool)) return Byte(0x68).Byte(1);
        if (t == typeof(decimal)) return Byte(0x6A).Byte(17).Byte(38).Byte((byte)scale);
        if (t == typeof(double) || t == typeof(float)) return Byte(0x6D).Byte(8);
        if (t == typeof(DateTime)) return Byte(0x6F).Byte(8);
        if (t == typeof(byte[])) return Byte(0xA5).UShort(0xFFFF);
        return Byte(0xE7).UShort(0xFFFF).Bytes(0x09, 0x04, 0xD0, 0x00, 0x34);
    }

    public void Value(Type t, object v, int scale)
    {
        if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(bool) || t == typeof(decimal) || t == typeof(double) || t == typeof(float) || t == typeof(DateTime))
        {
            if (v == null) { Byte(0); return; }
            if (t == typeof(int)) Byte(4).Bytes(BitConverter.GetBytes((int)v));
            else if (t == typeof(long)) Byte(8).Bytes(BitConverter.GetBytes((long)v));
            else if (t == typeof(short) || t == typeof(bool)) Byte(1).Byte((byte)(Convert.ToInt32(v) != 0 ? 1 : 0));
            else if (t == typeof(decimal))
            {
                decimal d = Math.Round((decimal)v, scale);
                byte[] magnitude = BigInteger.Parse(Math.Abs(d).ToString("F" + scale, CultureInfo.InvariantCulture).Replace(".", "")).ToByteArray(isUnsigned: true);
                Byte(17).Byte((byte)(d < 0 ? 0 : 1)).Bytes(magnitude).Bytes(new byte[16 - magnitude.Length]);
            }
            else if (t == typeof(double) || t == typeof(float)) Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
            else
            {
                DateTime dt = (DateTime)v;
                Byte(8).Bytes(BitConverter.GetBytes((int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays))
                    .Bytes(BitConverter.GetBytes((uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)));
            }
            return;
        }
        byte[] data = v == null ? null : v is byte[] b ? b : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
        if (data == null) { Bytes(BitConverter.GetBytes(ulong.MaxValue)); return; }
        Bytes(BitConverter.GetBytes((ulong)data.Length));
        if (data.Length > 0)
            UInt((uint)data.Length).Bytes(data);
        UInt(0);
    }
}
