/*
 * Root camera configuration that writes the unbound camera settings, the focus class list and the
 * alpha behaviour into one XML document and reads them back. The followTarget field is neither
 * written nor read. Deserialize stops silently on unparseable text, a missing root or a missing
 * unboundCamera element. In those cases the remaining sections keep their current values.
 */
using CityBuilder.Buildings.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

[System.Serializable]
public class CameraSettings
{
	public const string XName = "CameraControlConfig";
	public const string FocusToFaceOnOpenXName = "focusToFaceOnOpen";

	public UnboundsCameraConfig unboundCamera = new UnboundsCameraConfig();
	public List<BuildingClass> focusToFaceOnOpen = new List<BuildingClass>();
	public CameraAlphaBehaviour alphaBehaviour = new CameraAlphaBehaviour();
	public FollowTargetConfig followTarget = new FollowTargetConfig();

	public XDocument Serialize()
	{
		XDocument doc = new XDocument(new XElement(XName));
		XElement root = doc.Root;

		// unbound camera
		{
			root.Add(unboundCamera.Serialize());
		}
		// focus to face
		{
			// Classes are written as their integer values, joined with commas; classes 3 and 7
			// give "3,7".
			string l = string.Join(
				",",
				        focusToFaceOnOpen
							.Select(b => {
								return ((int)b).ToString();
							})
						.ToArray());
			root.Add(new XElement(FocusToFaceOnOpenXName, new XAttribute("list", l)));
		}
		// alpha behaviour
		{
			root.Add(alphaBehaviour.Serialize());
		}

		return doc;
	}

	public void Deserialize(string data)
	{
		XDocument doc;
		try {
			doc = XDocument.Parse(data);
		} catch
		{
			return;
		}

		XElement root = doc.Root;
		if (root == null)
		{
			return;
		}

		// unbound camera
		{
			XElement uCam = root.Element("unboundCamera");
			if (uCam == null)
			{
				// Returning here skips the focus list and the alpha behaviour, so they keep their
				// previous values.
				return;
			}
			unboundCamera.Deserialize(uCam);
		}

		// focus to face
		{
			// The list is cleared even when the element is absent, so a missing element yields an
			// empty list.
			focusToFaceOnOpen.Clear();
			XElement focusFaceEl = root.Element(FocusToFaceOnOpenXName);
			if (focusFaceEl != null)
			{
				string l = (string)focusFaceEl.Attribute("list");

				if (!string.IsNullOrEmpty(l))
				{
					var split = l.Split(',');
					foreach (string s in split)
					{
						// Each entry must be an integer; a non-numeric entry makes int.Parse
						// throw.
						BuildingClass b = (BuildingClass)(int.Parse(s));
						focusToFaceOnOpen.Add(b);
					}
				}
			}
		}

		// alpha behaviour
		{
			// The element is passed on directly, so it is expected to be present, because
			// Deserialize reads its attributes.
			alphaBehaviour.Deserialize(root.Element("alphaBehaviour"));
		}
	}

}
