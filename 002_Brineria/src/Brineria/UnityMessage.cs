/*
 * Sends Unity messages by method name to receivers picked by a MessageStrategy flag set. The
 * static Invoke finds its receiver by path or takes a Transform. For each flag that is set, in the
 * order Target, Children, Ancestor, it sends to the object itself, broadcasts through its direct
 * children, or sends upward from its parent. UnityMessage<T> is a serializable setup that holds
 * the receiver, method name, value and options, and it can fetch its receiver by path and cache
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;

using BRARIMEX.Utility;

namespace Brineria
{
	public class UnityMessageBase
	{
		public UnityMessageBase()
		{
		}

		/// <summary>
		/// Returns the object found by path, or null when none is found, in which case nothing is
		/// sent.
		/// </summary>
		public static GameObject Invoke(string path, string function, MessageStrategy strategy, [Optional, DefaultParameterValue(null)] object value, [Optional, DefaultParameterValue(SendMessageOptions.DontRequireReceiver)] SendMessageOptions safety)
		{
			GameObject target = GameObject.Find(path);
			if(target != null)
			{
				Invoke(target.transform, function, strategy, value, safety);
			}
			return target;
		}

		public static void Invoke(Transform receiver, string function, MessageStrategy strategy, [Optional, DefaultParameterValue(null)] object value, [Optional, DefaultParameterValue(SendMessageOptions.DontRequireReceiver)] SendMessageOptions safety)
		{
			if(receiver == null){ return; }
			if(string.IsNullOrEmpty(function) == true){ return; }
			if(strategy == MessageStrategy.None){ return; }

			foreach(MessageStrategy flag in GetStrategy(strategy))
			{
				switch(flag)
				{
					case MessageStrategy.Target:
					{
						// A null value picks the overload without an argument, so the method is
						// called with no parameter rather than with null.
						if(value != null)
						{
							receiver.SendMessage(function, value, safety);
						}
						else
						{
							receiver.SendMessage(function, safety);
						}

						break;
					}
					case MessageStrategy.Children:
					{
						// Iterates only direct children; BroadcastMessage on each then reaches
						// that child and its descendants, but the receiver itself is not messaged
						// here.
						foreach(Transform child in receiver)
						{
							if(value != null)
							{
								child.BroadcastMessage(function, value, safety);
							}
							else
							{
								child.BroadcastMessage(function, safety);
							}
						}

						break;
					}
					case MessageStrategy.Ancestor:
					{
						// Starts from the parent, so SendMessageUpwards reaches the parent and its
						// ancestors but not the receiver.
						Transform ancestor = receiver.parent;
						if(ancestor != null)
						{
							if(value != null)
							{
								ancestor.SendMessageUpwards(function, value, safety);
							}
							else
							{
								ancestor.SendMessageUpwards(function, safety);
							}
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Yields each of the three flags fully contained in the value, in a fixed order, so a
		/// combined flag set sends several times.
		/// </summary>
		private static IEnumerable<MessageStrategy> GetStrategy(MessageStrategy flag)
		{
			if(flag == MessageStrategy.None){ yield break; }

			if((flag & MessageStrategy.Target) == MessageStrategy.Target)
			{
				yield return MessageStrategy.Target;
			}
			if((flag & MessageStrategy.Children) == MessageStrategy.Children)
			{
				yield return MessageStrategy.Children;
			}
			if((flag & MessageStrategy.Ancestor) == MessageStrategy.Ancestor)
			{
				yield return MessageStrategy.Ancestor;
			}
		}
	}

	[Serializable]
	public class UnityMessage<T>:UnityMessageBase
	{
		public GameObject receiver;
		public string function;
		public T value;
		public bool enableReceiver;
		[FlagProperty]
		public MessageStrategy strategy = MessageStrategy.Target;
		public SendMessageOptions options = SendMessageOptions.DontRequireReceiver;

		public UnityMessage()
		{
		}

		public void Invoke()
		{
			Invoke(value);
		}

		public void Invoke(T obj)
		{
			Invoke(receiver, obj);
		}

		/// <summary>
		/// Ignores the value field and sends with no argument.
		/// </summary>
		public void Invoke(GameObject target)
		{
			if(target == null){ return; }

			if(enableReceiver == true && UnityTools.GetActive(target) == false)
			{
				UnityTools.Activate(target, true);
			}
			Invoke(target.transform, function, strategy, null, options);
		}

		public void Invoke(GameObject target, T parameter)
		{
			if(target == null){ return; }

			if(enableReceiver == true && UnityTools.GetActive(target) == false)
			{
				UnityTools.Activate(target, true);
			}
			// For a value type T the boxed parameter is never null, so the method always receives
			// an argument, even a default one.
			Invoke(target.transform, function, strategy, parameter, options);
		}

		public void Remote(string path, bool save = true)
		{
			Remote(path, value, save);
		}

		/// <summary>
		/// A stored receiver is used directly and the path is ignored; otherwise the path lookup
		/// result is cached when save is true.
		/// </summary>
		public void Remote(string path, T parameter, bool save = true)
		{
			if(this.receiver != null)
			{
				Invoke(this.receiver, parameter);
			}
			else
			{
				GameObject receiver = Invoke(path, function, strategy, parameter, options);
				if(save == true)
				{
					this.receiver = receiver;
				}
			}
		}

		public void SetReceiver(string path, bool allowEmpty = false)
		{
			GameObject receiver = GameObject.Find(path);
			// Without allowEmpty, a failed lookup keeps the current receiver.
			if(allowEmpty == true || receiver != null)
			{
				this.receiver = receiver;
			}
		}

		public void TryDefaultReceiver(GameObject gameObject)
		{
			if(receiver == null)
			{
				receiver = gameObject;
			}
		}
	}

	[Serializable]
	public class UnityMessage:UnityMessage<object>
	{
		[Serializable]
		public class Vector2:UnityMessage<UnityEngine.Vector2>
		{

		}

		[Serializable]
		public class Vector3:UnityMessage<UnityEngine.Vector3>
		{

		}

		[Serializable]
		public class Float:UnityMessage<float>
		{

		}
	}
}
