/*
 * Wraps a MIME entity as a mail attachment built from a file or stream. FromFile opens the file
 * and passes the stream to FromStream, which reads the whole body into memory, marks it Base64 and
 * fills the Content-Disposition header with type, name and size. The properties read and write the
 * wrapped entity's headers directly, so a change shows in the entity itself.
 */
using System;
using System.IO;

namespace Solnorel.JMail
{
	public class Attachment : ICloneable
	{
		private const int READ_BUFFER_SIZE = 0x10000;

		private Entity m_entity;
		private string fullFileName;

		internal Attachment(Entity entity)
		{
			m_entity = entity;
		}

		/// <summary>
		/// Allocates the full stream length up front, then reads chunks of at most 64 KiB until
		/// Read returns 0. Once i reaches the length, max becomes 0 and the next read ends the
		/// loop.
		/// </summary>
		private static byte[] BodyFromStream(Stream s)
		{
			int read;
			byte[] body = new byte[s.Length];
			int i = 0;
			do
			{
				int max = Math.Min(READ_BUFFER_SIZE, (int)s.Length - i);
				read = s.Read(body, i, max);
				i += read;
			} while (read != 0);
			return body;
		}

		public object Clone()
		{
			Attachment a = new Attachment((Entity)m_entity.Clone());
			a.fullFileName = this.fullFileName;
			return a;
		}

		internal static Attachment FromFile(string fileName,
			DispositionType dispositionType, string contentId)
		{
			string contentType = (string)MediaType.FromExtension(Path.GetExtension(fileName));
			using (FileStream fs = new FileStream(fileName, FileMode.Open,
					FileAccess.Read, FileShare.Read))
			{
				Attachment a = FromStream(fs, dispositionType, contentId,
					Path.GetFileName(fileName), contentType);
				// The disposition gets only the name part, so "C:\docs\a.pdf" gives "a.pdf", while
				// the full path is kept here.
				a.fullFileName = fileName;
				return a;
			}
		}

		internal static Attachment FromStream(Stream stream,
			DispositionType dispositionType, string contentId,
			string filename, string contentType)
		{
			Entity entity = new Entity();
			entity.Headers.ContentType = (MediaType)contentType;
			entity.Headers.ContentTransferEncoding = TransferEncoding.Base64;
			if (contentId != null)
				entity.Headers["Content-ID"] = contentId;
			entity.Body = BodyFromStream(stream);
			Disposition d = entity.Headers.ContentDisposition;
			d.DispositionType = dispositionType;
			d.FileName = filename;
			d.Size = entity.Body.Length;
			return new Attachment(entity);
		}

		public void Save(Stream stream)
		{
			if (m_entity.Body != null)
				stream.Write(m_entity.Body, 0, m_entity.Body.Length);
		}

		public void Save(string path)
		{
			if (m_entity.Body != null)
				using (FileStream fs = new FileStream(path, FileMode.CreateNew,
						FileAccess.Write, FileShare.Read))
					Save(fs);
		}

		public Disposition ContentDisposition {
			get {
				return m_entity.Headers.ContentDisposition;
			}
			set {
				m_entity.Headers.ContentDisposition = value;
			}
		}

		public string ContentID {
			get {
				string s = m_entity.Headers["Content-ID"] as string;
				// Strips one pair of angle brackets, so "<abc>" gives "abc" and "<>" gives an
				// empty string. The setter stores its value unchanged.
				if (s != null && s.Length >= 2 && s.StartsWith("<") &&
						s.EndsWith(">"))
					return s.Substring(1, s.Length - 2);
				else
					return s;
			}
			set {
				m_entity.Headers["Content-ID"] = value;
			}
		}

		public TransferEncoding ContentTransferEncoding {
			get {
				return m_entity.Headers.ContentTransferEncoding;
			}
			set {
				m_entity.Headers.ContentTransferEncoding = value;
			}
		}

		public MediaType ContentType {
			get {
				return m_entity.Headers.ContentType;
			}
			set {
				m_entity.Headers.ContentType = value;
			}
		}

		internal Entity Entity {
			get {
				return m_entity;
			}
		}

		public string FileName {
			get {
				return m_entity.Headers.ContentDisposition.FileName;
			}
			set {
				m_entity.Headers.ContentDisposition.FileName = value;
			}
		}

		/// <summary>
		/// Read-only here; FromStream sets it to the body length when the attachment is built.
		/// </summary>
		public int Size {
			get {
				return m_entity.Headers.ContentDisposition.Size;
			}
		}

		public string FullFileName 
		{
			get { return fullFileName; }
			set { fullFileName = value; }
		}

	}
}
