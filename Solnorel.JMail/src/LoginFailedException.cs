using System;

namespace Solnorel.JMail {

	/// <summary>
	/// A LoginFailedException is thrown when a connection attempt with a server fails due
	/// to an invalid server name, username and/or password.
	/// </summary>
	public class LoginFailedException : JMailException {
		/// <summary>
		/// Creates a LoginFailedException with the specified error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public LoginFailedException(string message) : base(message) {
		}

		/// <summary>
		/// Creates a LoginFailedException with the specified error message and inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public LoginFailedException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
