using System;
using System.IO;

namespace Solnorel.JMail {
	/// <summary>
	/// MimeWriter takes Message and Entity objects and writes
	/// them to a Stream in a mime-compliant way.
	/// </summary>
	public class MimeWriter : IDisposable {
		/// <summary>
		/// The size in bytes of how much data to write at a time to the
		/// underlying stream.
		/// </summary>
		private const int WRITE_BUFFER_SIZE = 65536;
		/// <summary>
		/// True if this MimeWriter owns the underlying stream.
		/// </summary>
		private bool m_ownsStream;
		/// <summary>
		/// The underlying stream used this MimeWriter.  Never null.
		/// </summary>
		private Stream m_stream;

		/// <summary>
		/// Creates a MimeWriter with the specified stream, which it takes
		/// ownership of.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if stream is null.</exception>
		/// <param name="stream">The underlying stream used by this MimeWriter.</param>
		public MimeWriter(Stream stream) : this(stream, true) {
		}

		/// <summary>
		/// Creates a MimeWriter on the specified stream.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if stream is null.</exception>
		/// <param name="stream">The underlying stream used by this MimeWriter.</param>
		/// <param name="ownsStream">If true, this MimeWriter owns the stream, and disposing
		/// this object will also close the stream.</param>
		public MimeWriter(Stream stream, bool ownsStream) {
			if (stream == null) {
				throw new ArgumentNullException("stream", "stream is not allowed to be null.");
			}

			m_stream = stream;
			m_ownsStream = ownsStream;
		}

		/// <summary>
		/// Closes this MimeWriter and the underlying stream if this MimeWriter
		/// owns the stream.
		/// </summary>
		public void Close() {
			if (m_stream != null && m_ownsStream) m_stream.Close();
		}

		/// <summary>
		/// Closes this MimeWriter and the underlying stream if this MimeWriter
		/// owns the stream.
		/// </summary>
		public void Dispose() {
			Close();
		}

		/// <summary>
		/// Writes the given entity as mime-encoded data to this MimeWriter's stream.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if entity is null.</exception>
		/// <param name="entity">The entity to write.</param>
		public void Write(Entity entity) {
			if (entity == null) {
				throw new ArgumentNullException("entity", "entity is not allowed to be null.");
			}

			// Fix up the Content-Type header's boundary.
			MediaType contentType = entity.Headers.ContentType;
			// A boundary is generated only when the entity has children and none is set yet, so a
			// caller-chosen boundary is kept as given.
			if (entity.BodyParts.Count > 0 && (contentType.Boundary == null || contentType.Boundary.Trim().Length == 0)) {
				// The "n" format gives 32 hex digits with no hyphens, so the boundary is plain
				// ASCII and cannot be confused with body text.
				contentType.Boundary = Guid.NewGuid().ToString("n");
			}

			// Write headers, BCC headers are private.
			string value;
			// Headers come out in hash table order, not in the order they were added or parsed.
			foreach (Header header in entity.Headers) {
				// Skip empty headers and BCC headers.
				if (String.Compare(header.Name, "bcc", true) == 0) {
					continue;
				} else {
					value = header.EncodedValue;
					// A header whose encoded value is null or empty is left out entirely rather
					// than written as "Name: ".
					if (value != null && value.Length > 0) {
						WriteString(header.Name);
						WriteString(": ");
						// Since the parsed headers don't have <> around the value,
						// we add them here if not present.
						if (String.Compare(header.Name, "content-id", true) == 0
							&& (value.Length < 2 || (!value.StartsWith("<") || !value.EndsWith(">")))) {
							WriteString("<" + value + ">");
						} else {
							WriteString(value);
						}
						WriteString("\r\n");
					}
				}
			}

			// End of headers
			WriteString("\r\n");

			// Write the body either as it is, or encoded.
			byte[] body = entity.Body;
			if (body != null && body.Length > 0) {
				// The stored body is always the decoded form, so it is encoded here just before it
				// goes out.
				if (entity.Headers.ContentTransferEncoding != null) {
					WriteBuffer(entity.Headers.ContentTransferEncoding.Encode(entity.Body));
				} else {
					WriteBuffer(body);
				}
				WriteString("\r\n");
			}

			// Write the children bodyparts recursively.
			if (entity.BodyParts.Count > 0) {
				foreach (Entity child in entity.BodyParts) {
					// Each child is preceded by "--" plus the boundary, and the list is closed
					// with the same string followed by "--", which is the shape
					// MimeReader.IsBoundary looks for.
					WriteString("--" + contentType.Boundary + "\r\n");
					Write(child);
				}
				WriteString("--" + contentType.Boundary + "--\r\n");
			}
		}

		/// <summary>
		/// Writes the given message as mime-encoded data to this MimeWriter's stream.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if message is null.</exception>
		/// <param name="message">The message to write.</param>
		public void Write(Message message) {
			if (message == null) {
				throw new ArgumentNullException("message", "message is not allowed to be null.");
			}
			Write(message.Assemble());
		}

		/// <summary>
		/// Writes the given buffer entirely to the underlying stream.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if buffer is null.</exception>
		/// <param name="buffer">The buffer to write.</param>
		private void WriteBuffer(byte[] buffer) {
			int offset = 0;
			// A do-while always calls Write at least once, so an empty buffer still issues one
			// zero-length write.
			do {
				// Writes go out in pieces of at most 64 KB; a 150000-byte buffer takes three
				// writes of 65536, 65536 and 17928 bytes.
				int length = Math.Min(WRITE_BUFFER_SIZE, buffer.Length - offset);
				m_stream.Write(buffer, offset, length);
				offset += length;
			} while (offset < buffer.Length);
		}

		/// <summary>
		/// Writes the given string using the ASCII encoding.
		/// </summary>
		/// <param name="s">The string to write.</param>
		private void WriteString(string s) {
			// Characters outside ASCII turn into '?', so header values must already be encoded
			// before they reach this point.
			WriteBuffer(System.Text.ASCIIEncoding.ASCII.GetBytes(s));
		}
	}
}
