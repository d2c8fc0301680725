using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// MimeReader takes mime-encoded data and disassembles it into
	/// Message and Entity objects, with all the headers parsed according
	/// to the RFC.
	/// </summary>
	public class MimeReader : IDisposable {
		/// <summary>
		/// The size in bytes of how much data to read at a time from the
		/// underlying stream.
		/// </summary>
		private const int READ_BUFFER_SIZE = 65536;
		/// <summary>
		/// Maps each boundary string, without its leading "--", to the entity that declared it; it
		/// is rebuilt by every call to Read.
		/// </summary>
		private Hashtable m_boundaries;
		/// <summary>
		/// The charset used to decode lines.
		/// </summary>
		private Encoding m_charset;
		/// <summary>
		/// The entire mime content, never null.
		/// </summary>
		private byte[] m_data;
		/// <summary>
		/// The current read position.
		/// </summary>
		private long m_position;
		/// <summary>
		/// Start of the line most recently read, which lets UnReadLine step back exactly one line.
		/// </summary>
		private long m_undoPosition;

		/// <summary>
		/// Creates an empty mime reader, for internal use only.
		/// </summary>
		private MimeReader() {
			m_charset = ASCIIEncoding.ASCII;
		}

		/// <summary>
		/// Creates a new mime reader from the given bytes of data.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if data is null.</exception>
		/// <param name="data">The mime data.</param>
		public MimeReader(byte[] data) {
			if (data == null) {
				throw new ArgumentNullException("data", "data not allowed to be null.");
			}
			m_data = data;
		}

		/// <summary>
		/// Creates a new mime reader from the given stream, pulling all
		/// the data from the stream.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if stream is null.</exception>
		/// <param name="stream">The stream to read from.</param>
		public MimeReader(Stream stream) {
			if (stream == null) {
				throw new ArgumentNullException("stream", "stream not allowed to be null.");
			}

			// The whole stream is read into memory, so the stream must support Length and its size
			// must fit in an int.
			m_data = new byte[stream.Length];
			int read;
			int offset = 0;
			do {
				// Count is capped at what remains of the stream, so the buffer is never overrun;
				// the loop ends when Read returns 0.
				int count = Math.Min(READ_BUFFER_SIZE, (int)stream.Length - offset);
				read = stream.Read(m_data, offset, count);
				offset += read;
			} while (read != 0);
		}

		/// <summary>
		/// Creates a new MimeReader from the given string, using ASCII as the
		/// encoding for the string.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if input is null.</exception>
		/// <param name="input">The input to read from.</param>
		public MimeReader(string input) {
			m_charset = ASCIIEncoding.ASCII;
			m_data = m_charset.GetBytes(input);
		}

		/// <summary>
		/// Adds a boundary and its associated entity to the table.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if boundary or entity is null.</exception>
		/// <exception cref="ArgumentException">Thrown if the boundary has already been added to the table.</exception>
		/// <param name="boundary">The boundary string.</param>
		/// <param name="entity">The associated boundary entity.</param>
		private void AddBoundary(string boundary, Entity entity) {
			m_boundaries.Add(boundary, entity);
		}

		/// <summary>
		/// Releases all resources used by this MimeReader, does not
		/// close the underlying stream, if any.
		/// </summary>
		public void Dispose() {
		}

		/// <summary>
		/// Gets the body part with the given boundary, null is returned
		/// if the given boundary is not found.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if boundary is null.</exception>
		/// <param name="boundary">The boundary to search for.</param>
		private Entity GetBoundaryParent(string boundary) {
			// The first two characters (the leading "--") are removed before the lookup.
			return m_boundaries[boundary.Substring(2)] as Entity;
		}

		/// <summary>
		/// Determines whether the given line is a boundary and if so,
		/// whether it's the begin or end of that boundary.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if line is null.</exception>
		/// <param name="line">The line which may be a boundary.</param>
		private BoundaryState IsBoundary(string line) {
			string start, end;
			foreach (string boundary in m_boundaries.Keys) {
				start = "--" + boundary;
				end = start + "--";
				// Boundaries are matched ignoring case; the line must equal "--boundary" or
				// "--boundary--" exactly, with no trailing white space.
				if (String.Compare(line, start, true) == 0) {
					return BoundaryState.Begin;
				}
				else if (String.Compare(line, end, true) == 0) {
					return BoundaryState.End;
				}
			}
			return BoundaryState.None;
		}

		/// <summary>
		/// Reads a body part which may include children-bodyparts via
		/// a recursive stack.
		/// </summary>
		/// <exception cref="JMailException">Thrown if there is a mime error.</exception>
		/// <returns>The resulting Entity object.</returns>
		public Entity Read() {
			// A fresh table on each call means boundaries from an earlier Read cannot match lines
			// in this one.
			m_boundaries = new Hashtable();
			return ReadEntity();
		}

		/// <summary>
		/// Reads a single entity from the stream, which may have children
		/// entities via a recursive stack.
		/// </summary>
		/// <returns>The resulting Entity object.</returns>
		private Entity ReadEntity() {
			// Store headers until blank line
			Entity current = new Entity();
			// Set the current charset to their default of ASCII.
			SetCharset(ASCIIEncoding.ASCII);
			string[] lastHeader = null;
			string line = null;

			// Loop until blank line.
			while ((line = ReadLine()) != null && line.Length > 0) {
				// Check for multi-line header
				if (line.StartsWith(" ") || line.StartsWith("\t")) {
					if (lastHeader != null) {
						// Unfolding removes only the line break; the leading white space stays.
						lastHeader[1] += line;
					}
				} else {
					string[] parts = line.Split(new char[] { ':' }, 2);
					if (parts.Length != 2) {
						// A header line with no colon stops the whole parse.
						throw new JMailException("Invalid header: '" + line + "'");
					}

					// A header is stored only once the next header starts, so every folded line
					// has been added to it first.
					if (lastHeader != null) {
						current.Headers.InternalSetAndDecode(lastHeader[0], lastHeader[1]);
					}
					lastHeader = new string[2];
					lastHeader[0] = parts[0];
					// Only one space after the colon is removed; a tab or any further spaces stay
					// in the value.
					if (parts[1].Length > 0 && parts[1][0] == ' ') {
						lastHeader[1] = parts[1].Substring(1);
					} else {
						lastHeader[1] = parts[1];
					}
				}
			}

			// Add last to the header collection
			if (lastHeader != null) {
				current.Headers.InternalSetAndDecode(lastHeader[0], lastHeader[1]);
			}

			// If it's a boundary, store it.
			if (current.Headers.ContentType.Boundary != null) {
				// Adding the same boundary twice throws ArgumentException from the Hashtable.
				AddBoundary(current.Headers.ContentType.Boundary, current);
			}

			// Set the received charset, if any.
			SetCharset(current.Headers.ContentType.Charset);

			// Read body
			StringBuilder body = new StringBuilder();

			// Loop until boundary or end of stream.
			while ((line = ReadLine()) != null) {
				BoundaryState boundaryState = IsBoundary(line);
				if (boundaryState == BoundaryState.End) {
					// Break out if it's an end boundary
					break;
				} else if (boundaryState == BoundaryState.Begin) {
					// Check if it's a new sub-part
					if (String.Compare(line, "--" + current.Headers.ContentType.Boundary) == 0) {
						Entity entity = ReadEntity();
						current.BodyParts.Add(entity);
						// The child changed the charset, so the parent's charset is set again
						// before its own lines are read.
						SetCharset(current.Headers.ContentType.Charset);
						continue;
					} else {
						// It's a new part of a different boundary, undo
						// this read and end our loop.
						UnReadLine();
						break;
					}
				}

				// Append the lines to the body if we're still going.
				body.Append(line);
				body.Append("\r\n");
			}

			// Remove the last CRLF from the end of the body.
			string bodyString = body.ToString();
			if (bodyString.Length > 0) {
				// Every line gets "\r\n", so the last two characters are always that final
				// separator.
				bodyString = bodyString.Substring(0, bodyString.Length - 2);
			}
			current.SetBodyAndDecode(bodyString);

			return current;
		}

		/// <summary>
		/// Reads the next line from the underlying data.  If there are no more
		/// bytes to be read, null is returned, otherwise the line read is returned.
		/// The line is decoded using the current charset.
		/// </summary>
		private string ReadLine() {
			long pos = 0;
			bool foundCR = false;
			// A CR directly before the LF is dropped along with it; a CR anywhere else on the line
			// is kept.
			for (pos = m_position; pos < m_data.Length; pos++) {
				if (m_data[pos] == 0xD) {
					foundCR = true;
					continue;
				} else if (m_data[pos] == 0xA) {
					break;
				}
				foundCR = false;
			}
			m_undoPosition = m_position;
			// When no LF is found, pos equals the data length, so the position moves one past the
			// end and the next call returns null.
			m_position = pos + 1;

			// Check for end of data
			if (m_undoPosition >= m_data.Length) {
				return null;
			}

			// Exclude the CRLF
			return m_charset.GetString(m_data, (int)m_undoPosition, (int)(m_position - m_undoPosition - (foundCR ? 2 : 1)));
		}

		/// <summary>
		/// Reads a message from the underlying data.
		/// </summary>
		/// <returns>The Message read.</returns>
		public Message ReadMessage() {
			return Message.Disassemble(Read());
		}

		/// <summary>
		/// Sets the current charset to read with.
		/// </summary>
		/// <param name="charset">The new charset, may be null.</param>
		private void SetCharset(Encoding charset) {
			m_charset = charset;
		}

		/// <summary>
		/// Undo reading the last line read.  Only one undo level is supported.
		/// </summary>
		private void UnReadLine() {
			// Only one level of undo: a second call without a ReadLine in between steps back to
			// the same place.
			m_position = m_undoPosition;
		}

		/// <summary>
		/// The state of a line.
		/// </summary>
		private enum BoundaryState : byte {
			/// <summary>
			/// The line is a beginning boundary.
			/// </summary>
			Begin = 1,
			/// <summary>
			/// The line is an ending boundary.
			/// </summary>
			End = 2,
			/// <summary>
			/// The line is not a boundary.
			/// </summary>
			None = 0,
		}
	}
}
