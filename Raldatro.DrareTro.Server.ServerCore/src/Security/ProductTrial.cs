/*
 * Enforces a trial period by reading the product's install date from Windows Installer and
 * comparing it with the current local date. AssertTrialValid throws InvalidOperationException once
 * more whole days than the allowed count have passed; otherwise it traces the days left.
 * GetProductInstallationDate throws Win32Exception when the lookup does not yield a usable date.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    [Traceable(TraceLevel.Minimum)]
    public class ProductTrial
    {
        [DllImport("msi", CharSet = CharSet.Auto)]
        private static extern int MsiGetProductInfo(string szProduct, string szAttribute, string lpValueBuf, ref int len);
        private const string INSTALLPROPERTY_INSTALLDATE = "InstallDate";

        public static void AssertTrialValid()
        {


            DateTime installDate = GetProductInstallationDate(ProductTrialKeys.ProductCode);
            int validDays = Convert.ToInt32(ProductTrialKeys.ValidDays);
           
            TimeSpan difference = DateTime.Now.Subtract(installDate);
            // Only whole days count. With 30 valid days, an elapsed 30 days 23 hours still passes
            // with 0 days remaining, and 31 days fails.
            if (difference.Days > validDays)
            {
                WTrace.TraceError("The Trial License has expired", typeof(ProductTrial));
                throw new InvalidOperationException("Your DrareTro Trial has Expired");
            }
            else
            {
                string infoString = string.Format("You have {0} days reamining in your trial.", (validDays - difference.Days));
                WTrace.TraceInfo( infoString, typeof(ProductTrial));
            }
        }


        public static DateTime GetProductInstallationDate(string productCode)
        {
            // charlength goes in as the buffer size and comes back as the length returned. Only a
            // zero result with exactly 8 characters is parsed, as four year digits, then two month
            // and two day digits. Anything else reaches the Win32Exception below.
            int charlength = 64;
            string spacer = new string(' ', 64);

            int ret2 = MsiGetProductInfo(productCode, INSTALLPROPERTY_INSTALLDATE, spacer, ref (charlength));
            if (ret2 == 0 && charlength == 8)
            {
                int Year = Convert.ToInt32(spacer.Substring(0, 4));
                int Month = Convert.ToInt32(spacer.Substring(4, 2));
                int Day = Convert.ToInt32(spacer.Substring(6, 2));

                return new DateTime(Year, Month, Day);
            }

            throw new Win32Exception(ret2);
        }

    }
}
