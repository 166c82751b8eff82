using System;
using System.DirectoryServices;
using System.Text;
using System.Security.Principal;

namespace Obmezo.ActiveDirectory
{
    public class Methods
    {
        #region Public methods

        /// <summary>
        /// Method that authenticates the given username and password to Active Directory
        /// </summary>
        /// <param name="username">Username in AD to authenticate</param>
        /// <param name="password">Password for the given account</param>
        /// <returns>True if the authentication is successful, otherwise false</returns>
        public static Boolean Authenticate(string username, string password)
        {
            // An empty password is refused up front, because a directory bind with an empty
            // password can be taken as an anonymous bind and would then seem to succeed.
            if (string.IsNullOrEmpty(password))
                return false;
            try
            {
                String domainName = GetDomainName();
                // The bind is not made until NativeObject is read; reading it forces the bind, and
                // a bad name or password throws there.
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domainName,
                  domainName + "\\" + username, password))
                {
                    //access native object - if error occurs then auth failed
                    Object nativeObject = entry.NativeObject;
                } 
                // Any exception, including a directory that cannot be reached, counts as failed
                // sign-in, so an outage looks the same as a wrong password.
                return true;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Gets the domain root DirectoryEntry
        /// </summary>
        /// <returns>DirectoryEntry of the root of the current domain</returns>
        public static DirectoryEntry GetDomainRoot()
        {
            try
            {
                string name = GetDNDomainName();
                return new DirectoryEntry("LDAP://" + name);
            }
            catch { throw; }
        }


        /// <summary>
        /// Gets the full domain name of the current domain
        /// </summary>
        /// <returns>string full domain name</returns>
        public static String GetDomainName()
        {
            try
            {
                // Turns a DN into a dotted name, e.g. "DC=corp, DC=example, DC=com" gives
                // "corp.example.com".
                String[] dnName = GetDNDomainName().Split(','); //split the DN into its components
                string strDomainName = string.Empty;
                foreach (String s in dnName)
                {
                    if (strDomainName != string.Empty)
                        strDomainName += ".";
                    // Substring(3) drops a three-character prefix like "DC="; a component shorter
                    // than three characters throws.
                    strDomainName += s.Trim().Substring(3);
                }
                return strDomainName;
            }
            catch { throw; }
        }


        /// <summary>
        /// Gets the distinguished name of the current domain
        /// </summary>
        /// <returns>string distinguished domain name</returns>
        public static String GetDNDomainName()
        {
            try
            {
                // RootDSE is read with the process's own credentials, not the signing-in user's.
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://RootDSE"))
                    return (string)entry.Properties["defaultNamingContext"].Value; 
                
            }
            catch { throw; }
        }


        /// <summary>
        /// Method that converts a byte[] representation of the GUID value to a human readable format with hyphens
        /// </summary>
        /// <param name="ObjectGUID">byte[] representation of the GUID</param>
        /// <returns>human readable format of user GUID</returns>
        public static string ConvertBytesToStringGUID(byte[] ObjectGUID)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // The first three fields are stored little-endian and are written reversed, e.g. 00 11 22 … FF gives
                // "33221100-5544-7766-8899-AABBCCDDEEFF"; an array shorter than 16 bytes throws
                // IndexOutOfRange.
                sb.Append(String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", (short)ObjectGUID[3], (short)ObjectGUID[2],
                   (short)ObjectGUID[1], (short)ObjectGUID[0]));
                sb.Append("-");
                sb.Append(String.Format("{0:X2}{1:X2}", (short)ObjectGUID[5], (short)ObjectGUID[4]));
                sb.Append("-");
                sb.Append(String.Format("{0:X2}{1:X2}", (short)ObjectGUID[7], (short)ObjectGUID[6]));
                sb.Append("-");
                sb.Append(String.Format("{0:X2}{1:X2}", (short)ObjectGUID[8], (short)ObjectGUID[9]));
                sb.Append("-");
                sb.Append(String.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}", (short)ObjectGUID[10], (short)ObjectGUID[11],
                   (short)ObjectGUID[12], (short)ObjectGUID[13], (short)ObjectGUID[14], (short)ObjectGUID[15]));
            }
            catch { throw; }
            return sb.ToString();
        }


        /// <summary>
        /// Method that converts a byte[] representation of the GUID value to a human readable format for filter lookups
        /// </summary>
        /// <param name="ObjectGUID">byte[] representation of the GUID</param>
        /// <returns>human readable format of user GUID</returns>
        public static string ConvertBytesToStringGUIDFilter(byte[] ObjectGUID)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Each byte becomes an escaped pair, e.g. {0x0A, 0xFF} gives "\0A\FF", the form
                // used for binary values in an LDAP search filter.
                foreach (byte b in ObjectGUID)
                {
                    sb.Append("\\");
                    sb.Append(String.Format("{0:X2}", (short)b));
                }
            }
            catch { throw; }
            return sb.ToString();
        }


        /// <summary>
        /// Converts from the byte[] format of Microsoft AD SID values to a string format
        /// </summary>
        /// <param name="ObjectSID">byte[] of the SID</param>
        /// <returns>string version of the SID</returns>
        public static string ConvertBytesToStringSid(byte[] ObjectSID)
        {
            //  tested & works for these sids at least:
            //  S-1-5-21-3623811015-3361044348-30300820-1013
            short SSAC = 0;
            StringBuilder BSD = new StringBuilder();
            BSD.Append("S-"); // Append S to the start of the Return String
            
            try
            {
                // Byte 0 is the revision and byte 1 the sub-authority count; bytes 2 to 7 are the
                // 48-bit big-endian identifier authority.
                BSD.Append(ObjectSID[0].ToString());                            // Add SID revision octet to return string
                SSAC = Convert.ToInt16(ObjectSID[1]);                           // Add the SID Authority count to var
                String l1;
                if (ObjectSID[2] != 0 || ObjectSID[3] != 0)
                {
                    l1 = string.Format("0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}", 
                        ((short)ObjectSID[2]), ((short)ObjectSID[3]),
                        ((short)ObjectSID[4]), ((short)ObjectSID[5]),
                        ((short)ObjectSID[6]), ((short)ObjectSID[7])); 
                    BSD.Append("-"); 
                    BSD.Append(l1); 
                }
                else
                {
                    // When the top two authority bytes are zero, the low four are read big-endian
                    // as a decimal, e.g. 00 00 00 00 00 05 gives 5.
                    Int64 l2 = ((Int64)(ObjectSID[7]) + (Int64)(ObjectSID[6] << 8) + (Int64)(ObjectSID[5] << 16) +
                                    (Int64)(ObjectSID[4] << 24));
                    BSD.Append("-"); 
                    BSD.Append(l2.ToString()); 
                }
                int c = 0;// Set starting point for sub authority count for loop (remeber its a 0 based array)
                // Sub-authorities start at byte 8, four bytes each; BitConverter reads them in the
                // machine's byte order, which is little-endian on the usual platforms, matching
                // the stored SID.
                for (Int16 i = 0; i < SSAC; i++)
                {
                    c = 8 + (i * 4);
                    // A count larger than the array holds makes BitConverter throw an
                    // ArgumentException.
                    UInt32 l3 = System.BitConverter.ToUInt32(ObjectSID, c);         // Convert the next 4 octets to UInt32
                    BSD.Append("-"); BSD.Append(l3.ToString()); 
                }
            }
            catch { throw; }
            return BSD.ToString();
        }
        #endregion
    }
}
