/*
 * Starter with no purchase step: enable and disable do nothing, and waitForStarter ends after one
 * frame.
 */
using UnityEngine;
using System.Collections;

public class ImpWebLogoStarter : ILogoStarter {
	
	public ImpWebLogoStarter() {
	}
	
	public void onLogoEnable(LogoManager lm) {
	}
	
	public void onLogoDisable(LogoManager lm) {
	}
	
	public IEnumerator waitForStarter(LogoManager lm) {
		yield return null;
	}
}
