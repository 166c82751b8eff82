using System;
using System.Xml;
using Raldatro.DrareTro.Base;
namespace Raldatro.DrareTro.Core.Extensions.Data.Forms
{
	/// <summary>
	/// A data form extension of type <b>cancel</b>, used to cancel a form.
	/// </summary>
	public class DataCancel : DataExtension
	{
		/// <summary>
		/// The form type of this extension
		/// </summary>
		public const string FORM_TYPE = "cancel";
		/// <summary>
		/// Creates a new DataCancel instance
		/// </summary>
		public DataCancel():base(FORM_TYPE)
		{}


		/// <summary>
		/// Clones the packet extension
		/// </summary>
		/// <returns>The cloned packet extension</returns>
		public override object Clone()
		{
			// A cancel form has no fields, so Priority is the only state that needs copying.
			DataCancel c = new DataCancel();
			c.Priority = this.Priority;
			return c;
		}

		/// <summary>
		/// Create an Instance of this object.
		/// </summary>
		/// <returns></returns>
		public override PacketExtension CreateInstance()
		{
			// Read and write are empty because a cancel form carries only its type, which the base
			// constructor already sets.
			return new DataCancel();
		}

		/// <summary>
		/// Reads the form data from the form root element
		/// </summary>
		/// <param name="formRoot">The form root element</param>
		public override void ReadFormFromXML(System.Xml.XmlElement formRoot)
		{
		}

		/// <summary>
		/// Writes the form to XML
		/// </summary>
		/// <param name="formRoot">The form root element</param>
		public override void WriteFormToXML(System.Xml.XmlElement formRoot)
		{
		}
		/// <summary>
		/// The type of this extension.
		/// </summary>
		public static System.Type SharedType = typeof(DataCancel);
	}





}
