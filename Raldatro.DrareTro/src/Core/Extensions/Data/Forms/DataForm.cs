namespace Raldatro.DrareTro.Core.Extensions.Data.Forms
{
	using System;

	/// <summary>
	/// A data extension of type "form" holding a set of fields that can become a submit form.
	/// </summary>
	public class DataForm : DataExtension
	{
		public const string FORM_TYPE = "form";

		private DataFields _fields;

		/// <summary>
		/// Create a new data form.
		/// </summary>
		public DataForm() : base(FORM_TYPE)
		{
			this._fields = new DataFields();
		}

		/// <summary>
		/// Create a new data form.
		/// </summary>
		/// <param name="fields">Collection of <see cref="Raldatro.DrareTro.Core.Extensions.Data.Fields.DataField"/> for this form (won't
		/// be cloned).</param>
		public DataForm(DataFields fields) : base(FORM_TYPE)
		{
			// The collection is kept as passed; unlike the four-argument overload this one does
			// not reject null.
			this._fields = fields;
		}

		/// <summary>
		/// Create a new data form.
		/// </summary>
		/// <param name="title">The form's title.</param>
		/// <param name="instructions">How to fill in the form.</param>
		public DataForm(string title, string instructions) : base(FORM_TYPE, title, instructions)
		{
			this._fields = new DataFields();
		}

		/// <summary>
		/// Create a new data form.
		/// </summary>
		/// <param name="title">The form's title.</param>
		/// <param name="instructions">How to fill in the form.</param>
		/// <param name="fields">Collection of <see cref="Raldatro.DrareTro.Core.Extensions.Data.Fields.DataField"/> for this form (won't
		/// be cloned).</param>
		public DataForm(string title, string instructions, DataFields fields) : base(FORM_TYPE, title, instructions)
		{
			if (fields == null)
				throw new ArgumentNullException("fields");

			this._fields = fields;
		}

		public override object Clone()
		{
			// The fields are cloned and Priority is copied so the clone shares no field objects
			// with this form.
			return new DataForm(this.Title, this.Instructions, (DataFields)this._fields.Clone()) { Priority = this.Priority };
		}

		/// <summary>
		/// Clone ourself as a <see cref="DataForm"/>.
		/// </summary>
		/// <returns>A clone of this data form.</returns>
		public DataForm CloneAsDataForm()
		{
			return (DataForm)this.Clone();
		}

        /// <summary>Factory method that allows for the creation of an instance of the PacketFactory.</summary>
        public override Raldatro.DrareTro.Base.PacketExtension CreateInstance()
        {
            return new DataForm();
        }

		/// <summary>
		/// Create a submit version of the form populated with relevant fields.
		/// </summary>
		/// <returns>A new form to be filled in and submitted.</returns>
		public DataSubmit CreateSubmitForm()
		{
			DataSubmit form = this.InstantiateDataSubmit();
			int fieldCount = this._fields.Count;

			for (int x = 0; x < fieldCount; x++)
			{
				DataField field = this._fields[x];

				// only add relevant fields
				if (field.Type != DataFieldTypeEnum.Fixed)
				{
					DataField submitField = field.CloneForSubmitForm();
					form.Fields.Add(submitField);
				}
			}

			return form;
		}

		/// <summary>
		/// Create a new <see cref="DataSubmit"/>.  Allows for other implementations to extend the data submit functionality.
		/// </summary>
		/// <returns>A blank data submit.</returns>
		protected virtual DataSubmit InstantiateDataSubmit()
		{
			return new DataSubmit();
		}

		/// <summary>
		/// Used to pull the submit form's values into relevant fields in a <see cref="DataForm"/>.
		/// </summary>
		/// <remarks>Example use case: you are expecting a filled in submit form over the wire and you want to convert that form
		/// into the relevant field values in a <see cref="DataForm"/>.</remarks>
		/// <param name="form">The submit form with values.</param>
		public void ParseSubmitForm(DataSubmit form)
		{
			foreach (DataField field in form.Fields)
			{
				// Submitted fields whose Var is not in this form are skipped.
				if (this.Fields.Contains(field.Var))
				{
					// Untyped submitted fields are parsed into the typed field; typed ones copy
					// their value directly.
					if (field.Type == DataFieldTypeEnum.UnTyped)
						this.Fields[field.Var].Parse((Raldatro.DrareTro.Core.Extensions.Data.Fields.UntypedDataField)field);
					else
						this.Fields[field.Var].Value = field.Value;
				}
			}
		}

		public override void ReadFormFromXML(System.Xml.XmlElement formRoot)
		{
			this._fields.SetProperties(formRoot);
		}

		public override void WriteFormToXML(System.Xml.XmlElement formRoot)
		{
			this._fields.GetProperties(formRoot);
		}

		public DataFields Fields
		{
			get
			{
				return this._fields;
			}
		}

		/// <summary>
		/// Public static field, so any code can replace it.
		/// </summary>
		public static Type SharedType = typeof(DataForm);
	}
}
