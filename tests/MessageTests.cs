/*
 * Builds a full message with recipients, text and HTML bodies, a priority and two attachments,
 * writes it to memory and reads it back field by field. It also parses a hand-made multipart mail
 * and checks that a header line without a colon fails.
 */
using System;
using System.IO;
using System.Text;
using Solnorel.JMail;
using Xunit;

public class MessageTests {
	/// <summary>
	/// Saves an attachment's content into memory and returns its bytes.
	/// </summary>
	private static byte[] Saved(Attachment attachment) {
		MemoryStream output = new MemoryStream();
		attachment.Save(output);
		return output.ToArray();
	}

	[Fact]
	public void ComposedMessageIsWrittenAndReadBack() {
		// A unique temporary name keeps runs from sharing the same file.
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("n") + ".txt");
		File.WriteAllText(path, "file body");
		byte[] image = new byte[] { 1, 2, 3, 250 };

		Message message = new Message();
		message.Headers.ContentType.Charset = Encoding.UTF8;
		message.Headers.From = new Address("jane@example.com", "Jane Doe");
		message.Headers.To.Add("bob@example.com", "Bob");
		message.Headers.Cc.Add("carl@example.com", null);
		// Bcc is set so the test can check that it is neither written nor read back.
		message.Headers.Bcc.Add("secret@example.com", null);
		message.Headers.Replyto = Address.Parse("reply@example.com");
		message.Headers.Subject = "Grüße";
		message.BodyText = "Hallo Welt – schön";
		message.BodyHtml = "<p>Hallo</p>";
		message.Priority = Priority.High;
		message.Attachments.Add(path, DispositionType.Attachment, null);
		// Inline attachment from a stream, with a content ID, file name and media type.
		message.Attachments.Add(new MemoryStream(image), DispositionType.Inline, "logo@example.com", "logo.png", "image/png");

		MemoryStream output = new MemoryStream();
		new MimeWriter(output, false).Write(message);
		// The file is deleted right after writing, so every later check on the first attachment
		// reads the written output, not the file.
		File.Delete(path);
		string text = Encoding.ASCII.GetString(output.ToArray());
		Assert.DoesNotContain("secret@example.com", text);
		Assert.Contains("MIME-Version: 1.0\r\n", text);
		// Attachments plus both text and HTML bodies must give an outer multipart/mixed part and
		// an inner multipart/alternative part.
		Assert.Contains("Content-Type: multipart/mixed;", text);
		Assert.Contains("Content-Type: multipart/alternative;", text);
		Assert.Contains("Content-ID: <logo@example.com>\r\n", text);

		Message read = new MimeReader(output.ToArray()).ReadMessage();
		Assert.Equal("Jane Doe", read.Headers.From.FullName);
		Assert.Equal("Bob", read.Headers.To[0].FullName);
		Assert.Equal("carl@example.com", read.Headers.Cc[0].Email);
		Assert.Empty(read.Headers.Bcc);
		Assert.Equal("reply@example.com", read.Headers.Replyto.Email);
		Assert.Equal("Grüße", read.Headers.Subject);
		// The test never sets the date, so it is compared by its written form, which is all the
		// header text carries.
		Assert.Equal(message.Headers.Date.ToString(), read.Headers.Date.ToString());
		Assert.Equal(message.BodyText, read.BodyText);
		Assert.Equal(message.BodyHtml, read.BodyHtml);
		Assert.Equal(Priority.High, read.Priority);
		Assert.Equal(2, read.Attachments.Count);
		Assert.Equal(Path.GetFileName(path), read.Attachments[0].FileName);
		Assert.Equal("text/plain", read.Attachments[0].ContentType.Name);
		// 9 is the byte length of "file body".
		Assert.Equal(9, read.Attachments[0].Size);
		Assert.Equal(Encoding.ASCII.GetBytes("file body"), Saved(read.Attachments[0]));
		Assert.Equal("logo@example.com", read.Attachments[1].ContentID);
		Assert.Equal(DispositionType.Inline, read.Attachments[1].ContentDisposition.DispositionType);
		Assert.Equal(image, Saved(read.Attachments[1]));

