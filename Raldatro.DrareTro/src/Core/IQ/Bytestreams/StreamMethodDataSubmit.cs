using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    /// <summary>
    /// Represents a bytestream iq's method list form
    /// </summary>
    public class StreamMethodDataSubmit : DataSubmit
    {        
        internal StreamMethodDataSubmit() : base()
        {
            // The stream-method field is created as required with no options. Options arrive later
            // through ReadFieldValue.
            this.Fields.Add(new ListSingleField(string.Empty, "stream-method", true));
        }

        /// <summary>
        /// Determines whether the form contains the stream-method field with options
        /// </summary>
        /// <returns>True if it does</returns>
        public bool HasMethodList()
        {
            return Fields.Contains("stream-method");
        }

        #region Instance Properties

        public ListSingleField MethodList
        {
            // This returns null if the field is missing or has a different type, as in a parsed
            // submit, where the field is untyped.
            get { return this.Fields["stream-method"] as ListSingleField; }
        }

        public string ChosenMethod
        {
            get { return (string)this.Fields["stream-method"].Value; }
            // This goes through Value, so assigning null throws ArgumentNullException.
            set { this.MethodList.StringValue= value; }
        }

        #endregion
    }
}
