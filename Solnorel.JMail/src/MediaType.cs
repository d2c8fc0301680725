using System;
using System.Collections.Specialized;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// MediaType is the value of a Content-Type header: the type/subtype name with
	/// its charset and boundary parameters.
	/// </summary>
	public class MediaType : ICloneable {
		/// <summary>
		/// The "type/subtype" name, in lower case.
		/// </summary>
		private string m_name;
		/// <summary>
		/// The charset parameter, null if absent.
		/// </summary>
		private string m_charset;
		/// <summary>
		/// The boundary parameter without quotes, null if absent.
		/// </summary>
		private string m_boundary;

		/// <summary>
		/// Registers the code page charsets, such as windows-1252, once.
		/// </summary>
		static MediaType() {
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// Creates a media type with the given name and no parameters.
		/// </summary>
		private MediaType(string name) {
			m_name = name.Trim().ToLower();
		}

		/// <summary>
		/// Creates a copy of this media type.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// Gets the media type for a file extension such as ".txt", or
		/// application/octet-stream for an unknown one.
		/// </summary>
		/// <param name="extension">The extension, with its dot.</param>
		public static MediaType FromExtension(string extension) {
			switch ((extension == null) ? "" : extension.ToLower()) {
				case ".txt": return new MediaType("text/plain");
				case ".htm":
				case ".html": return new MediaType("text/html");
				case ".css": return new MediaType("text/css");
				case ".csv": return new MediaType("text/csv");
				case ".xml": return new MediaType("text/xml");
				case ".gif": return new MediaType("image/gif");
				case ".jpg":
				case ".jpeg": return new MediaType("image/jpeg");
				case ".png": return new MediaType("image/png");
				case ".pdf": return new MediaType("application/pdf");
				case ".zip": return new MediaType("application/zip");
				case ".eml": return new MediaType("message/rfc822");
				default: return new MediaType("application/octet-stream");
			}
		}

		/// <summary>
		/// Gets the Encoding with the given charset name, or null if it is unknown.
		/// </summary>
		internal static Encoding GetEncoding(string charset) {
			try {
				return Encoding.GetEncoding(charset.Trim());
			} catch (ArgumentException) {
				return null;
			}
		}

		/// <summary>
		/// Parses a Content-Type header value: type/subtype; name=value; name="quoted value".
		/// </summary>
		/// <param name="value">The header value.</param>
		/// <returns>The MediaType equivalent of the value.</returns>
		public static MediaType Parse(string value) {
			StringCollection parts = SplitParameters(value);
			MediaType result = new MediaType(parts[0]);
			for (int i = 1; i < parts.Count; i++) {
				string[] pair = parts[i].Split(new char[] { '=' }, 2);
				if (pair.Length != 2) {
					continue;
				}
				if (String.Compare(pair[0].Trim(), "charset", true) == 0) {
					result.m_charset = Unquote(pair[1]);
				} else if (String.Compare(pair[0].Trim(), "boundary", true) == 0) {
					result.m_boundary = Unquote(pair[1]);
				}
			}
			return result;
		}

		/// <summary>
		/// Splits a header value at each semicolon that is not inside a quoted string.
		/// </summary>
		internal static StringCollection SplitParameters(string value) {
			StringCollection result = new StringCollection();
			bool inQuote = false;
			int start = 0;
			for (int i = 0; i < value.Length; i++) {
				if (value[i] == '"') {
					inQuote = !inQuote;
				} else if (value[i] == ';' && !inQuote) {
					result.Add(value.Substring(start, i - start));
					start = i + 1;
				}
			}
			result.Add(value.Substring(start));
			return result;
		}

		/// <summary>
		/// Trims a parameter value and removes its surrounding quotes, if any.
		/// </summary>
		internal static string Unquote(string value) {
			value = value.Trim();
			if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) {
				return value.Substring(1, value.Length - 2);
			}
			return value;
		}

		/// <summary>
		/// Returns the header value, such as: text/plain; charset=utf-8
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder(m_name);
			if (m_charset != null) {
				builder.Append("; charset=").Append(m_charset);
			}
			if (m_boundary != null) {
				builder.Append("; boundary=\"").Append(m_boundary).Append("\"");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Converts a Content-Type header value into a MediaType.
		/// </summary>
		public static explicit operator MediaType(string value) {
			return Parse(value);
		}

		/// <summary>
		/// Converts a MediaType into its header value.
		/// </summary>
		public static explicit operator string(MediaType mediaType) {
			return mediaType.ToString();
		}

		/// <summary>
		/// Gets or sets the boundary that separates the body parts, null if none.
		/// </summary>
		public string Boundary {
			get {
				return m_boundary;
			}
			set {
				m_boundary = value;
			}
		}

		/// <summary>
		/// Gets or sets the charset; us-ascii when there is no charset parameter.
		/// </summary>
		public Encoding Charset {
			get {
				Encoding charset = (m_charset == null) ? null : GetEncoding(m_charset);
				return (charset == null) ? Encoding.ASCII : charset;
			}
			set {
				m_charset = value.WebName;
			}
		}

		/// <summary>
		/// Gets the "type/subtype" name, in lower case.
		/// </summary>
		public string Name {
			get {
				return m_name;
			}
		}

		/// <summary>
		/// Gets a new text/plain media type.
		/// </summary>
		public static MediaType TextPlain {
			get {
				return new MediaType("text/plain");
			}
		}
	}
}
