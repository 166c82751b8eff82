using System;
using System.ComponentModel;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// Data structure indicating the current status of the Bytestream attempt.
	/// </summary>
	public class BytestreamEventArgs : CancelEventArgs
	{
		private Bytestream _bytestream;
		private Exception _error;
		private BytestreamStatus _status;

		/// <summary>
		/// Invoked to create the structure. It initalizes all of the properties.
		/// </summary>
		/// <param name="stream">The Bytestream object of the request</param>
		/// <param name="error">Indicates the Exception if an error has occurred.</param>
		/// <param name="status">Indicates the Bytestream status.</param>
		public BytestreamEventArgs(Bytestream stream, Exception error, BytestreamStatus status) : base(false)
		{
			this.Stream = stream;
			this.Error = error;
			this.Status = status;
		}

		#region Properties
		/// <summary>
		/// The Exception that indicates the cause of a failure in the Bytestream.
		/// </summary>
		public Exception Error
		{
			get { return _error; }
			// The setters are private, so the stream, error and status are fixed once the event
			// args are created.
			private set { _error = value; }
		}

		/// <summary>
		/// Indicates the current Status of the Bytestream.
		/// </summary>
		public BytestreamStatus Status
		{
			get { return _status; }
			private set { _status = value; }
		}

		/// <summary>
		/// The Bytestream object.
		/// </summary>
		public Bytestream Stream
		{
			get { return _bytestream; }
			private set { _bytestream = value; }
		}
		#endregion
	}
}
