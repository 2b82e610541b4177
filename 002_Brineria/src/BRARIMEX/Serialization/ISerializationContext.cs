/*
 * Services passed to objects as they pack or unpack. They unpack packs into instances, lists and
 * dictionaries, turn values into PackValue and back, and map a bool to an int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
	public interface ISerializationContext
	{
		object Unpack(IPackReadOnly info, object instance);

		object Unpack(IPackReadOnly info, object instance, Type type);

		/// <summary>
		/// The instance parameter defaults to default(T), so callers may leave it out.
		/// </summary>
		T Unpack<T>(IPackReadOnly info, T instance = default(T));

		void UnpackList(PackValue arrayLike, IList results, Type elementType);

		void UnpackList<T>(PackValue arrayLike, IList<T> results);

		void UnpackDictionary<TKey, TValue>(PackValue info, IDictionary<TKey, TValue> results);

		void UnpackDictionary<TKey, TValue>(IPackReadOnly info, IDictionary<TKey, TValue> results);

		PackValue Serialize<T>(T value);

		PackValue Serialize(object value);

		PackValue SerializeList<T>(IList<T> items);

		object Deserialize(PackValue value, Type type);

		T Deserialize<T>(PackValue value, T instance = default(T));

		int ToInt32(bool value);
	}
}
