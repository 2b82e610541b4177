using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.UI.uGUI
{
	/// <summary>
	/// Raycaster behind everything else: every cast hits its shared receiver, placed last, so a
	/// pointer that misses the UI and the scene still reaches one back listener.
	/// </summary>
	public class uGUIBackRaycaster : BaseRaycaster
	{
		protected static GameObject receiver;
		protected static uGUIEventListener eventListener;

		public static GameObject Receiver
		{
			get { return receiver ? receiver : (receiver = CreateReceiver()); }
		}

		public static uGUIEventListener EventListener
		{
			get { return eventListener ? eventListener : (eventListener = uGUIEventListener.Get(Receiver)); }
		}

		public override Camera eventCamera
		{
			get { return Camera.main; }
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			resultAppendList.Add(new RaycastResult
			{
				gameObject = Receiver,
				module = this,
				distance = float.MaxValue,
				index = resultAppendList.Count,
				depth = int.MinValue,
				screenPosition = eventData.position
			});
		}

		private static GameObject CreateReceiver()
		{
			var result = new GameObject("#uGUIBackReceiver");
			DontDestroyOnLoad(result);
			return result;
		}
	}
}
