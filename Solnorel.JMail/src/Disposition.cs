using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// Disposition is the value of a Content-Disposition header: inline or attachment,
	/// with the file name and size parameters.
	/// </summary>
	public class Disposition {
		/// <summary>
		/// The headers this disposition belongs to, whose charset encodes the file name.
		/// </summary>
		private HeaderCollection m_headers;
		/// <summary>
		/// Inline, attachment, or none.
		/// </summary>
		private DispositionType m_dispositionType;
		/// <summary>
		/// The filename parameter, null if absent.
		/// </summary>
		private string m_fileName;
		/// <summary>
		/// The size parameter, 0 if absent.
		/// </summary>
		private int m_size;

		/// <summary>
		/// Creates a disposition of the given type, with no parameters.
		/// </summary>
		internal Disposition(HeaderCollection headers, DispositionType dispositionType) {
			m_headers = headers;
			m_dispositionType = dispositionType;
		}

		/// <summary>
		/// Creates a copy of this disposition that belongs to the given headers.
		/// </summary>
		internal Disposition Clone(HeaderCollection headers) {
			Disposition result = (Disposition)MemberwiseClone();
			result.m_headers = headers;
			return result;
		}

		/// <summary>
		/// Parses a Content-Disposition header value: attachment; filename="a.txt"; size=12
		/// </summary>
		/// <param name="headers">The headers the disposition belongs to.</param>
		/// <param name="value">The header value.</param>
		/// <returns>The Disposition equivalent of the value.</returns>
		internal static Disposition Parse(HeaderCollection headers, string value) {
			StringCollection parts = MediaType.SplitParameters(value);
			string type = parts[0].Trim();
			Disposition result = new Disposition(headers, (type.Length == 0) ? DispositionType.None
				: (String.Compare(type, "inline", true) == 0) ? DispositionType.Inline : DispositionType.Attachment);
			for (int i = 1; i < parts.Count; i++) {
				string[] pair = parts[i].Split(new char[] { '=' }, 2);
				if (pair.Length != 2) {
					continue;
				}
				if (String.Compare(pair[0].Trim(), "filename", true) == 0) {
					result.m_fileName = MediaType.Unquote(pair[1]);
				} else if (String.Compare(pair[0].Trim(), "size", true) == 0) {
					Int32.TryParse(MediaType.Unquote(pair[1]), out result.m_size);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the header value, or an empty string when the type is None so that no
		/// header is written.
		/// </summary>
		public override string ToString() {
			if (m_dispositionType == DispositionType.None) {
				return "";
			}
			StringBuilder builder = new StringBuilder(m_dispositionType.ToString().ToLower());
			if (m_fileName != null) {
				builder.Append("; filename=\"");
				builder.Append(m_headers.EncodeHeaderValue(m_fileName, 75 - "Content-Disposition: ".Length - builder.Length));
				builder.Append("\"");
			}
			if (m_size > 0) {
				builder.Append("; size=").Append(m_size.ToString(CultureInfo.InvariantCulture));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Gets or sets whether the content is shown inline or as an attachment.
		/// </summary>
		public DispositionType DispositionType {
			get {
				return m_dispositionType;
			}
			set {
				m_dispositionType = value;
			}
		}

		/// <summary>
		/// Gets or sets the file name, without a path.
		/// </summary>
		public string FileName {
			get {
				return m_fileName;
			}
			set {
				m_fileName = value;
			}
		}

		/// <summary>
		/// Gets or sets the size in bytes.
		/// </summary>
		public int Size {
			get {
				return m_size;
			}
			set {
				m_size = value;
			}
		}
	}
}
