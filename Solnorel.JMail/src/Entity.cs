using System;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// Entity objects are the lowest level object which represents an Entity of
	/// a Message.  Entities are usually things like attachments, embedded images,
	/// or email bodies themselves.
	/// </summary>
	public class Entity : ICloneable {
		/// <summary>
		/// This Entity's body, optional.
		/// </summary>
		private byte[] m_body = new byte[0];
		/// <summary>
		/// The children Entities to this Entity.
		/// </summary>
		private EntityCollection m_bodyParts = new EntityCollection();
		/// <summary>
		/// This Entity's headers, optional.
		/// </summary>
		private HeaderCollection m_headers = new HeaderCollection();

		/// <summary>
		/// Creates a deep copy of this Entity object and all of its children.
		/// </summary>
		/// <returns>The copied Entity.</returns>
		public object Clone() {
			Entity current = new Entity();
			current.m_body = (m_body != null) ? (byte[])m_body.Clone() : null;
			foreach (Entity childEntity in m_bodyParts) {
				current.m_bodyParts.Add((Entity)childEntity.Clone());
			}
			foreach (Header header in m_headers) {
				// Header values are copied too, and a Disposition is bound to the copy's headers.
				object value = header.Value;
				if (value is Disposition) {
					value = ((Disposition)value).Clone(current.m_headers);
				} else if (value is ICloneable) {
					value = ((ICloneable)value).Clone();
				}
				current.m_headers.InternalSet(header.Name, value);
			}
			return current;
		}

		/// <summary>
		/// Gets the string representation of the body.  An empty string is returned if
		/// no body exists.
		/// </summary>
		/// <returns>The string representation of the body.</returns>
		public string GetBody() {
			if (m_body != null && m_body.Length > 0) {
				// The Content-Type charset is used to decode; text stored with a different charset
				// would come back garbled.
				return m_headers.ContentType.Charset.GetString(m_body);
			}
			return String.Empty;
		}

		/// <summary>
		/// Sets the body using the Content-Type's charset.
		/// </summary>
		/// <param name="body">The value, without content transfer encoding, to set as the current body.</param>
		public void SetBody(string body) {
			if (body == null || body.Length == 0) {
				m_body = new byte[0];
			} else {
				m_body = m_headers.ContentType.Charset.GetBytes(body);
			}
		}

		/// <summary>
		/// Sets the body using the specified content transfer encoding.
		/// </summary>
		/// <param name="body">The value, decoded existing its transfer encoding, to set as the current body.</param>
		internal void SetBodyAndDecode(string body) {
			TransferEncoding tfenc = m_headers.ContentTransferEncoding;
			if (tfenc == null || body == null || body.Length == 0) {
				SetBody(body);
			} else {
				// A body with a transfer encoding is decoded to bytes here; Base64 gives null when
				// the text has fewer than four characters that are not white space.
				m_body = tfenc.Decode(body);
			}
		}

		/// <summary>
		/// Gets or sets the body as raw bytes.
		/// </summary>
		public byte[] Body {
			get {
				return m_body;
			}
			set {
				m_body = value;
			}
		}

		/// <summary>
		/// The collection of children Entities, also known as body parts.
		/// </summary>
		public EntityCollection BodyParts {
			get {
				return m_bodyParts;
			}
		}

		/// <summary>
		/// Gets the header collection.
		/// </summary>
		public HeaderCollection Headers {
			get {
				return m_headers;
			}
		}
	}
}
