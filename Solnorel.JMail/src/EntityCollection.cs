using System;
using System.Collections;

namespace Solnorel.JMail {
	/// <summary>
	/// EntityCollection represents the children Entities of an Entity.
	/// </summary>
	public class EntityCollection : ReadOnlyCollectionBase {
		/// <summary>
		/// Adds the specified Entity to the end of the EntityCollection.
		/// </summary>
		/// <param name="entity">The Entity to be added.</param>
		public int Add(Entity entity) {
			return InnerList.Add(entity);
		}

		/// <summary>
		/// Gets the Entity at the specified index of the EntityCollection.
		/// </summary>
		public Entity this[int index] {
			get {
				return (Entity)InnerList[index];
			}
		}
	}
}
