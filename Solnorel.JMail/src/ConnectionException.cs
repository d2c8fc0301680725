using System;

namespace Solnorel.JMail {
	/// <summary>
	/// A ConnectionException is an exception occuring on either the client or server
	/// end, and is usually related to a bad connection to a server.
	/// </summary>
	public class ConnectionException : JMailException {
		/// <summary>
		/// Creates a ConnectionException with the specified error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ConnectionException(string message) : base(message) {
		}

		/// <summary>
		/// Creates a ConnectionException with the specified error message and inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public ConnectionException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
