/*
 * Ties the alpha of whatever Image, SpriteRenderer or TextMeshProUGUI sits on this object to
 * FloorManager's GlobalPulse, only while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HighlightPulse : MonoBehaviour {
	private Image image;
	private SpriteRenderer sprite;
	private TextMeshProUGUI t;

    private void Awake() {
        image = gameObject.GetComponent<Image>();
		sprite = gameObject.GetComponent<SpriteRenderer>();
		t = gameObject.GetComponent<TextMeshProUGUI>();
    }

	private void OnEnable () {
		FloorManager.GlobalPulse += SetAlpha;
	}

	private void OnDisable () {
		FloorManager.GlobalPulse -= SetAlpha;
	}

    /// <summary>
    /// Maps the pulse into 0.2 to 1 as alpha * 0.8 + 0.2, so 0.5 becomes 0.6; each component that
    /// is missing is skipped.
    /// </summary>
    void SetAlpha (float pAlpha) {
		if (image != null) {
			Color color = image.color;
			color.a = pAlpha;
			color.a *= 0.8f;
			color.a += 0.2f;
			image.color = color;
		}

		if (sprite != null) {
			Color color = sprite.color;
			color.a = pAlpha;
			color.a *= 0.8f;
			color.a += 0.2f;
			sprite.color = color;
		}

		if (t != null) {
			Color color = t.color;
			color.a = pAlpha;
			color.a *= 0.8f;
			color.a += 0.2f;
			t.color = color;
		}
	}
}
