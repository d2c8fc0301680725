using System;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// Message is a mail with its headers, text and HTML bodies and attachments.
	/// Assemble turns it into the Entity tree that MimeWriter writes, and Disassemble
	/// turns an Entity tree read by MimeReader back into a Message.
	/// </summary>
	public class Message {
		/// <summary>
		/// The message headers; the Content-Type's charset is the charset of the bodies.
		/// </summary>
		private HeaderCollection m_headers = new HeaderCollection();
		/// <summary>
		/// The plain text body, null if none.
		/// </summary>
		private string m_bodyText;
		/// <summary>
		/// The HTML body, null if none.
		/// </summary>
		private string m_bodyHtml;
		/// <summary>
		/// The attachments.
		/// </summary>
		private AttachmentCollection m_attachments = new AttachmentCollection();

		/// <summary>
		/// Builds the Entity tree of this message: the text and HTML bodies, in
		/// multipart/alternative when both are present, and the attachments beside
		/// them in multipart/mixed.
		/// </summary>
		/// <returns>The root Entity, carrying the message headers.</returns>
		public Entity Assemble() {
			Encoding charset = m_headers.ContentType.Charset;
			Entity root = null;
			if (m_bodyText != null || m_bodyHtml == null) {
				root = CreateTextEntity("text/plain", m_bodyText, charset);
			}
			if (m_bodyHtml != null) {
				Entity html = CreateTextEntity("text/html", m_bodyHtml, charset);
				root = (root == null) ? html : CreateMultipart("multipart/alternative", root, html);
			}
			if (m_attachments.Count > 0) {
				root = CreateMultipart("multipart/mixed", root);
				foreach (Attachment attachment in m_attachments) {
					root.BodyParts.Add(attachment.Entity);
				}
			}

			// The root's charset also encodes the message headers when they are written.
			root.Headers.ContentType.Charset = charset;
			foreach (Header header in m_headers) {
				if (!IsContentHeader(header.Name)) {
					root.Headers.InternalSet(header.Name, header.Value);
				}
			}
			// A mail carries its Date; the message keeps the one taken on first reading.
			root.Headers.Date = m_headers.Date;
			root.Headers.InternalSet("MIME-Version", "1.0");
			root.Headers.InternalSet("X-Mailer", "Solnorel.JMail");
			return root;
		}

		/// <summary>
		/// Creates a text body part in the given charset, quoted-printable when the text
		/// is not plain ASCII.
		/// </summary>
		private static Entity CreateTextEntity(string mediaType, string text, Encoding charset) {
			Entity entity = new Entity();
			entity.Headers.ContentType = (MediaType)mediaType;
			entity.Headers.ContentType.Charset = charset;
			if (text != null && !TransferEncoding.IsPlainAscii(text, true)) {
				entity.Headers.ContentTransferEncoding = TransferEncoding.QuotedPrintable;
			}
			entity.SetBody(text);
			return entity;
		}

		/// <summary>
		/// Creates a multipart entity holding the given parts; null parts are left out.
		/// </summary>
		private static Entity CreateMultipart(string mediaType, params Entity[] parts) {
			Entity entity = new Entity();
			entity.Headers.ContentType = (MediaType)mediaType;
			foreach (Entity part in parts) {
				if (part != null) {
					entity.BodyParts.Add(part);
				}
			}
			return entity;
		}

		/// <summary>
		/// Creates a Message from an Entity tree: the root's headers, the first text
		/// and HTML parts that are not attachments as bodies, and every other part
		/// as an attachment.
		/// </summary>
		/// <param name="entity">The root Entity, such as MimeReader.Read gives.</param>
		/// <returns>The resulting Message.</returns>
		public static Message Disassemble(Entity entity) {
			Message message = new Message();
			foreach (Header header in entity.Headers) {
				if (!IsContentHeader(header.Name)) {
					message.m_headers.InternalSet(header.Name, header.Value);
				}
			}
			message.AddPart(entity);
			return message;
		}

		/// <summary>
		/// Takes the given part, and the parts of a multipart, into this message.
		/// </summary>
		private void AddPart(Entity entity) {
			MediaType type = entity.Headers.ContentType;
			bool isAttachment = entity.Headers.ContentDisposition.DispositionType == DispositionType.Attachment;
			if (type.Name.StartsWith("multipart/")) {
				foreach (Entity child in entity.BodyParts) {
					AddPart(child);
				}
			} else if (!isAttachment && type.Name == "text/plain" && m_bodyText == null) {
				m_bodyText = entity.GetBody();
				m_headers.ContentType.Charset = type.Charset;
			} else if (!isAttachment && type.Name == "text/html" && m_bodyHtml == null) {
				m_bodyHtml = entity.GetBody();
				m_headers.ContentType.Charset = type.Charset;
			} else {
				m_attachments.Add(new Attachment(entity));
			}
		}

		/// <summary>
		/// Determines whether the header name is a Content-* header, which belongs to
		/// the body parts and not to the message.
		/// </summary>
		private static bool IsContentHeader(string name) {
			return String.Compare(name, 0, "Content-", 0, 8, true) == 0;
		}

		/// <summary>
		/// Gets the attachments.
		/// </summary>
		public AttachmentCollection Attachments {
			get {
				return m_attachments;
			}
		}

		/// <summary>
		/// Gets or sets the HTML body, null if none.
		/// </summary>
		public string BodyHtml {
			get {
				return m_bodyHtml;
			}
			set {
				m_bodyHtml = value;
			}
		}

		/// <summary>
		/// Gets or sets the plain text body, null if none.
		/// </summary>
		public string BodyText {
			get {
				return m_bodyText;
			}
			set {
				m_bodyText = value;
			}
		}

		/// <summary>
		/// Gets the message headers.
		/// </summary>
		public HeaderCollection Headers {
			get {
				return m_headers;
			}
		}

		/// <summary>
		/// Gets or sets the priority, kept in the X-Priority header as its number.
		/// </summary>
		public Priority Priority {
			get {
				string value = m_headers.InternalGetHeaderValue("X-Priority") as string;
				// Other mailers may follow the number with a comment, such as "1 (Highest)".
				value = (value == null) ? "" : value.Trim();
				if (value.Length > 0 && value[0] >= '1' && value[0] <= '5') {
					return (Priority)(value[0] - '0');
				}
				return Priority.None;
			}
			set {
				if (value == Priority.None) {
					m_headers.Remove("X-Priority");
				} else {
					m_headers.InternalSet("X-Priority", ((int)value).ToString());
				}
			}
		}
	}
}
