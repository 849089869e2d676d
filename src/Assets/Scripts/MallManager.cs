/*
 * At startup, creates the content manager, value libraries and pool for the current mall and
 * activates that mall's scene object.
 */
using UnityEngine;

public class MallManager : Singleton < MallManager > {
    public MallContent[] mallContent;

    private void Awake () {
        // currentMall is one-based, so mall 1 uses element 0.
        Instantiate(mallContent[GameManager.Instance.currentMall - 1].contentManager);
        Instantiate(mallContent[GameManager.Instance.currentMall - 1].valueLibraries);
        Instantiate(mallContent[GameManager.Instance.currentMall - 1].pool);
        mallContent[GameManager.Instance.currentMall - 1].mall.gameObject.SetActive(true);
    }
}
