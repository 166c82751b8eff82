using System;
using System.Runtime.Serialization;

namespace Raldatro.Licensing
{
	public enum ProductEdition
	{
		Core,
		Express,
		CommercialExpress,
		Professional,
		Enterprise,
		Gold
	}

	public static class LicenseInfo
	{
		/// <summary>
		/// No setter exists, so Edition is always Core.
		/// </summary>
		private static ProductEdition _edition = ProductEdition.Core;

		public static ProductEdition Edition
		{
			get { return _edition; }
		}
	}

	[Serializable]
	public class LicenseException : Exception
	{
		public LicenseException(string message) : base(message) { }

		/// <summary>
		/// Needed so the [Serializable] exception can be deserialized.
		/// </summary>
		protected LicenseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
