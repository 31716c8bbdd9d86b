// Plain stand-in for TextMesh Pro, which can't be had here: text and input components that hold their
// text; nothing is drawn (the host prints the visible texts).
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : Behaviour
	{
		public string text = "";
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Behaviour
	{
		public string text = "";
	}
}
