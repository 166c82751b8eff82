using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Windows.Forms;

using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// DynamicXDataEmitter information; used to create a dynamic class through IL in
	/// order to apply attributes based on the passed in DataForm.
	/// </summary>
	public class DynamicXDataEmitter
	{
		Type _type;
		TypeBuilder _typebuilder;
		object _instance;

		/// <summary>
		/// Constructor for the DynamicXDataEmitter class; creates a custom class
		/// based on the definitions in the DataForm.
		/// </summary>
		public DynamicXDataEmitter(DataForm dataForm)
		{
		}

		/// <summary>
		/// Set the instance of the type created by SetInitialValues.  Step through
		/// the DataFields in the XData and set the value of the bound property
		/// of the type that was created for this form type.
		/// </summary>
		private void SetInitialValues()
		{
		}

		/// <summary>
		/// Cycle through the custom class generated and rebuild the DataForm, so
		/// it may used in an XData response.
		/// </summary>	
		public DataForm DataFormWithUpdatedValues()
		{
			return null;
		}

		/// <summary>
		/// [readonly] The type for the DynamicXDataEmitter type instance.
		/// </summary>
		private Type Astype
		{
			get { return _type; }
		}
		
		/// <summary>
		/// XDataDialog shows this object in its property grid, so its properties are what the user
		/// edits.
		/// </summary>
		public object Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Create the basic type for the instance of DynamicXDataEmitter.
		/// </summary>
		private TypeBuilder CreateDynamicAssemblyAndCustomType()
		{
			return null;
		}

		private string rootName(DataField df)
		{
			return null;
		}

		private string rootNameGet(DataField df)
		{
			return null;
		}

		private string rootNameSet(DataField df)
		{
			return null;
		}

		private void AddInt32SingleField(Int32SingleField field, string categoryName)
		{
		}

		private void AddDateTimeField(DateTimeField field, string categoryName)
		{
		}

		private void AddBooleanField(BooleanField field, string categoryName)
		{
		}

		private void AddTextSingleField(TextSingleField field, string categoryName)
		{
		}

		private void AddTextMultiField(TextMultiField field, string categoryName)
		{
		}

		private void AddListSingleField(ListSingleField field, string categoryName)
		{
		}

		private void AddGetIL(MethodBuilder mb, FieldBuilder fb)
		{
		}

		private void AddSetIL(MethodBuilder mb, FieldBuilder fb)
		{
		}

		private void addTypeConverter(Type converterType, PropertyBuilder pb)
		{
		}

		private void addDescriptionAttribute(string description, PropertyBuilder pb)
		{
		}

		private void addBrowsableFalse(PropertyBuilder pb)
		{
		}

		private void addCategoryAttribute(string category, PropertyBuilder pb)
		{
		}
	}

	/// <summary>
	/// ListOptionsConverter enables drop down list for the ListSingleField.
	/// </summary>
	public class ListOptionsConverter : StringConverter
	{
		/// <summary>
		/// Returning true tells the property grid that this type offers a set of standard values,
		/// which it shows as a drop-down list.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return null;
		}

		/// <summary>
		/// True makes the list exclusive, so the grid accepts only the listed values and not free
		/// text.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
