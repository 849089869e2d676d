/*
 * Plays a restock burst on a pooled shelf compartment: it grows fivefold while fading out over
 * half a second, then despawns. OnSpawned resets scale and alpha because a reused object would
 * otherwise come back faded and enlarged.
 */
using UnityEngine;

public class ShelfCompartment : MonoBehaviour
{

    public SpriteRenderer compartment;

    public void OnSpawned()
    {
        SetStockAlpha(1);
        SetStockScale(1);
    }

    public void MakeStockEffect()
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, SetStockScale, 1f, 5f, 0.5f);
        LeanTween.value(gameObject, SetStockAlpha, 1f, 0f, 0.5f).setOnComplete(() =>
        {
            // Despawning is tied to the fade's completion so the object leaves the pool only after
            // it is invisible.
            PathologicalGames.PoolManager.Pools["Assets"].Despawn(transform);
        });
    }

    private void SetStockAlpha(float pValue)
    {
        compartment.color = new Color(1f, 1f, 1f, pValue);
    }

    private void SetStockScale(float pValue)
    {
        compartment.gameObject.transform.localScale = new Vector3(pValue, pValue);
    }
}
