using System;
using System.Collections.Generic;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Represents a factory to create appropriate Stream Feature negotiators.
	/// </summary>
	public static class StreamFeatureNegotiatorFactory
	{
		private readonly static List<IStreamFeatureNegotiator> _prototypes;

		static StreamFeatureNegotiatorFactory()
		{
			_prototypes = new List<IStreamFeatureNegotiator>();

			// One prototype per feature type, in this order: TLS, compression, SASL, resource
			// binding, session.
			_prototypes.Add(new TlsStreamFeatureNegotiator(new StartTLSStreamFeature()));
			_prototypes.Add(new CompressionStreamFeatureNegotiator(new CompressionStreamFeature()));
			_prototypes.Add(new SASLStreamFeatureNegotiator(new AuthMechanismsStreamFeature()));
			_prototypes.Add(new ResourceBindStreamFeatureNegotiator(new ResourceBindStreamFeature()));
			_prototypes.Add(new SessionStreamFeatureNegotiator(new SessionStreamFeature()));
		}

		/// <summary>
		/// Creates a new negotiator based on the match between the feature type specified and an internal
		/// prototype feature negotiator exposed by this factory.
		/// </summary>
		/// <param name="feature">The feature type for which to obtain a negotiator.</param>
		/// <returns>The new negotiator, or null if no prototype matches the feature type.</returns>
		public static IStreamFeatureNegotiator GetNegotiator(StreamFeature feature)
		{
			foreach (IStreamFeatureNegotiator prototype in _prototypes)
			{
				// Exact runtime type match, so a subclass of a feature finds no negotiator; null
				// is returned when nothing matches.
				if (prototype.Feature.GetType().Equals(feature.GetType()))
				{
					return prototype.CreateInstance(feature);
				}
			}

			return null;
		}

		public static List<IStreamFeatureNegotiator> Prototypes 
		{
			// The live list is returned, so entries added through it are seen by every later
			// GetNegotiator call.
			get { return _prototypes; }
		}
	}
}
