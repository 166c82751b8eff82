using System;
using System.Collections.Generic;

using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// A run of the fields of a form shown together: each fixed field starts a group labelled with
	/// its text, and the fields before the first one form the "General" group.
	/// </summary>
	public class FieldGroup
	{
		public const string DefaultLabel = "General";

		private readonly string _label;
		private readonly bool _isDefault;
		private readonly List<DataField> _fields = new List<DataField>();

		public FieldGroup(string label, bool isDefault)
		{
			_label = label;
			_isDefault = isDefault;
		}

		public string Label { get { return _label; } }

		public bool IsDefault { get { return _isDefault; } }

		public List<DataField> Fields { get { return _fields; } }
	}

	public static class FieldGroupExtensions
	{
		/// <summary>
		/// The groups of the form in order; together they hold every field once, in form order.
		/// </summary>
		public static List<FieldGroup> ComputeFieldGroups(this DataForm form)
		{
			List<FieldGroup> groups = new List<FieldGroup>();
			foreach (DataField field in form.Fields)
			{
				if (field is FixedField)
					groups.Add(new FieldGroup(Convert.ToString(field.Value), false));
				else if (groups.Count == 0)
					groups.Add(new FieldGroup(FieldGroup.DefaultLabel, true));
				groups[groups.Count - 1].Fields.Add(field);
			}
			return groups;
		}

		public static FieldGroup GroupForField(this DataForm form, DataField field)
		{
			foreach (FieldGroup group in form.ComputeFieldGroups())
				if (group.Fields.Contains(field))
					return group;
			throw new ApplicationException("The field is not in the form.");
		}
	}
}
