// Stand-in for Unity's UI (UnityEngine.UI.Text and Image): plain components holding what is shown.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour { }
}
