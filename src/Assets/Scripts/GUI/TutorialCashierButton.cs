/*
 * A tutorial button that holds a sign text; InitButton adds a click listener to the Button on the
 * same object, and each call adds one more listener.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialCashierButton : MonoBehaviour
{
    public TextMeshProUGUI signText;

    public void InitButton(UnityEngine.Events.UnityAction pAction)
    {
        gameObject.GetComponent<Button>().onClick.AddListener(pAction);
    }
}
