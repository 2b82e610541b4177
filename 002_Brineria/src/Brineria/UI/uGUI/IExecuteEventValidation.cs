/*
 * A disposable component that decides whether an event system event is valid for a trigger type.
 */
using System;
using UnityEngine.EventSystems;
using TMPro;

namespace Brineria.UI.uGUI
{
	public interface IExecuteEventValidation : IDisposable, IComponent, IRuntimeComponent, IInitializeComponent
	{
		bool IsEventValid(BaseEventData eventData, EventTriggerType eventID);
	}
}
