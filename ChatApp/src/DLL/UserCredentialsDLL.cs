/*
 * Stores and reads per-user data rows in a SQL Server Compact table, opening a new connection from
 * Constants.CONNECTION_STRING on each call. GetId reads the stored value for a username and
 * decrypts it with Cryptography.DecryptDES. AddUserCredentials inserts a new username/data pair.
 * Both methods catch every exception, log its message and report failure through their return
 * value instead of throwing.
 */
using System;
using System.Data.SqlServerCe;
using ChatApp.Controllers;
using System.Reflection;
using log4net;
using ChatApp.Utils;

namespace ChatApp.DLL
{
    public class UserCredentialsDLL
    {
        /// <summary>
        /// Both commands are parameterized, so the username is passed as a value rather than
        /// spliced into the SQL text.
        /// </summary>
        private string SELECT_ALL = "SELECT data FROM tbl_UserCredentials WHERE username = @username;";
        private string INSERT_CMD = "INSERT INTO tbl_UserCredentials (username, data) VALUES (@username, @data);";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
      
        #region UserCredentialsDLL Constructors
        public UserCredentialsDLL()
        {

        }
        #endregion

        #region Select User Credentials

        /// <summary>
        /// Returns the decrypted data for the username, or "-1" when the stored value is empty or
        /// any step fails. If no row exists for the username, ExecuteScalar returns null, ToString
        /// then throws, and the catch logs the error and returns "-1".
        /// </summary>
        public string GetId(string username)
        {
            string retVal = null;
            try
            {
                using (SqlCeConnection cnx = new SqlCeConnection(Constants.CONNECTION_STRING))
                {
                    cnx.Open();
                    using (SqlCeCommand cmd = new SqlCeCommand(SELECT_ALL, cnx))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // A null username is queried as an empty string.
                        cmd.Parameters.AddWithValue("@username", username ?? string.Empty);
                        retVal = cmd.ExecuteScalar().ToString();
                    }
                    cnx.Close();
                }
                if (!string.IsNullOrEmpty(retVal))
                {
                    var decryptedId = Cryptography.DecryptDES(retVal);
                    if (!string.IsNullOrEmpty(retVal))
                        return decryptedId;
                    else
                        return "-1";
                }
                else
                    return "-1";

            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                return "-1";
            }
        }
        #endregion

        #region Insert User Credentials

        /// <summary>
        /// Insert User Credentials
        /// </summary>
        /// <param name="username"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddUserCredentials(string username, string data)
        {

            try
            {
                using (SqlCeConnection cnx = new SqlCeConnection(Constants.CONNECTION_STRING))
                {
                    cnx.Open();
                    using (SqlCeCommand cmd = new SqlCeCommand(INSERT_CMD, cnx))
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        // A null username or null data is stored as an empty string.
                        cmd.Parameters.AddWithValue("@username", username ?? string.Empty);
                        cmd.Parameters.AddWithValue("@data", data ?? string.Empty);
                        cmd.ExecuteNonQuery();
                    }
                    cnx.Close();
                }

                // Reached only when opening the connection and running the insert both completed
                // without an exception; otherwise the catch logs the error and returns false.
                return true;

            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                return false;
            }
        }
    }
    #endregion
}
