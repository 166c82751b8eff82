/*
 * Represents a groupchat message that carries a subject element, with the subject text kept per
 * language in a dictionary. GetProperties and SetProperties write and read that dictionary through
 * the base class's language-aware element helpers. MatchesXML recognizes a message as this type
 * only by its element name, its type attribute and the presence of a subject child.
 * LanguageElementsToTranslate hands out the same dictionary instance, so any translation made
 * through it changes what is serialized.
 */
using System;
using System.Xml;
using System.Globalization;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.Message
{
	/// <summary>
	/// Change the subject for a MUC room
	/// </summary>
	public class ChangeSubjectMessage : Core.Message.AbstractMessagePacket, ITranslatablePacket
	{
		/// <summary>
		/// Passed to the base constructor and also checked by MatchesXML, so messages built and
		/// matched by this class agree on their type.
		/// </summary>
		private const string MESSAGE_TYPE = "groupchat";

		/// <summary>
		/// 
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> _subjectsByCulture = null;
	
		/// <summary>
		/// 
		/// </summary>
		public ChangeSubjectMessage() : base(MESSAGE_TYPE)
		{
			this._subjectsByCulture = new System.Collections.Generic.Dictionary<string, string>();
		}

		/// <summary>
		/// 
		/// </summary>
		public ChangeSubjectMessage(JabberID toRoomJID, string newSubject)
			: base(MESSAGE_TYPE)
		{
			this._subjectsByCulture = new System.Collections.Generic.Dictionary<string, string>();

			this.To = toRoomJID;
			this.Subject = newSubject;
		}

		/// <summary>
		/// 
		/// </summary>
		public ChangeSubjectMessage(JabberID fromOccupantJID, JabberID toFullJID, string newSubject, CultureInfo subjectCulture)
			: this(toFullJID, newSubject)
		{
			this.From = fromOccupantJID;
			this.Culture = subjectCulture;
		}

		#region ITranslatablePacket interface implementation
		// LanguageElementsToTranslate
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.Dictionary<string, string>[] LanguageElementsToTranslate()
		{
			// Returns the live dictionary rather than a copy, so entries added by a caller appear
			// in the next GetProperties output.
			return new System.Collections.Generic.Dictionary<string, string>[] {	this._subjectsByCulture	};
		}
		#endregion

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			return new ChangeSubjectMessage();
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties (properties);

			// Reads the subject elements from the message child of properties into
			// _subjectsByCulture.
			this.GetPropertiesForLangEnabledElement ("subject", properties["message"], this._subjectsByCulture);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			// All three conditions are required; for example, a groupchat message with only a body
			// fails the subject check.
			return (root.Name.Equals("message") && 
				root.GetAttribute("type").Equals(MESSAGE_TYPE) && 
				root["subject"] != null);
		}

		/// <summary>
		/// 
		/// </summary>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			this.SetPropertiesForLangEnabledElement ("subject", properties["message"], this._subjectsByCulture);
		}

		/// <summary>
		/// 
		/// </summary>
		public string Subject
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// The subject with no language is stored under the string.Empty key. Reading it
				// before it is set throws KeyNotFoundException from the Dictionary.
				return this._subjectsByCulture[string.Empty];
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this._subjectsByCulture[string.Empty] = value;
			}
		}
	}
}
