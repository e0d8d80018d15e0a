using System.Collections.Generic;

/// <summary>
/// A computer player: every cThinkTime seconds it sends its idle military squads against the
/// nearest enemy squad, and when one of its squads is hurt its idle squads nearby come to help.
/// </summary>
public class FPlayerAI : FPlayer
{
	public const float cThinkTime = 2f;

	protected float mThinkTimer = cThinkTime;

	public FPlayerAI ()
	{
	}

	public override void Initialize ()
	{
		Type = FPlayer.Types.AI;
		base.Initialize ();
	}

	public override void Update (float deltaTime)
	{
		base.Update (deltaTime);
		mThinkTimer -= deltaTime;
		if (mThinkTimer > 0f) {
			return;
		}
		mThinkTimer = cThinkTime;
		foreach (FSquad squad in FApp.World.GetPlayerSquads (this)) {
			if (!squad.AI.IsIdle || !squad.Moveable || !squad.CanAttack ()) {
				continue;
			}
			FSquad target = FApp.World.FindClosestEnemySquad (squad);
			if (target != null) {
				squad.AI.DoWork (target, -1, FApp.World.GetNextCommandID (), string.Empty);
			}
		}
	}

	public override void NotifyDamageTaken (FSquad squad, FSquad attackingSquad, bool respondedTo)
	{
		base.NotifyDamageTaken (squad, attackingSquad, respondedTo);
		if (attackingSquad == null || !attackingSquad.Alive) {
			return;
		}
		foreach (FSquad helper in FApp.World.GetPlayerSquads (this)) {
			if (helper != squad && helper.AI.IsIdle && helper.CanAttack () && helper.DistanceToSquad (attackingSquad) <= helper.Type.LOS) {
				helper.AI.DoWork (attackingSquad, -1, -1, string.Empty, true);
			}
		}
	}
}
