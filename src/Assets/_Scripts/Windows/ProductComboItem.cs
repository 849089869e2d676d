/*
 * Holds UI references for one product combo entry; it has no behaviour.
 */
using System;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ProductComboItem : MonoBehaviour
{
    public TextMeshProUGUI multiplier;
    public Image multiplierImage;
    public Image productImage;
    public Image forbiddenImage;
}
