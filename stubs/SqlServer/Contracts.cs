// Stand-in for Microsoft SQL Server (see README): the contract between the TDS protocol layer
// (TdsServer, Program) and the T-SQL engine on SQLite (SqlEngine).
namespace SqlServerStandIn
{
	/// <summary>SQL Server column and parameter types, as TDS carries them.</summary>
	public enum SqlKind
	{
		Int, BigInt, SmallInt, TinyInt, Bit, Float, Real, Decimal, Money,
		DateTime, SmallDateTime, Date,
		NVarChar, VarChar, NChar, Char, NText, Text,
		VarBinary, Binary, Image, UniqueIdentifier
	}

	public sealed class ColumnInfo
	{
		public string Name;
		public SqlKind Kind;
		/// <summary>Characters or bytes; -1 for (max).</summary>
		public int MaxLength;
		public byte Precision, Scale;
		public bool Nullable = true;
	}

	/// <summary>Values are null, int, long, short, byte, bool, double, float, decimal, DateTime,
	/// string, byte[] or Guid, matching the column's kind.</summary>
	public sealed class ResultSet
	{
		public List<ColumnInfo> Columns = new List<ColumnInfo>();
		public List<object[]> Rows = new List<object[]>();
	}

	public sealed class RpcParameter
	{
		/// <summary>With its '@', or empty for a positional parameter.</summary>
		public string Name;
		public SqlKind Kind;
		public int MaxLength;
		public byte Precision, Scale;
		public object Value;
		public bool IsOutput;
	}

	public interface IResultSink
	{
		/// <summary>A result set (the protocol layer sends its DONE with the row count).</summary>
		void Results(ResultSet rs);
		/// <summary>The rows an INSERT, UPDATE or DELETE touched.</summary>
		void RowsAffected(long count);
		/// <summary>PRINT and other info messages.</summary>
		void Message(string text);
		void Error(int number, int severity, string text);
	}

	public sealed class Session
	{
		/// <summary>The current database; USE and the login's initial catalog set it.</summary>
		public string Database = "master";
		public string User;
	}

	/// <summary>A T-SQL error to hand to the client (number, severity, text).</summary>
	public sealed class SqlErrorException : Exception
	{
		public readonly int Number, Severity;
		public SqlErrorException(int number, int severity, string message) : base(message)
		{
			Number = number; Severity = severity;
		}
	}

	public interface ISqlEngine
	{
		bool CheckLogin(string user, string password);
		bool DatabaseExists(string name);
		/// <summary>Runs a SQL batch; errors go to the sink.</summary>
		void ExecuteBatch(Session session, string sql, IResultSink sink);
		/// <summary>Runs an RPC: a stored procedure, or sp_executesql (its @stmt and @params are
		/// the first two parameters). Sets Value of output parameters; returns the return status.</summary>
		int ExecuteRpc(Session session, string procName, IList<RpcParameter> parameters, IResultSink sink);
	}
}
