/*
 * A tutorial step with enter, advance and exit hooks.
 */
#pragma warning disable 285


public interface ITutorialState
{
	void OnEnter();
	void Next();
	void OnExit();
}
