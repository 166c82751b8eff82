using System;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// IQTypeHelper is used when analyzing an IQ stanza and determining its
	/// type attribute value			
	/// </summary>
	public class IQTypeHelper
	{
		#region Type Constants
		/// <summary>
		/// "error"
		/// </summary>
		public const string error = "error";
		/// <summary>
		/// "get"
		/// </summary>
		public const string get = "get";
		/// <summary>
		/// "iq"
		/// </summary>
		public const string iq = "iq";
		/// <summary>
		/// "result"
		/// </summary>
		public const string result = "result";
		/// <summary>
		/// "set"
		/// </summary>
		public const string set = "set";

		/// <summary>
		/// "configure"
		/// </summary>
		public const string PubSubConfigureElement = "configure";

		/// <summary>
		/// "create"
		/// </summary>
		public const string PubSubCreateElement = "create";

		/// <summary>
		/// "delete"
		/// </summary>
		public const string PubSubDeleteElement = "delete";

		/// <summary>
		/// "entities"
		/// </summary>
		public const string PubSubEntitiesElement = "entities";

		/// <summary>
		/// "entity"
		/// </summary>
		public const string PubSubEntityElement = "entity";

		/// <summary>
		/// "item"
		/// </summary>
		public const string PubSubItemElement = "item";

		/// <summary>
		/// "items"
		/// </summary>
		public const string PubSubItemsElement = "items";

		/// <summary>
		/// "publish"
		/// </summary>
		public const string PubSubPublishElement = "publish";

		/// <summary>
		/// "purge"
		/// </summary>
		public const string PubSubPurgeElement = "purge";

		/// <summary>
		/// "pubsub"
		/// </summary>
		public const string PubSubQueryElement = "pubsub";

		/// <summary>
		/// "retract"
		/// </summary>
		public const string PubSubRetractItemElement = "retract";

		/// <summary>
		/// "subscribe"
		/// </summary>
		public const string PubSubSubscribeElement = "subscribe";

		/// <summary>
		/// "type"
		/// </summary>
		public const string PubSubTypeElement = "type";
		/// <summary>
		/// "unsubscribe"
		/// </summary>
		public const string PubSubUnsubscribeElement = "unsubscribe";

		/// <summary>
		/// "query"
		/// </summary>
		public const string QueryElement = "query";

		/// <summary>
		/// "vCard"
		/// </summary>
		public const string vCardElement = "vCard";
		#endregion

		/// <summary>
		/// Constructs a new IQTypeHelper
		/// </summary>
		private IQTypeHelper()
		{
		}

		/// <summary>
		/// Parses a type from an XML Element of the type attribute of
		/// an iq stanza to its coressponding <see cref="IQTypeEnum"/> value.
		/// </summary>
		/// <param name="iqType">
		/// A string containing the <see cref="IQTypeEnum"/> to parse.
		/// </param>
		/// <returns>
		/// The result of the type parse operation.
		/// </returns>
		public static IQTypeEnum Parse(string iqType)
		{
			// Comparisons are ordinal and case-sensitive, so "Get" throws. A null argument throws
			// NullReferenceException here.
			if (iqType.Equals(get, StringComparison.Ordinal))
				return IQTypeEnum.get;
			if (iqType.Equals(set, StringComparison.Ordinal))
				return IQTypeEnum.set;
			if (iqType.Equals(result, StringComparison.Ordinal))
				return IQTypeEnum.result;
			if (iqType.Equals(error, StringComparison.Ordinal))
				return IQTypeEnum.error;
			// Null has already thrown above, so IsNullOrEmpty only catches the empty string. Both
			// "" and "novalue" map to novalue.
			if (iqType.Equals("novalue", StringComparison.Ordinal) || string.IsNullOrEmpty(iqType))
				return IQTypeEnum.novalue;
			// Any other value throws ArgumentOutOfRangeException.
			throw new ArgumentOutOfRangeException("iqType");
		}
	}
}
