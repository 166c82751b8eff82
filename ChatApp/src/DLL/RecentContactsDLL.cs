/*
 * Keeps a per-user list of recently contacted chat contacts in a local SQL Server Compact table.
 * GetRecentContacts reads the current user's rows, newest first, into a ContactList.
 * AddRecentContacts either refreshes the timestamp of an existing row, or inserts a new row after
 * running the oldest-row delete once the user has 50 or more entries. Each method opens its own
 * connection and reports failure by returning null or false rather than throwing.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using Raldatro.DrareTro.Core.IQ;
using ChatApp.Controllers;
using log4net;
using Raldatro.DrareTro.Core.IQ.vCard;
using Raldatro.DrareTro.Base;

namespace ChatApp.DLL
{
    public class RecentContactsDLL
    {
        /// <summary>
        /// Evaluated once, when the object is constructed, so AppController.Instance.CurrentUser
        /// must already be set, and this instance keeps that user afterwards.
        /// </summary>
        string currentUser = AppController.Instance.CurrentUser.BareJID.ToString();
        string SELECT_ALL_RECENT_CMD = "SELECT * FROM tbl_ContactList WHERE username = @username ORDER BY contacted_on desc;";
        string SELECT_RECORD_COUNT_CMD = "SELECT count(id) FROM tbl_ContactList WHERE username = @username;";
        string DELETE_OLD_RECORD = "DELETE FROM tbl_ContactList WHERE contacted_on = (SELECT MIN(contacted_on) FROM tbl_ContactList WHERE username = @username);";
        string SELECT_CONTACT_BY_USERNAME_CMD = "SELECT * FROM tbl_ContactList WHERE username = @username AND contact_id = @contact_id;";
        string INSERT_CMD = "INSERT INTO tbl_ContactList (contact_id, username, fullname, contacted_on) VALUES (@contact_id,@username,@fullname,@contacted_on);";
        string UPDATE_CMD = "UPDATE tbl_ContactList SET contacted_on = @contacted_on WHERE username = @username AND contact_id = @contact_id;";

        public ContactList GetRecentContacts()
        {
            try
            {
                ContactList contactList = new ContactList();
                SqlCeConnection cn = new SqlCeConnection(Constants.CONNECTION_STRING);
                cn.Open();
                SqlCeCommand cmd = new SqlCeCommand(SELECT_ALL_RECENT_CMD, cn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@username", currentUser);
                SqlCeDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    Contact contact = new Contact(new JabberID(dr["contact_id"].ToString()));
                    contact.FullName = dr["fullname"].ToString();
                    // Rows from this table carry no presence, so every contact starts offline.
                    contact.UserStatus = LoginState.Offline;
                    // Formats the date as day/abbreviated month/year, followed by a space and the
                    // current culture's long time pattern.
                    contact.ContactedOn = string.Format("{0:dd/MMM/yyyy}", Convert.ToDateTime(dr["contacted_on"])) + " " + string.Format("{0:T}", Convert.ToDateTime(dr["contacted_on"]));
                    contactList.Add(contact);
                }
                dr.Close();
                cn.Close();
                return contactList;
            }
            catch
            {
                // Any failure, including opening the connection or reading a row, yields null
                // instead of an empty list, so callers must check for null.
                return null;
            }
        }

        public bool AddRecentContacts(VCard vCard)
        {
            SqlCeResultSet resultSet = null;
            try
            {
                SqlCeConnection cn = new SqlCeConnection(Constants.CONNECTION_STRING);
                cn.Open();
                SqlCeCommand cmd = new SqlCeCommand(SELECT_CONTACT_BY_USERNAME_CMD, cn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@username", currentUser);
                cmd.Parameters.AddWithValue("@contact_id", vCard.JabberID.BareJID.ToString());
                resultSet = cmd.ExecuteResultSet(ResultSetOptions.Scrollable);
                // An existing row for this contact only gets its contacted_on refreshed.
                if (resultSet.HasRows)
                {
                    // The result set is closed before the same command is reused.
                    resultSet.Close();
                    cmd.CommandText = UPDATE_CMD;
                    // The UPDATE reuses the @username and @contact_id parameters already on the
                    // command and adds only @contacted_on.
                    cmd.Parameters.AddWithValue("@contacted_on", DateTime.Now);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    resultSet.Close();
                    cmd.CommandText = SELECT_RECORD_COUNT_CMD;
                    // The count query binds only @username, so the earlier parameters are cleared
                    // first.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@username", currentUser);
                    int count = Convert.ToInt32(cmd.ExecuteScalar());
                    // Caps the list at 50 entries: with 50 or more rows, the oldest-row delete
                    // runs before the insert.
                    if (count >= 50)
                    {
                        // DELETE_OLD_RECORD has no format placeholders, so its text is unchanged,
                        // and the @username bound for the count still applies.
                        cmd.CommandText = string.Format(DELETE_OLD_RECORD, count);
                        cmd.ExecuteNonQuery();
                    }
                    cmd.CommandText = INSERT_CMD;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@contact_id", vCard.JabberID.BareJID.ToString());
                    cmd.Parameters.AddWithValue("@username", AppController.Instance.CurrentUser.BareJID.ToString());
                    // A missing first name is stored as an empty string.
                    cmd.Parameters.AddWithValue("@fullname", vCard.FirstName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@contacted_on", DateTime.Now);
                    cmd.ExecuteNonQuery();
                }
                cn.Close();
                return true;
            }
            catch (Exception)
            {
                // resultSet is still null if the failure came before the query ran.
                if (resultSet != null)
                    resultSet.Close();
                return false;
            }
        }

    }
}
