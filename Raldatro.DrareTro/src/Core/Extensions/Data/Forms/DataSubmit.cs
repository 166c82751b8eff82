using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.Data.Forms
{
	/// <summary>
	///		A data form of the submit type.
	/// </summary>
	public class DataSubmit : DataExtension
	{
		/// <summary>
		///		The type of this extension.
		/// </summary>
		public static Type SharedType = typeof(DataSubmit);

		/// <summary>
		///		The form type for this extension.
		/// </summary>
		public const string FORM_TYPE = "submit";
		
		/// <summary>
		/// Never null: both constructors assign it and the second rejects null.
		/// </summary>
		private DataFields _fields;

		/// <summary>
		///		Constructs a <c>DataSubmit</c> form.
		/// </summary>
		public DataSubmit() : base (FORM_TYPE)
		{
			_fields = new DataFields();
		}

		/// <summary>
		///		Constructs a <c>DataSubmit</c> form.
		/// </summary>
		/// <param name="title">The title of the form.</param>
		/// <param name="instructions">The instructions for the form.</param>
		/// <param name="fields">The fields of the form.</param>
		public DataSubmit (string title, string instructions, DataFields fields) : 
			base (FORM_TYPE, title, instructions)
		{
			if (fields == null)
				throw new ArgumentNullException("fields");

			_fields = fields;
		}

		/// <summary>
		///		IClonable interface.
		/// </summary>
		/// <returns>A copy of this form.</returns>
		public override object Clone()
		{
			// Fields are cloned so the copy does not share field state with this form; Priority is
			// copied separately because the constructor does not take it.
			return new DataSubmit(Title, Instructions,
					(DataFields)_fields.Clone()) { Priority = Priority };
		}

		/// <summary>
		///	Creates an instance of the <see cref="DataSubmit"/> form.
		/// </summary>
		/// <returns><see cref="PacketExtension"/> instance.</returns>
		public override PacketExtension CreateInstance()
		{
			return new DataSubmit();
		}

		/// <summary>
		///		Sets the form properties from the specified <see cref="XmlElement"/> packet
		///		that corresponds to THIS form type.
		/// </summary>
		/// <param name="formRoot">Root for the form type.</param>
		public override void ReadFormFromXML(XmlElement formRoot)
		{
			//create the fields
			_fields.SetProperties(formRoot);
		}

		/// <summary>
		///		Gets the form properties from the specified <see cref="XmlElement"/> packet
		///		that corresponds to THIS form type.
		/// </summary>
		/// <param name="formRoot">Root for the form type.</param>
		public override void WriteFormToXML(XmlElement formRoot)
		{
			//create the fields
			_fields.GetProperties(formRoot);
		}

		/// <summary>
		///		The fields for this form.
		/// </summary>
		public DataFields Fields
		{
			get {									return _fields;								}
		}

	}
}
