/*
 * Binds the engine to SQL Server through System.Data.SqlClient, returning a new connection,
 * adapter, parameter or command on each call. CreateCommand makes stored-procedure commands and
 * CreateCommandTxt plain SQL text commands; neither attaches a connection, which the base methods
 * do.
 */
using System.Data;

namespace DbEngine
{
	public class CDbEngineMsSql : CDbEngine
	{
		public CDbEngineMsSql()
		{
		}


		protected override IDbDataAdapter CreateAdapter()
		{
			return new System.Data.SqlClient.SqlDataAdapter();
		}
		protected override IDbConnection CreateConnection(string ConnectionString)
		{
			return new System.Data.SqlClient.SqlConnection(ConnectionString);
		}
		public override IDataParameter CreateParameter()
		{
			return new System.Data.SqlClient.SqlParameter();
		}
		public override IDbCommand CreateCommand(string command)
		{
			return new System.Data.SqlClient.SqlCommand(command) { CommandType = CommandType.StoredProcedure };
		}
		public override IDbCommand CreateCommandTxt(string command)
		{
			return new System.Data.SqlClient.SqlCommand(command) { CommandType = CommandType.Text };
		}
	}
}
