/*
 * Sets typed headers with non-ASCII values and writes the entity, then checks the encoded header
 * lines. It reads them back and compares the typed values, and also covers date and media-type
 * parsing.
 */
using System;
using System.IO;
using System.Text;
using Solnorel.JMail;
using Xunit;

public class HeaderTests {
	/// <summary>
	/// Writes the entity with MimeWriter into memory and returns the result as ASCII text.
	/// </summary>
	private static string Write(Entity entity) {
		MemoryStream output = new MemoryStream();
		new MimeWriter(output, false).Write(entity);
		return Encoding.ASCII.GetString(output.ToArray());
	}

	[Fact]
	public void TypedHeadersKeepTypesAndWriteEncodedValues() {
		Entity entity = new Entity();
		HeaderCollection headers = entity.Headers;
		headers.ContentType.Charset = Encoding.UTF8;
		headers.Replyto.Email = "reply@example.com";
		headers.Replyto.FullName = "Zoë";
		headers.Subject = "Café";
		headers.ContentDisposition.DispositionType = DispositionType.Attachment;
		headers.ContentDisposition.FileName = "é.txt";
		headers.ContentDisposition.Size = 12;
		headers.Date = Rfc822Date.Parse("Sun, 13 Dec 2026 16:02:19 +0100 (CET)");
		// The +0100 offset turns 16:02:19 local time into 15:02:19 UTC, and the trailing "(CET)"
		// comment must not break parsing.
		Assert.Equal(new DateTime(2026, 12, 13, 15, 2, 19), headers.Date.Date.ToUniversalTime());
		// The two-digit year 26 reads as 2026, and a time without seconds gets 0 seconds.
		Assert.Equal(new DateTime(2026, 12, 13, 15, 2, 0), Rfc822Date.Parse("13 Dec 26 15:02 GMT").Date.ToUniversalTime());
		Assert.Equal("Sun, 13 Dec 2026 15:02:19 +0000", new Rfc822Date(new DateTime(2026, 12, 13, 15, 2, 19, DateTimeKind.Utc)).ToString());
		Assert.Throws<FormatException>(() => Rfc822Date.Parse("yesterday"));

		string text = Write(entity);
		// Prefixing a CRLF lets the very first header line match the CRLF-anchored pattern too.
		Assert.Contains("\r\nSubject: =?utf-8?B?Q2Fmw6k=?=\r\n", "\r\n" + text);
		// Only the display name is encoded, and the address stays plain.
		Assert.Contains("\r\nReply-To: =?utf-8?B?Wm/Dqw==?= <reply@example.com>\r\n", "\r\n" + text);
		Assert.Contains("\r\nContent-Disposition: attachment; filename=\"=?utf-8?B?w6kudHh0?=\"; size=12\r\n", "\r\n" + text);
		Assert.Contains("\r\nContent-Type: text/plain; charset=utf-8\r\n", "\r\n" + text);
		Assert.Contains("\r\nDate: " + headers.Date + "\r\n", "\r\n" + text);

		HeaderCollection read = new MimeReader(Encoding.ASCII.GetBytes(text)).Read().Headers;
		Assert.Equal("Café", read.Subject);
		Assert.Equal("Zoë", read.Replyto.FullName);
		Assert.Equal("reply@example.com", read.Replyto.Email);
		Assert.Equal(DispositionType.Attachment, read.ContentDisposition.DispositionType);
		Assert.Equal("é.txt", read.ContentDisposition.FileName);
		Assert.Equal(12, read.ContentDisposition.Size);
		Assert.Equal(headers.Date.Date, read.Date.Date);
		Assert.Equal("utf-8", read.ContentType.Charset.WebName);

		// The type name is lowercased, parameter names match in any case, and quotes are removed
		// from the values. Writing it back quotes only the boundary, which holds a space.
		MediaType type = (MediaType)"Text/HTML; Charset=\"windows-1252\"; boundary=\"a b\"";
		Assert.Equal("text/html", type.Name);
		Assert.Equal("windows-1252", type.Charset.WebName);
		Assert.Equal("a b", type.Boundary);
		Assert.Equal("text/html; charset=windows-1252; boundary=\"a b\"", (string)type);
		Assert.Equal("us-ascii", MediaType.TextPlain.Charset.WebName);

		Entity blank = new Entity();
		// With no disposition set, the type is None and no Content-Disposition header is written.
		Assert.Equal(DispositionType.None, blank.Headers.ContentDisposition.DispositionType);
		Assert.DoesNotContain("Content-Disposition", Write(blank));
	}
}
