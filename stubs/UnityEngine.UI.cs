// Stand-in for the Unity engine's UI and event system, not the engine itself: only the members
// that the game's scripts call. Nothing is drawn.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;

		private void Awake()
		{
			current = this;
		}

		/// <summary>
		/// Nothing is drawn, so no pointer is ever over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}
	}
}
