/*
 * Defines an exception holding a message plus Arguments, StandardOutput and StandardError strings.
 * It follows MySqlException member for member, including how wrapping copies the strings and how
 * ToString orders its parts.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database {
	[Serializable]
	public class PsqlException : Exception, ISerializable {
		public string Arguments {
			get { return _arguments; }
			set { _arguments = value; }
		}
		
		public string StandardOutput {
			get { return _output; }
			set { _output = value; }
		}

		public string StandardError {
			get { return _error; }
			set { _error = value; }
		}

		public PsqlException()
		{
		}

		public PsqlException(string message) : base(message) {
		}

		public PsqlException(string message, string arguments, 
			string standardOut, string standardError): base(message) {
			Arguments = arguments;
			StandardOutput = standardOut;
			StandardError = standardError;
		}
        
		public PsqlException(string message, Exception inner) : base(message,inner) {
		}

		/// <summary>
		/// When inner is a PsqlException, its three strings move onto this wrapper, so they survive
		/// another layer of wrapping. An inner typed as plain Exception adds only the
		/// InnerException link.
		/// </summary>
		public PsqlException(string message, PsqlException inner) : base(message,inner) {
			if (inner != null) {
				StandardOutput = inner.StandardOutput;
				StandardError = inner.StandardError;
				Arguments = inner.Arguments;
			}
		}

		protected PsqlException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		public override string ToString() {
			StringBuilder message = new StringBuilder(GetType().FullName);
			message.Append(": ").Append(Message);
			message.Append(Environment.NewLine).AppendLine(StandardError);

			Exception inner = InnerException;
			if (inner != null) {
				// The inner exception's full ToString, with its own stack trace, sits between the
				// arrow and the end marker, so nested wrappers repeat this layout at each level.
				message.Append(" ---> ").AppendLine(inner.ToString());
				message.Append("--- End of inner exception stack trace ---");
				message.Append(Environment.NewLine);
			}

			if (StackTrace != null)
				message.Append(Environment.NewLine).Append(StackTrace);

			return message.ToString();
		}

		private string _output;
		private string _error;
		private string _arguments;
	}
}
