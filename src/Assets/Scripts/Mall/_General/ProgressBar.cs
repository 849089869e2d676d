/*
 * Fills a pooled UI bar in step with a Stepper, red when angry and green otherwise, and despawns
 * it into the "Assets" pool when the steps run out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{

    public UIElementAnchor anchor;
    public Image progressBar;
    public Image progressBarBG;
    private Stepper _stepper;

    public void Init(int pSteps, bool pAngry = false)
    {
        _stepper = new Stepper(pSteps, false, Deactivate, Step);
        if (pAngry)
        {
            progressBar.color = Color.red;
        }
        else
        {
            progressBar.color = Color.green;
        }
    }

    private void SetPercent(float pPercent)
    {
        progressBar.fillAmount = pPercent;
    }

    public void Step()
    {
        SetPercent(_stepper.GetPercentComplete());
    }

    public void Cancel()
    {
        // The null check lets Cancel run before Init has created a stepper.
        if (_stepper != null)
        {
            _stepper.CancelStepper();
        }
    }

    public void Deactivate()
    {
        Cancel();
        PathologicalGames.PoolManager.Pools["Assets"].Despawn(transform);
    }
}
