using System;
using System.Collections;
using System.IO;

namespace Solnorel.JMail {
	/// <summary>
	/// AttachmentCollection represents the attachments of a Message.
	/// </summary>
	public class AttachmentCollection : ReadOnlyCollectionBase {
		/// <summary>
		/// Adds the specified Attachment to the end of the AttachmentCollection.
		/// </summary>
		internal int Add(Attachment attachment) {
			return InnerList.Add(attachment);
		}

		/// <summary>
		/// Attaches the specified file, whose content type comes from its extension.
		/// </summary>
		/// <param name="fileName">The path of the file.</param>
		/// <param name="dispositionType">Inline or Attachment.</param>
		/// <param name="contentId">The Content-ID, may be null.</param>
		/// <returns>The new Attachment.</returns>
		public Attachment Add(string fileName, DispositionType dispositionType, string contentId) {
			Attachment attachment = Attachment.FromFile(fileName, dispositionType, contentId);
			Add(attachment);
			return attachment;
		}

		/// <summary>
		/// Attaches the contents of the specified stream, which must support Length.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		/// <param name="dispositionType">Inline or Attachment.</param>
		/// <param name="contentId">The Content-ID, may be null.</param>
		/// <param name="fileName">The file name to show.</param>
		/// <param name="contentType">The content type, such as "image/png".</param>
		/// <returns>The new Attachment.</returns>
		public Attachment Add(Stream stream, DispositionType dispositionType, string contentId,
			string fileName, string contentType) {
			Attachment attachment = Attachment.FromStream(stream, dispositionType, contentId, fileName, contentType);
			Add(attachment);
			return attachment;
		}

		/// <summary>
		/// Gets the Attachment at the specified index of the AttachmentCollection.
		/// </summary>
		public Attachment this[int index] {
			get {
				return (Attachment)InnerList[index];
			}
		}
	}
}
