/*
 * Message priority levels from Highest (1) to Lowest (5), with None as zero.
 */
namespace Solnorel.JMail
{

	public enum Priority
	{
		None = 0,
		Highest = 1,
		High = 2,
		Medium = 3,
		Low = 4,
		Lowest = 5
	}

}
