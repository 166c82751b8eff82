/*
 * Holds the XML payload elements of a pubsub item. SetProperties reads the child elements of an
 * item element into the list and checks that they share one namespace. GetProperties copies them
 * back under a target element unless RenderPayload is off. Add, both property methods and
 * PayloadByteCount take the list's SyncRoot lock.
 */
using System;
using System.Xml;
using System.Collections;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe
{
	public class PubSubItemPayloadCollection : System.Collections.CollectionBase
	{

		#region Methods

		public PubSubItemPayloadCollection()
		{
			this.RenderPayload = true;
		}

		public void Add(PubSubItemPayload payload)
		{
			lock(List.SyncRoot)
			{		
				List.Add(payload);
			}
		}


		/// <summary>
		/// Return an XML document representing the instance data for the type and all child types contained within
		/// </summary>
		public void GetProperties(XmlElement properties)
		{
			// When rendering is off, nothing is written.
			if(!this.RenderPayload)
				return;

			XmlDocument doc = properties.OwnerDocument;
			XmlNode payload;

			lock(List.SyncRoot)
			{
				foreach(PubSubItemPayload p in List)
				{					
					// Deep-imports the element so it belongs to the target document; an element
					// from another document can't be appended directly.
					payload = doc.ImportNode(p.Payload, true);
					properties.AppendChild(payload);
					
				}
			}
		}

		/// <summary>
		/// Populates the collection from the payload elements of an XML element
		/// </summary>
		public void SetProperties(XmlElement properties)
		{
			// Clears the list first, so a null element leaves the collection empty.
			this.Clear();

			if(properties != null)
			{
				string namespaceOfPayload = string.Empty;

				lock(List.SyncRoot)
				{
					foreach(XmlNode item in properties.ChildNodes)
					{
						// Only elements are kept; text and comment nodes between them are skipped.
						if(item is XmlElement)
						{
							XmlElement payloadElement = (XmlElement)item;

							//this forces the payload to be validated for consistent namespaces in all data
							if(this.List.Count == 0)
								namespaceOfPayload = payloadElement.NamespaceURI;
							else
							{
								// The first element's namespace is the reference. For children in
								// namespaces "x" and "y", both are still added, but IsValid
								// becomes false and the error text is set.
								if(!namespaceOfPayload.Equals(payloadElement.NamespaceURI))
								{
									this._isValid = false;
									this._validationError = "An item must not contain data defined by more than one namespace";
								}
							}

							PubSubItemPayload payload = new PubSubItemPayload(payloadElement);
							this.List.Add(payload);
						}
					}
				}
			}
		}
		#endregion


		#region Declares
		bool _isValid = true;
		string _validationError = string.Empty;
		#endregion
		public int PayloadByteCount
		{
			get
			{
				// The sum of ByteCount over every payload; it is 0 when the list is empty.
				int byteCount = 0;
				lock(List.SyncRoot)
				{
					foreach(PubSubItemPayload p in List)
					{
						byteCount += p.ByteCount;
					}
				}

				return byteCount;
			}
		}

		public bool RenderPayload
		{
			get;
			set;
		}

		public bool IsValid
		{
			get
			{
				return this._isValid;
			}
		}

		public string ValidationErrorText
		{
			get
			{
				return this._validationError;
			}
		}
	}
}
