using System;
using System.IO;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// QuotedPrintableEncoding uses the quoted-printable scheme of RFC 2045 to encode
	/// bodies, and the "Q" scheme of RFC 2047 to encode header values.
	/// </summary>
	public class QuotedPrintableEncoding : TransferEncoding {
		/// <summary>
		/// The longest encoded line, without the "=" of a soft line break.
		/// </summary>
		private const int MAX_LINE_LENGTH = 75;

		/// <summary>
		/// Is internal, should not be created by end users.
		/// </summary>
		internal QuotedPrintableEncoding() {
		}

		/// <summary>
		/// Decodes the given string using the method defined by this TransferEncoding.
		/// </summary>
		/// <param name="s">The string to decode.</param>
		/// <param name="isHeader">True if the data being decoded is a header value, where "_" is a space.</param>
		/// <returns>The decoded bytes, null if s is null.</returns>
		public override byte[] Decode(string s, bool isHeader) {
			if (s == null) {
				return null;
			}
			MemoryStream output = new MemoryStream();
			for (int i = 0; i < s.Length; i++) {
				char ch = s[i];
				if (ch == '=' && i + 1 < s.Length && (s[i + 1] == '\n' || (s[i + 1] == '\r' && i + 2 < s.Length && s[i + 2] == '\n'))) {
					// A soft line break, after CRLF or a bare LF.
					i += (s[i + 1] == '\n') ? 1 : 2;
				} else if (ch == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) {
					output.WriteByte(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				} else if (isHeader && ch == '_') {
					output.WriteByte((byte)' ');
				} else {
					output.WriteByte((byte)ch);
				}
			}
			return output.ToArray();
		}

		/// <summary>
		/// Encodes the given bytes using the method defined by this TransferEncoding.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if bytes is null.</exception>
		/// <param name="bytes">The bytes to encode, may be an empty array.</param>
		/// <param name="isHeader">True if the data being encoded is a header value.</param>
		/// <returns>The encoded bytes.</returns>
		public override byte[] Encode(byte[] bytes, bool isHeader) {
			if (bytes == null) {
				throw new ArgumentNullException("bytes", "bytes is null.");
			}

			StringBuilder builder = new StringBuilder();
			int lineLength = 0;
			for (int i = 0; i < bytes.Length; i++) {
				byte b = bytes[i];
				bool beforeLineEnd = (i + 1 == bytes.Length || bytes[i + 1] == '\r');
				string token;
				if (!isHeader && b == '\r' && i + 1 < bytes.Length && bytes[i + 1] == '\n') {
					// A CRLF stays a line break.
					builder.Append("\r\n");
					lineLength = 0;
					i++;
					continue;
				} else if (isHeader && b == ' ') {
					token = "_";
				} else if (isHeader ? (Char.IsLetterOrDigit((char)b) && b < 0x80 || "!*+-/".IndexOf((char)b) >= 0)
						: ((b > ' ' && b <= '~' && b != '=') || ((b == ' ' || b == '\t') && !beforeLineEnd))) {
					token = ((char)b).ToString();
				} else {
					token = "=" + b.ToString("X2");
				}
				// A soft line break keeps every line at most 76 characters long.
				if (!isHeader && lineLength + token.Length > MAX_LINE_LENGTH) {
					builder.Append("=\r\n");
					lineLength = 0;
				}
				builder.Append(token);
				lineLength += token.Length;
			}

			return Encoding.ASCII.GetBytes(builder.ToString());
		}

		/// <summary>
		/// See TransferEncoding.HeaderName
		/// </summary>
		public override string HeaderName {
			get {
				return "Quoted-Printable";
			}
		}

		/// <summary>
		/// See TransferEncoding.InlineHeaderIndicator
		/// </summary>
		public override string InlineHeaderIndicator {
			get {
				return "Q";
			}
		}
	}
}
