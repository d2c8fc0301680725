namespace Solnorel.JMail {
	/// <summary>
	/// Encodes a header value, if necessary, so that its first line is no longer than
	/// maxLengthOfFirstLine; HeaderCollection.EncodeHeaderValue is the usual target.
	/// </summary>
	public delegate string EncodeHeader(string value, int maxLengthOfFirstLine);
}
