using System;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// Base64Encoding uses the Base64 scheme to encode data.
	/// </summary>
	public class Base64Encoding : TransferEncoding {
		/// <summary>
		/// Is internal, should not be created by end users.
		/// </summary>
		internal Base64Encoding() {
		}

		/// <summary>
		/// Decodes the given string using the method defined by this TransferEncoding.
		/// </summary>
		/// <param name="s">The string to decode, accentuated Latin characters are not allowed, for instance.</param>
		/// <param name="isHeader">True if the data being decoded is a header value.</param>
		/// <returns>The decoded bytes, null if s is null or shorter than four characters.</returns>
		public override byte[] Decode(string s, bool isHeader) {
			if (s == null || s.Trim().Length < 4) {
				return null;
			}
			// Removes every character that is not in the class; line breaks and any '=' padding
			// are dropped here.
			s = m_reBase64.Replace(s, "");
			// Padding is added again so the length becomes a multiple of four. Length 10 gives 10
			// % 4 = 2 and min(2, 84) = 2 '=' characters; when the length is already a multiple of
			// four, min(4, 0) adds none.
			s += new string('=', Math.Min(4 - (s.Length % 4), (s.Length % 4) * 42));

			return Convert.FromBase64String(s);
		}

		/// <summary>
		/// Encodes the given bytes using the method defined by this TransferEncoding.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if bytes is null.</exception>
		/// <param name="bytes">The bytes to encode, may be an empty array.</param>
		/// <param name="isHeader">True if the data being decoded is a header value.</param>
		/// <returns>The encoded bytes.</returns>
		public override byte[] Encode(byte[] bytes, bool isHeader) {
			if (bytes == null) {
				throw new ArgumentNullException("bytes", "bytes is null.");
			}

			string encoded = Convert.ToBase64String(bytes);
			StringBuilder builder = new StringBuilder();
			string separator = "";
			// The output is split into lines of 76 characters joined by CRLF, with no CRLF after
			// the last line; 100 encoded characters become lines of 76 and 24.
			for (int i = 0; (i * 76) < encoded.Length; i++) {
				builder.Append(separator);
				separator = "\r\n";
				int length = (((i + 1) * 76) > encoded.Length) ? (encoded.Length - (i * 76)) : 76;
				builder.Append(encoded.Substring(i * 76, length));
			}

			return Encoding.ASCII.GetBytes(builder.ToString());
		}

		/// <summary>
		/// See TransferEncoding.HeaderName
		/// </summary>
		public override string HeaderName {
			get {
				return "Base64";
			}
		}

		/// <summary>
		/// See TransferEncoding.InlineHeaderIndicator
		/// </summary>
		public override string InlineHeaderIndicator {
			get {
				return "B";
			}
		}

		/// <summary>
		/// A regex object used to clean up input to be decoded.
		/// </summary>
		private static System.Text.RegularExpressions.Regex m_reBase64 = new System.Text.RegularExpressions.Regex("[^0-9^A-z^\\+^\\/]", System.Text.RegularExpressions.RegexOptions.Compiled);
	}
}
