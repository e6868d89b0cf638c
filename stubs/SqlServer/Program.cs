// Stand-in for SQL Server, which can't be had on this machine. It listens on 127.0.0.1:1433 and
// answers the TDS exchanges that Mono's SqlClient makes: pre-login, login (its Kerberos token is
// not checked), SQL batch and sp_executesql RPC. It loads the T-SQL script named by its argument
// into an in-memory SQLite database: plain batches run as they are, each CREATE PROCEDURE body is
// kept by name, and a call runs that body with the call's values bound to its parameters.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

// Each accepted connection gets its own thread that reads TDS messages and answers them in turn.
// Every batch and every RPC goes through Call, which runs only the procedures kept from the
// script, so any other T-SQL comes back as an error where SQL Server would run it.
byte[] collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
var database = new SqliteConnection("Data Source=:memory:");
database.Open();
var procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
foreach (var batch in Regex.Split(File.ReadAllText(args[0]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
{
    var procedure = Regex.Match(batch, @"CREATE\s+PROCEDURE\s+(\w+).*?\bAS\b(.*)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
    if (procedure.Success)
        procedures[procedure.Groups[1].Value] = procedure.Groups[2].Value;
    else if (batch.Trim().Length > 0)
        new SqliteCommand(batch, database).ExecuteNonQuery();
}

var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Serve(client)) { IsBackground = true }.Start();
}

// One thread per connection: SqlClient pools connections and sends request after request on each.
void Serve(TcpClient client)
{
    using var stream = client.GetStream();
    try
    {
        while (true)
        {
            var (type, message) = Receive(stream);
            // Packet types other than these four, such as an attention sent to cancel a request,
            // are read and get no reply, whereas SQL Server acknowledges an attention with a DONE
            // token.
            if (type == 0x12)
                Send(stream, PreLogin());
            else if (type == 0x10)
                Send(stream, Login());
            else if (type == 0x01)
            {
                int headers = BitConverter.ToInt32(message, 0);
                Send(stream, Call(Encoding.Unicode.GetString(message, headers, message.Length - headers), [], 0xFD));
            }
            else if (type == 0x03)
            {
                var values = Parameters(message);
                Send(stream, Call(values[0].Value!, values, 0xFE));
            }
        }
    }
    catch (IOException)
    {
    }
}

(byte Type, byte[] Message) Receive(Stream stream)
{
    var message = new MemoryStream();
    var header = new byte[8];
    do
    {
        stream.ReadExactly(header);
        var packet = new byte[(header[2] << 8 | header[3]) - 8];
        stream.ReadExactly(packet);
        message.Write(packet);
    } while ((header[1] & 0x01) == 0);
    return (header[0], message.ToArray());
}

void Send(Stream stream, byte[] message)
{
    for (int offset = 0, id = 1; ; offset += 4088, id++)
    {
        int length = Math.Min(4088, message.Length - offset);
        bool last = offset + length == message.Length;
        stream.Write([0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, (byte)id, 0]);
        stream.Write(message, offset, length);
        if (last)
            return;
    }
}

// Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID (empty) and MARS (off).
byte[] PreLogin()
{
    byte[][] options = [[15, 0, 0, 0, 0, 0], [0x02], [0], [], [0]];
    var message = new MemoryStream();
    int offset = options.Length * 5 + 1;
    for (int i = 0; i < options.Length; i++)
    {
        message.Write([(byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length]);
        offset += options[i].Length;
    }
    message.WriteByte(0xFF);
    foreach (var option in options)
        message.Write(option);
    return message.ToArray();
}

// ENVCHANGE with the SQL collation, LOGINACK for TDS 7.4, DONE.
byte[] Login()
{
    var writer = new BinaryWriter(new MemoryStream());
    writer.Write((byte)0xE3);
    writer.Write((ushort)8);
    writer.Write((byte)7);
    writer.Write((byte)5);
    writer.Write(collation);
    writer.Write((byte)0);
    var name = Encoding.Unicode.GetBytes("SQL Server stand-in");
    writer.Write((byte)0xAD);
    writer.Write((ushort)(10 + name.Length));
    writer.Write((byte)1);
    writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
    writer.Write((byte)(name.Length / 2));
    writer.Write(name);
    writer.Write(new byte[] { 15, 0, 0, 0 });
    Done(writer, 0xFD, 0x00, 0);
    return ((MemoryStream)writer.BaseStream).ToArray();
}

// sp_executesql's NVARCHAR parameters: the statement, the declarations, then each value.
List<(string Name, string? Value)> Parameters(byte[] message)
{
    var values = new List<(string Name, string? Value)>();
    int at = BitConverter.ToInt32(message, 0) + 6;
    while (at < message.Length)
    {
        string name = Encoding.Unicode.GetString(message, at + 1, message[at] * 2);
        at += 1 + message[at] * 2 + 1 + 1 + 2 + 5;
        int length = BitConverter.ToUInt16(message, at);
        at += 2;
        values.Add((name, length == 0xFFFF ? null : Encoding.Unicode.GetString(message, at, length)));
        if (length != 0xFFFF)
            at += length;
    }
    return values;
}

// Runs "Procedure @param=@value, ..." and answers with its rows, or with an ERROR token.
byte[] Call(string text, List<(string Name, string? Value)> values, byte done)
{
    var writer = new BinaryWriter(new MemoryStream());
    var call = Regex.Match(text, @"^\s*(\w+)(.*)$", RegexOptions.Singleline);
    var rows = new List<object[]>();
    string[] names;
    try
    {
        lock (database)
        {
            using var command = new SqliteCommand(procedures[call.Groups[1].Value], database);
            foreach (Match argument in Regex.Matches(call.Groups[2].Value, @"(@\w+)\s*=\s*(@\w+)"))
                command.Parameters.AddWithValue(argument.Groups[1].Value,
                    (object?)values.Find(value => value.Name == argument.Groups[2].Value).Value ?? DBNull.Value);
            using var reader = command.ExecuteReader();
            names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        }
    }
    catch (Exception e) when (e is SqliteException || e is KeyNotFoundException)
    {
        var error = Encoding.Unicode.GetBytes(e.Message);
        writer.Write((byte)0xAA);
        writer.Write((ushort)(4 + 1 + 1 + 2 + error.Length + 1 + 1 + 4));
        // Every failure is sent as error 50000 with state 1 and severity 16, unlike SQL Server,
        // whose number and severity depend on the cause.
        writer.Write(50000);
        writer.Write((byte)1);
        writer.Write((byte)16);
        writer.Write((ushort)(error.Length / 2));
        writer.Write(error);
        writer.Write((ushort)0);
        writer.Write(1);
        Done(writer, done, 0x02, 0);
        return ((MemoryStream)writer.BaseStream).ToArray();
    }

    // A column whose values are all integers goes as INTN, any other as NVARCHAR.
    var integer = names.Select((_, i) => rows.Count > 0 && rows.All(row => row[i] is long || row[i] is DBNull)).ToArray();
    writer.Write((byte)0x81);
    writer.Write((ushort)names.Length);
    for (int i = 0; i < names.Length; i++)
    {
        writer.Write(0u);
        writer.Write((ushort)0x01);
        if (integer[i])
            writer.Write(new byte[] { 0x26, 8 });
        else
        {
            writer.Write((byte)0xE7);
            writer.Write((ushort)8000);
            writer.Write(collation);
        }
        writer.Write((byte)names[i].Length);
        writer.Write(Encoding.Unicode.GetBytes(names[i]));
    }
    foreach (var row in rows)
    {
        writer.Write((byte)0xD1);
        for (int i = 0; i < row.Length; i++)
        {
            if (integer[i] && row[i] is long number)
            {
                writer.Write((byte)8);
                writer.Write(number);
            }
            else if (integer[i])
                writer.Write((byte)0);
            else if (row[i] is DBNull)
                writer.Write((ushort)0xFFFF);
            else
            {
                var bytes = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture)!);
                writer.Write((ushort)bytes.Length);
                writer.Write(bytes);
            }
        }
    }
    Done(writer, done, 0x10, rows.Count);
    return ((MemoryStream)writer.BaseStream).ToArray();
}

void Done(BinaryWriter writer, byte token, ushort status, long count)
{
    writer.Write(token);
    writer.Write(status);
    writer.Write((ushort)0);
    writer.Write(count);
}
