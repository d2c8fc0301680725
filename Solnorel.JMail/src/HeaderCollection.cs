using System;
using System.Collections;
using System.Collections.Specialized;

namespace Solnorel.JMail {
	/// <summary>
	/// The Header collection for a Message object, or an Entity object.
	/// </summary>
	public class HeaderCollection : IDictionary {
		/// <summary>
		/// A table of <see cref="Header"/> keys and value pairs.
		/// </summary>
		private Hashtable m_innerTable = CollectionsUtil.CreateCaseInsensitiveHashtable();

		/// <summary>
		/// Creates an empty header collection.
		/// </summary>
		internal HeaderCollection() {
			// Every collection starts with a Content-Type of text/plain in ASCII, so ContentType
			// never returns null for a new entity.
			ContentType = MediaType.TextPlain;
			ContentType.Charset = System.Text.Encoding.ASCII;
		}

		/// <summary>
		/// Adds a new header with the specified value to the collection, replacing
		/// any existing values already stored under the specified name.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if name is null.</exception>
		/// <exception cref="ArgumentException">Thrown if name is a header that cannot be sent.</exception>
		/// <param name="name">The name of the header.</param>
		/// <param name="value">The value for the header.</param>
		public void Add(string name, object value) {
			if (name == null) {
				throw new ArgumentNullException("name", "Name is not allowed to be null.");
			}
			ValidateHeader(name);

			InternalSet(name, value);
		}

		/// <summary>
		/// Gets the first email/name address associated with the Reply-To header,
		/// or blank Address if none exist.
		/// </summary>
		public Address Replyto {
			get {
				object value = InternalGetHeaderValue("Reply-To");
				// Make a new one that we'll keep/update with subsequents calls.
				if (value == null) {
					// The new blank Address is stored, so changes made to the returned object
					// remain in the collection.
					value = InternalSet("Reply-To", new Address()).Value;
				}
				return (Address)value;
			}
			set {
				InternalSet("Reply-To", value);
			}
		}

		/// <summary>
		/// Removes all headers from the collection.
		/// </summary>
		public void Clear() {
			m_innerTable.Clear();
		}

		/// <summary>
		/// Determines whether the collection contains the specified name.
		/// </summary>
		/// <param name="name">The name of the header.</param>
		/// <returns>True if a header with the name exists in the collection, false otherwise.</returns>
		public bool Contains(string name) {
			return m_innerTable.Contains(name);
		}

		/// <summary>
		/// Copies the elements of the collection to the specified System.Array, starting at a particular System.Array index.
		/// </summary>
		public void CopyTo(Array array, int index) {
			m_innerTable.CopyTo(array, index);
		}

