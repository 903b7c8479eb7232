// Stand-ins for small UnityEngine types the scripts name: TextAsset, GUIText, GUIStyle,
// GUIStyleState, TouchScreenKeyboard and the text enums. Nothing draws.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string _text;
		/// <summary>Host: an asset with the file's text, as the editor imports it.</summary>
		public TextAsset(string name, string text) { this.name = name; _text = text; }
		public string text { get { return _text; } }
		public override string ToString() { return _text; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIText : Behaviour
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
		public int fontSize;
		public FontStyle fontStyle;
	}

	public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
	public class GUIStyleState { }
	public class TouchScreenKeyboard { }
}
