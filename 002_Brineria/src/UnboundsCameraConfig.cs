using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Конфиг для unbound камеры. Параметры для "вылета" за линии камеры.
/// </summary>
[System.Serializable]
public class UnboundsCameraConfig
{
	public const string XName = "unboundCamera";

	/// <summary>
	/// Включить ли unbound фичу камер. Если false, то все работает по дефолту
	/// </summary>
	public bool active = true;
	/// <summary>
	/// Отменить ли ограничение по линиям врезания в горы.
	/// Если active = false, то не важно чему равно это поле.
	/// </summary>
	public bool unboundTerrain = true;
	/// <summary>
	/// Если камера достигаем линии доведения, берем на себя некий процент parallel линии и дальше так до земли.
	/// 0 - камера дальше устанавливается по крыше обрезанной территории,
	/// 1 - камера будет использовать изначальную parallel линию и спускаться по ней.
	/// </summary>
	[Tooltip("Percent distance. 0 - keep camera on roof, 1 - drop back")]
	[Range(0f, 1f)]
	public float dropBackDistance = 0.75f;
	/// <summary>
	/// Фича на перелеты камеры сквозь декорации/окружение.
	/// </summary>
	public bool flyOnDecors = true;

	public XElement Serialize()
	{
		XElement el = new XElement(XName,
								   new XAttribute("active", active),
								   new XAttribute("dropBackDistance", dropBackDistance),
								   new XAttribute("flyOnDecors", flyOnDecors),
								   new XAttribute("unboundTerrain", unboundTerrain));
		return el;
	}

	public void Deserialize(XElement xml)
	{
		// Any value other than the exact text "true", including a missing attribute, reads as
		// false.
		active = ((string)xml.Attribute("active")) == "true";
		// The explicit cast throws when the attribute is missing and returns a value with no range
		// check against 0..1.
		dropBackDistance = (float)(xml.Attribute("dropBackDistance"));
		flyOnDecors = ((string)xml.Attribute("flyOnDecors")) == "true";
		unboundTerrain = ((string)xml.Attribute("unboundTerrain")) == "true";
	}
}
