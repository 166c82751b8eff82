using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    /// <summary>
    /// The feature-negotiation form of a stream initiation offer: one stream-method list.
    /// </summary>
    public class StreamMethodDataForm : DataForm
    {
        public StreamMethodDataForm() : base()
        {
            this.Fields.Add(new ListSingleField(string.Empty, "stream-method", true));
        }

        public StreamMethodDataForm(string[] streamMethods) : this()
        {
            this.MethodList.Options.AddRange(streamMethods);
        }

        protected override DataSubmit InstantiateDataSubmit()
        {
            // CreateSubmitForm adds the submitted copy of the method list itself.
            StreamMethodDataSubmit submit = new StreamMethodDataSubmit();
            submit.Fields.Clear();
            return submit;
        }

        public ListSingleField MethodList
        {
            get { return this.Fields["stream-method"] as ListSingleField; }
        }
    }
}
