// Stand-in for Unity's UI (Canvas, UnityEngine.UI graphics and selectables, UnityEngine.EventSystems): components hold their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public Camera worldCamera;
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
	}

	// The scene's event system, else a default one kept across scenes; the pointer is never over UI.
	public class EventSystem : UIBehaviour
	{
		static EventSystem fallback;
		public int pixelDragThreshold = 10;

		public static EventSystem current
		{
			get
			{
				EventSystem e = FindObjectOfType<EventSystem>();
				if (e != null) return e;
				if (fallback == null)
				{
					var go = new GameObject("EventSystem");
					fallback = go.AddComponent<EventSystem>();
					DontDestroyOnLoad(go);
				}
				return fallback;
			}
		}

		public bool IsPointerOverGameObject() => false;
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class GraphicRaycaster : UIBehaviour { }

	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public bool interactable = true;
		public virtual void OnPointerDown(PointerEventData eventData) { }
	}

	// No onClick: the game adds no listener; a tap reaches the game through OnPointerClick overrides or the player's tables.
	public class Button : Selectable, IPointerClickHandler
	{
		public virtual void OnPointerClick(PointerEventData eventData) { }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public bool isOn;
		public virtual void OnPointerClick(PointerEventData eventData) { if (interactable) isOn = !isOn; }
	}
}
