using System;

namespace Solnorel.JMail {
	/// <summary>
	/// JMailException is the base class for JMail exceptions.
	/// </summary>
	public class JMailException : ApplicationException {
		/// <summary>
		/// Creates a JMailException with the specified error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public JMailException(string message) : base(message) {
		}

		/// <summary>
		/// Creates a JMailException with the specified error message and inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public JMailException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
