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
		DataForm _dataForm;

		/// <summary>
		/// The form each emitted type stands for, so that ListOptionsConverter finds a list's
		/// options.
		/// </summary>
		internal static readonly System.Collections.Generic.Dictionary<Type, DataForm> Forms = new System.Collections.Generic.Dictionary<Type, DataForm>();

		/// <summary>
		/// Constructor for the DynamicXDataEmitter class; creates a custom class
		/// based on the definitions in the DataForm.
		/// </summary>
		public DynamicXDataEmitter(DataForm dataForm)
		{
			_dataForm = dataForm;
			_typebuilder = CreateDynamicAssemblyAndCustomType();
			string category = string.IsNullOrEmpty(dataForm.Title) ? "Search" : dataForm.Title;
			foreach (DataField field in dataForm.Fields)
			{
				if (field is Int32SingleField)
					AddInt32SingleField((Int32SingleField)field, category);
				else if (field is DateTimeField)
					AddDateTimeField((DateTimeField)field, category);
				else if (field is BooleanField)
					AddBooleanField((BooleanField)field, category);
				else if (field is TextSingleField)
					AddTextSingleField((TextSingleField)field, category);
				else if (field is TextMultiField)
					AddTextMultiField((TextMultiField)field, category);
				else if (field is ListSingleField)
					AddListSingleField((ListSingleField)field, category);
			}
			_type = _typebuilder.CreateType();
			lock (Forms)
				Forms[_type] = dataForm;
			_instance = Activator.CreateInstance(_type);
			SetInitialValues();
		}

		/// <summary>
		/// Set the instance of the type created by SetInitialValues.  Step through
		/// the DataFields in the XData and set the value of the bound property
		/// of the type that was created for this form type.
		/// </summary>
		private void SetInitialValues()
		{
			foreach (DataField field in _dataForm.Fields)
			{
				System.Reflection.PropertyInfo property = _type.GetProperty(rootName(field));
				if (property == null)
					continue;
				if (field is ListSingleField)
				{
					// The grid shows the selected option's text: its label, or its value when it has none.
					ListOption selected = ((ListSingleField)field).Options.FindByValue(Convert.ToString(field.Value));
					property.SetValue(_instance, selected == null ? string.Empty : selected.FixedLabel, null);
				}
				else if (field is BooleanField)
					property.SetValue(_instance, ((BooleanField)field).BoolValue, null);
				else if (field is DateTimeField)
					property.SetValue(_instance, ((DateTimeField)field).DateTimeValue, null);
				else if (field is Int32SingleField)
					property.SetValue(_instance, Convert.ToInt32(field.Value), null);
				else
					property.SetValue(_instance, Convert.ToString(field.Value), null);
			}
		}

		/// <summary>
		/// Cycle through the custom class generated and rebuild the DataForm, so
		/// it may used in an XData response.
		/// </summary>	
		public DataForm DataFormWithUpdatedValues()
		{
			foreach (DataField field in _dataForm.Fields)
			{
				System.Reflection.PropertyInfo property = _type.GetProperty(rootName(field));
				if (property == null)
					continue;
				object value = property.GetValue(_instance, null);
				if (field is ListSingleField)
				{
					// The grid shows an option's text (its label, or its value when it has none); the form holds its value.
					foreach (ListOption option in ((ListSingleField)field).Options)
						if (option.FixedLabel == (string)value)
							field.Value = option.Value;
				}
				else if (field is BooleanField)
					((BooleanField)field).BoolValue = (bool)value;
				else if (value != null)
					field.Value = value;
			}
			return _dataForm;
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
			System.Reflection.AssemblyName name = new System.Reflection.AssemblyName("DynamicXData" + Guid.NewGuid().ToString("N"));
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
			ModuleBuilder module = assembly.DefineDynamicModule(name.Name);
			return module.DefineType("XData", System.Reflection.TypeAttributes.Public | System.Reflection.TypeAttributes.Class);
		}

		/// <summary>
		/// The property name of a field: its variable name with every character that may not stand
		/// in a name replaced by an underscore.
		/// </summary>
		internal static string rootName(DataField df)
		{
			char[] name = df.Var.ToCharArray();
			for (int i = 0; i < name.Length; i++)
				if (!char.IsLetterOrDigit(name[i]))
					name[i] = '_';
			return "_" + new string(name);
		}

		private string rootNameGet(DataField df)
		{
			return "get" + rootName(df);
		}

		private string rootNameSet(DataField df)
		{
			return "set" + rootName(df);
		}

		/// <summary>
		/// A public property of the given type backed by a private field, named after the field's
		/// variable and shown with its label and description in the category.
		/// </summary>
		private PropertyBuilder AddProperty(DataField field, Type type, string categoryName)
		{
			FieldBuilder fb = _typebuilder.DefineField("m" + rootName(field), type, System.Reflection.FieldAttributes.Private);
			PropertyBuilder pb = _typebuilder.DefineProperty(rootName(field), System.Reflection.PropertyAttributes.None, type, null);
			System.Reflection.MethodAttributes attributes = System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.SpecialName | System.Reflection.MethodAttributes.HideBySig;
			MethodBuilder get = _typebuilder.DefineMethod(rootNameGet(field), attributes, type, Type.EmptyTypes);
			AddGetIL(get, fb);
			MethodBuilder set = _typebuilder.DefineMethod(rootNameSet(field), attributes, null, new Type[] { type });
			AddSetIL(set, fb);
			pb.SetGetMethod(get);
			pb.SetSetMethod(set);
			pb.SetCustomAttribute(new CustomAttributeBuilder(typeof(DisplayNameAttribute).GetConstructor(new Type[] { typeof(string) }),
				new object[] { string.IsNullOrEmpty(field.Label) ? field.Var : field.Label }));
			addCategoryAttribute(categoryName, pb);
			if (!string.IsNullOrEmpty(field.Description))
				addDescriptionAttribute(field.Description, pb);
			return pb;
		}

		private void AddInt32SingleField(Int32SingleField field, string categoryName)
		{
			AddProperty(field, typeof(int), categoryName);
		}

		private void AddDateTimeField(DateTimeField field, string categoryName)
		{
			AddProperty(field, typeof(DateTime), categoryName);
		}

		private void AddBooleanField(BooleanField field, string categoryName)
		{
			AddProperty(field, typeof(bool), categoryName);
		}

		private void AddTextSingleField(TextSingleField field, string categoryName)
		{
			AddProperty(field, typeof(string), categoryName);
		}

		private void AddTextMultiField(TextMultiField field, string categoryName)
		{
			AddProperty(field, typeof(string), categoryName);
		}

		private void AddListSingleField(ListSingleField field, string categoryName)
		{
			addTypeConverter(typeof(ListOptionsConverter), AddProperty(field, typeof(string), categoryName));
		}

		private void AddGetIL(MethodBuilder mb, FieldBuilder fb)
		{
			ILGenerator il = mb.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldfld, fb);
			il.Emit(OpCodes.Ret);
		}

		private void AddSetIL(MethodBuilder mb, FieldBuilder fb)
		{
			ILGenerator il = mb.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Stfld, fb);
			il.Emit(OpCodes.Ret);
		}

		private void addTypeConverter(Type converterType, PropertyBuilder pb)
		{
			pb.SetCustomAttribute(new CustomAttributeBuilder(typeof(TypeConverterAttribute).GetConstructor(new Type[] { typeof(Type) }), new object[] { converterType }));
		}

		private void addDescriptionAttribute(string description, PropertyBuilder pb)
		{
			pb.SetCustomAttribute(new CustomAttributeBuilder(typeof(DescriptionAttribute).GetConstructor(new Type[] { typeof(string) }), new object[] { description }));
		}

		private void addBrowsableFalse(PropertyBuilder pb)
		{
			pb.SetCustomAttribute(new CustomAttributeBuilder(typeof(BrowsableAttribute).GetConstructor(new Type[] { typeof(bool) }), new object[] { false }));
		}

		private void addCategoryAttribute(string category, PropertyBuilder pb)
		{
			pb.SetCustomAttribute(new CustomAttributeBuilder(typeof(CategoryAttribute).GetConstructor(new Type[] { typeof(string) }), new object[] { category }));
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
			// The shown texts (label, or value when it has none) of the options of the list field the property stands for.
			System.Collections.ArrayList labels = new System.Collections.ArrayList();
			DataForm form;
			if (context != null && context.Instance != null && context.PropertyDescriptor != null
				&& DynamicXDataEmitter.Forms.TryGetValue(context.Instance.GetType(), out form))
				foreach (DataField field in form.Fields)
					if (field is ListSingleField && DynamicXDataEmitter.rootName(field) == context.PropertyDescriptor.Name)
						foreach (ListOption option in ((ListSingleField)field).Options)
							labels.Add(option.FixedLabel);
			return new TypeConverter.StandardValuesCollection(labels);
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
