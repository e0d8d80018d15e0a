/*
 * Handles touch input on the world camera. A tap goes to a squad or, if none is hit, to a terrain
 * point. The camera can also be centred on a squad or nudged to bring one into view. Tap handling
 * builds a relationship priority order, gets candidate squads from the base class and drops
 * editor-protected ones. It then moves a squad the selected player squad can work on to the front
 * and taps the first non-null one. The camera helpers use safe-zone offsets and bounds from
 * CalculateLookAtPosBoundaries, which projects screen points onto the terrain.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

public class FWorldTouchableInterface : FCameraTouchableInterface
{
    public FWorldTouchableInterface(Camera camera)
        : base(camera)
    {
        mStartZoomDistance = 55.0f;
    }

    public override int TouchPriority
    {
        get { return -100000; }
    }

    /// <summary>
    /// True only when the world reports a controlled player squad selection that holds at least one
    /// non-building squad; an empty list or an all-building selection returns false.
    /// </summary>
    protected bool IsControlPlayerSquadSelected()
    {
        if (FApp.World == null)
        {
            return false;
        }

        if (!FApp.World.IsControlPlayerSquadSelected())
        {
            return false;
        }

        if (FApp.World.SelectedSquads == null)
        {
            return false;
        }

        bool onlyBuildings = true;
        for (int i = 0; i < FApp.World.SelectedSquads.Count; ++i)
        {
            FSquad squad = FApp.World.SelectedSquads[i];
            if (!squad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Building))
            {
                onlyBuildings = false;
                break;
            }
        }

        return !onlyBuildings;
    }
    
    protected override void TapHandler(Vector3 screenPos)
    {
        SquadRelationships[] computedRelations = null;

        // With a military squad first in the selection, enemies come right after own squads in the
        // order passed to the lookup; otherwise allies come before enemies.
        if (IsControlPlayerSquadSelected() && FApp.World.SelectedSquads[0].IsType("MilitarySquad"))
        {
            // Attacking
            computedRelations = new SquadRelationships[6];
            computedRelations[0] = SquadRelationships.SelfSquad;
            computedRelations[1] = SquadRelationships.SelfBuilding;
            computedRelations[2] = SquadRelationships.EnemySquad;
            computedRelations[3] = SquadRelationships.EnemyBuilding;
            computedRelations[4] = SquadRelationships.AllySquad;
            computedRelations[5] = SquadRelationships.AllyBuilding;
        }
        else
        {
            // Not attacking
            computedRelations = new SquadRelationships[6];
            computedRelations[0] = SquadRelationships.SelfSquad;
            computedRelations[1] = SquadRelationships.SelfBuilding;
            computedRelations[2] = SquadRelationships.AllySquad;
            computedRelations[3] = SquadRelationships.AllyBuilding;
            computedRelations[4] = SquadRelationships.EnemySquad;
            computedRelations[5] = SquadRelationships.EnemyBuilding;
        }

        List<FSquad> squadPriorities;
        // Base-class overload that fills a list of candidates for these relationships; it is
        // separate from the one-argument overload below.
        GetSquadAtScreenPos(screenPos, computedRelations, out squadPriorities);

        if (squadPriorities != null)
        {
            // Only edit allowed squads
            if (FApp.HUD.PageBattlegroundEditor.On ||
                FApp.World.MapType == FWorld.MapSubtype.BattlegroundEdit)
            {
                int num = squadPriorities.Count;
                // Walking backwards keeps the remaining indices valid while squads with PlayerID 0
                // are removed.
                for (int i = num - 1; i >= 0; --i)
                {
                    if (squadPriorities[i].PlayerID == 0)
                    {
                        squadPriorities.RemoveAt(i);
                    }
                }
            }
        }

        // May swap one candidate to index 0 so the loop below taps it first.
        if (squadPriorities != null && IsControlPlayerSquadSelected())
        {
            CheckForWorkableSquad(squadPriorities);
        }

        // Only the first non-null candidate gets a tap, and the ground tap is then skipped by the
        // return.
        if (squadPriorities != null)
        {
            for (int i = 0; i < squadPriorities.Count; ++i)
            {
                if (squadPriorities[i] != null)
                {
                    FApp.World.TapOnSquad(squadPriorities[i]);
                    return;
                }
            }
        }

        // Reached when no candidate exists; a tap that misses the terrain does nothing.
        Vector3 collisionPoint = new Vector3(0, 0, 0);
        if (FApp.World.RaycastScreenPosToTerrain(screenPos, out collisionPoint))
        {
            FApp.World.TapOnGround(collisionPoint);
        }
    }

    /// <summary>
    /// Moves the first suitable candidate to index 0 and stops. A suitable candidate is one the
    /// first selected squad is not already working on and can either collect (a cache of a type it
    /// can collect) or attack (an attackable non-ally, only for a MilitarySquad). Example: with a
    /// military squad selected and an attackable enemy at index 1, [ally building, enemy] becomes
    /// [enemy, ally building].
    /// </summary>
    protected void CheckForWorkableSquad(List<FSquad> squadPriorities)
    {
        if (FApp.World == null)
        {
            return;
        }

        if (!FApp.World.IsControlPlayerSquadSelected())
        {
            return;
        }

        if (FApp.World.SelectedSquads == null || FApp.World.SelectedSquads.Count <= 0)
        {
            return;
        }

        if (squadPriorities == null)
        {
            return;
        }

        FSquad playerSquad = FApp.World.SelectedSquads[0];
        if (playerSquad == null)
        {
            return;
        }

        for (int i = 0; i < squadPriorities.Count; ++i)
        {
            if (squadPriorities[i] != null)
            {
                // Targets already being worked on are never moved to the front.
                if (playerSquad.IsWorkingOnSquad(squadPriorities[i]))
                {
                    continue;
                }

                bool usePriority = false;

                bool isCache = squadPriorities[i].IsType(FApp.ItemTypeManager.AbstractTypeIDs.Cache);
                if (isCache)
                {
                    bool canCollect = playerSquad.CanCollect(squadPriorities[i].Type);
                    if (canCollect)
                    {
                        usePriority = canCollect;
                    }
                }

                // Allies are never treated as attack targets, even when their type is attackable.
                bool isAttackable = squadPriorities[i].IsAttackableType();
                if (isAttackable && playerSquad.Player.IsAlly(squadPriorities[i].PlayerID))
                {
                    isAttackable = false;
                }

                if (isAttackable && playerSquad.IsType("MilitarySquad"))
                {
                    usePriority = true;
                }

                if (usePriority)
                {
                    FSquad temp = squadPriorities[0];
                    squadPriorities[0] = squadPriorities[i];
                    squadPriorities[i] = temp;
                    return;
                }
            }
        }
    }

    protected override void ShowLetterBoxHandler()
    {
        FApp.HUD.PageGame.ShowSquadPowerUI(true);
    }
    
    public override void SetCameraPos(Vector3 pos)
    {
        FApp.World.SetCameraPos(pos);
    }

    /// <summary>
    /// Does nothing while a camera fly is running, unless the base class allows movement. A squad
    /// above the ground is first slid along the view direction down to y = 0. Example: a camera
    /// looking 45° down gives mul ≈ 0.707, so a squad at y = 2 moves 2.83 along forward, which
    /// lowers y by exactly 2.
    /// </summary>
    public void CenterCameraOnSquad(FSquad squad)
    {
        if (squad == null)
        {
            return;
        }
        FWorld world = FApp.World;
        if (world == null)
        {
            return;
        }
        if (mFlyingData.Count > 0 && !IsCameraMovementAllowed())
        {
            return;
        }

        Vector3 position = squad.Position;
        if (Mathf.Abs(position.y) > FUtil.Epsilon)
        {
            //position.y == 0.0f expected, since squad position is terrain centric
            //tweaking the path to lookAt only if the squad appears to not be on terrain
            Vector3 cameraForward = mCamera.transform.forward; //this is the camera's looking direction, and its y value should be same as how much dirPointingToTerrain.y should be
            cameraForward.Normalize();
            float mul = Vector3.Dot(cameraForward, new Vector3(0.0f, -1.0f, 0.0f)); //this direction leads to planeY, the resulting y value of moving squad.Position.y in cameraForward
                                                                                  //if the mul < 0.0f, that means the cameraForward is opposite of the target path, would correct it but the path will not exist anyway.
            if (mul < FUtil.Epsilon)
            {
                return;
            }
            float distYtoExtendHeading = (position.y) / mul; //this is how far the length cameraForward should be so we move an equivalent magnitude y value to what squad.Position.y is
            Vector3 extendHeading = (cameraForward * distYtoExtendHeading);
            position += extendHeading;
        }
        CenterCameraOnPoint(position, cFlyingDuration);
    }

    /// <summary>
    /// Leaves the camera alone when the squad already lies inside the screen safe zone. Otherwise
    /// it shifts the look-at point by the amount the squad lies outside the zone on each axis.
    /// </summary>
    public void MoveCameraSoSquadOnscreen(FSquad squad)
    {
        if (squad == null)
        {
            return;
        }
        FWorld world = FApp.World;
        if (world == null)
        {
            return;
        }
        Vector3 position = squad.Position;
        if (Mathf.Abs(position.y) > FUtil.Epsilon)
        {
            //position.y == 0.0f expected, since squad position is terrain centric
            //tweaking the path to lookAt only if the squad appears to not be on terrain
            Vector3 cameraForward = mCamera.transform.forward; //this is the camera's looking direction, and its y value should be same as how much dirPointingToTerrain.y should be
            cameraForward.Normalize();
            float mul = Vector3.Dot(cameraForward, new Vector3(0.0f, -1.0f, 0.0f)); //this direction leads to planeY, the resulting y value of moving squad.Position.y in cameraForward
                                                                                  //if the mul < 0.0f, that means the cameraForward is opposite of the target path, would correct it but the path will not exist anyway.
            if (mul < FUtil.Epsilon)
            {
                return;
            }
            float distYtoExtendHeading = (position.y) / mul; //this is how far the length cameraForward should be so we move an equivalent magnitude y value to what squad.Position.y is
            Vector3 extendHeading = (cameraForward * distYtoExtendHeading);
            position += extendHeading;
        }
        Vector3 lookAtPoint;
        float y;
        // Quietly gives up when the camera's current look-at point on the terrain cannot be found.
        if (!this.GetLookAtTerrainPoint(out lookAtPoint, out y))
        {
            return;
        }
        //lets calculate distance on X-axis
        float distX = position.x - lookAtPoint.x;
        float distZ = position.z - lookAtPoint.z;
        float sizeCorrection = 0.0f;
        float sizeCorrectionZ = 0.0f;
        // The zone widths come from doubling the x offsets of the bottom-left and top-right safe
        // points from the centre, with the bottom-left one negated; they give the allowed width
        // along the bottom and top edges.
        float zoneWidthMin = (mTerrainSafeZoneOffsetMin.x * -2.0f);
        float zoneWidthMax = (mTerrainSafeZoneOffsetMax.x * 2.0f);
        float zoneWidth = zoneWidthMin;

        if (distZ > mTerrainSafeZoneOffsetMax.y)
        {
            sizeCorrectionZ = distZ - mTerrainSafeZoneOffsetMax.y;
            zoneWidth = zoneWidthMax;
        }
        else if (distZ < mTerrainSafeZoneOffsetMin.y)
        {
            //more sizeCorrectionZ but zoneWidth has smallest value
            sizeCorrectionZ = distZ - mTerrainSafeZoneOffsetMin.y;
            zoneWidth = zoneWidthMin;
        }
        else
        {
            // Between the two edges the allowed width is interpolated by depth. Example: min.y =
            // -10, max.y = 20 and distZ = 5 give lerpedAmt 0.5, halfway between the two widths.
            float lerpedAmt = (distZ - mTerrainSafeZoneOffsetMin.y) / (mTerrainSafeZoneOffsetMax.y - mTerrainSafeZoneOffsetMin.y);
            zoneWidth = Mathf.Lerp(zoneWidthMin, zoneWidthMax, lerpedAmt);
        }
        // Example: a zoneWidth of 40 allows distX in [-20, 20]; distX = 25 gives sizeCorrection 5,
        // so the look-at point moves 5 units toward the squad.
        float halfZoneWidth = zoneWidth * 0.5f;
        if (distX < -halfZoneWidth)
        {
            sizeCorrection = distX + halfZoneWidth;
        }
        else if (distX > halfZoneWidth)
        {
            sizeCorrection = distX - halfZoneWidth;
        }
        if (Mathf.Abs(sizeCorrection) < FUtil.Epsilon && Mathf.Abs(sizeCorrectionZ) < FUtil.Epsilon)
        {
            return; //current squad position is acceptable
        }

        // Moves the current look-at point only by the overflow, not all the way to the squad.
        Vector3 returnPos = lookAtPoint + new Vector3(sizeCorrection, 0.0f, sizeCorrectionZ);
        CenterCameraOnPoint(returnPos, cFlyingDuration);
    }

    /// <summary>
    /// Returns the squad of the unit whose GameObject the units raycast hits, found by a linear
    /// search of the world's units; null if nothing is hit or no unit matches.
    /// </summary>
    public FSquad GetSquadAtScreenPos(Vector3 screenPos)
    {
        if (FApp.World == null)
        {
            return null;
        }

        GameObject hitGo = null;
        if (FApp.World.RaycastScreenPosToUnits(screenPos, out hitGo))
        {
            for (int i = 0; i < FApp.World.Units.Count; ++i)
            {
                FUnit unit = FApp.World.Units[i];
                if (unit.GO == hitGo)
                {
                    return unit.Squad;
                }
            }
        }

        return null;
    }

    protected override bool RaycastScreenPosToSurface(Vector3 screenPoint, out Vector3 collisionPoint)
    {
        if(FApp.World == null)
        {
            collisionPoint = Vector3.zero;
            return false;
        }
        // If the terrain raycast misses, a direct screen-to-terrain conversion is tried instead.
        bool result = FApp.World.RaycastScreenPosToTerrain(screenPoint, out collisionPoint);
        if (!result)
        {
            result = FApp.World.ConvertScreenPosToTerrainPos(screenPoint, out collisionPoint);
        }
        return result;
    }

    /// <summary>
    /// Sets the camera look-at limits in two passes. The first pass uses the terrain extents with a
    /// chunk-size margin. The second recomputes them from the on-screen terrain size, but only if
    /// five screen points project onto the terrain; an early return keeps the first-pass values.
    /// </summary>
    protected override void CalculateLookAtPosBoundaries()
    {
        if(FApp.World == null)
        {
            return;
        }

        float west;
        float east;
        float south;
        float north;
        FApp.World.Terrain.GetTerrainExtents(out west, out east, out south, out north);
        // Soft bounds shrink the terrain by one chunk on each side and are given as origin plus
        // size.
        mLookAtPosBoundaries.Set(west + FTerrain.cTerrainChunkSize.x, south + FTerrain.cTerrainChunkSize.z, east - west - 2.0f * FTerrain.cTerrainChunkSize.x, north - south - 2.0f * FTerrain.cTerrainChunkSize.z);
        // Hard bounds move the origin out by cHardBoundsChunkMargin chunks, while the size always
        // grows by three chunks whatever that margin is.
        mHardLookAtPosBoundaries.Set(west - FTerrain.cTerrainChunkSize.x * cHardBoundsChunkMargin, south - FTerrain.cTerrainChunkSize.z * cHardBoundsChunkMargin, east - west + 3.0f * FTerrain.cTerrainChunkSize.x, north - south + 3.0f * FTerrain.cTerrainChunkSize.z);

        Vector3 screenPoint = new Vector3(0, 0, 0);
        Vector3 screenExtents = new Vector3(Futile.Screen.PixelWidth, Futile.Screen.PixelHeight, 0);
        Vector3 collisionPoint;
        if(!FApp.World.ConvertScreenPosToTerrainPos(screenPoint, out collisionPoint))
        {
            return;
        }
        Vector3 terrainExtents;
        if (!FApp.World.ConvertScreenPosToTerrainPos(screenExtents, out terrainExtents))
        {
            return;
        }
        // Terrain distance covered by the whole screen, from the bottom-left pixel to the
        // top-right pixel.
        float terrainScreenWidth = terrainExtents.x - collisionPoint.x;
        float terrainScreenHeight = terrainExtents.z - collisionPoint.z;
        mTerrainSizeOnScreen = new Vector2(terrainScreenWidth, terrainScreenHeight);

        // Safe-zone inset in pixels from each screen edge.
        float safeZoneX = 200;
        float safeZoneY = 175;
        Vector3 screenPointMin = new Vector3(safeZoneX, safeZoneY, 0);
        Vector3 screenPointMiddle = new Vector3(Futile.Screen.PixelWidth * 0.5f, Futile.Screen.PixelHeight * 0.5f, 0);
        Vector3 screenPointMax = new Vector3(Futile.Screen.PixelWidth - safeZoneX, Futile.Screen.PixelHeight - safeZoneY, 0);

        Vector3 collisionPointMin;//bottom left
        if (!FApp.World.ConvertScreenPosToTerrainPos(screenPointMin, out collisionPointMin))
        {
            return;
        }
        Vector3 collisionPointMiddle;//middle
        if (!FApp.World.ConvertScreenPosToTerrainPos(screenPointMiddle, out collisionPointMiddle))
        {
            return;
        }
        Vector3 collisionPointMax;//top right
        if (!FApp.World.ConvertScreenPosToTerrainPos(screenPointMax, out collisionPointMax))
        {
            return;
        }

        // Offsets of the inset corners from the terrain point under the screen centre, read by
        // MoveCameraSoSquadOnscreen.
        mTerrainSafeZoneOffsetMin.Set(collisionPointMin.x - collisionPointMiddle.x, collisionPointMin.z - collisionPointMiddle.z);
        mTerrainSafeZoneOffsetMax.Set(collisionPointMax.x - collisionPointMiddle.x, collisionPointMax.z - collisionPointMiddle.z);

        // Example: if the screen covers 80 terrain units across, the look-at point stays at least
        // 20 units in from the west and east edges.
        float offX = 0.25f * terrainScreenWidth;
        float offZ = 0.25f * terrainScreenHeight;
        mLookAtPosBoundaries.Set(west + offX, south + offZ, east - west - 2.0f * offX, north - south - 2.0f * offZ);

        // Negative offsets push the hard bounds outward. With the same 80-unit span they reach 40
        // beyond each edge, making the width 80 larger.
        float offXRestore = -0.5f * terrainScreenWidth;
        float offZRestore = -0.5f * terrainScreenHeight;
        mHardLookAtPosBoundaries.Set(west + offXRestore, south + offZRestore, east - west - 2.0f * offXRestore, north - south - 2.0f * offZRestore);
    }
}
