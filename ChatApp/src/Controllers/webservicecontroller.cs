/*
 * Wraps each call the chat client makes to the member web service and picks, per call, between two
 * generated client classes: WS_TordaVel_CN.MembersSearch when Utility.IsChina() returns true, and
 * WS_TordaVel.MembersSearch otherwise. Each method builds a fresh client and applies the proxy
 * from Utility.GetProxy. It then converts the service's data types into the app's model types.
 * Most methods log failures and return null, false or nothing rather than throwing. Most calls
 * read the signed-in user from AppController.Instance, so they expect login state to be set first.
 * Several send the password as a salted, lowercased MD5 digest, often wrapped again by
 * Cryptography.Encrypt3DESString, plus an encrypted UTC timestamp.
 */
using System;
using System.Net;
using ChatApp.Model;
using ChatApp.WS_TordaVel;
using ChatApp.Utils;
#region "ONLY FOR CHINA USERS"
using ChatApp.WS_TordaVel_CN;
#endregion

namespace ChatApp.Controllers
{
    /// <summary>
    /// Holds no client or session between calls; only the static logger and the salt constant are
    /// shared. Instances can be created as needed, and methods can be called in any order once
    /// AppController.Instance holds the user data a method reads.
    /// </summary>
    public class WebServiceController
    {
        /// <summary>
        /// Static logger shared by all instances; most catch blocks below write the exception
        /// message and stack trace through it before returning their fallback value.
        /// </summary>
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(preference));

        /// <summary>
        /// Every password digest in this class is MD5 of this constant followed by the password,
        /// lowercased; changing it changes every digest sent to either endpoint.
        /// </summary>
        private const string HashPassword = "PASSWORD_SALT_PLACEHOLDER";

