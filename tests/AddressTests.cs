using System;
using Solnorel.JMail;
using Xunit;

/// <summary>
/// Checks parsing and formatting of single addresses and address lists, including quoted names and
/// malformed input.
/// </summary>
public class AddressTests {
	[Fact]
	public void AddressListParsesFormatsAndRejectsBadInput() {
		AddressList list = AddressList.Parse("\"Doe, Jane\" <jane@example.com>, bob@example.com");
		Assert.Equal(2, list.Count);
		Assert.Equal("jane@example.com", list[0].Email);
		Assert.Equal("Doe, Jane", list[0].FullName);
		Assert.Equal("bob@example.com", list[1].Email);
		Assert.Null(list[1].FullName);
		// Entries are joined by a comma, CRLF and tab, and a name that holds a comma stays quoted.
		Assert.Equal("\"Doe, Jane\" <jane@example.com>,\r\n\tbob@example.com", list.ToString());

		Address bracketed = Address.Parse("  <ann@example.com> ");
		Assert.Equal("ann@example.com", bracketed.Email);
		Assert.Equal("ann@example.com", bracketed.ToString());
		Assert.Equal("", new Address().ToString());

		// A trailing comma and an unclosed angle bracket must both throw ArgumentException.
		Assert.Throws<ArgumentException>(() => AddressList.Parse("a@example.com,"));
		Assert.Throws<ArgumentException>(() => AddressList.Parse("Jane <jane@example.com"));
	}
}
