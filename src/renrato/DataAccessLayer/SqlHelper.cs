using System;
using System.Data;
using System.Data.SqlClient;

namespace com.midarex.elvavan.DataAccessLayer
{
	/// <summary>
	/// The ERP's data access helpers over System.Data.SqlClient. A command from GetTranCommand1 or
	/// GetCommand1 owns its open connection; SqlCommit, SqlRollback and EndCommand close it.
	/// </summary>
	public sealed class SqlHelper
	{
		private SqlHelper() {}

		public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(commandText, cn);
				cmd.CommandType = commandType;
				if (commandParameters != null)
				{
					foreach (SqlParameter p in commandParameters)
					{
						if (p.Value == null) p.Value = DBNull.Value;
						cmd.Parameters.Add(p);
					}
				}
				DataSet ds = new DataSet();
				new SqlDataAdapter(cmd).Fill(ds);
				cmd.Parameters.Clear();
				return ds;
			}
		}

		/// <summary>
		/// Runs a stored procedure, giving the values to its parameters in their declared order.
		/// </summary>
		public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(spName, cn);
				cmd.CommandType = CommandType.StoredProcedure;
				SqlCommandBuilder.DeriveParameters(cmd);
				// The first derived parameter is the return value.
				cmd.Parameters.RemoveAt(0);
				if (parameterValues.Length != cmd.Parameters.Count)
					throw new ArgumentException("Parameter count does not match Parameter Value count.");
				for (int i = 0; i < parameterValues.Length; i++)
					cmd.Parameters[i].Value = parameterValues[i] ?? DBNull.Value;
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>A command on an open connection, inside a begun transaction.</summary>
		public static SqlCommand GetTranCommand1(string connectionString)
		{
			SqlCommand cmd = GetCommand1(connectionString);
			cmd.Transaction = cmd.Connection.BeginTransaction();
			return cmd;
		}

		/// <summary>A command on an open connection, without a transaction.</summary>
		public static SqlCommand GetCommand1(string connectionString)
		{
			SqlConnection cn = new SqlConnection(connectionString);
			cn.Open();
			return cn.CreateCommand();
		}

		/// <summary>Commits the command's transaction, if it still has one, and closes the connection.</summary>
		public static void SqlCommit(SqlCommand cmd)
		{
			if (cmd.Transaction != null && cmd.Transaction.Connection != null) cmd.Transaction.Commit();
			EndCommand(cmd);
		}

		/// <summary>Rolls back the command's transaction, if it still has one, and closes the connection.</summary>
		public static void SqlRollback(SqlCommand cmd)
		{
			if (cmd.Transaction != null && cmd.Transaction.Connection != null) cmd.Transaction.Rollback();
			EndCommand(cmd);
		}

		public static void EndCommand(SqlCommand cmd)
		{
			if (cmd.Connection != null) cmd.Connection.Close();
			cmd.Dispose();
		}
	}
}
