/*
 * Moves a pooled product sprite toward a target position over a fixed number of global steps. When
 * the steps run out it runs an optional callback and returns itself to the "Assets" pool. Init
 * must run first, because Step and Deactivate both use the Stepper it creates.
 */
using UnityEngine;

public class Product : MonoBehaviour
{

    private int _productNumber = -1;
    private int _segmentNumber = -1;
    private Stepper _stepper;
    private Vector3 target;
    public SpriteRenderer productSprite;

    private System.Action _callBack;

    public void Init(int pSteps, Vector3 pTarget, System.Action pCallBack)
    {
        // The Stepper calls Step on every step and Deactivate once its goal has been passed.
        _stepper = new Stepper(pSteps, false, Deactivate, Step);
        _callBack = pCallBack;
        target = pTarget;
    }

    public void SetProductSprite(int pSegmentNumber, int pProductNumber, int pMegaUpgrade)
    {
        // Sprites are laid out four per segment, so segment 2 with product 1 reads index 9.
        productSprite.sprite = Singleton<ContentManager>.Instance.smallsprites[pSegmentNumber * 4 + pProductNumber];
    }

    public void Step()
    {
        Vector3 dir = target - transform.position;
        // Each step moves the stepper's completion fraction of the distance still left, and at
        // 100% the product lands exactly on the target.
        transform.position = transform.position + dir * _stepper.GetPercentComplete();
    }

    public void Deactivate()
    {
        _stepper.CancelStepper();
        if (_callBack != null)
        {
            _callBack();
        }
        PathologicalGames.PoolManager.Pools["Assets"].Despawn(transform);
    }

    public void SetSortingOrder(int pOrder)
    {
        productSprite.sortingOrder = pOrder;
    }

    #region spawning

    void OnSpawned()
    {

    }

    void OnDespawned()
    {

    }

    #endregion
}
