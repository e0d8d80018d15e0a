using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One unit of a squad, or a projectile on its own: its type, owner, hit points, place and facing,
/// the scene object built from its GO tree, and the AI that runs its actions. The world creates
/// units, updates their AI each frame and removes them once they are dead.
/// </summary>
public class FUnit : IAnimTagResponder
{
    public enum Genders
    {
        Male,
        Female
    }

    protected Vector3 mPosition;
    protected Vector3 mFacing = Vector3.forward;
    protected FGameObjectWrapper mWrapper;
    protected List<FGameObjectWrapper> mAttachments = new List<FGameObjectWrapper>();

    public int ID { get; protected set; }
    public FItemType Type { get; protected set; }
    public FSquad Squad { get; set; }
    public FPlayer Player { get; protected set; }
    public int PlayerID { get { return Player != null ? Player.ID : -1; } }
    public FUnitAI AI { get; protected set; }
    public Genders Gender { get; protected set; }
    public bool Alive { get; protected set; }
    public bool Dying { get; protected set; }
    public float HitPoints { get; protected set; }
    public float MaxHitPoints { get { return Type.HitPoints; } }
    public Vector3 Position { get { return mPosition; } }
    public FGameObjectWrapper GOWrapper { get { return mWrapper; } }
    public GameObject GO { get { return mWrapper != null ? mWrapper.GO : null; } }
    public string LogName { get { return Type.Name + ID.ToString(); } }

    public FUnit(int id, FItemType type, FPlayer player, FSquad squad, Vector3 position, Genders gender)
    {
        ID = id;
        Type = type;
        Player = player;
        Squad = squad;
        Gender = gender;
        Alive = true;
        HitPoints = type.HitPoints;

        CreateVisual();
        SetPosition(position, true);

        AI = new FUnitAI();
        AI.Initialize(this);
    }

    /// <summary>
    /// Builds the scene object from the type's GO tree; a type without one gets a blank object.
    /// </summary>
    protected void CreateVisual()
    {
        FGOTreeInstance tree = FGOTreeManager.Build(FUtil.Valid(Type.GOTree) ? Type.GOTree : Type.Name, this);
        if (tree != null && tree.Base != null)
        {
            mWrapper = new FGameObjectWrapper(tree.Base, false, tree.BasePrefab);
            mWrapper.AnimDef = tree.AnimDef;
        }
        else
        {
            mWrapper = new FGameObjectWrapper(new GameObject(LogName));
        }
        mWrapper.Unit = this;
        mWrapper.GO.name = LogName;
    }

    public void SetPosition(Vector3 p, bool snap)
    {
        mPosition = p;
        if (mWrapper != null && mWrapper.GO != null)
        {
            mWrapper.SetPosition(p);
        }
    }

    public void FaceDirection(Vector3 direction)
    {
        direction.y = 0f;
        if (direction.sqrMagnitude < FUtil.Epsilon)
        {
            return;
        }
        mFacing = direction.normalized;
        if (mWrapper != null && mWrapper.GO != null)
        {
            mWrapper.SetRotation(Quaternion.LookRotation(mFacing));
        }
    }

    public void FacePosition(Vector3 p)
    {
        FaceDirection(p - mPosition);
    }

    /// <summary>
    /// Walk, Run or Charge speed of the type; a charge goes at twice the run speed.
    /// </summary>
    public float GetMoveSpeed(FUnitAction.MoveTypes moveType)
    {
        switch (moveType)
        {
            case FUnitAction.MoveTypes.Walk: return Type.WalkSpeed;
            case FUnitAction.MoveTypes.Charge: return Type.RunSpeed * 2f;
        }
        return Type.RunSpeed;
    }

    /// <summary>
    /// The power of the type with that name (Attack when none is given) that may be used on the
    /// target type, and its tool as this unit's player has it.
    /// </summary>
    public FItemType GetTool(string powerName, FItemType targetType, out FPowerEntry power)
    {
        power = Type.GetPower(FUtil.Valid(powerName) ? powerName : FPowerEntry.Actions.Attack.ToString(), targetType);
        if (power == null)
        {
            return null;
        }
        return power.GetToolType(Player);
    }

    // -- Damage --

    /// <summary>
    /// Takes the damage, less what a raised shield holds off; at no hit points left the unit dies
    /// facing its killer. Returns true when this blow killed it.
    /// </summary>
    public bool TakeDamage(float damage, FUnit attacker)
    {
        if (!Alive || Dying || Type.HitPoints <= 0f)
        {
            return false;
        }
        FUnitActionShield shield = AI.GetActionByType(FUnitAction.Types.Shield) as FUnitActionShield;
        if (shield != null)
        {
            damage *= 1f - shield.DamageReduction;
        }
        HitPoints -= damage;
        if (HitPoints > 0f)
        {
            return false;
        }
        HitPoints = 0f;
        Kill(attacker != null ? (Vector3?)attacker.Position : null);
        return true;
    }

