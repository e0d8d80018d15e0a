using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of units of one player that is ordered, moves and fights as one. Its position is the
/// centre of its formation, which gives each unit its place; its AI runs the squad actions.
/// </summary>
public class FSquad
{
    protected Vector3 mPosition;
    protected Vector3 mFacing = Vector3.forward;
    protected bool mFormationDirty = true;

    public int ID { get; protected set; }
    public FItemType Type { get; protected set; }
    public FPlayer Player { get; protected set; }
    public int PlayerID { get { return Player != null ? Player.ID : -1; } }
    public FSquadAI AI { get; protected set; }
    public List<FSquadUnitEntry> Units = new List<FSquadUnitEntry>();
    /// <summary>
    /// The squads whose work action targets this one.
    /// </summary>
    public List<FSquad> Workers = new List<FSquad>();
    public bool Alive { get; protected set; }
    public bool Dying { get; protected set; }
    public bool Moveable { get { return Type.Moveable; } }
    public bool AutoAttackEnabled = true;
    public int LastAttackedSquadID = -1;
    /// <summary>
    /// The HUD badge that shows the squad's hero; -1 when none does.
    /// </summary>
    public int BadgeID = -1;
    public int LastHealedSquadID = -1;
    public float HealTimer;
    public FItemType CollectTargetType;
    public bool IsPaused { get { return AI.IsPaused; } }
    public Vector3 Position { get { return mPosition; } }
    public Vector3 Facing
    {
        get { return mFacing; }
        set
        {
            mFacing = value;
            mFormationDirty = true;
        }
    }

    /// <summary>
    /// The slowest unit's speed, so the formation keeps together.
    /// </summary>
    public float WalkSpeed { get { return GetSlowestSpeed(FUnitAction.MoveTypes.Walk); } }
    public float RunSpeed { get { return GetSlowestSpeed(FUnitAction.MoveTypes.Run); } }

    public FSquad(int id, FItemType type, FPlayer player, Vector3 position, Vector3 facing)
    {
        ID = id;
        Type = type;
        Player = player;
        Alive = true;
        mPosition = position;
        if (facing.sqrMagnitude > FUtil.Epsilon)
        {
            mFacing = facing.normalized;
        }
        AI = new FSquadAI();
        AI.Initialize(this);
    }

    public void AddUnit(FUnit unit)
    {
        unit.Squad = this;
        Units.Add(new FSquadUnitEntry(unit));
        mFormationDirty = true;
    }

    public FUnit GetUnitByIndex(int index)
    {
        if (index < 0 || index >= Units.Count)
        {
            return null;
        }
        return Units[index].Unit;
    }

