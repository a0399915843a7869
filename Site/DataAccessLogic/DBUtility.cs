/*
 * Wraps calls to MySQL stored procedures. A caller registers parameters on one instance with
 * AddParameters and runs a procedure with Execute_StoreProc_DataSet for result sets or
 * Execute_StoreProc for a non-query. Output values are then read with getOutputParameterValue.
 * Parameters are kept in a hashtable keyed by name, so they reach the command in hashtable
 * enumeration order, not in the order they were added. Each execute opens its own connection from
 * the DefaultConnection string and closes it before returning; only Execute_StoreProc copies
 * output values back.
 */
using System;
using System.Collections;
using MySql.Data.MySqlClient;
namespace DataAccessLogic
{
    /// <summary>
    /// This class holds the implementation for SP parameters
    /// </summary>
    [Serializable]
    public class DBUtility
    {
        /// <summary>
        /// Hashtable to hold all the Store procedure parameters
        /// </summary>
        private Hashtable _htParamCollection;

        /// <summary>
        /// Hashtable to hold all the output parameters the Store procedure parameters
        /// </summary>
        private Hashtable _htParamOutPut;

        /// <summary>
        /// Constructor of DBUtility class
        /// </summary>
        public DBUtility()
        {
            // Neither table is ever cleared, so parameters added to an instance are sent again on
            // every later execution of it.
            _htParamCollection = new System.Collections.Hashtable();
            _htParamOutPut = new System.Collections.Hashtable();
        }