		/// <summary>
		/// Encodes the specified header value, if necessary, otherwise the
		/// value is always returned.  The encoding is based on the Content-Type's
		/// Charset header.
		/// </summary>
		/// <param name="value">The header value string.</param>
		/// <param name="maxLengthOfFirstLine">The maximum first-line length that the resulting value must be no larger than.</param>
		/// <returns>The encoded string if necessary, otherwise the provided value.</returns>
		internal string EncodeHeaderValue(string value, int maxLengthOfFirstLine) {
			// A null value is returned as it is without being encoded.
			if (value != null) {
				return TransferEncoding.EncodeHeaderValue(ContentType.Charset, value, maxLengthOfFirstLine);
			}
			return value;
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>A IDictionaryEnumerator for the collection.</returns>
		public IDictionaryEnumerator GetEnumerator() {
			return new HeaderCollectionEnumerator(m_innerTable);
		}

		/// <summary>
		/// Gets the value for the header with the specified name, or null if
		/// no header with the specified name exists.
		/// </summary>
		/// <param name="name">The name of the header.</param>
		/// <returns>The header, if any, with the given name, or null if no such header exists.</returns>
		internal object InternalGetHeaderValue(string name) {
			// The cast throws InvalidCastException if the stored entry is something other than a
			// Header.
			Header h = (Header)m_innerTable[name];
			if (h == null) {
				return null;
			}
			return h.Value;
		}

		/// <summary>
		/// Adds the specified header name and value to the inner table, creating
		/// an empty header with the specified name if the value is null.
		/// </summary>
		/// <param name="name">The header name.</param>
		/// <param name="value">The header value.</param>
		/// <returns>The resulting header.</returns>
		internal Header InternalSet(string name, object value) {
			// Create new header.
			Header header = new Header(this, name, value);
			// Add if it's new.
			if (!m_innerTable.ContainsKey(name)) {
				m_innerTable.Add(name, header);
				return header;
			}
			// Otherwise, replace it with the new one.
			m_innerTable[name] = header;
			return header;
		}

		/// <summary>
		/// Creates a Header with the specified name and value, and sets it
		/// appropriately in the inner table.  The given header value is still encoded.
		/// </summary>
		/// <param name="name">The header name.</param>
		/// <param name="value">The encoded header value.</param>
		/// <returns>The resulting header.</returns>
		internal Header InternalSetAndDecode(string name, string value) {
			// The raw text is decoded before it is stored, so the values in the table are never in
			// their encoded form.
			return InternalSet(name, TransferEncoding.DecodeHeaderValue(value));
		}

		/// <summary>
		/// Removes the <see cref="Header"/> that has the specified name from the
		/// header collection, if such a header exists.
		/// </summary>
		/// <param name="name">The name of the header to remove.</param>
		public void Remove(string name) {
			m_innerTable.Remove(name);
		}

		/// <summary>
		/// Implementation for IDictionary.Add.
		/// </summary>
		void IDictionary.Add(object key, object value) {
			// Values added through IDictionary would skip ValidateHeader and the Header wrapping,
			// so this path is not supported.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Implementation for IDictionary.Contains.
		/// </summary>
		bool IDictionary.Contains(object key) {
			return m_innerTable.Contains(key);
		}

		/// <summary>
		/// Implementation for IDictionary.Remove.
		/// </summary>
		void IDictionary.Remove(object key) {
			m_innerTable.Remove(key);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>An IEnumerator for the collection.</returns>
		IEnumerator IEnumerable.GetEnumerator() {
			return new HeaderCollectionEnumerator(m_innerTable);
		}

		/// <summary>
		/// Implementation for IDictionary.this[].
		/// </summary>
		object IDictionary.this[object key] {
			get {
				return m_innerTable[key];
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Implementation for IDictionary.Keys.
		/// </summary>
		ICollection IDictionary.Keys {
			get {
				return m_innerTable.Keys;
			}
		}

		/// <summary>
		/// Determines whether the given header name is a valid
		/// header to be set directly using a Set method.  System
		/// headers are not allowed to be set directly, only handled
		/// through Message class.
		/// </summary>
		/// <exception cref="ArgumentException">Thrown if name is not allowed.</exception>
		private void ValidateHeader(string name) {
			// These names have their own typed properties; the comparison ignores case, so
			// "subject" is refused as well.
			if (String.Compare("MIME-Version", name, true) == 0
				|| String.Compare("X-Mailer", name, true) == 0
				|| String.Compare("Content-Type", name, true) == 0
				|| String.Compare("Content-Disposition", name, true) == 0
				|| String.Compare("Content-Transfer-Encoding", name, true) == 0
				|| String.Compare("Subject", name, true) == 0
				|| String.Compare("From", name, true) == 0
				|| String.Compare("Date", name, true) == 0
				|| String.Compare("To", name, true) == 0
				|| String.Compare("Bcc", name, true) == 0
				|| String.Compare("Cc", name, true) == 0
				) {
				throw new ArgumentException("Invalid header", "name");
			}
		}

		/// <summary>
		/// Gets or sets an AddressList object containing all BCCs, and allows for
		/// BCCs to be added to the header collection.
		/// </summary>
		public AddressList Bcc {
			get {
				object value = InternalGetHeaderValue("Bcc");
				// Make a new one that we'll keep/update with subsequents calls.
				if (value == null) {
					value = InternalSet("Bcc", new AddressList()).Value;
				}
				return (AddressList)value;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value", "value cannot be null.");
				}
				InternalSet("Bcc", value);
			}
		}

		/// <summary>
		/// Gets or sets an AddressList object containing all CCs, and allows for
		/// CCs to be added to the header collection.
		/// </summary>
		public AddressList Cc {
			get {
				object value = InternalGetHeaderValue("Cc");
				// Make a new one that we'll keep/update with subsequents calls.
				if (value == null) {
					value = InternalSet("Cc", new AddressList()).Value;
				}
				return (AddressList)value;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value", "value cannot be null.");
				}
				InternalSet("Cc", value);
			}
		}

		/// <summary>
		/// Gets or sets a Disposition associated with the Content-Disposition header.
		/// </summary>
		public Disposition ContentDisposition {
			get {
				object value = InternalGetHeaderValue("Content-Disposition");
				// Make a new one that we'll keep/update with subsequents calls.
				if (value == null) {
					value = InternalSet("Content-Disposition", new Disposition(this, DispositionType.None)).Value;
				}
				return (Disposition)value;
			}
			set {
				InternalSet("Content-Disposition", value);
			}
		}

		/// <summary>
		/// Gets or sets the TransferEncoding associated with the Content-Transfer-Encoding header.
		/// </summary>
		public TransferEncoding ContentTransferEncoding {
			get {
				return (TransferEncoding)InternalGetHeaderValue("Content-Transfer-Encoding");
			}
			set {
				InternalSet("Content-Transfer-Encoding", value);
			}
		}

		/// <summary>
		/// Gets or sets the MediaType associated with the Content-Type header.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if value is null (cannot set).</exception>
		public MediaType ContentType {
			get {
				return (MediaType)InternalGetHeaderValue("Content-Type");
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value", "value cannot be null.");
				}
				InternalSet("Content-Type", value);
			}
		}

		/// <summary>
		/// Gets the number of headers in the collection.
		/// </summary>
		public int Count {
			get {
				return m_innerTable.Count;
			}
		}

		/// <summary>
		/// Gets a collection of header names that are not considered system headers.
		/// System headers are internal headers that the class makes use of, and
		/// custom headers are added by the user.
		/// </summary>
		public ICollection CustomKeys {
			get {
				ArrayList result = new ArrayList();
				foreach (string key in Names) {
					// Unlike ValidateHeader, this list leaves out MIME-Version and X-Mailer, so
					// both appear among the custom keys.
					if (String.Compare("Content-Type", key, true) != 0
						&& String.Compare("Content-Disposition", key, true) != 0
						&& String.Compare("Content-Transfer-Encoding", key, true) != 0
						&& String.Compare("Subject", key, true) != 0
						&& String.Compare("From", key, true) != 0
						&& String.Compare("Date", key, true) != 0
						&& String.Compare("To", key, true) != 0
						&& String.Compare("Reply-To", key, true) != 0
						&& String.Compare("Bcc", key, true) != 0
						&& String.Compare("Cc", key, true) != 0) {
						result.Add(key);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Gets or sets an Rfc822Date object containing the date when this Message was sent.
		/// </summary>
		public Rfc822Date Date {
			get {
				object value = InternalGetHeaderValue("Date");
				// Make one that will be kept until next call.
				if (value == null) {
					// The current time is saved on the first read, so later reads return that same
					// time and not a newer one.
					value = InternalSet("Date", Rfc822Date.Now).Value;
				}
				return (Rfc822Date)value;
			}
			set {
				InternalSet("Date", value);
			}
		}

		/// <summary>
		/// Gets or sets an Address which can be null.  Allows for a replacement value.
		/// </summary>
		public Address From {
			get {
				object value = InternalGetHeaderValue("From");
				// Make a new one that we'll keep/update with subsequents calls.
				if (value == null) {
					value = InternalSet("From", new Address()).Value;
				}
				return (Address)value;
			}
			set {
				InternalSet("From", value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether an IDictionary has a fixed size.
		/// </summary>
		public bool IsFixedSize {
			get {
				return m_innerTable.IsFixedSize;
			}
		}

		/// <summary>
		/// Gets a value indicating whether an IDictionary is read-only.
		/// </summary>
		public bool IsReadOnly {
			get {
				return m_innerTable.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized {
			get {
				return m_innerTable.IsSynchronized;
			}
		}

		/// <summary>
		/// Gets or sets the value of the header with the given name.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if name is null.</exception>
		/// <exception cref="ArgumentException">Thrown if name is a header that cannot be set directly.</exception>
		public object this[string name] {
			get {
				// Reading a missing name adds an empty header for it, so calling this getter can
				// change Count.
				Header h = m_innerTable[name] as Header;
				if (h == null) {
					h = InternalSet(name, null);
				}
				return h.Value;
			}
			set {
				if (name == null) {
					throw new ArgumentNullException("name", "Name is not allowed to be null.");
				}
				ValidateHeader(name);

				InternalSet(name, value);
			}
		}

		/// <summary>
		/// Gets an ICollection containing the header names in the collection.
		/// </summary>
		public ICollection Names {
			get {
				return m_innerTable.Keys;
			}
		}

		/// <summary>
		/// Gets or sets the subject of the email.
		/// </summary>
		public string Subject {
			get {
				return (string)InternalGetHeaderValue("Subject");
			}
			set {
				InternalSet("Subject", value);
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot {
			get {
				return m_innerTable.SyncRoot;
			}
		}

		/// <summary>
		/// Gets or sets an AddressList object containing all TOs, and allows for
		/// TOs to be added to the header collection.
		/// </summary>
		public AddressList To {
			get {
				object value = InternalGetHeaderValue("To");
				// Make a new one that we'll keep/update with subsequents calls.
				if (value == null) {
					value = InternalSet("To", new AddressList()).Value;
				}
				return (AddressList)value;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value", "value cannot be null.");
				}
				InternalSet("To", value);
			}
		}

		/// <summary>
		/// Gets an ICollection containing the header values in a collection.
		/// </summary>
		public ICollection Values {
			get {
				return m_innerTable.Values;
			}
		}

		/// <summary>
		/// A privately used enumerator for the headers.
		/// </summary>
		/// <remarks>It decouples the client from the storage container.</remarks>
		private class HeaderCollectionEnumerator : IDictionaryEnumerator {
			/// <summary>
			/// The headers in the collection when the enumerator was created.
			/// </summary>
			private Header[] m_headers;
			/// <summary>
			/// The current index in the headers array.
			/// </summary>
			private int m_index;

			/// <summary>
			/// Creates an enumerator with the given hashtable.
			/// </summary>
			/// <param name="table">The hashtable containing Header objects.</param>
			public HeaderCollectionEnumerator(Hashtable table) {
				m_headers = new Header[table.Count];
				// The enumerator copies the values when it is created, so changes to the
				// collection afterwards do not affect an enumeration already running.
				table.Values.CopyTo(m_headers, 0);
				m_index = -1;
			}

			/// <summary>
			/// Moves on to the next value.
			/// </summary>
			/// <returns>True if there is another element, false if at end of collection.</returns>
			public bool MoveNext() {
				return (++m_index < m_headers.Length);
			}

			/// <summary>
			/// Moves the enumerator back to the front of the collection
			/// </summary>
			public void Reset() {
				m_index = -1;
			}

			/// <summary>
			/// Gets the current element.
			/// </summary>
			public object Current {
				get {
					return m_headers[m_index];
				}
			}

			/// <summary>
			/// Gets the current key and value pair.
			/// </summary>
			public DictionaryEntry Entry {
				get {
					return new DictionaryEntry(Key, Value);
				}
			}

			/// <summary>
			/// Gets the key of the current index.  This is the name of the header.
			/// </summary>
			public object Key {
				get {
					return m_headers[m_index].Name;
				}
			}

			/// <summary>
			/// Gets the value of the current index.  This is the value of the header.
			/// </summary>
			public object Value {
				get {
					return m_headers[m_index].Value;
				}
			}
		}
	}
}
