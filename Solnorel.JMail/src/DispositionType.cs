/*
 * Kinds of content disposition an attachment can have; None is zero.
 */
namespace Solnorel.JMail
{

	public enum DispositionType
	{
		None = 0,
		Inline = 1,
		Attachment = 2
	}
	
}