    public bool Heal(float amount)
    {
        if (!Alive || Dying || HitPoints >= MaxHitPoints)
        {
            return false;
        }
        HitPoints = Mathf.Min(MaxHitPoints, HitPoints + amount);
        return true;
    }

    public void Kill(Vector3? killerPosition, string deathSequence = null)
    {
        if (!Alive || Dying)
        {
            return;
        }
        Dying = true;
        AI.DoDeath(killerPosition, deathSequence);
    }

    /// <summary>
    /// Ends the unit: the world drops it and its squad on the next update.
    /// </summary>
    public void FinishDeath()
    {
        Dying = false;
        Alive = false;
    }

    /// <summary>
    /// Extra damage of a berserker: its type's Berzerk share, scaled by how much of its hit points
    /// it has lost.
    /// </summary>
    public float BerzerkMultiplier(FItemType tool)
    {
        if (Type.Berzerk <= 0f || MaxHitPoints <= 0f)
        {
            return 0f;
        }
        return Type.Berzerk * (1f - HitPoints / MaxHitPoints);
    }

    // -- Animation --

    public float GetAnimationSpeed()
    {
        return AI != null ? AI.AnimationSpeed : 1f;
    }

    public void SetAnimationSpeed(float speed)
    {
        if (mWrapper != null && mWrapper.GO != null)
        {
            FAnimRunner runner = mWrapper.GO.GetComponent<FAnimRunner>();
            if (runner != null)
            {
                runner.Speed = speed;
            }
        }
    }

    /// <summary>
    /// Plays the named animation of the unit's anim def; its tags come back to this unit, and its
    /// end tag to the action with actionID. False when the def has no such animation.
    /// </summary>
    public bool PlayAnimation(string animName, float speed, int actionID, bool force)
    {
        if (mWrapper == null || mWrapper.GO == null || mWrapper.AnimDef == null)
        {
            return false;
        }
        int animType = FAnimDefManager.GetAnimTypeID(animName);
        if (!force && mWrapper.GetCurrentAnimTypeID() == animType)
        {
            mWrapper.SetCurrentAnimActionID(actionID);
            return true;
        }
        return mWrapper.PlayAnimType(animType, -1, speed, actionID, true, this) != null;
    }

    public void FireTag(FAnimTag tag)
    {
        switch (tag.TagType)
        {
            case AnimTagTypes.Attack: AI.ProcessAttackTag(); break;
            case AnimTagTypes.Sound: AI.ProcessSoundTag(tag as FAnimTagSound); break;
            case AnimTagTypes.Data: AI.ProcessDataTag(tag as FAnimTagData); break;
            case AnimTagTypes.Spawn: FImpactEffect.ProcessSpawnTag(tag as FAnimTagSpawn, this); break;
            case AnimTagTypes.ImpactEffect: FImpactEffect.ProcessImpactEffectTag(tag as FAnimTagImpactEffect, this); break;
            case AnimTagTypes.CallMethod: GetType().GetMethod((tag as FAnimTagCallMethod).MethodName)?.SafeInvoke(this, (tag as FAnimTagCallMethod).Params); break;
        }
    }

    public void FireLoopTag(int actionID)
    {
        AI.ProcessLoopTag(actionID);
    }

    public void FireEndTag(int actionID)
    {
        AI.ProcessEndTag(actionID);
    }

    // -- Attachments --

    public bool HasAttachment(GameObject prefab)
    {
        return mAttachments.Exists(a => a.BasePrefab == prefab);
    }

    /// <summary>
    /// Parents the object under the named bone of the unit (the unit itself when the bone is not
    /// found); false when the unit has no scene object.
    /// </summary>
    public bool AddAttachment(FGameObjectWrapper attachment, string boneName, bool maintainWorldSpaceRotation)
    {
        if (GO == null || attachment == null || attachment.GO == null)
        {
            return false;
        }
        GameObject bone = FUtil.Valid(boneName) ? GO.FindFirstRecursive(boneName) : null;
        Transform parent = bone != null ? bone.transform : GO.transform;
        Quaternion rotation = attachment.GO.transform.rotation;
        attachment.GO.transform.SetParent(parent, false);
        attachment.GO.transform.localPosition = Vector3.zero;
        if (maintainWorldSpaceRotation)
        {
            attachment.GO.transform.rotation = rotation;
        }
        attachment.Unit = this;
        mAttachments.Add(attachment);
        return true;
    }

    public void RemoveAttachment(FGameObjectWrapper attachment, bool dispose)
    {
        mAttachments.Remove(attachment);
        if (dispose)
        {
            attachment.Dispose();
        }
    }

    /// <summary>
    /// Destroys the scene object and its attachments.
    /// </summary>
    public void Release()
    {
        for (int i = mAttachments.Count - 1; i >= 0; --i)
        {
            mAttachments[i].Unit = null;
            mAttachments[i].Dispose();
        }
        mAttachments.Clear();
        if (mWrapper != null)
        {
            mWrapper.Unit = null;
            mWrapper.Dispose();
            mWrapper = null;
        }
    }
}
