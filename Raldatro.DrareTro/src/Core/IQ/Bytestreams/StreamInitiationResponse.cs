using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
	/// <summary>
	/// IQ result answering a Stream Initiation Request
	/// </summary>
	public class StreamInitiationResponse: IQResultPacket
	{
		/// <summary>
		/// ChosenMethod reads and writes through this form, so every constructor sets it.
		/// </summary>
		private StreamMethodDataSubmit _submitForm;

		/// <summary>
		/// Constructs a new instance of StreamInitiationResponse
		/// </summary>
		public StreamInitiationResponse()
			:base(RegisteredJabberNamespaces.StreamInitiation, "si")
		{
			this.SubmitForm = new StreamMethodDataSubmit();
		}

		protected StreamInitiationResponse(string namespaceURI, string childElement)
			: base(namespaceURI, childElement)
		{
			this.SubmitForm = new StreamMethodDataSubmit();
		}

		/// <summary>
		/// Constructs a new instance of StreamInitiationResponse based off of the request.
		/// </summary>
		public StreamInitiationResponse(StreamInitiationRequest request)
			: base(RegisteredJabberNamespaces.StreamInitiation, "si", request)
		{
			// Built from the request's stream method form rather than a blank one.
			this.SubmitForm = (StreamMethodDataSubmit)request.StreamMethodForm.CreateSubmitForm();
		}

		/// <summary>
		/// Constructs a new instance of StreamInitiationResponse based off of the request.
		/// </summary>
		public StreamInitiationResponse(StreamInitiationRequest request, string chosenMethod)
			: base(RegisteredJabberNamespaces.StreamInitiation, "si", request)
		{
			// The submit form must exist before ChosenMethod is assigned, since that property
			// writes into it.
			this.SubmitForm = (StreamMethodDataSubmit)request.StreamMethodForm.CreateSubmitForm();
			this.ChosenMethod = chosenMethod;
		}

		/// <summary>
		/// Creates a new instance of the packet.
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			// The empty instance gets a fresh submit form, ready to be filled by SetProperties.
			return new StreamInitiationResponse();
		}

		/// <summary>
		/// Populate the packet.
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public override void GetProperties(XmlNode properties)
		{
			//Be a :Good Script Citizen:
			base.GetProperties(properties);

			//Populate the <iq> element.
			XmlElement iq = properties["iq"];

			//Populate the <si> element
			XmlElement si = iq["si"];

			//Populate the <feature> element.
			XmlElement feature = XMLNodeUtilities.GetCreateElement(si, "features", 
				RegisteredJabberNamespaces.FeatureNegotation, true);

			//Populate the SubmitForm into the <feature> element.
			SubmitForm.GetProperties(feature, true);
		}

		/// <summary>
		/// Populate the object from xml.
		/// </summary>
		/// <param name="properties"></param>
		public override void SetProperties(XmlNode properties)
		{
			//Be a :Good Script Citizen:
			base.SetProperties(properties);

			//Populate the <iq> element.
			XmlElement iq = properties["iq"];

			//Populate the <si> element
			XmlElement si = iq["si"];

			//Populate the <feature> element.
			XmlElement feature = XMLNodeUtilities.GetCreateElement(si, "features", 
				RegisteredJabberNamespaces.FeatureNegotation, false);

			//Populate the SubmitForm into the <feature> element.
			SubmitForm.SetProperties(feature, true);
		}

		/// <summary>
		/// Gets or sets the ChosenMethod field in the SubmitForm object.
		/// </summary>
		public string ChosenMethod
		{
			get { return this.SubmitForm.ChosenMethod; }
			set { this.SubmitForm.ChosenMethod = value; }
		}

		/// <summary>
		/// Both XML methods call base first, so the iq and si elements exist before this form is
		/// written into or read from the features element; writing creates features in the
		/// feature-negotiation namespace, reading passes false and does not create it.
		/// </summary>
		protected StreamMethodDataSubmit SubmitForm
		{
			get { return _submitForm; }
			set { _submitForm = value; }
		}
	}
}
