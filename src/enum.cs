/// <summary>
/// Declares plain enums used as battle, enemy and result states.
/// </summary>
public enum battleState
{
	none,
	move,
	enemyShow,
	battle,
	end
}
public enum bottomType
{
	tBag,
	tTec,
	tKno,
	tEvent
}
public enum enemyState
{
	none,
	activity,
	death
}
public enum battleResult
{
	none,
	next
}
