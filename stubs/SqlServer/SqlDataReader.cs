// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlDataReader) and hands the work on to SQLite's reader:
// values come back in the .NET types SQL Server gives for the columns' declared types
// (int -> Int32, bit -> Boolean, datetime -> DateTime, decimal -> Decimal, uniqueidentifier -> Guid, ...),
// where SQLite alone would give Int64, Double or String.
using System.Collections;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public sealed class SqlDataReader : DbDataReader
{
    private readonly SqliteDataReader _reader;

    internal SqlDataReader(SqliteDataReader reader) => _reader = reader;

    private Type DeclaredType(int ordinal)
    {
        var name = _reader.GetDataTypeName(ordinal).ToLowerInvariant();
        var paren = name.IndexOf('(');
        if (paren >= 0) name = name[..paren];
        return name.Trim() switch
        {
            "int" or "integer" => typeof(int),
            "bigint" => typeof(long),
            "smallint" => typeof(short),
            "tinyint" => typeof(byte),
            "bit" => typeof(bool),
            "datetime" or "datetime2" or "smalldatetime" or "date" => typeof(DateTime),
            "datetimeoffset" => typeof(DateTimeOffset),
            "time" => typeof(TimeSpan),
            "decimal" or "numeric" or "money" or "smallmoney" => typeof(decimal),
            "float" or "real" => typeof(double),
            "uniqueidentifier" => typeof(Guid),
            "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text" or "sysname" or "xml" => typeof(string),
            "varbinary" or "binary" or "image" or "blob" or "rowversion" or "timestamp" => typeof(byte[]),
            _ => _reader.GetFieldType(ordinal)
        };
    }

    public override object GetValue(int ordinal)
    {
        if (_reader.IsDBNull(ordinal)) return DBNull.Value;
        var type = DeclaredType(ordinal);
        if (type == typeof(int))
        {
            var value = _reader.GetInt64(ordinal);
            // An int column holding a value outside the Int32 range comes back as Int64. SQL
            // Server cannot store such a value in an int column, so SqlClient never returns one.
            return value is >= int.MinValue and <= int.MaxValue ? (int)value : (object)value;
        }
        if (type == typeof(long)) return _reader.GetInt64(ordinal);
        if (type == typeof(short)) return _reader.GetInt16(ordinal);
        if (type == typeof(byte)) return _reader.GetByte(ordinal);
        if (type == typeof(bool)) return _reader.GetBoolean(ordinal);
        if (type == typeof(DateTime)) return _reader.GetDateTime(ordinal);
        if (type == typeof(DateTimeOffset)) return _reader.GetDateTimeOffset(ordinal);
        if (type == typeof(TimeSpan)) return _reader.GetTimeSpan(ordinal);
        if (type == typeof(decimal)) return _reader.GetDecimal(ordinal);
        if (type == typeof(double)) return _reader.GetDouble(ordinal);
        if (type == typeof(Guid)) return _reader.GetGuid(ordinal);
        if (type == typeof(string)) return _reader.GetString(ordinal);
        if (type == typeof(byte[])) return _reader.GetFieldValue<byte[]>(ordinal);
        return _reader.GetValue(ordinal);
    }

    public override int GetValues(object[] values)
    {
        var count = Math.Min(values.Length, FieldCount);
        for (var i = 0; i < count; i++) values[i] = GetValue(i);
        return count;
    }

    public override Type GetFieldType(int ordinal) => DeclaredType(ordinal);
    public override object this[int ordinal] => GetValue(ordinal);
    public override object this[string name] => GetValue(GetOrdinal(name));
    public override int Depth => _reader.Depth;
    public override int FieldCount => _reader.FieldCount;
    public override bool HasRows => _reader.HasRows;
    public override bool IsClosed => _reader.IsClosed;
    public override int RecordsAffected => _reader.RecordsAffected;
    /// <summary>
    /// The typed getters are SQLite's, which convert between storage types. SqlClient throws
    /// InvalidCastException when the column is of another type, such as GetInt32 on a bigint
    /// column.
    /// </summary>
    public override bool GetBoolean(int ordinal) => _reader.GetBoolean(ordinal);
    public override byte GetByte(int ordinal) => _reader.GetByte(ordinal);
    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    public override char GetChar(int ordinal) => _reader.GetChar(ordinal);
    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    /// <summary>
    /// Gives the declared type text as written, for example "nvarchar(50)", where SqlClient gives
    /// the bare type name "nvarchar".
    /// </summary>
    public override string GetDataTypeName(int ordinal) => _reader.GetDataTypeName(ordinal);
    public override DateTime GetDateTime(int ordinal) => _reader.GetDateTime(ordinal);
    public override decimal GetDecimal(int ordinal) => _reader.GetDecimal(ordinal);
    public override double GetDouble(int ordinal) => _reader.GetDouble(ordinal);
    public override float GetFloat(int ordinal) => _reader.GetFloat(ordinal);
    public override Guid GetGuid(int ordinal) => _reader.GetGuid(ordinal);
    public override short GetInt16(int ordinal) => _reader.GetInt16(ordinal);
    public override int GetInt32(int ordinal) => _reader.GetInt32(ordinal);
    public override long GetInt64(int ordinal) => _reader.GetInt64(ordinal);
    public override string GetName(int ordinal) => _reader.GetName(ordinal);
    public override int GetOrdinal(string name) => _reader.GetOrdinal(name);
    public override string GetString(int ordinal) => _reader.GetString(ordinal);
    public override T GetFieldValue<T>(int ordinal) => typeof(T) == typeof(object) ? (T)GetValue(ordinal) : _reader.GetFieldValue<T>(ordinal);
    public override Stream GetStream(int ordinal) => _reader.GetStream(ordinal);
    public override TextReader GetTextReader(int ordinal) => _reader.GetTextReader(ordinal);
    public override bool IsDBNull(int ordinal) => _reader.IsDBNull(ordinal);
    public override DataTable GetSchemaTable() => _reader.GetSchemaTable();
    public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    public override bool NextResult() => _reader.NextResult();
    public override bool Read() => _reader.Read();
    public override void Close() => _reader.Close();

    protected override void Dispose(bool disposing)
    {
        if (disposing) _reader.Dispose();
        base.Dispose(disposing);
    }
}
