/*
 * Keeps a UI element over a world object by projecting the object's position through the main
 * camera into canvas coordinates, both when enabled and in LateUpdate, after the frame's Update
 * calls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIElementAnchor : MonoBehaviour
{
    public GameObject GameAnchorObject;
    public Vector3 offset;

    public bool screenClamp;

    private Canvas canvas;


    private void OnEnable()
    {
        if (GameAnchorObject != null)
        {
            AdjustToAnchor();
        }
    }

    void LateUpdate()
    {
        if (GameAnchorObject != null)
        {
            AdjustToAnchor();
        }
    }


    public void AdjustToAnchor()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        RectTransform refCanvasRect;

        if (canvas == null)
        {
            refCanvasRect = Singleton<GuiManager>.Instance.canvas.GetComponent<RectTransform>();
        }

        else
        {
            refCanvasRect = canvas.GetComponent<RectTransform>();
        }

        // Viewport x and y run 0..1 and are shifted so the canvas centre is 0: on an 800x600
        // canvas, (0.75, 0.5) becomes (200, 0). A negative z means the point is behind the camera,
        // and the flip mirrors it.
        Vector3 pos = Camera.main.WorldToViewportPoint(GameAnchorObject.transform.position + offset);

        if (pos.z < 0) pos *= -1f;

        Vector2 screenPos = new Vector2(((pos.x * refCanvasRect.sizeDelta.x) - refCanvasRect.sizeDelta.x * 0.5f),
                                        ((pos.y * refCanvasRect.sizeDelta.y) - refCanvasRect.sizeDelta.y * 0.5f));

        // Keeps the whole element inside the canvas: with a canvas 800 wide and an element 100
        // wide, x stays within -350..350.
        if (screenClamp)
        {
            screenPos.x = Mathf.Clamp(screenPos.x, (-refCanvasRect.sizeDelta.x / 2f) + rectTransform.sizeDelta.x / 2f, (refCanvasRect.sizeDelta.x / 2f) - rectTransform.sizeDelta.x / 2f);
            screenPos.y = Mathf.Clamp(screenPos.y, (-refCanvasRect.sizeDelta.y / 2f) + rectTransform.sizeDelta.y / 2f, (refCanvasRect.sizeDelta.y / 2f) - rectTransform.sizeDelta.y / 2f);
        }

        rectTransform.localPosition = screenPos;
    }

}
