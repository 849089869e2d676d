/*
 * Attaches a pointer arrow to a target Button. A click on that button, or a direct call to Remove,
 * fires an optional one-shot callback, unhooks the click listener and destroys the arrow's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowButton : MonoBehaviour
{
    Button _button;

	public UIElementAnchor anchor;

    System.Action _callback;

    bool removed = false;

    UnityEngine.Events.UnityAction removeAction;
    public GameObject arrow;
    void Awake()
    {
        // One delegate instance is kept so that RemoveListener matches the exact listener that
        // AddListener received.
        removeAction += Remove;
    }

    public void SetArrowActive (bool pActive)
    {
        arrow.SetActive(pActive);
        
    }
    public void Init(Button pButton, System.Action pCallback = null)
    {
        _button = pButton;
        _callback = pCallback;
        pButton.onClick.AddListener(removeAction);
    }

    public void Remove()
    {
        if(!removed)
        {
            removed = true;
            if(_callback != null)
            {
                _callback();
                _callback = null;
            }
            _button.onClick.RemoveListener(removeAction);
            Destroy(gameObject);
        }
    }
}
