/*
 * Round-trips body data through both transfer encodings and checks RFC 2047 header words,
 * including length limits and mixed charsets.
 */
using System;
using System.Text;
using Solnorel.JMail;
using Xunit;

public class EncodingTests {
	[Fact]
	public void BodyEncodingsRoundTrip() {
		byte[] bytes = new byte[600];
		for (int i = 0; i < bytes.Length; i++) {
			// Multiplying by 7 and truncating to a byte spreads values over the whole 0 to 255
			// range, so both encoders meet control bytes and high bytes.
			bytes[i] = (byte)(i * 7);
		}
		foreach (TransferEncoding encoding in new TransferEncoding[] { TransferEncoding.Base64, TransferEncoding.QuotedPrintable }) {
			string encoded = Encoding.ASCII.GetString(encoding.Encode(bytes));
			Assert.Equal(bytes, encoding.Decode(encoded));
			foreach (string line in encoded.Split("\r\n")) {
				Assert.True(line.Length <= 76, encoding + ": " + line);
			}
		}

		string text = "Grüße \r\n" + new string('a', 100);
		string qp = Encoding.ASCII.GetString(TransferEncoding.QuotedPrintable.Encode(Encoding.UTF8.GetBytes(text)));
		// The space before the line break becomes =20, and the 100-letter line is cut after 75
		// letters with a soft break "=", so no line exceeds 76 characters.
		Assert.Equal("Gr=C3=BC=C3=9Fe=20\r\n" + new string('a', 75) + "=\r\n" + new string('a', 25), qp);
		Assert.Equal("soft break", Encoding.ASCII.GetString(TransferEncoding.QuotedPrintable.Decode("soft =\r\nbreak")));
	}

	[Fact]
	public void HeaderWordsEncodeAndDecode() {
		Assert.Equal("Plain text", TransferEncoding.EncodeHeaderValue(Encoding.UTF8, "Plain text", 10));

		string value = "Grüße aus Köln, ein langer Betreff mit Umlauten: äöü ÄÖÜ ß und einem Smiley 😀 am Ende";
		// With a 30-character first line, the 12-character "=?utf-8?B?" and "?=" frame leaves 18
		// Base64 characters, which hold at most 12 UTF-8 bytes. Later words get 63 characters,
		// which hold at most 45 bytes.
		string encoded = TransferEncoding.EncodeHeaderValue(Encoding.UTF8, value, 30);
		string[] words = encoded.Split("\r\n ");
		Assert.True(words.Length > 2);
		Assert.True(words[0].Length <= 30);
		foreach (string word in words) {
			Assert.True(word.Length <= 75 && word.StartsWith("=?utf-8?B?") && word.EndsWith("?="), word);
		}
		// Removing the CRLFs leaves one space between words, and decoding drops white space
		// between adjacent encoded words.
		Assert.Equal(value, TransferEncoding.DecodeHeaderValue(encoded.Replace("\r\n", "")));

		Assert.Equal("André Dupont <a@example.org>", TransferEncoding.DecodeHeaderValue("=?iso-8859-1?Q?Andr=E9_Dupont?= <a@example.org>"));
		// The two spaces between the encoded words are dropped, so any space before "and" must
		// come from the second word's own text.
		Assert.Equal("€ 5 and more", TransferEncoding.DecodeHeaderValue("=?windows-1252?Q?=80_5?=  =?utf-8?B?IGFuZA==?= more"));
	}
}