        #region Constructors

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Method to get the latest TordaVel version and public IP of the client
        /// </summary>
        /// <returns>VersionInfo object</returns>
        public VersionInfo GetVersionInfo()
        {            
            // The two namespaces expose matching operations but distinct generated types, so each
            // method repeats its body once per region instead of sharing one client variable.
            if (Utility.IsChina())
            {
                try
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.AllowAutoRedirect = true;
                    membersSearch.Proxy = Utility.GetProxy();
                    // The client reuses the configured proxy's credentials as its own, so the same
                    // identity is offered to the proxy and to the service.
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    log.Info("Calling China Update Web Service");
                    // This branch calls GetInitializationInfo and copies only PublicIP and
                    // CorrectVersion, so ver.updateRequired keeps whatever default VersionInfo
                    // gives it.
                    WS_TordaVel_CN.versionIP versionInfo = membersSearch.GetInitializationInfo(Cryptography.Encrypt3DESString("7"));
                    VersionInfo ver = new VersionInfo();
                    // A null reply still produces a non-null VersionInfo with default fields,
                    // while an exception produces null, so callers can tell an empty answer from a
                    // failed call.
                    if (versionInfo != null)
                    {
                        ver.PublicIP = versionInfo.PublicIP;
                        ver.CorrectVersion = versionInfo.CorrectVersion;
                    }
                    return ver;
                }
                catch (Exception ex)
                {
                    log.Error("China Update Web service failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    // Null here means the request itself failed, not that no update exists.
                    return null;
                }
            }
            else
            {
                try
                {
                    // Same setup as the China branch, using the global generated client.
                    ChatApp.WS_TordaVel.MembersSearch membersSearch = new ChatApp.WS_TordaVel.MembersSearch();
                    membersSearch.AllowAutoRedirect = true;
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    log.Info("Calling Global Update Web Service");
                    // The global endpoint uses GetInitializationInfoUpdated, whose reply is read
                    // for updateRequired as well as the IP and version.
                    WS_TordaVel.versionIPupdated versionInfo = membersSearch.GetInitializationInfoUpdated(Cryptography.Encrypt3DESString("7"));
                    VersionInfo ver = new VersionInfo();
                    if (versionInfo != null)
                    {
                        ver.PublicIP = versionInfo.PublicIP;
                        ver.CorrectVersion = versionInfo.CorrectVersion;
                        ver.updateRequired = versionInfo.updateRequired;
                    }
                    return ver;
                }
                catch (Exception ex)
                {
                    log.Error("Global Update Web service failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return null;
                }
            }
        }

        /// <summary>
        /// Method to get the member details from a username and password
        /// </summary>
        /// <param name="username">Login username</param>
        /// <param name="password">Password</param>
        /// <param name="token">Resource access token</param>
        /// <returns>Instance of MemberInfo</returns>
        public MemberInfo GetMemberInfo(string username, string password, string token)
        {
            // Stays null unless the service returns at least one member, so a rejected login and a
            // failed call both reach the caller as null.
            MemberInfo memberInfo = null;
            if (Utility.IsChina())
            {
                try
                {
                    log.Info("Fetching member Info from china WS");
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // The username is 3DES-encrypted as typed. The password goes through
                    // Regex.Unescape, is prefixed with HashPassword, MD5-hashed, lowercased and
                    // then 3DES-encrypted; token is passed unchanged. Unescape turns escape
                    // sequences into characters, so the five characters a, b, \, t, c become a, b,
                    // tab, c before hashing. A password ending in a lone backslash makes Unescape
                    // throw, and the catch then returns null.
                    WS_TordaVel_CN.member[] members = membersSearch.getUserId(Cryptography.Encrypt3DESString(username), Cryptography.Encrypt3DESString(
                        Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(password)).ToLower()), token);

                    // Only the first returned member is used, and only its member_id is copied;
                    // any further entries are ignored.
                    if (members != null && members.Length > 0)
                    {
                        memberInfo = new MemberInfo();
                        memberInfo.member_id = members[0].member_id;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("China member Info WS Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return null;
                }
            }
            else
            {
                try
                {
                    log.Info("Fetching member Info from global WS");
                    // Global client, configured as in the China branch.
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // Digest built the same way as in the China branch, so both endpoints receive
                    // credentials derived identically from the same input.
                    WS_TordaVel.member[] members = membersSearch.getUserId(Cryptography.Encrypt3DESString(username), Cryptography.Encrypt3DESString(
                        Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(password)).ToLower()), token);

                    if (members != null && members.Length > 0)
                    {
                        memberInfo = new MemberInfo();
                        memberInfo.member_id = members[0].member_id;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Global member Info WS Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return null;
                }
            }
            // Reached only without an exception; null here means the service returned no members.
            return memberInfo;
        }

        /// <summary>
        /// Method to search members using the webservice
        /// </summary>
        /// <param name="searchText">search string to search with</param>
        /// <param name="enSearchType">The type of search to be performed. Can be any defined in the En_Search_Type</param>
        /// <returns>Array of MemberInfo</returns>
        public MemberInfo[] SearchMember(string searchText, En_Search_Type enSearchType)
        {
            // Null, not an empty array, is returned for no results, for blank search text, for an
            // unhandled search type and for any failure.
            MemberInfo[] memberInfo = null;
            // UTC time formatted day-month-year on a 24-hour clock. For example, 14:07:09 UTC on
            // the 5th day of the 3rd month renders as 05-03-yyyy 14:07:09, with the four-digit
            // year in place of yyyy. It is encrypted once and passed to whichever search call
            // runs.
            string timeToHash = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
            string encrypted_date = Cryptography.Encrypt3DESString(timeToHash);

            if (Utility.IsChina())
            {
                try
                {
                    // China client for the search; the switch below picks the operation.
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    log.Info("Calling China Web Service");
                    WS_TordaVel_CN.member[] anyType = null;
                    // Every case except SEARCH_DEFAULT requires non-blank searchText; an
                    // enSearchType value not listed here leaves anyType null without calling the
                    // service.
                    switch (enSearchType)
                    {
                        case En_Search_Type.SEARCH_BY_USERNAME:
                            {
                                // Whitespace-only text skips the call, so anyType stays null and
                                // the log records count = null. A null searchText makes Trim
                                // throw, and the catch turns that into a null result.
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    // Convert.ToInt32 needs CurrentUser.UserName to hold a numeric
                                    // string: "1042" becomes 1042, while a non-numeric value
                                    // throws FormatException and the method returns null.
                                    anyType = membersSearch.searchByUserName(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                        case En_Search_Type.SEARCH_BY_FULLNAME:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.searchByName(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                        case En_Search_Type.SEARCH_BY_COMPANY:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.searchByCompany(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                        case En_Search_Type.SEARCH_BY_PRODUCTS:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.SearchByProductKeyword(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;

                        // SEARCH_DEFAULT ignores searchText and requests suggestions. It
                        // authenticates with the stored login name and the same encrypted salted
                        // digest used by GetMemberInfo, and sends no timestamp.
                        case En_Search_Type.SEARCH_DEFAULT:
                            {
                                anyType = membersSearch.userSuggestions(Convert.ToInt32(AppController.Instance.CurrentUser.UserName), Cryptography.Encrypt3DESString(AppController.Instance.Username), Cryptography.Encrypt3DESString(
                                            Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower()));
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                    }

                    // Converts the service's member objects one to one, keeping their order; a
                    // null or empty reply leaves memberInfo null.
                    if (anyType != null && anyType.Length > 0)
                    {
                        // Ten fields are copied per entry; a field added to MemberInfo needs a
                        // line here and another in the global branch.
                        memberInfo = new MemberInfo[anyType.Length];
                        for (int i = 0; i < anyType.Length; i++)
                        {
                            memberInfo[i] = new MemberInfo();
                            memberInfo[i].UserName = anyType[i].UserName;
                            memberInfo[i].Name = anyType[i].Name;
                            memberInfo[i].Membership = anyType[i].Membership;
                            memberInfo[i].member_id = anyType[i].member_id;
                            memberInfo[i].Joined = anyType[i].Joined;
                            memberInfo[i].Industry = anyType[i].Industry;
                            memberInfo[i].InvitationStatus = anyType[i].InvitationStatus;
                            memberInfo[i].Country = anyType[i].Country;
                            memberInfo[i].Company = anyType[i].Company;
                            memberInfo[i].City = anyType[i].City;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("China member search WS Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return null;
                }
            }
            else
            {
                try
                {
                    // Global branch mirrors the China branch step for step with the global
                    // generated types.
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    log.Info("Calling Global Web Service");

                    WS_TordaVel.member[] anyType = null;
                    // Same case rules as the China switch: only SEARCH_DEFAULT runs without search
                    // text.
                    switch (enSearchType)
                    {
                        case En_Search_Type.SEARCH_BY_USERNAME:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.searchByUserName(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                        case En_Search_Type.SEARCH_BY_FULLNAME:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.searchByName(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                        case En_Search_Type.SEARCH_BY_COMPANY:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.searchByCompany(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                        case En_Search_Type.SEARCH_BY_PRODUCTS:
                            {
                                if (!string.IsNullOrEmpty(searchText.Trim()))
                                {
                                    anyType = membersSearch.SearchByProductKeyword(searchText.Trim(), Convert.ToInt32(AppController.Instance.CurrentUser.UserName), encrypted_date);
                                }
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;

                        case En_Search_Type.SEARCH_DEFAULT:
                            {
                                anyType = membersSearch.userSuggestions(Convert.ToInt32(AppController.Instance.CurrentUser.UserName), Cryptography.Encrypt3DESString(AppController.Instance.Username), Cryptography.Encrypt3DESString(
                                            Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower()));
                                log.Info("Web Service call completed. count = " + (anyType == null ? "null" : anyType.Length.ToString()));
                            }
                            break;
                    }

                    // Same ten-field conversion as the China branch, listed in a slightly
                    // different order.
                    if (anyType != null && anyType.Length > 0)
                    {
                        memberInfo = new MemberInfo[anyType.Length];
                        for (int i = 0; i < anyType.Length; i++)
                        {
                            memberInfo[i] = new MemberInfo();
                            memberInfo[i].UserName = anyType[i].UserName;
                            memberInfo[i].Name = anyType[i].Name;
                            memberInfo[i].Membership = anyType[i].Membership;
                            memberInfo[i].member_id = anyType[i].member_id;
                            memberInfo[i].Industry = anyType[i].Industry;
                            memberInfo[i].Joined = anyType[i].Joined;
                            memberInfo[i].InvitationStatus = anyType[i].InvitationStatus;
                            memberInfo[i].Country = anyType[i].Country;
                            memberInfo[i].Company = anyType[i].Company;
                            memberInfo[i].City = anyType[i].City;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Global member search WS Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return null;
                }
            }
            // Holds the converted array, or null when the search was skipped, matched nothing or
            // the type was not handled.
            return memberInfo;
        }

        /// <summary>
        /// Method to send an invitation over email to non-tordavel contact
        /// </summary>
        /// <param name="jabberID">Jabber IDo of the contact</param>
        public void SendInvitationEmail(int jabberID)
        {
            // Same UTC timestamp format as SearchMember, built before the region check so both
            // branches send it.
            string timeToHash = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
            string encrypted_date = Cryptography.Encrypt3DESString(timeToHash);
            if (Utility.IsChina())
            {
                try
                {
                    log.Info("China WS sending invitation email");
                    // Client setup matches the other methods: configured proxy, its credentials,
                    // redirects allowed.
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // The request carries the encrypted login name, the encrypted password digest,
                    // the encrypted timestamp, the target jabberID and the sender's numeric id
                    // parsed from CurrentUser.UserName.
                    WS_TordaVel_CN.emailconfirm confirm = membersSearch.sendinvitemail(Cryptography.Encrypt3DESString(AppController.Instance.Username), Cryptography.Encrypt3DESString(
                        Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower()), encrypted_date, jabberID, Convert.ToInt32(AppController.Instance.CurrentUser.UserName));
                    // Convert.ToBoolean interprets the server's result. When it is false, the
                    // server-supplied reason is shown to the user in a TKMessageBox with a fixed
                    // caption. A null confirm throws inside the try and is only logged.
                    if (!Convert.ToBoolean(confirm.result))
                    {
                        TKMessageBox messageBox = new TKMessageBox();
                        messageBox.TKShowDialog(confirm.reason,"TordaVel");
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the caller gets no signal that the invitation was
                    // not sent.
                    log.Error("China WS Invitation Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
            }
            else
            {
                try
                {
                    log.Info("Global WS sending invitation email");
                    // Global client, same sequence as the China branch.
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    WS_TordaVel.emailconfirm confirm = membersSearch.sendinvitemail(Cryptography.Encrypt3DESString(AppController.Instance.Username), Cryptography.Encrypt3DESString(
                        Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower()), encrypted_date, jabberID, Convert.ToInt32(AppController.Instance.CurrentUser.UserName));
                    // Same result handling as the China branch: a false result shows the server's
                    // reason.
                    if (!Convert.ToBoolean(confirm.result))
                    {
                        TKMessageBox messageBox = new TKMessageBox();
                        messageBox.TKShowDialog(confirm.reason, "TordaVel");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Global WS Invitation Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Method to test a supplied proxy settings connectivity with the webservice
        /// </summary>
        /// <param name="server">Proxy server name</param>
        /// <param name="port">Proxy port</param>
        /// <param name="username">Username to be used to authenticate with the proxy</param>
        /// <param name="password">Password</param>
        /// <returns>Indicates whether the proxy test succeeded</returns>
        public bool TestProxyConnectivity(string server, string port, string username, string password)
        {
            if (Utility.IsChina())
            {
                try
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    // Starts from the configured proxy, which is replaced only when all four
                    // supplied values are non-empty. Leaving any field blank therefore tests the
                    // current saved settings instead.
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    if (!string.IsNullOrEmpty(server)
                        && !string.IsNullOrEmpty(port)
                        && !string.IsNullOrEmpty(username)
                        && !string.IsNullOrEmpty(password))
                    {
                        membersSearch.Proxy = new WebProxy("http://" + server + ":" + port, true);
                        // The supplied credentials go on the new proxy only; the client's own
                        // Credentials were taken from the earlier proxy above and are not updated.
                        membersSearch.Proxy.Credentials = new NetworkCredential(username, password);
                    }
                    // A non-null reply counts as a working connection; a null reply or any
                    // exception, such as a refused connection, gives false.
                    WS_TordaVel_CN.versionIP versionInfo = membersSearch.GetInitializationInfo(Cryptography.Encrypt3DESString("1"));
                    if (versionInfo == null)
                    {
                        log.Error("China WS Proxy test failed. because initialization info is empty");
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error("China WS Proxy test Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return false;
                }
            }
            else
            {
                try
                {
                    // Global branch repeats the same override logic with the global client.
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    if (!string.IsNullOrEmpty(server)
                        && !string.IsNullOrEmpty(port)
                        && !string.IsNullOrEmpty(username)
                        && !string.IsNullOrEmpty(password))
                    {
                        membersSearch.Proxy = new WebProxy("http://" + server + ":" + port, true);
                        membersSearch.Proxy.Credentials = new NetworkCredential(username, password);
                    }
                    // The global branch also calls GetInitializationInfo, not the Updated variant
                    // used by GetVersionInfo, and checks the reply only for null.
                    WS_TordaVel.versionIP versionInfo = membersSearch.GetInitializationInfo(Cryptography.Encrypt3DESString("1"));
                    if (versionInfo == null)
                    {
                        log.Error("Global WS Proxy test failed. because initialization info is empty");
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error("Global WS Proxy test Failed");
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                    return false;
                }
            }
        }

        /// <summary>
        /// Method to import a contact to the server from a given name and email ID
        /// </summary>
        /// <param name="items"></param>
        public void ImportContact(string[][] items)
        {
            if (Utility.IsChina())
            {
                try
                {
                    // Creates one contactData per input row. Each row needs at least two entries:
                    // index 0 is the name and index 1 is the email. For example,
                    // {{"N1","E1"},{"N2","E2"}} yields two contacts. A shorter row throws
                    // IndexOutOfRangeException inside the loop, before the upload, so nothing is
                    // sent.
                    WS_TordaVel_CN.contactData[] contactDatas = new WS_TordaVel_CN.contactData[items.Length];
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    for (int i = 0; i < items.Length; i++)
                    {
                        contactDatas[i] = new WS_TordaVel_CN.contactData();
                        contactDatas[i].Name = items[i][0];
                        contactDatas[i].Email = items[i][1];
                    }
                    // Unlike the login and search calls, this sends CurrentUser.UserName in plain
                    // form and the lowercased MD5 digest without 3DES wrapping. An empty items
                    // array still makes the call with an empty list.
                    membersSearch.UpdateContactImporter(AppController.Instance.CurrentUser.UserName, Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower(), contactDatas);
                }
                catch (Exception ex)
                {
                    // Logged only; the caller is not told whether the import reached the server.
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
            }
            else
            {
                try
                {
                    // Global branch builds the same contact list with the global contactData type.
                    WS_TordaVel.contactData[] contactDatas = new WS_TordaVel.contactData[items.Length];
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    for (int i = 0; i < items.Length; i++)
                    {
                        contactDatas[i] = new WS_TordaVel.contactData();
                        contactDatas[i].Name = items[i][0];
                        contactDatas[i].Email = items[i][1];
                    }
                    // Same plain username and unwrapped digest as the China branch.
                    membersSearch.UpdateContactImporter(AppController.Instance.CurrentUser.UserName, Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower(), contactDatas);
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Method to update the contact importer status
        /// </summary>
        /// <param name="used_status"></param>
        /// <param name="contactCount"></param>
        public void ContactImporterStatus(int used_status, int contactCount)
        {
            // One try covers both regions, so any failure, including a missing CurrentUser, is
            // logged and swallowed.
            try
            {
                if (Utility.IsChina())
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // Sends the unwrapped digest used by ImportContact together with both
                    // counters, passed through unchecked.
                    membersSearch.ContactImporterStatus(AppController.Instance.CurrentUser.UserName, Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower(), used_status, contactCount);
                }
                else
                {
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // Same arguments to the global endpoint.
                    membersSearch.ContactImporterStatus(AppController.Instance.CurrentUser.UserName, Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower(), used_status, contactCount);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Method to report an error to the webservice
        /// </summary>
        /// <param name="error">Error string</param>
        public void ReportError(string error)
        {
            // Sends the error text as given, with no user identity or credentials, so it reads no
            // AppController state.
            try
            {
                if (Utility.IsChina())
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    membersSearch.ReportError(error);
                }
                else
                {
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    membersSearch.ReportError(error);
                }
            }
            catch (Exception ex)
            {
                // A failed report is only logged locally, so this method does not throw back to
                // its caller.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Method to store the OS version on which TordaVel is being used
        /// </summary>
        public void StoreOSVersionInfo(string versionString)
        {
            try
            {
                if (Utility.IsChina())
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();                    
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // Sends CurrentUser.UserName and versionString with no digest or timestamp;
                    // CurrentUser must already be set, or the exception is logged and swallowed.
                    membersSearch.StoreOsVersionInfo(AppController.Instance.CurrentUser.UserName, versionString);
                }
                else
                {
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();                    
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // Same call to the global endpoint.
                    membersSearch.StoreOsVersionInfo(AppController.Instance.CurrentUser.UserName, versionString);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Some users may have their own custom mail system, which may be imported and used within this webchat. 
        /// This function should call the common web service with the username, and gets the details of their email account name
        /// which is imported and used for email.
        /// </summary>
        public void GetCCAccounts()
        {
            try
            {
                if (Utility.IsChina())
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    // Accounts are looked up by CurrentUser.UserName alone, with no password
                    // digest.
                    WS_TordaVel_CN.ccAccountData[] ccAccounts = membersSearch.getCCAccounts(AppController.Instance.CurrentUser.UserName);
                    // A null or empty reply adds nothing.
                    if (ccAccounts != null && ccAccounts.Length > 0)
                    {
                        foreach (WS_TordaVel_CN.ccAccountData item in ccAccounts)
                        {
                            AccountCcInfo accountCcInfo = new AccountCcInfo();
                            accountCcInfo.Userid = item.id;
                            accountCcInfo.Username = item.name;
                            // Each account is appended to the shared
                            // AppController.Instance.AccountCC list. Nothing here clears that list
                            // first, so afterwards it holds its earlier entries plus the returned
                            // ones. Results reach callers only through this list.
                            AppController.Instance.AccountCC.Add(accountCcInfo);
                        }
                    }
                }
                else
                {
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    membersSearch.Credentials = membersSearch.Proxy.Credentials;
                    membersSearch.AllowAutoRedirect = true;
                    WS_TordaVel.ccAccountData[] ccAccounts = membersSearch.getCCAccounts(AppController.Instance.CurrentUser.UserName);
                    if (ccAccounts != null && ccAccounts.Length > 0)
                    {
                        foreach (WS_TordaVel.ccAccountData item in ccAccounts)
                        {
                            AccountCcInfo accountCcInfo = new AccountCcInfo();
                            accountCcInfo.Userid = item.id;
                            accountCcInfo.Username = item.name;
                            // Global branch fills the same shared list with the same two fields.
                            AppController.Instance.AccountCC.Add(accountCcInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Method to get the update XML as a string
        /// </summary>
        /// <returns>Update XML string</returns>
        public string GetUpdateXML()
        {
            // Always overwritten by the service reply. There is no try/catch in this method, so
            // network or service errors propagate to the caller, unlike in the other methods.
            string xmlstring = string.Empty;
            if (Utility.IsChina())
            {
                WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                // Only the proxy is applied here; redirects and client credentials are left at the
                // generated client's defaults.
                membersSearch.Proxy = Utility.GetProxy();
                string timeToHash = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
                string encrypted_date = Cryptography.Encrypt3DESString(timeToHash);
                // Sends the encrypted login name, the encrypted salted digest and the encrypted
                // UTC timestamp.
                xmlstring = membersSearch.UpdateTordavel(Cryptography.Encrypt3DESString(AppController.Instance.Username),
                    Cryptography.Encrypt3DESString(Cryptography.MD5(HashPassword + AppController.Instance.Password).ToLower()), encrypted_date);
            }
            else
            {
                WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                membersSearch.Proxy = Utility.GetProxy();
                string timeToHash = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
                string encrypted_date = Cryptography.Encrypt3DESString(timeToHash);
                // Global request with the same three encrypted values, the digest taken from the
                // unescaped password.
                xmlstring = membersSearch.UpdateTordavel(Cryptography.Encrypt3DESString(AppController.Instance.Username),
                    Cryptography.Encrypt3DESString(Cryptography.MD5(HashPassword + System.Text.RegularExpressions.Regex.Unescape(AppController.Instance.Password)).ToLower()), encrypted_date);
            }
            // Returned as received; parsing the XML is left to the caller.
            return xmlstring;
        }

        /// <summary>
        /// Method to whether or not to show ContactImporter to the user
        /// </summary>
        /// <returns>Returns boolean</returns>
        public bool ShowContactImporter()
        {
            // Defaults to false, which is also the result when the call throws, because the empty
            // catch below swallows every exception without logging.
            bool redirect = false;
            try
            {
                if (Utility.IsChina())
                {
                    WS_TordaVel_CN.MembersSearch membersSearch = new WS_TordaVel_CN.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    string timeToHash = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
                    string encrypted_date = Cryptography.Encrypt3DESString(timeToHash);
                    // Convert.ToBoolean turns the service reply into the decision; the request
                    // carries no user or credential arguments.
                    redirect = Convert.ToBoolean(membersSearch.ShowContactImporter());
                }
                else
                {
                    WS_TordaVel.MembersSearch membersSearch = new WS_TordaVel.MembersSearch();
                    membersSearch.Proxy = Utility.GetProxy();
                    string timeToHash = DateTime.Now.ToUniversalTime().ToString("dd-MM-yyyy HH:mm:ss");
                    string encrypted_date = Cryptography.Encrypt3DESString(timeToHash);
                    // Same decision from the global endpoint.
                    redirect = Convert.ToBoolean(membersSearch.ShowContactImporter());
                }
            }
            catch (Exception)
            {
            }
            // True only when the reached endpoint's reply converts to true.
            return redirect;
        }
        #endregion Methods
    }
}