    public void GetUnitPositions(List<Vector3> positions)
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            positions.Add(Units[i].Unit.Position);
        }
    }

    public void SetPosition(Vector3 p)
    {
        if ((p - mPosition).sqrMagnitude < FUtil.Epsilon * FUtil.Epsilon)
        {
            return;
        }
        mPosition = p;
        mFormationDirty = true;
    }

    /// <summary>
    /// The unit's place in the formation around the squad's position.
    /// </summary>
    public Vector3 GetDesiredPosition(FUnit unit)
    {
        if (mFormationDirty)
        {
            UpdateFormation();
        }
        for (int i = 0; i < Units.Count; ++i)
        {
            if (Units[i].Unit == unit)
            {
                return Units[i].FormationPosition;
            }
        }
        return mPosition;
    }

    public void UpdateFormation()
    {
        mFormationDirty = false;
        if (Units.Count == 0)
        {
            return;
        }
        List<Vector3> positions = new List<Vector3>();
        List<int> assignments = new List<int>();
        FFormation formation = new FFormation();
        formation.Create(this, positions, assignments);
        for (int i = 0; i < Units.Count && i < assignments.Count; ++i)
        {
            Units[i].FormationPosition = positions[assignments[i]];
        }
    }

    public void ForceUnitsToSquadPositions(bool faceSquadDirection)
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            FUnit unit = Units[i].Unit;
            unit.SetPosition(GetDesiredPosition(unit), true);
            if (faceSquadDirection)
            {
                unit.FaceDirection(mFacing);
            }
        }
    }

    protected float GetSlowestSpeed(FUnitAction.MoveTypes moveType)
    {
        float speed = -1f;
        for (int i = 0; i < Units.Count; ++i)
        {
            float unitSpeed = Units[i].Unit.GetMoveSpeed(moveType);
            if (speed < 0f || unitSpeed < speed)
            {
                speed = unitSpeed;
            }
        }
        if (speed < 0f)
        {
            speed = moveType == FUnitAction.MoveTypes.Walk ? Type.WalkSpeed : Type.RunSpeed;
        }
        return speed;
    }

    // -- Types and relations --

    public bool IsType(int abstractTypeID)
    {
        return Type.IsType(abstractTypeID);
    }

    public bool IsType(string typeName)
    {
        return Type.Name == typeName || Type.IsType(typeName);
    }

    /// <summary>
    /// A squad may be attacked when its type, or the type of one of its units, has hit points.
    /// </summary>
    public bool IsAttackableType()
    {
        return Type.Attackable || Units.Exists(u => u.Unit.Type.Attackable);
    }

    public bool CanAttack()
    {
        return HasUnitPower(FPowerEntry.Actions.Attack, null);
    }

    public bool CanCollect(FItemType target)
    {
        return HasUnitPower(FPowerEntry.Actions.Collect, target);
    }

    public bool CanWander()
    {
        return Moveable && Type.WanderDistance > FUtil.Epsilon;
    }

    protected bool HasUnitPower(FPowerEntry.Actions action, FItemType target)
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            if (Units[i].Unit.Type.HasPower(action, target) != null)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFull()
    {
        return Type.MaximumSquadSize > 0 && Units.Count >= Type.MaximumSquadSize;
    }

    /// <summary>
    /// Places left for units, less those the squad is training (but for the ignored action).
    /// </summary>
    public int GetNumberAvailableSlots(int ignoreActionID)
    {
        if (Type.MaximumSquadSize <= 0)
        {
            return int.MaxValue;
        }
        return Type.MaximumSquadSize - Units.Count - AI.GetNumberTrainingItems(ignoreActionID);
    }

    public bool IsWorkingOnSquad(FSquad squad)
    {
        return squad != null && AI.GetTargetSquad() == squad;
    }

    /// <summary>
    /// The tool of the first unit whose power of that name may be used on the target.
    /// </summary>
    public FItemType GetPrimaryTool(FSquad target, string powerName)
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            FPowerEntry power;
            FItemType tool = Units[i].Unit.GetTool(powerName, target != null ? target.Type : null, out power);
            if (tool != null)
            {
                return tool;
            }
        }
        return null;
    }

    public float CalculateRangeForTarget(FSquad target)
    {
        return CalculateRangeForTarget(target, FPowerEntry.Actions.Attack.ToString());
    }

    /// <summary>
    /// The reach of the squad's tool for the power on the target, with the target's own size.
    /// </summary>
    public float CalculateRangeForTarget(FSquad target, string powerName)
    {
        FItemType tool = GetPrimaryTool(target, powerName);
        float range = tool != null ? tool.Range : 0f;
        if (target != null)
        {
            range += target.Type.PlacementSize.x * 0.5f;
        }
        return range;
    }

    public float DistanceToSquad(FSquad other)
    {
        return DistanceToSquad(other, mPosition);
    }

    /// <summary>
    /// Distance on the ground from the point to the other squad's position.
    /// </summary>
    public float DistanceToSquad(FSquad other, Vector3 from)
    {
        Vector3 delta = other.Position - from;
        delta.y = 0f;
        return delta.magnitude;
    }

    // -- Healing, powers and animations --

    /// <summary>
    /// The share of its hit points that the squad's hero, its first unit, has left; 0 when it has none.
    /// </summary>
    public float GetHeroHealth()
    {
        FUnit hero = Units.Count > 0 ? Units[0].Unit : null;
        if (hero == null || hero.MaxHitPoints <= 0f)
        {
            return 0f;
        }
        return hero.HitPoints / hero.MaxHitPoints;
    }

    public bool IsDamaged()
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            FUnit unit = Units[i].Unit;
            if (unit.Alive && !unit.Dying && unit.HitPoints < unit.MaxHitPoints)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when one of the units has a heal power for the squad and the squad is hurt.
    /// </summary>
    public bool CanHealSquad(FSquad squad, out FPowerEntry healPower)
    {
        healPower = null;
        if (squad == null || !squad.Alive || !squad.IsDamaged())
        {
            return false;
        }
        for (int i = 0; i < Units.Count; ++i)
        {
            healPower = Units[i].Unit.Type.HasPower(FPowerEntry.Actions.Heal, squad.Type);
            if (healPower != null)
            {
                return true;
            }
        }
        return false;
    }

    public bool DoHealUnits(FItemType healTool, float multiplier)
    {
        bool healed = false;
        for (int i = 0; i < Units.Count; ++i)
        {
            healed |= Units[i].Unit.Heal(healTool.Damage * multiplier);
        }
        return healed;
    }

    public void DoRootUnits(float duration, int commandID)
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            Units[i].Unit.AI.DoRoot(duration, commandID);
        }
    }

    public void DoUnitsPlayAnim(float duration, string animName, bool holdOrLoopAtEnd, float animSpeedMultiplier, int commandID, int squadActionID)
    {
        for (int i = 0; i < Units.Count; ++i)
        {
            Units[i].Unit.AI.DoPlayAnim(duration, animName, holdOrLoopAtEnd, animSpeedMultiplier, commandID, squadActionID);
        }
    }

    /// <summary>
    /// Rolls the loot table for the player.
    /// </summary>
    public void GenerateLoot(string lootTable, FPlayer player, FSquad collector)
    {
        if (player != null)
        {
            player.AddLoot(lootTable, collector != null ? collector.Position : mPosition);
        }
    }

    // -- Life --

    public void Kill(FSquad killer, string deathSequence)
    {
        if (!Alive)
        {
            return;
        }
        Dying = true;
        for (int i = 0; i < Units.Count; ++i)
        {
            Units[i].Unit.Kill(killer != null ? (Vector3?)killer.Position : null, deathSequence);
        }
        if (Units.Count == 0)
        {
            Alive = false;
        }
    }

    /// <summary>
    /// Drops the units that have died; the squad dies with its last unit.
    /// </summary>
    public void RemoveDeadUnits(List<FUnit> removed)
    {
        for (int i = Units.Count - 1; i >= 0; --i)
        {
            if (!Units[i].Unit.Alive)
            {
                removed.Add(Units[i].Unit);
                Units.RemoveAt(i);
                mFormationDirty = true;
            }
        }
        if (Units.Count == 0 && Alive)
        {
            Alive = false;
            Dying = false;
            AI.Release();
        }
    }

    public void Update(float deltaTime)
    {
        if (HealTimer > 0f)
        {
            HealTimer -= deltaTime;
        }
        AI.Update(deltaTime);
    }
}
