/*
 * Exception for a configuration object of the wrong type. It offers the standard exception
 * constructors, plus one that builds its message from the expected and received types.
 */
using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base.Configuration
{
	[Serializable()]
	public class InvalidConfigurationTypeException : System.Exception, ISerializable
	{
		public InvalidConfigurationTypeException() : base()
		{
		}
		
		public InvalidConfigurationTypeException( string description ) : base( description )
		{
		}

		/// <summary>
		/// Deserialization constructor, needed so this [Serializable] exception can be rebuilt from
		/// serialized data.
		/// </summary>
		protected InvalidConfigurationTypeException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}

		public InvalidConfigurationTypeException( string description, Exception innerExeception )
			: base( description, innerExeception )
		{
		}

		/// <summary>
		/// FullName is read from both types, so neither argument may be null.
		/// </summary>
		public InvalidConfigurationTypeException( Type receivedType, Type expectedType )
			: base( String.Format( "The ConfigurationItem passed to this object was of the incorrect type.  {0} was expected, and {1} was received.  ReadConfiguration failed.", expectedType.FullName, receivedType.FullName ) )
		{
		}
	}
}
