using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Training at a squad: units for a hero squad or new squads, one after another, each taking its
/// type's TrainTime; or a research for the player; or the squad's upgrade to a new type. The cost
/// is paid at the start unless IgnoreCost; InstaTrain finishes each at once. It runs beside the
/// squad's other actions.
/// </summary>
public class FSquadActionTrain : FSquadAction
{
    protected List<FItemType> mTrainTypes = new List<FItemType>();
    protected FSquad mHeroSquad;
    protected FResearch mResearch;
    protected FItemType mUpgradeType;
    protected FPlayer mTrainingPlayer;
    protected float mTrainTime;
    protected float mTimer;

    public bool InstaTrain { get; set; }
    public bool IgnoreCost { get; set; }
    public bool IsResearching { get { return mResearch != null; } }
    public bool IsUpgrading { get { return mUpgradeType != null; } }
    public FResearch ResearchType { get { return mResearch; } }
    public List<FItemType> TrainTypes { get { return mTrainTypes; } }
    public int NumberTrainItems { get { return mTrainTypes.Count; } }
    public float RemainingTime { get { return mTimer; } }
    public override bool RequiresControl { get { return false; } }

    public FSquadActionTrain() : base(FSquadAction.Types.Train) { }

    public bool Start(List<FItemType> trainTypes, FSquad heroSquad)
    {
        if (base.Start() == false || trainTypes == null || trainTypes.Count == 0)
        {
            return false;
        }
        mTrainingPlayer = mSquad.Player;
        if (!IgnoreCost)
        {
            for (int i = 0; i < trainTypes.Count; ++i)
            {
                if (!mTrainingPlayer.PayResourceAmount(trainTypes[i].Cost))
                {
                    return false;
                }
            }
        }
        mTrainTypes.AddRange(trainTypes);
        mHeroSquad = heroSquad;
        BeginTimer(mTrainTypes[0].TrainTime);
        return true;
    }

    public bool Start(FResearch research)
    {
        if (base.Start() == false || research == null)
        {
            return false;
        }
        mTrainingPlayer = mSquad.Player;
        if (!IgnoreCost && !mTrainingPlayer.PayResourceAmount(research.Cost))
        {
            return false;
        }
        mResearch = research;
        BeginTimer(research.TrainTime);
        return true;
    }

    public bool StartUpgrade(FItemType newItemType, FPlayer player)
    {
        if (base.Start() == false || newItemType == null)
        {
            return false;
        }
        mTrainingPlayer = player;
        if (!IgnoreCost && !mTrainingPlayer.PayResourceAmount(newItemType.Cost))
        {
            return false;
        }
        mUpgradeType = newItemType;
        BeginTimer(newItemType.TrainTime);
        return true;
    }

    protected void BeginTimer(float time)
    {
        mTrainTime = InstaTrain ? 0f : time;
        mTimer = mTrainTime;
        mActive = true;
    }

    public int GetNumberOfTrainsForTypeAndPlayer(FItemType it, FPlayer trainingPlayer)
    {
        if (trainingPlayer != mTrainingPlayer)
        {
            return 0;
        }
        return mTrainTypes.FindAll(t => t == it).Count;
    }

    public FItemType GetCurrentTrainType()
    {
        return mTrainTypes.Count > 0 ? mTrainTypes[0] : mUpgradeType;
    }

    /// <summary>
    /// From 0 at the start of the current item to 1 when it is done.
    /// </summary>
    public float GetCurrentTrainProgress()
    {
        if (mTrainTime <= FUtil.Epsilon)
        {
            return 1f;
        }
        return Mathf.Clamp01(1f - mTimer / mTrainTime);
    }

    public override void Update(float deltaTime)
    {
        if (!mActive || mPaused || IsComplete)
        {
            return;
        }
        mTimer -= deltaTime;
        if (mTimer > 0f)
        {
            return;
        }
        if (mResearch != null)
        {
            mResearch.Apply();
            mResult = Results.Success;
        }
        else if (mUpgradeType != null)
        {
            string reason;
            FSquad upgraded;
            mResult = FApp.World.UpgradeSquad(mSquad, mUpgradeType, mTrainingPlayer, false, true, false, false, out reason, out upgraded) ? Results.Success : Results.Failure;
        }
        else
        {
            FinishTrainItem(mTrainTypes[0]);
            mTrainTypes.RemoveAt(0);
            if (mTrainTypes.Count == 0)
            {
                mResult = Results.Success;
            }
            else
            {
                BeginTimer(mTrainTypes[0].TrainTime);
            }
        }
    }

    /// <summary>
    /// A unit joins the hero squad while it lives; anything else comes out as a new squad in
    /// front of the training one.
    /// </summary>
    protected void FinishTrainItem(FItemType type)
    {
        Vector3 spawnPosition = mSquad.Position + mSquad.Facing * (mSquad.Type.PlacementSize.x + FTerrain.cTerrainTileSize.x);
        if (mHeroSquad != null && mHeroSquad.Alive && type.Items.Count == 0)
        {
            FApp.World.CreateUnit(type, spawnPosition, mTrainingPlayer, mHeroSquad);
            return;
        }
        FApp.World.CreateSquad(type, mTrainingPlayer, spawnPosition, mSquad.Facing);
    }
}
