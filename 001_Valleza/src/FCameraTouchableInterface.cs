using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a camera that looks at a surface with the first finger: a drag pans the point it looks
/// at, kept within the hard bounds; a touch that ends where it began is a tap, which subclasses
/// handle. CenterCameraOnPoint flies the camera to a point over a time.
/// </summary>
public class FCameraTouchableInterface : FSingleTouchableInterface
{
    /// <summary>
    /// How a squad stands to the human player, in the order a tap may prefer them.
    /// </summary>
    public enum SquadRelationships
    {
        SelfSquad,
        SelfBuilding,
        AllySquad,
        AllyBuilding,
        EnemySquad,
        EnemyBuilding
    }

    /// <summary>
    /// How far, in pixels, a finger may move and still tap.
    /// </summary>
    public const float cTapDistance = 10f;
    public const float cFlyingDuration = 0.5f;
    /// <summary>
    /// How many terrain chunks the hard bounds reach past the soft ones.
    /// </summary>
    public const float cHardBoundsChunkMargin = 1.5f;

    /// <summary>
    /// A flight of the camera's look-at point.
    /// </summary>
    protected class FlyingData
    {
        public Vector3 From;
        public Vector3 To;
        public float Duration;
        public float Time;
    }

    protected Camera mCamera;
    protected List<FlyingData> mFlyingData = new List<FlyingData>();
    protected Rect mLookAtPosBoundaries;
    protected Rect mHardLookAtPosBoundaries;
    protected Vector2 mTerrainSafeZoneOffsetMin;
    protected Vector2 mTerrainSafeZoneOffsetMax;
    protected Vector2 mTerrainSizeOnScreen;
    protected float mStartZoomDistance;
    protected Vector2 mTouchStart;
    protected Vector2 mLastTouch;
    protected bool mDragging;
    protected bool mBoundariesCalculated;

    public FCameraTouchableInterface(Camera camera)
    {
        mCamera = camera;
    }

    public virtual int TouchPriority { get { return 0; } }
    public FNode SingleTouchableNode { get { return null; } }
    public bool WantAdditionalTouches { get { return false; } }

    public bool HandleSingleTouchBegan(FTouch touch)
    {
        mTouchStart = touch.RawPosition;
        mLastTouch = touch.RawPosition;
        mDragging = false;
        return true;
    }

    public void HandleSingleTouchMoved(FTouch touch)
    {
        if (!mDragging && (touch.RawPosition - mTouchStart).magnitude > cTapDistance)
        {
            mDragging = true;
            mFlyingData.Clear();
        }
        if (mDragging && IsCameraMovementAllowed())
        {
            Vector3 from, to, lookAt;
            float y;
            if (RaycastScreenPosToSurface(mLastTouch, out from) && RaycastScreenPosToSurface(touch.RawPosition, out to) &&
                GetLookAtTerrainPoint(out lookAt, out y))
            {
                SetCameraPos(ClampToBoundaries(lookAt - (to - from)));
            }
        }
        mLastTouch = touch.RawPosition;
    }

    public void HandleSingleTouchEnded(FTouch touch)
    {
        if (!mDragging)
        {
            TapHandler(touch.RawPosition);
        }
        mDragging = false;
    }

    public void HandleSingleTouchCanceled(FTouch touch)
    {
        mDragging = false;
    }

    public void HandleAdditionalTouch(FTouch touch)
    {
    }

    /// <summary>
    /// For each relation in turn, the squad of that relation seen nearest the screen pixel within
    /// the tap radius, or null when there is none; null for all when nothing is there.
    /// </summary>
    protected void GetSquadAtScreenPos(Vector3 screenPos, SquadRelationships[] relations, out List<FSquad> squadPriorities)
    {
        squadPriorities = null;
        FWorld world = FApp.World;
        if (world == null || relations == null)
        {
            return;
        }
        List<FSquad> nearest = new List<FSquad>();
        List<float> distances = new List<float>();
        foreach (SquadRelationships relation in relations)
        {
            nearest.Add(null);
            distances.Add(FWorld.cTapRadius);
        }
        foreach (FUnit unit in world.Units)
        {
            if (!unit.Alive || unit.Squad == null || !unit.Squad.Alive)
            {
                continue;
            }
            Vector3 pixel = mCamera.WorldToScreenPoint(unit.Position);
            float distance = new Vector2(pixel.x - screenPos.x, pixel.y - screenPos.y).magnitude;
            int index = System.Array.IndexOf(relations, GetRelationship(unit.Squad));
            if (index >= 0 && distance <= distances[index])
            {
                distances[index] = distance;
                nearest[index] = unit.Squad;
            }
        }
        if (nearest.Exists(s => s != null))
        {
            squadPriorities = nearest;
        }
    }

