using System;

namespace Solnorel.JMail {
	/// <summary>
	/// Address represents one mailbox: an email address with an optional full name.
	/// </summary>
	public class Address : ICloneable {
		/// <summary>
		/// The email address, null for a blank Address.
		/// </summary>
		private string m_email;
		/// <summary>
		/// The full name, null if none.
		/// </summary>
		private string m_fullName;

		/// <summary>
		/// Creates a blank Address.
		/// </summary>
		public Address() {
		}

		/// <summary>
		/// Creates an Address with the specified email address and full name.
		/// </summary>
		/// <param name="email">The email address.</param>
		/// <param name="fullName">The full name, may be null.</param>
		public Address(string email, string fullName) {
			m_email = email;
			m_fullName = fullName;
		}

		/// <summary>
		/// Creates a copy of this Address object.
		/// </summary>
		public object Clone() {
			return new Address(m_email, m_fullName);
		}

		/// <summary>
		/// Parses one address: a@b.c, &lt;a@b.c&gt;, Name &lt;a@b.c&gt; or "Name, Q." &lt;a@b.c&gt;.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown if the text holds no address.</exception>
		/// <param name="address">The address string.</param>
		/// <returns>The Address equivalent of the specified string.</returns>
		public static Address Parse(string address) {
			string text = (address == null) ? "" : address.Trim();
			int open = text.LastIndexOf('<');
			int close = text.LastIndexOf('>');
			if (open < 0 && close < 0 && text.Length > 0) {
				return new Address(text, null);
			}
			if (open < 0 || close < open || text.Substring(open + 1, close - open - 1).Trim().Length == 0) {
				throw new ArgumentException("Invalid address: '" + address + "'", "address");
			}
			string fullName = MediaType.Unquote(text.Substring(0, open));
			return new Address(text.Substring(open + 1, close - open - 1).Trim(), (fullName.Length == 0) ? null : fullName);
		}

		/// <summary>
		/// Returns the address as it is written in a header.
		/// </summary>
		public override string ToString() {
			return ToString(null);
		}

		/// <summary>
		/// Returns the address as it is written in a header: "Full Name" &lt;email&gt;, the
		/// email alone when there is no full name, or an empty string for a blank Address.
		/// </summary>
		/// <param name="encodeHeader">Encodes a full name that is not plain ASCII, may be null.</param>
		/// <returns>The string representation of this Address.</returns>
		public string ToString(EncodeHeader encodeHeader) {
			if (m_email == null || m_email.Length == 0) {
				return "";
			}
			if (m_fullName == null || m_fullName.Length == 0) {
				return m_email;
			}
			if (encodeHeader != null && !TransferEncoding.IsPlainAscii(m_fullName, false)) {
				// The first word leaves room for a header name such as "Reply-To: ".
				return encodeHeader(m_fullName, 70) + " <" + m_email + ">";
			}
			return "\"" + m_fullName + "\" <" + m_email + ">";
		}

		/// <summary>
		/// Gets or sets the email address.
		/// </summary>
		public string Email {
			get {
				return m_email;
			}
			set {
				m_email = value;
			}
		}

		/// <summary>
		/// Gets or sets the full name.
		/// </summary>
		public string FullName {
			get {
				return m_fullName;
			}
			set {
				m_fullName = value;
			}
		}
	}
}
