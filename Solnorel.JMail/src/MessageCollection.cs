using System;
using System.Collections;

namespace Solnorel.JMail {
	/// <summary>
	/// MessageCollection represents a list of Message objects.
	/// </summary>
	public class MessageCollection : ReadOnlyCollectionBase {
		/// <summary>
		/// Adds the specified Message to the end of the MessageCollection.
		/// </summary>
		/// <param name="message">The Message to be added.</param>
		public int Add(Message message) {
			return InnerList.Add(message);
		}

		/// <summary>
		/// Gets the Message at the specified index of the MessageCollection.
		/// </summary>
		public Message this[int index] {
			get {
				return (Message)InnerList[index];
			}
		}
	}
}
