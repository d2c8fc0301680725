using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace Solnorel.JMail {
	/// <summary>
	/// AddressList represents a list of Address objects.
	/// </summary>
	public class AddressList : ReadOnlyCollectionBase, ICloneable {
		/// <summary>
		/// Adds the specified Address object to the end of the AddressList.
		/// </summary>
		/// <param name="address">The Address to be added to the end of the AddressList.</param>
		public int Add(Address address) {
			if (address == null) {
				throw new ArgumentNullException("address", "Address not allowed to be null.");
			}
			return InnerList.Add(address);
		}

		/// <summary>
		/// Adds the specified Address object to the end of the AddressList.
		/// </summary>
		/// <param name="email">The email address of the Address.</param>
		/// <param name="fullName">The fullname of the Address.</param>
		public int Add(string email, string fullName) {
			// Unlike Add(Address), this overload has no null check on its arguments.
			return InnerList.Add(new Address(email, fullName));
		}

		/// <summary>
		/// Removes all Address objects from the AddressList.
		/// </summary>
		public void Clear() {
			InnerList.Clear();
		}

		/// <summary>
		/// Creates a deep copy of this AddressList object.
		/// </summary>
		public object Clone() {
			AddressList current = new AddressList();
			foreach (Address address in this) {
				current.Add((Address)address.Clone());
			}

			return current;
		}

		/// <summary>
		/// Parses the specified address list string into its equivalent AddressList
		/// representation.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown if the list string is invalid.</exception>
		/// <param name="list">The AddressList to convert.</param>
		/// <returns>The AddressList equivalent of the specified list string.</returns>
		public static AddressList Parse(string list) {
			// Null and empty input both give a new empty list.
			if (list == null || list.Length == 0) {
				return new AddressList();
			}

			AddressList result = new AddressList();

			foreach (string address in SplitAddress(list)) {
				result.Add(Address.Parse(address));
			}
			return result;
		}

		/// <summary>
		/// Removes the specified Address object from the AddressList.
		/// </summary>
		/// <param name="address">The Address object to remove from the AddressList.</param>
		public void Remove(Address address) {
			InnerList.Remove(address);
		}

		/// <summary>
		/// Removes the Address at the specified index.
		/// </summary>
		/// <param name="index">The index of the Address to be removed.</param>
		public void RemoveAt(int index) {
			InnerList.RemoveAt(index);
		}

		/// <summary>
		/// Splits a comma-delimited header, considering quoted-strings which may
		/// include commas.
		/// </summary>
		/// <param name="list">The entire comma-delimited list.</param>
		/// <returns>IEnumerable of individual addresses.</returns>
		private static IEnumerable SplitAddress(string list) {
			bool inQuote = false;
			StringCollection result = new StringCollection();
			int commaPos = 0;
			int currentPos = 0;

			foreach (char ch in list) {
				switch (ch) {
					case '"':
						// Each double quote switches the in-quote state; an escaped quote inside a
						// quoted string switches it as well.
						inQuote = !inQuote;
						break;
					case ',':
						if (!inQuote) {
							result.Add(list.Substring(commaPos, currentPos-commaPos));
							commaPos = currentPos+1;
						}
						break;
				}
				currentPos++;
			}

			// The text after the last comma is always added, so "a," gives two entries and the
			// second is empty.
			result.Add(list.Substring(commaPos, currentPos-commaPos));

			return result;
		}

		/// <summary>
		/// Returns the full representation of this AddressList, which may
		/// be used as a value for any address header.
		/// </summary>
		/// <returns>The full string representation of this AddressList.</returns>
		public override string ToString() {
			return ToString(null);
		}

		/// <summary>
		/// Returns the full representation of this AddressList, which may
		/// be used as a value for any address header.
		/// </summary>
		/// <param name="encodeHeader">The header encoder passed to each Address, may be null.</param>
		/// <returns>The full string representation of this AddressList.</returns>
		public string ToString(EncodeHeader encodeHeader) {
			StringBuilder builder = new StringBuilder();
			string separator = "";

			foreach (Address a in InnerList) {
				builder.Append(separator);
				// Entries after the first are put on a new line that is folded with CRLF and a
				// tab, which a reader treats as part of the same header.
				separator = ",\r\n\t";
				builder.Append(a.ToString(encodeHeader));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Gets the Address at the specified index of the AddressList.
		/// </summary>
		public Address this[int index] {
			get {
				return (Address)InnerList[index];
			}
		}
	}
}
