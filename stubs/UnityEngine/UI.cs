// Stand-in for Unity's UI and event types (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement), not the engine: only the members this project calls.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			calls.Add(call);
		}

		public void RemoveAllListeners()
		{
			calls.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f, 1f);

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		/// <summary>
		/// The size becomes the sprite's size in pixels.
		/// </summary>
		public void SetNativeSize()
		{
			rectTransform.sizeDelta = new Vector2(sprite.width, sprite.height);
		}
	}

	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class Button : MonoBehaviour
	{
		public UnityEvent onClick = new UnityEvent();

		/// <summary>
		/// Listeners added while the game runs are not copied, as in Unity.
		/// </summary>
		internal override Component Clone()
		{
			Button copy = (Button)base.Clone();
			copy.onClick = new UnityEvent();
			return copy;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// MainScript imports this namespace; the stand-in has one scene and loads no other.
	/// </summary>
	internal static class SceneManager
	{
	}
}
