using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Solnorel.JMail {
	/// <summary>
	/// TransferEncoding is the base class of the content transfer encodings, and
	/// encodes and decodes header values as RFC 2047 encoded words.
	/// </summary>
	public abstract class TransferEncoding {
		/// <summary>
		/// The single Base64 encoding.
		/// </summary>
		public static readonly TransferEncoding Base64 = new Base64Encoding();
		/// <summary>
		/// The single quoted-printable encoding.
		/// </summary>
		public static readonly TransferEncoding QuotedPrintable = new QuotedPrintableEncoding();
		/// <summary>
		/// The longest encoded word allowed by RFC 2047.
		/// </summary>
		private const int MAX_WORD_LENGTH = 75;
		/// <summary>
		/// Matches one encoded word: charset, encoding indicator and encoded text.
		/// </summary>
		private static Regex m_reWord = new Regex(@"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=", RegexOptions.Compiled);

		/// <summary>
		/// Decodes the given string using the method defined by this TransferEncoding.
		/// </summary>
		/// <param name="s">The string to decode.</param>
		/// <param name="isHeader">True if the data being decoded is a header value.</param>
		/// <returns>The decoded bytes.</returns>
		public abstract byte[] Decode(string s, bool isHeader);

		/// <summary>
		/// Encodes the given bytes using the method defined by this TransferEncoding.
		/// </summary>
		/// <param name="bytes">The bytes to encode.</param>
		/// <param name="isHeader">True if the data being encoded is a header value.</param>
		/// <returns>The encoded bytes.</returns>
		public abstract byte[] Encode(byte[] bytes, bool isHeader);

		/// <summary>
		/// Decodes the given body text.
		/// </summary>
		public byte[] Decode(string s) {
			return Decode(s, false);
		}

		/// <summary>
		/// Encodes the given body bytes.
		/// </summary>
		public byte[] Encode(byte[] bytes) {
			return Encode(bytes, false);
		}

		/// <summary>
		/// The value of the Content-Transfer-Encoding header for this encoding.
		/// </summary>
		public abstract string HeaderName { get; }

		/// <summary>
		/// The letter that names this encoding inside an encoded word.
		/// </summary>
		public abstract string InlineHeaderIndicator { get; }

		/// <summary>
		/// Returns the HeaderName.
		/// </summary>
		public override string ToString() {
			return HeaderName;
		}

		/// <summary>
		/// Gets the encoding with the given Content-Transfer-Encoding name, ignoring case;
		/// null for 7bit, 8bit, binary and unknown names, whose bodies are kept as they are.
		/// </summary>
		/// <param name="headerName">The header value.</param>
		/// <returns>The matching TransferEncoding, or null.</returns>
		public static TransferEncoding Parse(string headerName) {
			headerName = headerName.Trim();
			if (String.Compare(headerName, Base64.HeaderName, true) == 0) {
				return Base64;
			}
			if (String.Compare(headerName, QuotedPrintable.HeaderName, true) == 0) {
				return QuotedPrintable;
			}
			return null;
		}

		/// <summary>
		/// Determines whether the value holds only printable ASCII characters and tabs,
		/// and line breaks too when allowLineBreaks is true.
		/// </summary>
		internal static bool IsPlainAscii(string value, bool allowLineBreaks) {
			foreach (char ch in value) {
				if (ch > '~' || (ch < ' ' && ch != '\t' && !(allowLineBreaks && (ch == '\r' || ch == '\n')))) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Encodes a header value as RFC 2047 "B" encoded words in the given charset,
		/// unless it is plain printable ASCII.  Words are joined by CRLF and a space,
		/// and no character is split between two words.
		/// </summary>
		/// <param name="charset">The charset of the encoded words.</param>
		/// <param name="value">The header value.</param>
		/// <param name="maxLengthOfFirstLine">The longest the first word may be.</param>
		/// <returns>The value as it is, or its encoded words.</returns>
		public static string EncodeHeaderValue(Encoding charset, string value, int maxLengthOfFirstLine) {
			if (IsPlainAscii(value, false)) {
				return value;
			}
			string prefix = "=?" + charset.WebName + "?" + Base64.InlineHeaderIndicator + "?";
			StringBuilder builder = new StringBuilder();
			int max = Math.Min(MAX_WORD_LENGTH, maxLengthOfFirstLine);
			int start = 0;
			while (start < value.Length) {
				// Take at least one character, then as many more as still fit in the word.
				int end = NextCharEnd(value, start);
				for (int next = end; next < value.Length; ) {
					next = NextCharEnd(value, next);
					if (prefix.Length + 2 + (charset.GetByteCount(value.Substring(start, next - start)) + 2) / 3 * 4 > max) {
						break;
					}
					end = next;
				}
				if (builder.Length > 0) {
					builder.Append("\r\n ");
				}
				byte[] bytes = charset.GetBytes(value.Substring(start, end - start));
				builder.Append(prefix).Append(Convert.ToBase64String(bytes)).Append("?=");
				start = end;
				max = MAX_WORD_LENGTH;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Gets the index after the character that starts at the given index, keeping
		/// surrogate pairs together.
		/// </summary>
		private static int NextCharEnd(string value, int index) {
			return (Char.IsHighSurrogate(value[index]) && index + 1 < value.Length) ? index + 2 : index + 1;
		}

		/// <summary>
		/// Decodes every RFC 2047 encoded word in the value; white space between two
		/// adjacent encoded words is dropped.
		/// </summary>
		/// <param name="value">The header value as read.</param>
		/// <returns>The decoded value.</returns>
		public static string DecodeHeaderValue(string value) {
			if (value == null) {
				return null;
			}
			StringBuilder builder = new StringBuilder();
			int last = 0;
			foreach (Match match in m_reWord.Matches(value)) {
				string between = value.Substring(last, match.Index - last);
				// Only white space between two encoded words is dropped.
				if (last == 0 || between.Trim().Length > 0) {
					builder.Append(between);
				}
				Encoding charset = MediaType.GetEncoding(match.Groups[1].Value);
				TransferEncoding encoding = String.Compare(match.Groups[2].Value, "B", true) == 0 ? Base64 : QuotedPrintable;
				byte[] bytes = (charset == null) ? null : encoding.Decode(match.Groups[3].Value, true);
				builder.Append((bytes == null) ? match.Value : charset.GetString(bytes));
				last = match.Index + match.Length;
			}
			builder.Append(value.Substring(last));
			return builder.ToString();
		}
	}
}
