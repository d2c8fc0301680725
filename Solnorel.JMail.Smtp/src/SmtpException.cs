/*
 * Exceptions for SMTP failures that carry the server's numeric reply code, or 0 when none was
 * given. The overloads without a code pass 0 through this(...). All constructors are internal, so
 * only this assembly throws them.
 */
namespace Solnorel.JMail.Smtp {
	using System;
	using Solnorel.JMail;

	public class SmtpException : JMailException {
		/// <summary>
		/// Stays 0 unless a constructor taking replyCode set it.
		/// </summary>
		private int m_replyCode;
		
		internal SmtpException(string message) : this(message, 0) {}
		internal SmtpException(string message, Exception innerException) : this(message,
			0, innerException) {}
		internal SmtpException(string message, int replyCode) : base(message) { m_replyCode =
			replyCode; }
		internal SmtpException(string message, int replyCode, Exception innerException) :
			base(message, innerException) { m_replyCode = replyCode; }
		
		public int ReplyCode { get { return m_replyCode; } }
	}
	
	/// <summary>
	/// Callers can catch this case alone, while a SmtpException handler still catches it.
	/// </summary>
	public class SmtpAuthNotSupportedException : SmtpException {
		internal SmtpAuthNotSupportedException(string message) : this(message, 0) {}
		internal SmtpAuthNotSupportedException(string message, Exception innerException) :
			this(message, 0, innerException) {}
		internal SmtpAuthNotSupportedException(string message, int replyCode) :
			base(message, replyCode) {}
		internal SmtpAuthNotSupportedException(string message, int replyCode, Exception
			innerException) : base(message, replyCode, innerException) {}
	}
}