		// Changing the clone's file name, disposition and charset must leave the original
		// attachment untouched.
		Attachment copy = (Attachment)read.Attachments[0].Clone();
		copy.FileName = "copy.txt";
		copy.ContentDisposition.DispositionType = DispositionType.Inline;
		copy.ContentType.Charset = Encoding.UTF8;
		Assert.Equal(Path.GetFileName(path), read.Attachments[0].FileName);
		Assert.Equal(DispositionType.Attachment, read.Attachments[0].ContentDisposition.DispositionType);
		Assert.Equal("us-ascii", read.Attachments[0].ContentType.Charset.WebName);
	}

	[Fact]
	public void MailOfAnotherMailerIsRead() {
		// The mail has a quoted-printable From name, a folded subject, an X-Priority line, a
		// preamble, a nested alternative part and a Base64 PDF part.
		string mail = "From: =?iso-8859-1?Q?Andr=E9_Dupont?= <andre@example.org>\r\n"
			+ "To: bob@example.com\r\n"
			+ "Subject: A folded\r\n subject line\r\n"
			+ "Date: Fri, 11 Dec 2026 09:30:00 -0500\r\n"
			+ "MIME-Version: 1.0\r\n"
			+ "X-Priority: 1 (Highest)\r\n"
			+ "Content-Type: multipart/mixed; boundary=\"outer\"\r\n"
			+ "\r\n"
			+ "This is a multi-part message in MIME format.\r\n"
			+ "--outer\r\n"
			+ "Content-Type: multipart/alternative; boundary=inner\r\n"
			+ "\r\n"
			+ "--inner\r\n"
			+ "Content-Type: text/plain; charset=iso-8859-1\r\n"
			+ "Content-Transfer-Encoding: quoted-printable\r\n"
			+ "\r\n"
			+ "Caf=E9 au lait, soft=\r\n"
			+ " break.\r\n"
			+ "--inner\r\n"
			+ "Content-Type: text/html; charset=iso-8859-1\r\n"
			+ "Content-Transfer-Encoding: 7bit\r\n"
			+ "\r\n"
			+ "<p>Cafe</p>\r\n"
			+ "--inner--\r\n"
			+ "\r\n"
			+ "--outer\r\n"
			+ "Content-Type: application/pdf; name=\"doc.pdf\"\r\n"
			+ "Content-Transfer-Encoding: base64\r\n"
			+ "Content-Disposition: attachment; filename=\"doc.pdf\"\r\n"
			+ "\r\n"
			+ "JVBERi0xLjQK\r\n"
			+ "--outer--\r\n";

		Message message = new MimeReader(mail).ReadMessage();
		Assert.Equal("André Dupont", message.Headers.From.FullName);
		Assert.Equal("andre@example.org", message.Headers.From.Email);
		Assert.Equal("bob@example.com", message.Headers.To[0].Email);
		// Unfolding removes the CRLF but keeps the leading space of the continuation line.
		Assert.Equal("A folded subject line", message.Headers.Subject);
		// 09:30 at -0500 is 14:30 UTC.
		Assert.Equal(new DateTime(2026, 12, 11, 14, 30, 0), message.Headers.Date.Date.ToUniversalTime());
		// The X-Priority value 1 maps to Priority.Highest.
		Assert.Equal(Priority.Highest, message.Priority);
		// The soft break joins "soft" to " break.", so the space comes from the next line, and =E9
		// decodes as é in ISO-8859-1.
		Assert.Equal("Café au lait, soft break.", message.BodyText);
		// The 7bit part is kept as it is, and the CRLF before the boundary is not part of the
		// body.
		Assert.Equal("<p>Cafe</p>", message.BodyHtml);
		Assert.Single(message.Attachments);
		Assert.Equal("doc.pdf", message.Attachments[0].FileName);
		Assert.Equal("application/pdf", message.Attachments[0].ContentType.Name);
		Assert.Equal(Encoding.ASCII.GetBytes("%PDF-1.4\n"), Saved(message.Attachments[0]));
	}

	[Fact]
	public void HeaderLineWithoutColonIsAnError() {
		// A header line without a colon must throw JMailException.
		Assert.Throws<JMailException>(() => new MimeReader("From: a@example.com\r\nNo colon here\r\n\r\nbody").ReadMessage());
	}
}
