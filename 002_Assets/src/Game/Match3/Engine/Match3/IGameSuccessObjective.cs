/*
 * A success objective. It reports completion and near-completion and fills the failure or success
 * panels.
 */
using System;

public interface IGameSuccessObjective
{
	bool IsObjectiveComplete();
	bool IsCloseToCompleteObjective();
	String FailedDescription { get; }
	String FailedDescriptionSoClose { get; }
	void SetupFailedPanel(UIGameFailedEnding failedPanel);
	void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel);
}
