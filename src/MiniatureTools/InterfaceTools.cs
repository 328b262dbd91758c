using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace MiniatureTools
{
	public static class InterfaceTools
	{
		const int interfaceLayer = 5;

		/// <summary>
		/// Puts a copy of the findable's scene object under the locator, to be shown in the
		/// interface: its listed components removed, untappable, on the UI layer and the Interface
		/// sorting layer, a character posed in characterAnimationInInterface. With fitIntoLocator
		/// the copy is scaled and centred into the locator's rect; otherwise the caller places it.
		/// </summary>
		public static GameObject CreateInterfaceFindable (RectTransform locator, Findable findable, bool fitIntoLocator) {
			GameObject copy = CreateCopy(locator, findable, f => f.componentsToRemoveInInterface);
			Character character = copy.GetComponent<Character>();
			if (character != null && !string.IsNullOrEmpty(findable.characterAnimationInInterface)) {
				character.PlayAnimation(findable.characterAnimationInInterface);
			}
			if (fitIntoLocator) {
				FitIntoRect(copy, locator);
			}
			return copy;
		}

		/// <summary>
		/// The same copy for a credited character; the caller places and scales it.
		/// </summary>
		public static GameObject CreateInterfaceCredits (RectTransform locator, TriggerCredits credits) {
			// The copy's TriggerCredits filled its list with its own components in Awake.
			return CreateCopy(locator, credits, c => c.componentsToRemoveInInterface);
		}

		/// <summary>
		/// The copy of original's object under the locator, without the components its own copy of
		/// original lists (Instantiate points the list at the copy's components).
		/// </summary>
		static GameObject CreateCopy<T> (RectTransform locator, T original, System.Func<T, MonoBehaviour[]> componentsToRemove) where T : Component {
			GameObject copy = Object.Instantiate(original.gameObject, locator);
			copy.transform.localPosition = Vector3.zero;
			copy.transform.localRotation = Quaternion.identity;
			// A findable hidden in the level is still shown in the interface.
			copy.SetActive(true);

			MonoBehaviour[] toRemove = componentsToRemove(copy.GetComponent<T>());
			if (toRemove != null) {
				foreach (MonoBehaviour component in toRemove) {
					// Only the copy's components: never the original's.
					if (component != null && component.transform.IsChildOf(copy.transform)) {
						Object.DestroyImmediate(component);
					}
				}
			}
			// Taps go to the scene object, never to its copy.
			foreach (Collider2D collider in copy.GetComponentsInChildren<Collider2D>(true)) {
				collider.enabled = false;
			}
			foreach (Transform child in copy.GetComponentsInChildren<Transform>(true)) {
				child.gameObject.layer = interfaceLayer;
			}
			SpriteRenderer[] sprites = copy.GetComponentsInChildren<SpriteRenderer>(true);
			LevelTools.SetSortLayer(sprites, "Interface");
			LevelTools.SortDepthRelativeToOutmost(sprites, 1);

			// The circles stop a character copy's Animator at the end, so it must have one.
			if (original.GetComponent<Character>() != null) {
				Animator animator = copy.GetComponent<Animator>();
				if (animator == null) {
					animator = copy.AddComponent<Animator>();
				}
				Character character = copy.GetComponent<Character>();
				if (character != null && character.animator == null) {
					character.animator = animator;
				}
			}
			return copy;
		}

		/// <summary>
		/// Scales the copy so its visible sprites fit the locator's rect, and centres them in it.
		/// </summary>
		static void FitIntoRect (GameObject copy, RectTransform locator) {
			bool found = false;
			Bounds bounds = new Bounds();
			foreach (SpriteRenderer sprite in copy.GetComponentsInChildren<SpriteRenderer>()) {
				if (sprite.enabled && sprite.sprite != null) {
					if (found) {
						bounds.Encapsulate(sprite.bounds);
					} else {
						bounds = sprite.bounds;
						found = true;
					}
				}
			}
			if (!found || bounds.size.x <= 0f || bounds.size.y <= 0f) {
				return;
			}
			Rect rect = locator.rect;
			Vector3 lossy = locator.lossyScale;
			float factor = Mathf.Min(rect.width * Mathf.Abs(lossy.x) / bounds.size.x, rect.height * Mathf.Abs(lossy.y) / bounds.size.y);
			Vector3 pivot = copy.transform.position;
			copy.transform.localScale *= factor;
			// Scaling about the pivot moves the sprites' centre with it.
			Vector3 centre = pivot + (bounds.center - pivot) * factor;
			Vector3 target = locator.TransformPoint(rect.center);
			copy.transform.position += new Vector3(target.x - centre.x, target.y - centre.y, 0f);
		}

		/// <summary>
		/// The term translated in the current language (the term itself when untranslated), with
		/// the placeholder replaced.
		/// </summary>
		public static string GetReplacedText (string term, string placeholder, string replacement) {
			string text = LocalizationManager.GetTermTranslation(term);
			if (string.IsNullOrEmpty(text)) {
				text = term ?? string.Empty;
			}
			return text.Replace(placeholder, replacement);
		}

		/// <summary>
		/// Adds a horizontal or vertical layout group with these settings and returns it.
		/// </summary>
		public static T AddLayoutGroup<T> (this GameObject gameObject, float spacing, TextAnchor alignment, bool childControlWidth = false, bool childControlHeight = false, bool childForceExpandWidth = true, bool childForceExpandHeight = true) where T : HorizontalOrVerticalLayoutGroup {
			T group = gameObject.AddComponent<T>();
			group.spacing = spacing;
			group.childAlignment = alignment;
			group.childControlWidth = childControlWidth;
			group.childControlHeight = childControlHeight;
			group.childForceExpandWidth = childForceExpandWidth;
			group.childForceExpandHeight = childForceExpandHeight;
			return group;
		}
	}
}
