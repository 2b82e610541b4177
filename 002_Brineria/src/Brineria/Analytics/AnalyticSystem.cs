/*
 * A static fan-out for analytics events. Processors register once, optionally with a list of the
 * events they accept, and each Event call forwards the event and its parameters to every matching
 * processor.
 */
using System.Collections.Generic;
using Brineria.Analytics.Infrastructure;
using UnityEngine;



namespace Brineria.Analytics
{
  public class AnalyticSystem
  {
	  private static readonly Dictionary<IAnalyticProcessor, List<AnalyticEvent>> eventProcessors = new Dictionary<IAnalyticProcessor, List<AnalyticEvent>>();

	  //-------------------------------------------------------------------
	  public static void Event(AnalyticEvent analyticEvent, object parameters = null)
		{
		  foreach (var item in eventProcessors)
		  {
			  var processor = item.Key;
			  var onlyForEvents = item.Value;
		    // A null filter list means the processor receives every event.
		    if (onlyForEvents == null || onlyForEvents.Contains(analyticEvent))
		      processor.Process(analyticEvent, parameters);
		  }
	  }

	  //-------------------------------------------------------------------
	  public static void AddProcessor(IAnalyticProcessor processor, List<AnalyticEvent> onlyForEvents = null)
		{
			Debug.Log("AnalyticSystem:AddProcessor "+processor.GetType());
			// Dictionary.Add throws if the same processor is registered twice.
			eventProcessors.Add(processor, onlyForEvents);
	  }


	  //-------------------------------------------------------------------
	  public static void RemoveProcessor(IAnalyticProcessor processor)
	  {
		  eventProcessors.Remove(processor);
	  }
  }
}
