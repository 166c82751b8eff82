/*
 * Holds the certificate verification settings as one Enabled switch plus a set of boolean flags,
 * and copies them to and from a "certificateverification" child of a caller-supplied XML element.
 * GetProperties writes the current field values into that element, and SetProperties reads them
 * back into the fields. In the XML, Enabled is an attribute, and each flag is an empty child
 * element that exists only when the flag is true. Calling GetProperties and then SetProperties on
 * the same owner reproduces every field value.
 */
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
    public sealed class CertificateVerificationOptions
    {
        /// <summary>
        /// Enabled defaults to true and is handled apart from the flags: SetAllFlagsFalse does not
        /// touch it, and it is stored as an attribute rather than as a child element.
        /// </summary>
        public bool Enabled = true;
        /// <summary>
        /// Each flag defaults to false and maps to a child element with exactly the same name,
        /// including case, because the XmlElement indexer matches names exactly.
        /// </summary>
        public bool IgnoreTimeNotValid;
        public bool IgnoreCtlTimeNotValid;
        public bool IgnoreTimeNotNested;
        public bool IgnoreInvalidBasicConstraints;
        public bool IgnoreAllTimeChecks;
        public bool AllowUnknownCA;
        public bool IgnoreWrongUsage;
        public bool IgnoreInvalidName;
        public bool IgnoreInvalidPolicy;
        public bool IgnoreEndRevUnknown;
        public bool IgnoreSignerRevUnknown;
        public bool IgnoreCARevUnknown;
        public bool IgnoreRootRevUnknown;
        public bool IgnoreAllRevUnknown;
        public bool AllowTestroot;
        public bool TrustTestroot;

        /// <summary>
        /// Clears every flag but not Enabled; SetProperties calls it first so that any flag absent
        /// from the XML does not keep an earlier value.
        /// </summary>
        public void SetAllFlagsFalse()
        {
            IgnoreTimeNotValid = false;
            IgnoreCtlTimeNotValid = false;
            IgnoreTimeNotNested = false;
            IgnoreInvalidBasicConstraints = false;
            IgnoreAllTimeChecks = false;
            AllowUnknownCA = false;
            IgnoreWrongUsage = false;
            IgnoreInvalidName = false;
            IgnoreInvalidPolicy = false;
            IgnoreEndRevUnknown = false;
            IgnoreSignerRevUnknown = false;
            IgnoreCARevUnknown = false;
            IgnoreRootRevUnknown = false;
            IgnoreAllRevUnknown = false;
            AllowTestroot = false;
            TrustTestroot = false;
        }

        /// <summary>
        /// Despite its name, this method writes the fields into the XML; it changes owner and
        /// returns nothing.
        /// </summary>
        public void GetProperties(XmlElement owner)
        {
            XmlElement certVerify = owner["certificateverification"];

            if (certVerify == null)
            {
                // The new element is created from the owner's document so that it can be appended
                // to owner.
                certVerify = owner.OwnerDocument.CreateElement("certificateverification");
                owner.AppendChild(certVerify);
            }
            // RemoveAll drops the old attributes and children, so a flag that was true in an
            // earlier save but is false now leaves no stale element behind.
            certVerify.RemoveAll();

            //ENABLED
            certVerify.SetAttribute("enabled", Enabled.ToString());
            //OPTIONS
            if (AllowTestroot)
	            certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("AllowTestroot"));
            // Children are appended in alphabetical order, but SetProperties looks each one up by
            // name, so the order does not matter on reading.
            if (AllowUnknownCA)
	            certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("AllowUnknownCA"));
            if (IgnoreAllRevUnknown)
	            certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreAllRevUnknown"));
            if (IgnoreAllTimeChecks)
	            certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreAllTimeChecks"));
            if (IgnoreCARevUnknown)
	            certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreCARevUnknown"));
            if (IgnoreCtlTimeNotValid)
	            certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreCtlTimeNotValid"));
            if (IgnoreEndRevUnknown)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreEndRevUnknown"));
            if (IgnoreInvalidBasicConstraints)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreInvalidBasicConstraints"));
            if (IgnoreInvalidName)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreInvalidName"));
            if (IgnoreInvalidPolicy)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreInvalidPolicy"));
            if (IgnoreRootRevUnknown)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreRootRevUnknown"));
            if (IgnoreSignerRevUnknown)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreSignerRevUnknown"));
            if (IgnoreTimeNotNested)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreTimeNotNested"));
            if (IgnoreTimeNotValid)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreTimeNotValid"));
            if (IgnoreWrongUsage)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("IgnoreWrongUsage"));
            if (TrustTestroot)
                certVerify.AppendChild(certVerify.OwnerDocument.CreateElement("TrustTestroot"));
        }

        /// <summary>
        /// Reads the XML back into the fields; if the section is absent, the result is Enabled true
        /// with all flags false.
        /// </summary>
        public void SetProperties(XmlElement owner)
        {
            SetAllFlagsFalse();
            Enabled = true;

            XmlElement certVerify = owner["certificateverification"];
            // With no certificateverification element, the defaults set just above remain.
            if (certVerify == null) return;

            // GetProperties writes this attribute with bool.ToString, so a saved file holds "True"
            // or "False".
            Enabled = XMLNodeUtilities.GetBooleanAttribute(certVerify, "enabled");
            // Only the presence of the child is tested; its content is ignored, so an element such
            // as <AllowTestroot>false</AllowTestroot> still sets the flag to true.
            AllowTestroot = certVerify["AllowTestroot"] != null;
            AllowUnknownCA = certVerify["AllowUnknownCA"] != null;
            IgnoreAllRevUnknown = certVerify["IgnoreAllRevUnknown"] != null;
            IgnoreAllTimeChecks = certVerify["IgnoreAllTimeChecks"] != null;
            IgnoreCARevUnknown = certVerify["IgnoreCARevUnknown"] != null;
            IgnoreCtlTimeNotValid = certVerify["IgnoreCtlTimeNotValid"] != null;
            IgnoreEndRevUnknown = certVerify["IgnoreEndRevUnknown"] != null;
            IgnoreInvalidBasicConstraints = certVerify["IgnoreInvalidBasicConstraints"] != null;
            IgnoreInvalidName = certVerify["IgnoreInvalidName"] != null;
            IgnoreInvalidPolicy = certVerify["IgnoreInvalidPolicy"] != null;
            IgnoreRootRevUnknown = certVerify["IgnoreRootRevUnknown"] != null;
            IgnoreSignerRevUnknown = certVerify["IgnoreSignerRevUnknown"] != null;
            IgnoreTimeNotNested = certVerify["IgnoreTimeNotNested"] != null;
            IgnoreTimeNotValid = certVerify["IgnoreTimeNotValid"] != null;
            IgnoreWrongUsage = certVerify["IgnoreWrongUsage"] != null;
            TrustTestroot = certVerify["TrustTestroot"] != null;
        }
    }
}
