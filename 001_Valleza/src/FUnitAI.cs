/*
 * Drives one unit's behaviour through a list of FUnitAction objects, which the per-frame Update
 * advances and then removes once they report a result. The Do methods are the entry points. Most
 * of them first clear non-persistent actions through DoStop, whose CanStopActions rules decide
 * whether a new order may replace the current one. They then initialize and start a new action and
 * append it only if the start succeeded. Persistent actions survive these stops and are skipped
 * when choosing the control action, the first non-persistent entry, which drives animation speed,
 * fighting state and squad move updates. Initialize must be called before Update; the first Update
 * seeds the leash point and starts the type's persistent and birth actions, after which squad
 * leash following and idling run every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FUnitAI
{
    /// <summary>
    /// Horizontal distance from the leash point beyond which Update sends the unit running back;
    /// the value is static, so every unit AI shares it.
    /// </summary>
    public static float cLeashDistance = 4f;
    
    protected FUnit mUnit;

    /// <summary>
    /// Order matters: the control action and every tag handler take the first matching entry in
    /// list order.
    /// </summary>
    protected List<FUnitAction> mActions = new List<FUnitAction>();
    public List<FUnitAction> Actions { get { return mActions; } }

    public bool IsMoving { get { return GetActionCountByType(FUnitAction.Types.Move) > 0; } }
    /// <summary>
    /// Counts as idle both when an Idle action exists and when the list is empty, so a unit with no
    /// actions at all reports idle.
    /// </summary>
    public bool IsIdle { get { return GetActionCountByType(FUnitAction.Types.Idle) > 0 ||
                                      mActions.Count <= 0; } }
    /// <summary>
    /// Reads the unit's own flags rather than the action list, so it turns true as soon as Dying is
    /// set, before the unit stops being Alive.
    /// </summary>
    public bool IsDead { get { return (mUnit.Alive == false || mUnit.Dying == true); } }
    public bool IsWorking { get { return GetActionCountByType(FUnitAction.Types.Work) > 0; } }
    public bool IsFighting { get { return CalculateIsFighting(); } }
    public bool IsRooted { get { return GetActionCountByType(FUnitAction.Types.Root) > 0; } }
    public bool IsStunned { get { return GetActionCountByType(FUnitAction.Types.Stun) > 0; } }
    public bool IsShielding { get { return GetActionCountByType(FUnitAction.Types.Shield) > 0; } }

    protected List<FUnit> mSearchItems = new List<FUnit>();

    protected float mAnimationSpeed = 1f;
    public float AnimationSpeed { get { return mAnimationSpeed; } }
    /// <summary>
    /// Extra factor set by DoSetAnimationSpeedModifier and multiplied in by CalculateAnimationSpeed
    /// on top of game speed and the control action's speed.
    /// </summary>
    protected float mAnimationSpeedModifier = 1f;

    /// <summary>
    /// Position the unit stays near; FirstUpdate seeds it from the unit's own position, and later
    /// updates take it from the squad.
    /// </summary>
    protected Vector3 mLeashPoint = Vector3.zero;
    /// <summary>
    /// Set whenever the leash point moves and cleared at the end of every Update, so it only
    /// reports a change made since the previous frame.
    /// </summary>
    protected bool mLeashPointChanged = false;

    protected bool mFirstUpdate = true;
    public bool FullyInitialized { get { return !mFirstUpdate; } }

    /// <summary>
    /// Must run before Update. It binds the unit and rearms the first-update pass, so persistent
    /// and birth actions start on the next Update.
    /// </summary>
    public void Initialize(FUnit u)
    {
        mUnit = u;
        mFirstUpdate = true;    // This makes it so the updates do not occur until after other world initialization is complete
    }

    /// <summary>
    /// Persistent actions are skipped unless countPersistent is true; Update uses the false form to
    /// decide whether the unit needs an idle action.
    /// </summary>
    public int GetActionCount(bool countPersistent)
    {
        int ct = 0;
        for (int a = 0; a < mActions.Count; ++a)
        {
            if ((mActions[a].Persistent == false) || (countPersistent == true))
            {
                ct++;
            }
        }
        return ct;
    }
    /// <summary>
    /// Returns null when only persistent actions, or none at all, remain.
    /// </summary>
    public FUnitAction GetControlAction()
    {
        for (int a = 0; a < mActions.Count; ++a)
        {
            if (mActions[a].Persistent == false)
            {
                return mActions[a];
            }
        }
        return null;
    }
    public FUnitAction GetActionByID(int id)
    {
        for (int a = 0; a < mActions.Count; ++a)
        {
            if (mActions[a].ID == id)
            {
                return mActions[a];
            }
        }
        return null;
    }
    public int GetActionCountByType(FUnitAction.Types type)
    {
        int ct = 0;
        for (int a = 0; a < mActions.Count; ++a)
        {
            if (mActions[a].Type == type)
            {
                ct++;
            }
        }
        return ct;
    }
    /// <summary>
    /// Only matches are counted. For example, with [Move, DOT, Idle, DOT], asking for DOT at index
    /// 1 returns the fourth entry; the result is null when fewer actions match.
    /// </summary>
    public FUnitAction GetActionByType(FUnitAction.Types type, int index = 0)
    {
        int ct = 0;
        for (int a = 0; a < mActions.Count; ++a)
        {
            if (mActions[a].Type == type)
            {
                if (ct == index)
                {
                    return mActions[a];
                }
                ct++;
            }
        }
        return null;
    }
    protected bool AddAction(FUnitAction newAction)
    {
        if (newAction == null)
        {
            return false;
        }
        mActions.Add(newAction);
        return true;
    }
    /// <summary>
    /// The action is released before it is dropped, and true comes back for any non-null argument,
    /// even one that was not in the list.
    /// </summary>
    protected bool RemoveAction(FUnitAction action)
    {
        if (action == null)
        {
            return false;
        }
        action.Release();
        mActions.Remove(action);
        return true;
    }
    /// <summary>
    /// Releases each removed action; stepping a back after RemoveAt keeps the element that slid
    /// into the freed slot from being skipped.
    /// </summary>
    protected void RemoveAllActions(bool persistent = false)
    {
        for (int a = 0; a < mActions.Count; a++)
        {
            if ((mActions[a].Persistent == false) || (persistent == true))
            {
                mActions[a].Release();
                mActions.RemoveAt(a);
                a--;
            }
        }
    }

    /// <summary>
    /// The first action that accepts the tag stops the search; the base action accepts any non-null
    /// tag by playing its sound.
    /// </summary>
    public bool ProcessSoundTag(FAnimTagSound tag)
    {
        for (int a = 0; a < mActions.Count; a++)
        {
            if (mActions[a].ProcessSoundTag(tag) == true)
            {
                return true;
            }
        }
        return false;
    }
    public bool ProcessAttackTag()
    {
        for (int a = 0; a < mActions.Count; a++)
        {
            if (mActions[a].ProcessAttackTag() == true)
            {
                return true;
            }
        }
        return false;
    }
    public bool ProcessDataTag(FAnimTagData tag)
    {
        for (int a = 0; a < mActions.Count; a++)
        {
            if (mActions[a].ProcessDataTag(tag) == true)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A non-negative actionID sends the tag to that action alone and returns true even when no
    /// action has that ID. A negative ID offers the tag to each action until one accepts it.
    /// </summary>
    public bool ProcessEndTag(int actionID)
    {
        if (actionID >= 0)
        {
            FUnitAction unitAction = GetActionByID(actionID);
            if (unitAction != null)
            {
                unitAction.ProcessEndTag();
            }
            return true;
        }
        else
        {
            for (int a = 0; a < mActions.Count; a++)
            {
                if (mActions[a].ProcessEndTag() == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Routed exactly like ProcessEndTag.
    /// </summary>
    public bool ProcessLoopTag(int actionID)
    {
        if (actionID >= 0)
        {
            FUnitAction unitAction = GetActionByID(actionID);
            if (unitAction != null)
            {
                unitAction.ProcessLoopTag();
            }
            return true;
        }
        else
        {
            for (int a = 0; a < mActions.Count; a++)
            {
                if (mActions[a].ProcessLoopTag() == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Routed exactly like ProcessEndTag.
    /// </summary>
    public bool ProcessFadeOutTag(int actionID)
    {
        if (actionID >= 0)
        {
            FUnitAction unitAction = GetActionByID(actionID);
            if (unitAction != null)
            {
                unitAction.ProcessFadeOutTag();
            }
            return true;
        }
        else
        {
            for (int a = 0; a < mActions.Count; a++)
            {
                if (mActions[a].ProcessFadeOutTag() == true)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Does nothing without a world or a live unit. The order each frame is first-update setup,
    /// squad leash following, animation speed, advancing and pruning actions, idling, and finally
    /// clearing the leash-change flag.
    /// </summary>
    public virtual void Update(float deltaTime)
    {
        if (FApp.World == null)
        {
            return;
        }
        if (mUnit == null || mUnit.Alive == false)
        {
            return;
        }

        // Captured before FirstUpdate clears the flag, so leash logic is skipped on the frame
        // where the leash point was just seeded from the unit's position.
        bool isFirstUpdate = mFirstUpdate;
        if (mFirstUpdate == true)
        {
            FirstUpdate(deltaTime);
        }

        // Taken before actions advance, so the leash logic sees the action that was in control at
        // the start of the frame.
        FUnitAction controlAction = GetControlAction();
        if (mUnit.Dying == false && mUnit.Squad != null && isFirstUpdate == false)
        {
            SetLeashPoint(mUnit.Squad.GetDesiredPosition(mUnit));
            FUnitActionMove moveAction = controlAction as FUnitActionMove;
            // While the squad itself is moving or working and this unit's slot has moved, a
            // running squad move is retargeted in place instead of being restarted.
            if ((mUnit.Squad.AI.IsMoving == true || mUnit.Squad.AI.IsWorking == true) &&
                 mLeashPointChanged == true && moveAction != null && moveAction.SquadAction == true)
            {
                moveAction.UpdateSquadMove(mLeashPoint, moveAction.CommandID, moveAction.MoveType);
            }
            else
            {
                // Only the horizontal gap counts: a unit at (10,3,0) with its leash at (5,0,0)
                // gives dif (5,0,0), a distance of 5, which exceeds the default 4 and sends the
                // unit back.
                Vector3 dif = mUnit.Position - mLeashPoint;
                dif.y = 0f;
                float dist = dif.magnitude;
                if (dist > cLeashDistance)
                {
                    // Skipped when a move already heads for the leash point, so the order is not
                    // reissued every frame.
                    if (moveAction == null || moveAction.IsMovingTo(mLeashPoint) == false)
                    {
                        // The stop is forced because DoMove's own unforced stop with command -1
                        // would be refused while a command or squad action runs. Afterwards only
                        // persistent actions remain, and CanStopActions ignores those.
                        DoStop(true, -1, false);
                        DoMove(mLeashPoint, -1, false, -1, FUnitAction.MoveTypes.Run, false);
                    }
                }
            }
        }

        UpdateAnimationSpeed(true);

        for (int a = 0; a < mActions.Count; a++)
        {
            FUnitAction action = mActions[a];
            action.Update(deltaTime);

            // Completed actions are released and removed in the same pass; stepping a back keeps
            // the next action from being skipped.
            if (action.IsComplete == true)
            {
                action.Release();
                mActions.Remove(action);
                a--;
            }
        }

        // Persistent actions are not counted, so a unit left with only persistent effects still
        // gets an idle action when its type has one.
        int actionCount = GetActionCount(false);
        if (mUnit.Type.HasIdleAction == true && actionCount <= 0 && !mUnit.Dying)
        {
            DoIdle(false, -1, false);
        }

        mLeashPointChanged = false;
    }
    /// <summary>
    /// Runs once. It seeds the leash point and marks it changed, starts the type's persistent
    /// actions, and then starts a birth action. Only AOE entries are acted on; other persistent
    /// types fall through the switch. DoBirth's stop clears only non-persistent actions, so the AOE
    /// started just before it survives.
    /// </summary>
    protected void FirstUpdate(float deltaTime)
    {
        mLeashPoint = mUnit.Position;
        mLeashPointChanged = true;
        if (mUnit.Type.PersistentUnitActions != null)
        {
            for (int a = 0; a < mUnit.Type.PersistentUnitActions.Count; a++)
            {
                FPersistentUnitActionEntry unitActionEntry = mUnit.Type.PersistentUnitActions[a];
                FUnitAction.Types type = unitActionEntry.ActionType;
                switch (type)
                {
                    case FUnitAction.Types.AOE:
                        {
                            DoAOE(unitActionEntry.GetToolType(mUnit.Player), unitActionEntry.Duration);
                        } break;
                }
            }
        }

        if (mUnit.Type.HasBirthAction == true)
        {
            DoBirth();
        }

        mFirstUpdate = false;
    }

    /// <summary>
    /// True only when the control action is a FUnitActionWork in its Work state; any other state or
    /// action type gives false.
    /// </summary>
    public bool CalculateIsFighting()
    {
        FUnitAction action = GetControlAction();
        if (action == null)
        {
            return false;
        }
        if (action.Type != FUnitAction.Types.Work)
        {
            return false;
        }
        FUnitActionWork workAction = action as FUnitActionWork;
        if (workAction == null)
        {
            return false;
        }
        if (workAction.State == FUnitActionWork.States.Work)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only when the new speed differs by more than FUtil.Epsilon. With setIt false, the
    /// cached value is updated without passing the change to the unit.
    /// </summary>
    public void UpdateAnimationSpeed(bool setIt)
    {
        if (mUnit == null)
        {
            return;
        }
        float animSpeed = CalculateAnimationSpeed();
        if (Mathf.Abs(animSpeed - mAnimationSpeed) > FUtil.Epsilon)
        {
            if (setIt == true)
            {
                mUnit.SetAnimationSpeed(animSpeed);
            }
            mAnimationSpeed = animSpeed;
        }
    }
    /// <summary>
    /// Returns zero while the world is paused or over. Otherwise it returns game speed times the
    /// control action's speed times the modifier; for example, 2 × 0.5 × 1.5 gives 1.5.
    /// </summary>
    protected float CalculateAnimationSpeed()
    {
        if (FApp.World.PausedOrOver == true)
        {
            return 0f;
        }
        float animSpeed = FApp.World.GameSpeed;

        FUnitAction controlAction = GetControlAction();
        if (controlAction != null)
        {
            animSpeed *= controlAction.AnimationSpeed;
        }
        animSpeed *= mAnimationSpeedModifier;
        return animSpeed;
    }

    /// <summary>
    /// Persistent actions never block. Any non-persistent action that is unstoppable, that came
    /// from a command or that is a squad action can veto the new order.
    /// </summary>
    public bool CanStopActions(int newCommandID, bool newSquadAction)
    {
        for (int a = 0; a < mActions.Count; ++a)
        {
            if (mActions[a].Persistent == true)
            {
                continue;
            }
            if (mActions[a].Stoppable == false)
            {
                return false;
            }
            // An action issued by a command (ID 0 or more) can only be replaced by another
            // command; for example, a current CommandID of 3 with a newCommandID of -1 returns
            // false.
            if (mActions[a].CommandID >= 0 && newCommandID < 0)
            {
                return false;
            }
            // A squad action can only be replaced by another squad action.
            if (mActions[a].SquadAction == true && newSquadAction == false)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// force skips the CanStopActions check; either way, persistent actions remain.
    /// </summary>
    public bool DoStop(bool force, int newCommandID, bool newSquadAction)
    {
        if (force == false && CanStopActions(newCommandID, newSquadAction) == false)
        {
            return false;
        }
        RemoveAllActions(false);
        return true;
    }

    /// <summary>
    /// Follows the shared pattern of stop, create, Initialize, Start, then add. If Start fails
    /// after the stop, the unit is left with only its persistent actions.
    /// </summary>
    public bool DoIdle(bool force = false, int newCommandID = -1, bool newSquadAction = false)
    {
        if (DoStop(force, newCommandID, newSquadAction) == false)
        {
            return false;
        }
        FUnitActionIdle action = new FUnitActionIdle();
        action.Initialize(mUnit);
        if (action.Start() == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    public bool DoBirth(bool force = false, int newCommandID = -1, bool newSquadAction = false)
    {
        if (DoStop(force, newCommandID, newSquadAction) == false)
        {
            return false;
        }
        FUnitActionBirth action = new FUnitActionBirth();
        action.Initialize(mUnit);
        if (action.Start() == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Death always forces the stop, so no command or unstoppable action can block it;
    /// killerPosition may be null.
    /// </summary>
    public bool DoDeath(Vector3? killerPosition, string deathSequence = null, float capParticleLifetime = -1f)
    {
        if (DoStop(true, -1, false) == false)
        {
            return false;
        }
        FUnitActionDeath action = new FUnitActionDeath(killerPosition, deathSequence, capParticleLifetime);
        action.Initialize(mUnit);
        if (action.Start() == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// A null target is rejected before anything stops, and actionParams must be non-null because
    /// its AttackPowerName is read. A new action is paused at once when the squad is paused, so it
    /// matches actions that DoPause already froze.
    /// </summary>
    public bool DoWork(FUnit target, int commandID, bool squadAction, int squadActionID, FUnitAction.MoveTypes moveType, FActionParams actionParams)
    {
        if (target == null)
        {
            return false;
        }
        if (DoStop(false, commandID, squadAction) == false)
        {
            return false;
        }
        FUnitActionWork action = new FUnitActionWork();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = squadAction;
        action.SquadActionID = squadActionID;
        action.ActionParams = actionParams;
        if (action.StartWork(new FUnitActionTarget(target, target.Position), moveType, actionParams.AttackPowerName) == false)
        {
            return false;
        }
        if (mUnit.Squad != null && mUnit.Squad.IsPaused == true)
        {
            action.DoPause();
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Unlike DoWork, this checks CanStopActions and CanStartAttack and starts the attack before
    /// removing anything. A refused or failed attack therefore leaves the current actions running
    /// unless idleIfUnable forces an idle.
    /// </summary>
    public bool DoAttack(FUnit target, int commandID, bool squadAction, int squadActionID, FUnitAction.MoveTypes moveType,
                         FActionParams actionParams, bool idleIfUnable, float initialWorkTimer = -1f)
    {
        if (target == null)
        {
            return false;
        }
        if (CanStopActions(commandID, squadAction) == false)
        {
            return false;
        }
        FUnitActionTarget attackTarget = new FUnitActionTarget(target, target.Position);
        if (FUnitActionWork.CanStartAttack(mUnit, actionParams, attackTarget) == false)
        {
            if (idleIfUnable == true)
            {
                // This idle is forced, so it clears even command and squad actions.
                DoIdle(true, -1, false);
            }
            return false;
        }
        FUnitActionWork action = new FUnitActionWork();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = squadAction;
        action.SquadActionID = squadActionID;
        action.ActionParams = actionParams;
        action.InitialWorkTimer = initialWorkTimer;
        if (action.StartAttack(attackTarget, moveType) == false)
        {
            if (idleIfUnable == true)
            {
                DoIdle(true, -1, false);
            }
            return false;
        }
        // Current non-persistent actions are removed only once the attack has started
        // successfully.
        RemoveAllActions(false);
        if (mUnit.Squad != null && mUnit.Squad.IsPaused == true)
        {
            action.DoPause();
        }
        AddAction(action);
        return true;
    }
    /// <summary>
    /// Targets the point pt with no unit. It stops first, like DoWork, so a failed start leaves
    /// only persistent actions unless idleIfUnable forces an idle.
    /// </summary>
    public bool DoGroundAttack(Vector3 pt, int commandID, bool squadAction, int squadActionID, FUnitAction.MoveTypes moveType,
                               FActionParams actionParams, bool idleIfUnable, float initialWorkTimer = -1f)
    {
        if (DoStop(false, commandID, squadAction) == false)
        {
            return false;
        }
        FUnitActionWork action = new FUnitActionWork();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = squadAction;
        action.SquadActionID = squadActionID;
        action.ActionParams = actionParams;
        action.InitialWorkTimer = initialWorkTimer;
        if (action.StartAttack(new FUnitActionTarget(null, pt), moveType) == false)
        {
            if (idleIfUnable == true)
            {
                DoIdle(true, -1, false);
            }
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// A running squad move is retargeted rather than replaced. Any other control action is stopped
    /// first, with newSquadAction true so squad actions may be replaced, and then a new squad move
    /// is created. With no control action, a new move is added directly.
    /// </summary>
    public bool DoSquadMove(Vector3 point, int commandID, int squadActionID, FUnitAction.MoveTypes moveType)
    {
        if (mUnit.Type.Moveable == false)
        {
            return false;
        }

        FUnitAction controlAction = GetControlAction();
        if (controlAction != null)
        {
            FUnitActionMove moveAction = controlAction as FUnitActionMove;
            if (moveAction == null || moveAction.SquadAction == false)
            {
                if (DoStop(false, commandID, true) == false)
                {
                    return false;
                }
            }

            if (moveAction != null && moveAction.SquadAction == true)
            {
                moveAction.UpdateSquadMove(point, commandID, moveType);
                return true;
            }
        }
        FUnitActionMove action = new FUnitActionMove();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = true;
        action.SquadActionID = squadActionID;
        if (action.Start(new FUnitActionTarget(null, point), 0f, moveType, false) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }
    /// <summary>
    /// Starts the move with a range of 0 and pathfinds only when doPathing is true.
    /// </summary>
    public bool DoMove(Vector3 point, int commandID, bool squadAction, int squadActionID, FUnitAction.MoveTypes moveType, bool doPathing)
    {
        if (mUnit.Type.Moveable == false)
        {
            return false;
        }
        if (DoStop(false, commandID, squadAction) == false)
        {
            return false;
        }
        FUnitActionMove action = new FUnitActionMove();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = squadAction;
        action.SquadActionID = squadActionID;
        if (action.Start(new FUnitActionTarget(null, point), 0f, moveType, doPathing) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Called on a projectile unit's own AI, with ownerUnit as the shooter; nothing is stopped
    /// first.
    /// </summary>
    public bool DoProjectile(FUnit ownerUnit, FUnitActionTarget target, FActionParams actionParams)
    {
        if (target == null)
        {
            return false;
        }
        FUnitActionProjectile action = new FUnitActionProjectile();
        action.Initialize(mUnit);
        action.ActionParams = actionParams;
        if (action.Start(ownerUnit, target) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }
    /// <summary>
    /// Spawns the projectile at the shooter's position. It then moves the projectile to the launch
    /// bone's world position when that bone is found, or otherwise to the shooter's position plus
    /// the type's launch offset. If the projectile action fails to start, the unit is queued for
    /// destruction and null is returned.
    /// </summary>
    public FUnit DoShootProjectile(FUnitActionTarget target, FItemType projectileType, FActionParams actionParams)
    {
        if (projectileType == null || projectileType.Projectile == false)
        {
            return null;
        }
        FUnit projectile = FApp.World.CreateUnit(projectileType, mUnit.Position, mUnit.Player, null);
        if (projectile == null)
        {
            return null;
        }
        GameObject launchBone = null;
        if (mUnit.GO != null)
        {
            launchBone = mUnit.GO.FindFirstRecursive(mUnit.Type.ProjectileLaunchBone);
        }
        if (launchBone != null)
        {
            projectile.SetPosition(launchBone.transform.position, false);
        }
        else
        {
            projectile.SetPosition(mUnit.Position + mUnit.Type.ProjectileLaunchOffset, false);
        }
        if (projectile.AI.DoProjectile(mUnit, target, actionParams) == false)
        {
            FApp.World.QueueForDestroy(projectile);
            return null;
        }

        return projectile;
    }

    /// <summary>
    /// Forces the stop and marks the stun as a squad action, so CanStopActions refuses later
    /// non-squad orders while it runs.
    /// </summary>
    public bool DoStun(float duration, bool knockback, float knockbackDuration, Vector3 knockbackOffset, int commandID, int squadActionID)
    {
        if (DoStop(true, commandID, true) == false)
        {
            return false;
        }
        FUnitActionStun action = new FUnitActionStun();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = true;
        action.SquadActionID = squadActionID;
        if (action.Start(duration, knockback, knockbackDuration, knockbackOffset) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Also forces the stop, but unlike the stun, SquadAction keeps the false set by Initialize.
    /// </summary>
    public bool DoRoot(float duration, int commandID)
    {
        if (DoStop(true, commandID, true) == false)
        {
            return false;
        }
        FUnitActionRoot action = new FUnitActionRoot();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        if (action.Start(duration) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// A roll above tool.DOTChance fails; for example, with a chance of 0.3, only rolls of 0.3 or
    /// lower apply the DOT. Other actions are not stopped.
    /// </summary>
    public bool DoDOT(FItemType tool)
    {
        float rdmDOT = FRandom.Generic.RangeFloat(0f, 0.99f);
        if (rdmDOT > tool.DOTChance)
        {
            // Failed to roll properly to obtain a dot
            return false;
        }

        // First edit any DOT entries we already have
        int actionCount = GetActionCountByType(FUnitAction.Types.DOT);
        // A DOT from the same tool has its duration refreshed instead of being added again, so
        // repeated hits from one tool do not stack through this method.
        for (int a = 0; a < actionCount; a++)
        {
            FUnitActionDOT dot = (FUnitActionDOT)GetActionByType(FUnitAction.Types.DOT, a);
            if (dot == null) continue;

            // Found a DOT with same toolType; edit it instead of creating a new one
            if (dot.ToolType == tool)
            {
                dot.SetRemainingDuration(tool.DOTDuration);
                return true;
            }
        }

        FUnitActionDOT action = new FUnitActionDOT();
        action.Initialize(mUnit);
        if (action.Start(tool) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }
    /// <summary>
    /// Added alongside the current actions with no stop; FirstUpdate uses it for persistent AOE
    /// entries.
    /// </summary>
    public bool DoAOE(FItemType tool, float duration)
    {
        FUnitActionAOE action = new FUnitActionAOE();
        action.Initialize(mUnit);
        if (action.Start(tool, duration) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// The stop is unforced and carries no command, so the orb is refused while a command or squad
    /// action runs.
    /// </summary>
    public bool DoOrb(float order, Vector3 spawnPosition, FPlayer targetPlayer, FSquad preferredSquad)
    {
        if (DoStop(false, -1, false) == false)
        {
            return false;
        }
        FUnitActionOrb action = new FUnitActionOrb();
        action.Initialize(mUnit);
        if (action.Start(mUnit, order, spawnPosition, targetPlayer, preferredSquad) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Moves smaller than FUtil.Epsilon are ignored, so tiny shifts in the squad's desired position
    /// do not flag a change every frame.
    /// </summary>
    public void SetLeashPoint(Vector3 p)
    {
        if ((mLeashPoint - p).magnitude < FUtil.Epsilon)
        {
            return;
        }
        mLeashPoint = p;
        mLeashPointChanged = true;
    }

    /// <summary>
    /// Looks only at the first Move action and removes it only when it is stoppable, a squad
    /// action, and from the same command.
    /// </summary>
    public void StopMoveActionsFromSquad(int commandID)
    {
        FUnitAction moveAction = GetActionByType(FUnitAction.Types.Move);
        if (moveAction != null && moveAction.Stoppable == true && moveAction.SquadAction == true &&
            moveAction.CommandID == commandID)
        {
            RemoveAction(moveAction);
        }
    }

    /// <summary>
    /// The shield is added without stopping current actions.
    /// </summary>
    public bool DoRaiseShield(int commandID, int squadActionID, string powerName, FItemType tool)
    {
        FUnitActionShield action = new FUnitActionShield(powerName, tool);
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = true;
        action.SquadActionID = squadActionID;
        if (action.Start() == false)
        {
            return false;
        }

        AddAction(action);
        return true;
    }

    /// <summary>
    /// Plays by animation ID. The stop is unforced, with newSquadAction true, so squad actions can
    /// be replaced.
    /// </summary>
    public bool DoPlayAnim(float duration, int animID, bool holdOrLoopAtEnd, float animSpeedMultiplier, int commandID, int squadActionID)
    {
        if (DoStop(false, commandID, true) == false)
        {
            return false;
        }
        FUnitActionPlayAnim action = new FUnitActionPlayAnim();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = true;
        action.SquadActionID = squadActionID;
        if (action.Start(duration, animID, holdOrLoopAtEnd, animSpeedMultiplier) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Same as the ID overload, but plays by animation name.
    /// </summary>
    public bool DoPlayAnim(float duration, string animName, bool holdOrLoopAtEnd, float animSpeedMultiplier, int commandID, int squadActionID)
    {
        if (DoStop(false, commandID, true) == false)
        {
            return false;
        }
        FUnitActionPlayAnim action = new FUnitActionPlayAnim();
        action.Initialize(mUnit);
        action.CommandID = commandID;
        action.SquadAction = true;
        action.SquadActionID = squadActionID;
        if (action.Start(duration, animName, holdOrLoopAtEnd, animSpeedMultiplier) == false)
        {
            return false;
        }
        AddAction(action);
        return true;
    }

    /// <summary>
    /// Takes effect on the next UpdateAnimationSpeed, which Update calls every frame.
    /// </summary>
    public bool DoSetAnimationSpeedModifier(float animSpeedModifier) {
        mAnimationSpeedModifier = animSpeedModifier;
        return true;
    }

    /// <summary>
    /// Walks DOT indices from last to first; removing the a-th DOT leaves the lower indices
    /// unchanged, so each later lookup still finds its action.
    /// </summary>
    public void StopDOTActions()
    {
        int actionCount = GetActionCountByType(FUnitAction.Types.DOT);
        for (int a = actionCount - 1; a >= 0; --a)
        {
            FUnitAction action = GetActionByType(FUnitAction.Types.DOT, a);
            if (action != null)
            {
                RemoveAction(action);
            }
        }
    }

    /// <summary>
    /// Pauses every action, persistent ones included.
    /// </summary>
    public void DoPause()
    {
        for (int a = 0; a < mActions.Count; a++)
        {
            mActions[a].DoPause();
        }
    }
    public void DoUnpause()
    {
        for (int a = 0; a < mActions.Count; a++)
        {
            mActions[a].DoUnpause();
        }
    }
}
