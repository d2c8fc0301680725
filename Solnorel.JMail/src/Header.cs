using System;

namespace Solnorel.JMail {
	/// <summary>
	/// Header is one named header of a HeaderCollection, with its typed value.
	/// </summary>
	public class Header {
		/// <summary>
		/// The collection this header belongs to, whose charset encodes the value.
		/// </summary>
		private HeaderCollection m_headers;
		/// <summary>
		/// The header name.
		/// </summary>
		private string m_name;
		/// <summary>
		/// The header value, may be null.
		/// </summary>
		private object m_value;

		/// <summary>
		/// Creates a header; a string value for a typed header name, such as one parsed
		/// by MimeReader, is turned into that type.
		/// </summary>
		/// <param name="headers">The collection the header belongs to.</param>
		/// <param name="name">The header name.</param>
		/// <param name="value">The header value, may be null.</param>
		internal Header(HeaderCollection headers, string name, object value) {
			m_headers = headers;
			m_name = name;
			string s = value as string;
			if (s == null) {
				m_value = value;
			} else if (String.Compare(name, "Content-Type", true) == 0) {
				m_value = MediaType.Parse(s);
			} else if (String.Compare(name, "Content-Transfer-Encoding", true) == 0) {
				m_value = TransferEncoding.Parse(s);
			} else if (String.Compare(name, "Content-Disposition", true) == 0) {
				m_value = Disposition.Parse(headers, s);
			} else if (String.Compare(name, "Date", true) == 0) {
				m_value = Rfc822Date.Parse(s);
			} else if (String.Compare(name, "From", true) == 0 || String.Compare(name, "Reply-To", true) == 0) {
				m_value = Address.Parse(s);
			} else if (String.Compare(name, "To", true) == 0 || String.Compare(name, "Cc", true) == 0
				|| String.Compare(name, "Bcc", true) == 0) {
				m_value = AddressList.Parse(s);
			} else {
				m_value = s;
			}
		}

		/// <summary>
		/// Gets the value as it is written in a mail, encoded where necessary; null if
		/// the value is null.
		/// </summary>
		public string EncodedValue {
			get {
				if (m_value == null) {
					return null;
				} else if (m_value is string) {
					// The first line has the room left after "Name: ".
					return m_headers.EncodeHeaderValue((string)m_value, 76 - m_name.Length - 2);
				} else if (m_value is Address) {
					return ((Address)m_value).ToString(new EncodeHeader(m_headers.EncodeHeaderValue));
				} else if (m_value is AddressList) {
					return ((AddressList)m_value).ToString(new EncodeHeader(m_headers.EncodeHeaderValue));
				}
				return m_value.ToString();
			}
		}

		/// <summary>
		/// Gets the header name.
		/// </summary>
		public string Name {
			get {
				return m_name;
			}
		}

		/// <summary>
		/// Gets the typed header value.
		/// </summary>
		public object Value {
			get {
				return m_value;
			}
		}
	}
}
