using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using ChatApp.Controllers;
using ChatApp.Model;
using Raldatro.DrareTro.Base;
using log4net;

namespace ChatApp.DLL
{
    /// <summary>
    /// Keeps the current user's conversation lines in tbl_MessageHistory, one row per line shown.
    /// </summary>
    public class MessageHistoryDLL
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageHistoryDLL));
        /// <summary>
        /// Rows come back in insertion order, so the history reads in the order lines were added,
        /// not by sent_on.
        /// </summary>
        string SELECT_CMD = "SELECT message, sent_on FROM tbl_MessageHistory WHERE username = @username AND contact_id = @contact_id ORDER BY id;";
        string INSERT_CMD = "INSERT INTO tbl_MessageHistory (username, contact_id, message, sent_on) VALUES (@username, @contact_id, @message, @sent_on);";
        string DELETE_CMD = "DELETE FROM tbl_MessageHistory WHERE username = @username AND contact_id = @contact_id;";

        public bool AddMessageHistory(JabberID remoteUser, string message)
        {
            return Execute(INSERT_CMD, remoteUser, message);
        }

        public bool DeleteMessageHistory(JabberID remoteUser)
        {
            return Execute(DELETE_CMD, remoteUser, null);
        }

        public List<MessageHistoryInfo> GetMessageHistory(JabberID remoteUser)
        {
            List<MessageHistoryInfo> history = new List<MessageHistoryInfo>();
            // Both queries are scoped to the signed-in user, so different local accounts keep
            // separate histories per contact.
            JabberID currentUser = AppController.Instance.CurrentUser;
            using (SqlCeConnection cn = new SqlCeConnection(Constants.CONNECTION_STRING))
            {
                cn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand(SELECT_CMD, cn))
                {
                    cmd.Parameters.AddWithValue("@username", currentUser.ToBareString());
                    cmd.Parameters.AddWithValue("@contact_id", remoteUser.ToBareString());
                    SqlCeDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        // sent_on holds raw local-clock ticks, so the rebuilt DateTime has Kind
                        // Unspecified. Reader errors are not caught here and reach the caller.
                        history.Add(new MessageHistoryInfo(remoteUser, currentUser, dr["message"].ToString(), new DateTime(Convert.ToInt64(dr["sent_on"]))));
                    }
                    dr.Close();
                }
            }
            return history;
        }

        private bool Execute(string sql, JabberID remoteUser, string message)
        {
            try
            {
                using (SqlCeConnection cn = new SqlCeConnection(Constants.CONNECTION_STRING))
                {
                    cn.Open();
                    using (SqlCeCommand cmd = new SqlCeCommand(sql, cn))
                    {
                        cmd.Parameters.AddWithValue("@username", AppController.Instance.CurrentUser.ToBareString());
                        cmd.Parameters.AddWithValue("@contact_id", remoteUser.ToBareString());
                        cmd.Parameters.AddWithValue("@message", message ?? string.Empty);
                        // Ticks are stored as a number so GetMessageHistory can rebuild the exact
                        // DateTime with new DateTime(ticks).
                        cmd.Parameters.AddWithValue("@sent_on", DateTime.Now.Ticks);
                        cmd.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;
            }
        }
    }
}
