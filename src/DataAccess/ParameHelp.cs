/*
 * Discovers stored-procedure parameters through a DataProvider and caches them in one process-wide
 * hashtable keyed by connection string and command name. Sets are handed out as cloned copies.
 * GetSpParameterSet checks the cache first and otherwise calls DiscoverSpParameterSet, which opens
 * a connection and asks the provider to derive the parameters. The remaining helpers attach
 * parameters to a command and copy values into or out of parameter arrays. PrepareCommand sets the
 * connection, transaction, type, text and parameters on a command before it runs.
 */
using System;
using System.Collections;
using System.Data;


namespace Common.DataAccess
{
	/// <summary>
	/// ParameHelp provides functions to leverage a
	/// static cache of procedure parameters, and the
	/// ability to discover parameters for stored procedures at run-time.
	/// </summary>
	public class ParameHelp
	{
		#region Properties

		/// <summary>
		/// Shared by every instance. The synchronized wrapper serializes single reads and writes,
		/// but the check-then-store in GetSpParameterSet is not one step, so two threads may both
		/// discover a set and the later store wins.
		/// </summary>
		protected static Hashtable paramCache = Hashtable.Synchronized(new Hashtable());

		protected DataProvider dataProvider;
		#endregion



		public ParameHelp(DataProvider dataProvider)
		{
			this.dataProvider = dataProvider;
		}



		public IDbDataParameter[] GetSpParameterSet(string spName)
		{
			return GetSpParameterSet(spName, false);
		}



		public IDbDataParameter[] GetSpParameterSet(string spName, bool includeReturnValueParameter)
		{
			// Example: connection "X" and procedure "p" give the key "X:p", or "X:p:include
			// ReturnValue Parameter" when the return value is wanted, so the two variants are
			// cached apart.
			string hashKey = dataProvider.ConnectionString + ":" + spName + (includeReturnValueParameter ? ":include ReturnValue Parameter" : "");

			IDbDataParameter[] cachedParameters = (IDbDataParameter[])paramCache[hashKey];

			if (cachedParameters == null)
			{
				paramCache[hashKey] = cachedParameters = DiscoverSpParameterSet(spName, includeReturnValueParameter);
			}

			// Cloning keeps callers who set values on the returned parameters from changing the
			// cached objects.
			return CloneParameters(cachedParameters);
		}






		protected IDbDataParameter[] DiscoverSpParameterSet(string spName, bool includeReturnValueParameter)
		{
			IDbCommand cmd;

			using (IDbConnection cn = dataProvider.GetConnection())
			using (cmd = dataProvider.GetCommand(spName, cn))
			{
				// DeriveParameters needs an open connection, so it is opened just before and
				// closed right after; the using blocks dispose the command and connection even if
				// derivation throws.
				cn.Open();

				cmd.CommandType = CommandType.StoredProcedure;
				dataProvider.DeriveParameters(cmd);
				cn.Close();

				if (!includeReturnValueParameter)
				{
					// Drops the first derived parameter, which the code treats as the return
					// value; if nothing was derived, RemoveAt(0) throws.
					cmd.Parameters.RemoveAt(0);
				}

				IDbDataParameter[] discoveredParameters = dataProvider.GetParameters(cmd.Parameters.Count);

				cmd.Parameters.CopyTo(discoveredParameters, 0);

				return discoveredParameters;
			}
		}



		protected IDbDataParameter[] CloneParameters(IDbDataParameter[] originalParameters)
		{
			IDbDataParameter[] clonedParameters = dataProvider.GetParameters(originalParameters.Length);

			for (int i = 0, j = originalParameters.Length; i < j; i++)
			{
				// Each parameter must implement ICloneable, or this cast throws
				// InvalidCastException; a null input array throws at Length above.
				clonedParameters[i] = (IDbDataParameter)((ICloneable)originalParameters[i]).Clone();
			}

			return clonedParameters;
		}


