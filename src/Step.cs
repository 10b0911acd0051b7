/*
 * Base for steps run by StepController. The controller asks isStart, calls enter when a step
 * begins, leave when another step follows it, and quit when the chain is broken.
 */
using UnityEngine;

public class Step : DCBase
{
    public virtual string stepName () {
        return "step";
    }

    public virtual bool isStart () {
        return false;
    }

    public virtual void enter() {
    }

    public virtual void leave (Step nextStep){
    }

	public virtual void quit() {
    }
}
