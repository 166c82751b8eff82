/*
 * Kinds of data form field. Members from Text onward are alternate spellings that share an earlier
 * member's value.
 */
using System;

namespace Raldatro.DrareTro.Core.Extensions.Data
{
	/// <summary>
	/// The type of field returned.
	/// </summary>
	public enum DataFieldTypeEnum
	{
		TextSingle,
		TextMulti,
		TextPrivate,
		Hidden,
		Fixed,
		JIDSingle,
		JIDMulti,
		Boolean,
		ListSingle,
		ListMulti,
		UnTyped,
        DateTime,
        Int32Single,
		/// <summary>
		/// Parsing Text, textSingle or FieldType_Text_Single gives TextSingle, and Jid, jid,
		/// JidSingle or FieldType_JNI gives JIDSingle.
		/// </summary>
		Text = TextSingle,
		textSingle = TextSingle,
		FieldType_Text_Single = TextSingle,
		Jid = JIDSingle,
		jid = JIDSingle,
		JidSingle = JIDSingle,
		FieldType_JNI = JIDSingle,
		boolean = Boolean,
		@fixed = Fixed
	}
}