		/// <summary>
		/// retrieve a copy of the cached set of IDataParameters for a command
		/// </summary>
		protected IDbDataParameter[] GetCachedParameterSet(string commandText)
		{
			// Uses the key without the return-value suffix. It therefore also finds sets stored by
			// GetSpParameterSet when the return value was excluded.
			string hashKey = dataProvider.ConnectionString + ":" + commandText;

			IDbDataParameter[] cachedParameters = (IDbDataParameter[])paramCache[hashKey];

			if (cachedParameters == null)
			{
				return null;
			}
			else
			{
				return CloneParameters(cachedParameters);
			}
		}


		/// <summary>
		/// add parameter array to the cache
		/// </summary>
		/// <param name="commandParameters">an array of IDataParameters to be cached</param>
		protected void CacheParameterSet(string commandText, params IDbDataParameter[] commandParameters)
		{
			string hashKey = dataProvider.ConnectionString + ":" + commandText;

			// Stores the caller's array itself, not a copy, so later changes to those objects show
			// up in clones made afterwards.
			paramCache[hashKey] = commandParameters;
		}




		public void AttachParameters(IDbCommand command, IDataParameter[] commandParameters)
		{
			foreach (IDataParameter p in commandParameters)
			{
				//check for derived output value with no value assigned
				if (p.Value == null)
				{
					// A null Value becomes DBNull.Value so the parameter is sent as SQL NULL.
					p.Value = DBNull.Value;
				}

				command.Parameters.Add(p);
			}
		}

		/// <summary>
		/// add a set of parameters to thi dbcommand object.
		/// </summary>
		public static void AttachParameters(ref IDbCommand command, params object[] values)
		{
			// Walks the command's parameters in order and fills only those whose Value is null,
			// taking the value at the same position. Index starts at -1 so the first increment
			// gives 0. Example: with parameters a (set) and b (null), b gets values[1], not
			// values[0]. Too few values throws once a null parameter's position is past the end.
			int index = -1;

			foreach (IDataParameter p in command.Parameters)
			{
				index++;

				if (p.Value == null)
				{
					p.Value = values[index];
				}
			}
		}


		/// <summary>
		/// assign array of values to array of sqlparameter
		/// </summary>
		public void AssignParameterValues(IDataParameter[] commandParameters, object[] parameterValues)
		{
			// Values are matched to parameters by position. A null for either array makes the call
			// do nothing; unequal lengths throw.
			if ((commandParameters == null) || (parameterValues == null))
			{
				return;
			}

			if (commandParameters.Length != parameterValues.Length)
			{
				throw new ArgumentException("Parameter count does not match Parameter Value count.");
			}

			for (int i = 0, j = commandParameters.Length; i < j; i++)
			{
				commandParameters[i].Value = parameterValues[i];
			}
		}




		/// <summary>
		/// refresh the parameter values from the sqlparameter object.
		/// </summary>
		public void ChangeParameterValues(IDataParameter[] commandParameters, object[] parameterValues)
		{
			if ((commandParameters == null) || (parameterValues == null))
			{
				return;
			}

			if (commandParameters.Length != parameterValues.Length)
			{
				throw new ArgumentException("Parameter count does not match Parameter Value count.");
			}

			for (int i = 0, j = commandParameters.Length; i < j; i++)
			{
				// Only Output and InputOutput values are copied back; entries for input-only and
				// ReturnValue parameters stay as they were.
				if (commandParameters[i].Direction == ParameterDirection.Output || commandParameters[i].Direction == ParameterDirection.InputOutput)
				{
					parameterValues[i] = commandParameters[i].Value;
				}
			}
		}





		/// <summary>
		/// prepare a command for execution
		/// </summary>
		public void PrepareCommand(IDbCommand command, IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDataParameter[] commandParameters)
		{
			// An already open connection is used as is.
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
			}

			command.Connection = connection;
			command.CommandText = commandText;

			// A null transaction leaves any transaction already on the command in place.
			if (transaction != null)
			{
				command.Transaction = transaction;
			}

			command.CommandType = commandType;

			if (commandParameters != null)
			{
				AttachParameters(command, commandParameters);
			}
		}
	}
}
