/*
 * Holds camera transparency settings and converts them to and from an XML element. Serialize
 * writes every field as an attribute, and Deserialize reads them back, falling back to the field
 * defaults for missing numbers.
 */
using System.Xml.Linq;
using UnityEngine;

[System.Serializable]
public class CameraAlphaBehaviour
{
	public const string XName = "alphaBehaviour";

	public bool active = true;
	public bool activeAlphaTickets = true;
	public bool activeDistanceCheck = true;
	public int topThreshold = 60;
	public int bottomThreshold = 10;
	public float fullAlphaThreshold = 0.05f;
	public float fullAlphaDistance = 80;
	public float partialAlphaDistance = 160;

	public XElement Serialize()
	{
		var el = new XElement(XName,
		                      new XAttribute("active", active),
		                      new XAttribute("activeAlphaTickets", activeAlphaTickets),
		                      new XAttribute("activeDistanceCheck", activeDistanceCheck),
		                      new XAttribute("topThreshold", topThreshold),
		                      new XAttribute("bottomThreshold", bottomThreshold),
		                      new XAttribute("fullAlphaThreshold", fullAlphaThreshold),
		                      new XAttribute("fullAlphaDistance", fullAlphaDistance),
		                      new XAttribute("partialAlphaDistance", partialAlphaDistance));
		return el;
	}

	public void Deserialize(XElement xml)
	{
		// A flag is true only if its attribute text is exactly "true", which XAttribute writes for
		// true values; a missing attribute yields false, not the field's default of true.
		active = ((string)xml.Attribute("active")) == "true";
		activeAlphaTickets = ((string)xml.Attribute("activeAlphaTickets")) == "true";
		activeDistanceCheck = ((string)xml.Attribute("activeDistanceCheck")) == "true";
		// A missing attribute falls back to the default, while unparseable text makes the explicit
		// conversion throw.
		topThreshold = (int?)xml.Attribute("topThreshold") ?? 60;
		bottomThreshold = (int?)xml.Attribute("bottomThreshold") ?? 10;
		fullAlphaThreshold = (float?)xml.Attribute("fullAlphaThreshold") ?? 0.05f;
		fullAlphaDistance = (float?)xml.Attribute("fullAlphaDistance") ?? 80;
		partialAlphaDistance = (float?)xml.Attribute("partialAlphaDistance") ?? 160;
	}
}
