using System;

namespace Raldatro.DrareTro.Core.Extensions.Data
{
	/// <summary>
	/// A helper class for managing the translation of Field Types between public enum values and XML strings.
	/// </summary>
	public class DataFieldTypeHelper
	{
		/// <summary>
		///  The FORM_TYPE field name
		/// </summary>
		public const string StandardizedName_FORM_TYPE = "FORM_TYPE";

		/// <summary>
		/// This class is not instantiable.
		/// </summary>
		private DataFieldTypeHelper()
		{
		}

		/// <summary>
		/// Given a <see cref="DataFieldTypeEnum"/> value, return its string representation
		/// </summary>
		/// <param name="value">The official value to convert to a string.</param>
		/// <returns>Its string representation.</returns>
		public static string DataFieldTypeToString(DataFieldTypeEnum value)
		{
			// Each enum value maps to one XEP-0004 type name. Keep this switch and
			// ParseDataFieldType in step so a value survives a round trip to text and back.
			switch(value)
			{
				case DataFieldTypeEnum.TextSingle:		return "text-single";
				case DataFieldTypeEnum.TextMulti:		return "text-multi";
				case DataFieldTypeEnum.TextPrivate:		return "text-private";
				case DataFieldTypeEnum.Hidden:			return "hidden";
				case DataFieldTypeEnum.Fixed:			return "fixed";
				case DataFieldTypeEnum.JIDSingle:		return "jid-single";
				case DataFieldTypeEnum.JIDMulti:		return "jid-multi";
				case DataFieldTypeEnum.Boolean:			return "boolean";
				case DataFieldTypeEnum.ListSingle:		return "list-single";
				case DataFieldTypeEnum.ListMulti:		return "list-multi";
				// UnTyped maps to the empty string, which ParseDataFieldType maps back to UnTyped,
				// so a field without a type keeps having none.
				case DataFieldTypeEnum.UnTyped:			return "";
				case DataFieldTypeEnum.DateTime:		return "datetime";
				case DataFieldTypeEnum.Int32Single:		return "int32-single";
				// An enum value not listed here yields null, so a caller writing the type
				// attribute must handle a missing name.
				default: return null;
			}
		}

		/// <summary>
		/// Parse a string to a Data Field Type enum value.
		/// </summary>
		/// <param name="value">The string to parse.</param>
		/// <returns>The equivalent Data Field Type enum value.</returns>
		/// <remarks>
		/// If the string passed is not a valid XEP-0004 field type, we revert to a quite
		/// useful datatype field e.g. text-single.
		/// </remarks>
		public static DataFieldTypeEnum ParseDataFieldType(string value)
		{
			// Matching is exact and case-sensitive, so "Boolean" does not match "boolean" and
			// falls to the default.
			switch(value)
			{
				case "text-single":		return DataFieldTypeEnum.TextSingle;
				case "text-multi":		return DataFieldTypeEnum.TextMulti;
				case "text-private":	return DataFieldTypeEnum.TextPrivate;
				case "list-single":		return DataFieldTypeEnum.ListSingle;
				case "list-multi":		return DataFieldTypeEnum.ListMulti;
				case "boolean":			return DataFieldTypeEnum.Boolean;
				case "fixed":			return DataFieldTypeEnum.Fixed;
				case "hidden":			return DataFieldTypeEnum.Hidden;
				case "jid-single":		return DataFieldTypeEnum.JIDSingle;
				case "jid-multi":		return DataFieldTypeEnum.JIDMulti;				
				case "":				return DataFieldTypeEnum.UnTyped;
				case "datetime":		return DataFieldTypeEnum.DateTime;		
				case "int32-single":	return DataFieldTypeEnum.Int32Single;
				// Any unknown name becomes TextSingle, and so does a null string, so parsing never
				// fails but the name that was received is not kept.
				default:				return DataFieldTypeEnum.TextSingle;
			}
		}
	}
}