        /// <summary>
        /// Add the Store procedure parameters to hashtable
        /// </summary>
        /// <param name="psParamName">Parameter Name</param>
        /// <param name="puType">Parameter DataType</param>
        /// <param name="puDirection">Parameter Direction</param>
        /// <param name="piSize">Parameter Size</param>
        /// <param name="poValue">Parameter Value</param>
        public void AddParameters(string psParamName, DBUtilDBType puType, DBUtilDirection puDirection, int piSize, object poValue)
        {
            try
            {
                UtilParams objParams = new UtilParams();
                objParams.ParamName = psParamName;
                // The enum casts convert by numeric value, so each DBUtilDBType and
                // DBUtilDirection member maps to the MySqlDbType or ParameterDirection member with
                // the same number.
                objParams.ParamType = (MySqlDbType)puType;
                objParams.Direction = (System.Data.ParameterDirection)puDirection;
                // The placeholder makes getOutputParameterValue return an empty string, rather
                // than throw, when read before Execute_StoreProc stores a value.
                if (puDirection == DBUtilDirection.Out)
                    _htParamOutPut.Add(psParamName, "");
                objParams.ParamSize = piSize;
                objParams.ParamValue = poValue;
                // Hashtable.Add throws on a repeated name, so an instance holds each parameter
                // name once; for an Out parameter the output table above already rejects the
                // duplicate.
                _htParamCollection.Add(psParamName, objParams);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Get DB Connection
        /// </summary>
        /// <returns> Database connection </returns>
        public MySqlConnection GetConnection()
        {
            String sConnectionString;
            try
            {
                  // ConnectionStrings returns null for a missing entry, so an absent
                  // DefaultConnection throws a NullReferenceException here.
                  sConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
                MySqlConnection objcon = new MySqlConnection(sConnectionString);
                // A new connection starts closed, so it is opened here and callers receive an open
                // connection they must close.
                if (objcon.State != System.Data.ConnectionState.Open)
                {
                    objcon.Open();
                }
                return objcon;
            }
            catch (MySql.Data.MySqlClient.MySqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Execute Store Procedure with Dataset.
        /// </summary>
        /// <param name="psStoreProcName">Store procedure name</param>
        /// <returns> dataset </returns>
        public System.Data.DataSet Execute_StoreProc_DataSet(string psStoreProcName)
        {
            System.Data.DataSet objDataSet = new System.Data.DataSet();
            UtilParams objParams;
            MySqlConnection objConn = null;
            MySqlParameter objMySqlParam = null;
            MySqlCommand objMySqlCmd = null;
            MySqlDataAdapter objDataAdapter = null;

            try
            {
                objConn = GetConnection();
                objMySqlCmd = new MySqlCommand(psStoreProcName, objConn);
                objMySqlCmd.CommandType = System.Data.CommandType.StoredProcedure;
                IDictionaryEnumerator objEnum = _htParamCollection.GetEnumerator();
                while (objEnum.MoveNext())
                {
                    objParams = (UtilParams)objEnum.Value;
                    objMySqlParam = new MySqlParameter();
                    objMySqlParam.ParameterName = objParams.ParamName;
                    objMySqlParam.MySqlDbType = objParams.ParamType;
                    objMySqlParam.Direction = objParams.Direction;
                    // Size is set only for output parameters here, whereas Execute_StoreProc sets
                    // it for every parameter.
                    if (objParams.Direction == System.Data.ParameterDirection.Output)
                        objMySqlParam.Size = objParams.ParamSize;
                    objMySqlParam.Value = objParams.ParamValue;
                    objMySqlCmd.Parameters.Add(objMySqlParam);
                }
                objDataAdapter = new MySqlDataAdapter(objMySqlCmd);
                // Fill adds one DataTable to the set for each result set the procedure returns.
                objDataAdapter.Fill(objDataSet);
                // Output values are not copied back here, so getOutputParameterValue still gives
                // the placeholder after this method.
                return objDataSet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                objMySqlCmd?.Dispose();
                objDataAdapter?.Dispose();
                // The connection is closed whether Fill succeeded or threw.
                if (objConn != null && objConn.State == System.Data.ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }

        /// <summary>
        /// Execute Store procedure
        /// </summary>
        /// <param name="psStoreProcName">Store procedure name</param>
        /// <returns> true or false </returns>
        public bool Execute_StoreProc(string psStoreProcName)
        {
            string sOutputParamValue;
            UtilParams objParams;
            MySqlConnection objConn = null;
            MySqlParameter objMySqlParam = null;
            MySqlCommand objMySqlCmd = null;
            try
            {
                objConn = GetConnection();
                objMySqlCmd = new MySqlCommand(psStoreProcName, objConn);
                objMySqlCmd.CommandType = System.Data.CommandType.StoredProcedure;
                IDictionaryEnumerator objEnum = _htParamCollection.GetEnumerator();
                while (objEnum.MoveNext())
                {
                    objParams = (UtilParams)objEnum.Value;
                    objMySqlParam = new MySqlParameter();
                    objMySqlParam.ParameterName = objParams.ParamName;
                    objMySqlParam.MySqlDbType = objParams.ParamType;
                    objMySqlParam.Direction = objParams.Direction;
                    objMySqlParam.Size = objParams.ParamSize;
                    objMySqlParam.Value = objParams.ParamValue;
                    objMySqlCmd.Parameters.Add(objMySqlParam);
                }
                // The affected-row count is discarded; the method returns true whenever nothing
                // throws, so it never returns false.
                objMySqlCmd.ExecuteNonQuery();

                objEnum = _htParamCollection.GetEnumerator();
                while (objEnum.MoveNext())
                {
                    objParams = (UtilParams)objEnum.Value;
                    if (objParams.Direction == System.Data.ParameterDirection.Output)
                    {
                        // Output values are read from the command by name after execution and
                        // stored as strings, so a DBNull output becomes an empty string.
                        sOutputParamValue = objMySqlCmd.Parameters[objEnum.Key.ToString()].Value.ToString();
                        _htParamOutPut[objEnum.Key.ToString()] = sOutputParamValue;
                    }
                }
                // Closing here and again in finally is harmless because finally checks the state
                // first.
                if (objConn != null)
                {
                    if (objConn.State == System.Data.ConnectionState.Open)
                    {
                        objConn.Close();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                objMySqlCmd?.Dispose();
                if (objConn != null && objConn.State == System.Data.ConnectionState.Open)
                {
                    objConn.Close();
                }
            }
        }

        /// <summary>
        /// Read the value of Output parameters
        /// </summary>
        public string getOutputParameterValue(string psOutputParamName)
        {
            try
            {
                // An unregistered name makes the indexer return null, so ToString throws; a name
                // registered as Out gives an empty string until Execute_StoreProc stores its
                // value.
                return _htParamOutPut[psOutputParamName].ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
