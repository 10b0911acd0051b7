/*
 * Keeps a list of steps whose last entry is the current step. beginStep clears the list first when
 * the new step is a start step, tells the current step to leave, then appends the new step and
 * enters it. Releasing a press on an object with no Step component quits and clears every step,
 * and plays a cancel sound when that object has no collider. Start creates the list and binds the
 * handler, so no other method may run before it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StepController : DCBase
{
    private List<Step> steps;

    public List<Step> getSteps()
    {
        return steps;
    }
    
    public void beginStep(Step step)
    {
        if (step == null)
        {
            Debug.LogError("[StepController][beginStep] step cannot be null");
            return;
        }

        if (step.isStart())
        {
            // Every step gets quit before the start step is added, so it begins a fresh chain.
            breakSteps();
        }
        addStep(step);
        step.enter();
    }

    public void breakSteps()
    {
        if (steps.Count > 0)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                steps[i].quit();
            }
            steps.Clear();
        }
    }

    private void addStep(Step step)
    {
        Step currentStep = getCurrentStep();
        // After a start step the list is already empty, and the isStart check also skips leave for
        // it.
        if (currentStep != null && !step.isStart())
        {
            currentStep.leave(step);
        }

        steps.Add(step);
    }

    private Step getCurrentStep()
    {
        if(steps != null && steps.Count > 0)
        {
            return steps[steps.Count - 1];
        }
        return null;
    }

    private void initEventBinding()
    {
        // Setting fallThrough makes presses that hit nothing reach this object, so tapping empty
        // space can also break the chain.
        UICamera.fallThrough = gameObject;
        UICamera.onPress += handlePress;
    }

    private void unbind()
    {
        UICamera.onPress -= handlePress;
    }

    public void unbindLoseFocusEvent()
    {
        unbind();
    }

    public void revertLoseFocusEvent()
    {
        // This should follow unbindLoseFocusEvent, since each call adds another subscription and
        // the handler would then run once per subscription.
        UICamera.onPress += handlePress;
    }

    private void handlePress(GameObject o, bool state)
    {
        if (!state)
        {
            // On release, this is the object where the press began.
            GameObject go = UICamera.currentTouch.pressed;
            Step pStep = go.GetComponent<Step>();
            if (pStep == null)
            {
                if (go.GetComponent<Collider>() == null)
                {
                    GamePlayManager.instance.playCancelSound();
                }

                breakSteps();
            }
        }
    }

    void Start()
    {
        steps = new List<Step>();
        initEventBinding();
    }

    void OnDestroy()
    {
        unbind();
    }
}