    protected SquadRelationships GetRelationship(FSquad squad)
    {
        FPlayer player = FApp.World.ControlPlayer;
        bool building = squad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Building);
        if (player != null && squad.Player == player)
        {
            return building ? SquadRelationships.SelfBuilding : SquadRelationships.SelfSquad;
        }
        if (player != null && player.IsAlly(squad.PlayerID))
        {
            return building ? SquadRelationships.AllyBuilding : SquadRelationships.AllySquad;
        }
        return building ? SquadRelationships.EnemyBuilding : SquadRelationships.EnemySquad;
    }

    protected virtual void TapHandler(Vector3 screenPos)
    {
    }

    protected virtual void ShowLetterBoxHandler()
    {
    }

    public virtual void SetCameraPos(Vector3 pos)
    {
        mCamera.transform.position = pos;
    }

    protected virtual bool RaycastScreenPosToSurface(Vector3 screenPoint, out Vector3 collisionPoint)
    {
        collisionPoint = Vector3.zero;
        return false;
    }

    protected virtual void CalculateLookAtPosBoundaries()
    {
    }

    /// <summary>
    /// The camera moves by hand only while it is not flying.
    /// </summary>
    protected bool IsCameraMovementAllowed()
    {
        return mFlyingData.Count == 0;
    }

    /// <summary>
    /// The surface point at the centre of the screen, and the camera's height over it.
    /// </summary>
    protected bool GetLookAtTerrainPoint(out Vector3 lookAt, out float y)
    {
        y = 0f;
        if (!RaycastScreenPosToSurface(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), out lookAt))
        {
            return false;
        }
        y = mCamera.transform.position.y - lookAt.y;
        return true;
    }

    protected Vector3 ClampToBoundaries(Vector3 lookAt)
    {
        if (!mBoundariesCalculated)
        {
            mBoundariesCalculated = true;
            CalculateLookAtPosBoundaries();
        }
        if (mHardLookAtPosBoundaries.width > 0f && mHardLookAtPosBoundaries.height > 0f)
        {
            lookAt.x = Mathf.Clamp(lookAt.x, mHardLookAtPosBoundaries.xMin, mHardLookAtPosBoundaries.xMax);
            lookAt.z = Mathf.Clamp(lookAt.z, mHardLookAtPosBoundaries.yMin, mHardLookAtPosBoundaries.yMax);
        }
        return lookAt;
    }

    /// <summary>
    /// Flies the point the camera looks at to the given one over the duration; the flight is
    /// stepped by Update.
    /// </summary>
    public void CenterCameraOnPoint(Vector3 point, float duration)
    {
        Vector3 lookAt;
        float y;
        if (!GetLookAtTerrainPoint(out lookAt, out y))
        {
            return;
        }
        mFlyingData.Clear();
        mFlyingData.Add(new FlyingData { From = lookAt, To = ClampToBoundaries(point), Duration = duration });
    }

    public void Update(float deltaTime)
    {
        if (mFlyingData.Count == 0)
        {
            return;
        }
        FlyingData flight = mFlyingData[0];
        flight.Time += deltaTime;
        float t = flight.Duration > FUtil.Epsilon ? Mathf.Clamp01(flight.Time / flight.Duration) : 1f;
        SetCameraPos(Vector3.Lerp(flight.From, flight.To, t));
        if (t >= 1f)
        {
            mFlyingData.RemoveAt(0);
        }
    }
}
