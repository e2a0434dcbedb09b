/*
 * Wraps ADO.NET calls behind a provider-neutral base class. Each public method builds a fresh
 * connection from the stored connection string, attaches it to the caller's command, opens it and
 * closes it before returning. Fill and Update also take an adapter from CreateAdapter and swap a
 * table's name to and from "table" around the adapter call. ExecuteReader alone leaves the
 * connection open, tied to the returned reader.
 */
using System;
using System.Data;

namespace DbEngine
{
	public abstract class CDbEngine
	{

		/// <summary>
		/// Read again by every call, so a change takes effect on the next connection created.
		/// </summary>
		string m_strConnectionString;

		public string ConnectionString
		{
			get
			{
				return m_strConnectionString;
			}
			set
			{
				m_strConnectionString = value;
			}
		}

		//========================================================================
		//	filldata
		//========================================================================
		public DataSet Fill(DataSet ds, string tablename, IDbCommand cmd)
		{
			// A null set is replaced with a new one, and that new set is what the caller gets
			// back.
			if (ds == null)
			{
				ds = new DataSet();
			}
			IDbConnection dbConn = CreateConnection(m_strConnectionString);
			cmd.Connection = dbConn;
			IDbDataAdapter adapter = CreateAdapter();
			adapter.SelectCommand = cmd;
			try
			{
				dbConn.Open();
				adapter.Fill(ds);
			}
			catch (System.Exception)
			{
				throw;
			}
			finally
			{
				if (dbConn.State != ConnectionState.Closed)
				{
					dbConn.Close();
				}
			}

			// The code expects the adapter's result under "table" and renames it, so Fill(null,
			// "Orders", cmd) returns a set whose table is named Orders; if the query produced no
			// table, nothing is renamed.
			if (ds.Tables.Count > 0)
			{
				ds.Tables["table"].TableName = tablename;
			}
			return ds;
		}


		public int Update(DataSet ds, string tablename, IDbCommand insertcmd, IDbCommand updatecmd, IDbCommand deletecmd)
		{
			if (ds == null)
			{
				return 0;
			}
			IDbConnection dbConn = CreateConnection(m_strConnectionString);
			insertcmd.Connection = dbConn;
			updatecmd.Connection = dbConn;
			deletecmd.Connection = dbConn;

			IDbDataAdapter adapter = CreateAdapter();
			adapter.InsertCommand = insertcmd;
			adapter.UpdateCommand = updatecmd;
			adapter.DeleteCommand = deletecmd;

			// Saved before the rename so the caller's name can be restored after success or
			// failure.
			string oldtable = ds.Tables[tablename].TableName;
			try
			{
				dbConn.Open();
				// The adapter updates the table it finds under "table", so the caller's table
				// carries that name for the duration of the call.
				ds.Tables[tablename].TableName = "table";
				int result = adapter.Update(ds);
				ds.Tables["table"].TableName = oldtable;
				return result;
			}
			catch (System.Exception)
			{
				// If Open threw, the rename never happened, so the check keeps a missing "table"
				// from raising a second error.
				if (ds.Tables.Contains("table"))
				{
					ds.Tables["table"].TableName = oldtable;
				}
				throw;
			}
			finally
			{
				if (dbConn.State != ConnectionState.Closed)
				{
					dbConn.Close();
				}
			}
		}

		//========================================================================
		//		ExecuteScalar
		//========================================================================
		public object ExecuteScalar(IDbCommand cmd)
		{
			IDbConnection dbConn = CreateConnection(m_strConnectionString);
			cmd.Connection = dbConn;
			try
			{
				dbConn.Open();
				return cmd.ExecuteScalar();
			}
			catch (System.Exception)
			{
				throw;
			}
			finally
			{
				if (dbConn.State != ConnectionState.Closed)
				{
					dbConn.Close();
				}
			}
		}


		//========================================================================
		//	ExecuteNonQuery
		//========================================================================
		public int ExecuteNonQuery(IDbCommand cmd)
		{
			IDbConnection dbConn = CreateConnection(m_strConnectionString);
			cmd.Connection = dbConn;
			try
			{
				dbConn.Open();
				return cmd.ExecuteNonQuery();
			}
			catch (System.Exception)
			{
				throw;
			}
			finally
			{
				if (dbConn.State != ConnectionState.Closed)
				{
					dbConn.Close();
				}
			}
		}

		//========================================================================
		//		ExecuteReader
		//========================================================================
		public IDataReader ExecuteReader(IDbCommand cmd)
		{
			IDbConnection dbConn = CreateConnection(m_strConnectionString);
			cmd.Connection = dbConn;
			try
			{
				dbConn.Open();
				// CloseConnection hands the connection to the reader, so nothing closes it here;
				// the caller must close or dispose the reader to free it.
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (System.Exception)
			{
				// The connection is closed here only on failure, since no reader owns it yet.
				if (dbConn.State != ConnectionState.Closed)
				{
					dbConn.Close();
				}
				throw;
			}
		}

		/// <summary>
		/// Subclasses return new provider-specific objects from these hooks for the methods above.
		/// </summary>
		protected abstract IDbConnection CreateConnection(string ConnectionString);
		protected abstract IDbDataAdapter CreateAdapter();
		public abstract IDataParameter CreateParameter();
		public abstract IDbCommand CreateCommand(string command);
		public abstract IDbCommand CreateCommandTxt(string command);
	}
}
