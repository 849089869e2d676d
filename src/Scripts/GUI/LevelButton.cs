/*
 * Wraps a Button with a level-number label: it adds a click action, toggles whether the button can
 * be clicked and sets the shown number.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class LevelButton : MonoBehaviour {
    public TextMeshProUGUI levelNumber;
    
    public void InitButton(UnityAction pAction) {
        // AddListener adds to any listeners already there, so each call adds one more action.
        gameObject.GetComponent<Button>().onClick.AddListener(pAction);
    }

    public void SetState (bool pActive) {
        gameObject.GetComponent<Button>().interactable = pActive;
    }
    public void SetNumber (int pNumber) {
        levelNumber.text = pNumber.ToString();
    }
}
