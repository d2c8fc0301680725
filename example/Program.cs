/*
 * Command-line demo of the library: "write" builds a UTF-8 message from the arguments and saves it
 * as a MIME file. "read" parses such a file and prints its headers, body and attachments. Any
 * other argument shape prints the usage and returns 1.
 */
using System;
using System.IO;
using System.Text;
using Solnorel.JMail;

// The library's example: writes a message with attachments to a file, and reads one back.
class Program {
	static int Main(string[] args) {
		// Needs at least six arguments: mode, output path, sender, recipients, subject and body.
		// Every argument after those names a file to attach.
		if (args.Length >= 6 && args[0] == "write") {
			Message message = new Message();
			message.Headers.ContentType.Charset = Encoding.UTF8;
			message.Headers.From = Address.Parse(args[2]);
			message.Headers.To = AddressList.Parse(args[3]);
			message.Headers.Subject = args[4];
			message.BodyText = args[5];
			for (int i = 6; i < args.Length; i++) {
				message.Attachments.Add(args[i], DispositionType.Attachment, null);
			}
			using (MimeWriter writer = new MimeWriter(File.Create(args[1]))) {
				writer.Write(message);
			}
			return 0;
		}
		if (args.Length == 2 && args[0] == "read") {
			Message message = new MimeReader(File.ReadAllBytes(args[1])).ReadMessage();
			Console.WriteLine("From: " + message.Headers.From);
			// Address lists are written with a CRLF and tab between entries, so that fold is
			// turned back into a space for one-line output.
			Console.WriteLine("To: " + message.Headers.To.ToString().Replace("\r\n\t", " "));
			Console.WriteLine("Cc: " + message.Headers.Cc.ToString().Replace("\r\n\t", " "));
			Console.WriteLine("Reply-To: " + message.Headers.Replyto);
			Console.WriteLine("Subject: " + message.Headers.Subject);
			Console.WriteLine("Date: " + message.Headers.Date);
			Console.WriteLine("Priority: " + message.Priority);
			Console.WriteLine("Body: " + message.BodyText);
			foreach (Attachment attachment in message.Attachments) {
				Console.WriteLine("Attachment: " + attachment.FileName + ", " + attachment.ContentType.Name + ", " + attachment.Size + " bytes");
			}
			return 0;
		}
		Console.Error.WriteLine("usage: write OUT.eml FROM TO SUBJECT BODY [FILE...] | read IN.eml");
		return 1;
	}
}
