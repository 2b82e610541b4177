// Stand-in for the Unity engine (UnityEngine).
namespace UnityEngine
{
	/// <summary>
	/// Only a subset of Unity's key codes; the listed names keep Unity's numeric values.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		A = 97,
		D = 100,
		E = 101,
		H = 104,
		K = 107,
		L = 108,
		N = 110,
		O = 111,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		W = 119,
		Y = 121,
		KeypadMinus = 269,
		KeypadPlus = 270,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		PageUp = 280,
		PageDown = 281,
		F2 = 283,
		F3 = 284,
		F5 = 286,
		F6 = 287,
		F8 = 289,
		F9 = 290,
		F11 = 292,
		F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307
	}
}
