/*
 * Logo hooks for enable and disable, plus a coroutine to wait on.
 */
using System.Collections;

public interface ILogoStarter
{
	void onLogoEnable(LogoManager lm);
	void onLogoDisable(LogoManager lm);
	IEnumerator waitForStarter(LogoManager lm);
}
