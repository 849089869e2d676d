/*
 * Shows queued tutorial texts one at a time on a panel, which is hidden whenever the queue is
 * empty. MakeTutorial appends a run of texts and gives its callback only to the last step of that
 * run. NextStep drops the step on screen, shows the next one (or hides the panel) and only then
 * runs the dropped step's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TutorialManager : Singleton<TutorialManager>
{
    public GameObject tutorialPanel;
    public TextMeshProUGUI tutorialText;

    struct TutorialStep
    {
        public string text;
        public System.Action callBack;
    }

    Queue<TutorialStep> _steps = new Queue<TutorialStep>();

    public override void Awake()
    {
        base.Awake();
        ShowStep();
    }

    public void MakeTutorial(string[] pTexts, System.Action pCallBack)
    {
        // Only when nothing was queued is the first new step shown at once; otherwise the step
        // already on screen stays until NextStep.
        bool _showing = _steps.Count > 0;
        for (int i = 0; i < pTexts.Length; i++)
        {
            TutorialStep _step = new TutorialStep();
            _step.text = pTexts[i];
            _step.callBack = i == pTexts.Length - 1 ? pCallBack : null;
            _steps.Enqueue(_step);
        }
        if (!_showing)
        {
            ShowStep();
        }
    }

    public void NextStep()
    {
        if (_steps.Count == 0)
        {
            return;
        }
        System.Action _callBack = _steps.Dequeue().callBack;
        // The next step is shown before the callback runs, so a callback that queues a new
        // tutorial finds the queue empty and shows that tutorial's first step itself.
        ShowStep();
        if (_callBack != null)
        {
            _callBack();
        }
    }

    void ShowStep()
    {
        tutorialPanel.SetActive(_steps.Count > 0);
        if (_steps.Count > 0)
        {
            tutorialText.text = _steps.Peek().text;
        }
    }
}
