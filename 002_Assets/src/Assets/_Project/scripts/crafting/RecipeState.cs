// Where a recipe is: not started, waiting for ingredients, baking, or done and waiting to be collected.
public enum RecipeState
{
	None,
	Idle = None,
	Baking,
	Finished
}
