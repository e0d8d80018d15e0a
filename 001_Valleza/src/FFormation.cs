using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FFormation
{
    /// <summary>
    /// Zero spacing packs units edge to edge at the largest unit's size.
    /// </summary>
    private const float cDefaultSpacing = 0f;
	
	public enum Types
	{
		Line = 0, // Multiple rows
		Pyramid = 1, // Multiple rows, capacity 1 per row that increases by one per row
		Circle = 2,
		MeleeCircle = 3
	}

    public Types Type { get; set; }
	public float Radius
	{
		get { return mRadius; }
	}
	
	protected Vector3 mPosition;
	protected Vector3 mFacing;
	protected float mRadius;
	
	protected List <Vector3> mOffsets;

	public class ForwardComparer : IComparer<Vector3>
	{
		public ForwardComparer ()
		{
		}
		public int Compare(Vector3 a, Vector3 b)
		{
			// Larger z sorts first, so the most forward offset comes first.
			if (a.z > b.z)
			{
				return -1;
			}
			if (a.z < b.z)
			{
				return 1;
			}
			return 0;
		}
	}
	protected static ForwardComparer mForwardComparer = new ForwardComparer ();
	
	
	public FFormation()
	{
		
	}
	
	public void Create(
		Vector3 pos, 
		Vector3 facing,
		Types type, 
		float size, 
		float spacing,
		List <Vector3> startPositions,
		List <Vector3> formationPositions, 
		List <int> assignments)
	{
		Init(pos, facing, startPositions.Count, type, size, spacing);
		CalculatePositionsAndAssignments(startPositions, formationPositions, assignments, true);
	}
	
	public void Create(FSquad squad,
		List <Vector3> formationPositions, 
		List <int> assignments)
	{
        

        // A lone unit stands on the squad position in slot 0, and no layout is computed.
        if (squad.Units.Count == 1)
        {
			if (mOffsets == null)
			{
				mOffsets = new List <Vector3> ();
			}
			mOffsets.Add (Vector3.zero);
			formationPositions.Add (squad.Position);
			assignments.Add (0);
			return;
        }
		

		List <Vector3> startPositions = new List <Vector3> ();
		squad.GetUnitPositions (startPositions);
		
		float unitSize = 0.0f;
		for (int i = 0; i < squad.Units.Count; ++i)
		{
			// Slots are sized for the widest unit, so mixed squads never overlap at the default
			// zero spacing.
			unitSize = Mathf.Max (unitSize, squad.Units [i].Unit.Type.PlacementSize.x);
		}

		if (squad.Type.FormationType == Types.MeleeCircle)
        {
			List <int> melees = new List <int> ();
			List <int> rangeds = new List <int> ();
			for (int i = 1; i < squad.Units.Count; ++i) // Skip index 0, the hero.
			{
				FUnit unit = squad.Units[i].Unit;
				if (unit.Type.Melee)
				{
					melees.Add (i);
				}
				else
				{
					rangeds.Add (i);
				}
			}
			
			int numRanged = rangeds.Count;

			// Init has no MeleeCircle branch, so here it only records position, facing and type.
			// The offsets come from the next call.
			Init (squad.Position, squad.Facing, startPositions.Count, squad.Type.FormationType, unitSize, cDefaultSpacing);
			CalculateOffsetsSimpleMeleeCircle (startPositions.Count - numRanged, numRanged, unitSize, cDefaultSpacing);
			ComputeFormationPositions (formationPositions);

			for (int i = 0; i < startPositions.Count; ++i) {
				assignments.Add (i);
			}

			// Example: hero + 3 melee + 2 ranged gives 5 ring slots. Melees are matched to slots
			// 1..3 and ranged to slots 4..5, with the hero pinned to slot 0 by the identity fill.
			int numMelees = startPositions.Count - numRanged - 1;
			
			List <int> forwardPositions = new List <int> ();
			for (int i = 0; i < numMelees; ++i)
			{
				forwardPositions.Add (i + 1); // Start at 1 to skip the hero
			}
			
			AssignSection (melees, forwardPositions, startPositions, formationPositions, assignments);
			
			List <int> rearPositions = new List <int> ();
			for (int i = 0; i < numRanged; ++i)
			{
				rearPositions.Add (numMelees + 1 + i); // Start at 1 to skip the hero
			}
			
			AssignSection (rangeds, rearPositions, startPositions, formationPositions, assignments);
        }
		else
		{		
	        Init (squad.Position, squad.Facing, startPositions.Count, squad.Type.FormationType, unitSize, cDefaultSpacing);
			CalculatePositionsAndAssignments(startPositions, formationPositions, assignments, true);
		}

	}
	
	protected void Init(Vector3 pos, Vector3 facing, int numPositions, Types type, float entitySize, float spacing)
	{
		mPosition = pos;
		mFacing = facing;
		mRadius = 0.0f;
		
		Type = type;

		if (Type == Types.Line)
		{
			// Capacity equals the position count, so a Line is always a single row.
			CalculateOffsetsRows (numPositions, entitySize, spacing, numPositions);
		}
		else if (Type == Types.Pyramid)
		{
			CalculateOffsetsRows (numPositions, entitySize, spacing, 1);
		}
		else if (Type == Types.Circle)
		{
			CalculateOffsetsCircle (numPositions, entitySize, spacing);
		}
	}
	
	// Just a basic algorithmic placement of points to convert to world space offsets.
	protected void CalculateOffsetsRows(int numPositions, float size, float spacing, int rowCapacity)
	{
		if (mOffsets == null)
		{
			mOffsets = new List <Vector3> ();
		}
		
		mOffsets.Clear ();
		
		int remainingPositions = numPositions;
		int rowsPositions = Math.Min (rowCapacity, remainingPositions);
		
		int maxRowPositions = rowsPositions;
		
		// Even rows start half a step right so they end up centred. X then alternates sides: odd
		// rows give 0, d, -d, 2d…; even rows give d/2, -d/2, 3d/2…, where d = size + spacing.
		float nextX = 0.0f;
		if (rowsPositions % 2 == 0)
		{
			nextX = (spacing + size) * 0.5f;
		}
		else
		{
			nextX = 0.0f;
		}
		
		float nextZ = 0.0f;
		while (remainingPositions > 0)
		{
			Vector3 offset;
			offset.x = nextX;
			offset.y = 0.0f;
			offset.z = nextZ;
			
			mOffsets.Add (offset);
			
			if (nextX <= 0.0f)
			{
				nextX = -nextX + spacing + size;
			}
			else
			{
				nextX = -nextX;
			}
			remainingPositions--;
			rowsPositions--;
			if (rowsPositions <= 0)
			{
				// Capacity grows by one per row: Pyramid (starting at 1) gets rows of 1, 2, 3…,
				// and each row steps one d back in -z.
				rowCapacity++;
				rowsPositions = Math.Min (rowCapacity, remainingPositions);
				maxRowPositions = Math.Max (maxRowPositions, rowsPositions);
				if (rowsPositions % 2 == 0)
				{
					nextX = (spacing + size) * 0.5f;
				}
				else
				{
					nextX = 0.0f;
				}
				nextZ -= spacing + size;
			}
		}
		
		// Half the widest row. Example: a 6-unit Pyramid with size 1 and spacing 0 has rows 1, 2,
		// 3, so the radius is 1.5.
		mRadius = (maxRowPositions * (size + spacing)) * 0.5f;
	}
	
	protected void CalculateOffsetsCircle (int numPositions, float size, float spacing)
	{
		if (mOffsets == null)
		{
			mOffsets = new List <Vector3> ();
		}
		
		mOffsets.Clear (); 
		
		if (numPositions <= 0)
		{
			return;
		}
		
		mOffsets.Add (Vector3.zero); // Add a zero position for our 0 unit.
		
		int nonZero = numPositions - 1; // We've already added our zero, so subtract 1 for our calculations
		
		// (Dist between parallel sides of a square) / (Num spaces + num occupied spots on circumference)
		
		float circumference = ((nonZero * size) + ((nonZero - 1) * spacing));
		// The ring radius is the length of the ring units laid side by side divided by 2π, floored
		// at one unit step. Example: 7 positions, size 1, spacing 0 give 6 ring units, 6/2π ≈
		// 0.95, clamped to 1.
		float back = circumference / (2.0f * Mathf.PI);

		back = Mathf.Max (back, size + spacing); // Make sure this is large enough.
		mRadius = back;
		
		// Nice and simple.
		
		float deltaAngle = 2.0f * Mathf.PI / nonZero;
		
		float angle = 0.0f;
		if (nonZero > 2)
		{
			// π/2 is local +z, which LookRotation turns toward the facing, so the first ring slot
			// is straight ahead.
			angle = Mathf.PI / 2;
		}
		
		for (int i = 0; i < nonZero; ++i)
		{
			float nextAngle = angle + deltaAngle * i;
			
			Vector3 next = Vector3.zero; // Note that our GetRelativeVectors shuffle things around so the x/z plane is at our disposal.
			next.x = Mathf.Cos(nextAngle);
			next.z = Mathf.Sin(nextAngle);
			next *= back;
			
			mOffsets.Add (next);
		}
	}
	
	// Topmost first
	protected void CalculateOffsetsSimpleMeleeCircle(int numHeroAndMeleePositions, int numRanged, float size, float spacing)
	{
		if (mOffsets == null) 
		{
			mOffsets = new List<Vector3> ();
		}
		
		mOffsets.Clear ();
		
		if (numHeroAndMeleePositions <= 0) 
		{
			return;
		}
		
		mOffsets.Add (Vector3.zero); // Add a zero position for our 0 unit.
		
		int numOffsetPositions = numHeroAndMeleePositions + numRanged - 1;
		
		// (Dist between parallel sides of a square) / (Num spaces + num occupied spots on circumference)
		
		float circumference = ((numOffsetPositions * size) + ((numOffsetPositions - 1) * spacing));
		float back = circumference / (2.0f * Mathf.PI);
		
		back = Mathf.Max (back, size + spacing); // Make sure this is large enough for.
		
		float deltaAngle = 2.0f * Mathf.PI / numOffsetPositions;
		float angle = 0.0f;
		// With 3 or 4 ring slots the first sits straight ahead. With 5 the start is one step back,
		// so slot 1 lands ahead.
		if ((numOffsetPositions == 3) || (numOffsetPositions == 4))
		{
			angle = Mathf.PI / 2;
		} 
		else if (numOffsetPositions == 5)
		{
			angle = Mathf.PI / 2 - deltaAngle;
		}

		for (int i = 0; i < numOffsetPositions; ++i) 
		{
			float nextAngle = angle + deltaAngle * i;
			
			Vector3 next = Vector3.zero; // Note that our GetRelativeVectors shuffle things around so the x/z plane is at our disposal.
			next.x = Mathf.Cos (nextAngle);
			next.z = Mathf.Sin (nextAngle);
			next *= back;
			
			mOffsets.Add (next);
		}

		// Sorting from index 1 keeps the centre slot at 0. Ring slots then run front to back by
		// local z, which is what lets melees take the leading slots and ranged the trailing ones.
		mOffsets.Sort (1, numOffsetPositions, mForwardComparer);

		mRadius = back;
	}
	
	// Topmost first
	protected void CalculateOffsetsMeleeCircle (int numHeroAndMeleePositions, int numRanged, float size, float spacing)
	{
		if (mOffsets == null) 
		{
			mOffsets = new List <Vector3> ();
		}
		
		mOffsets.Clear ();
		
		if (numHeroAndMeleePositions <= 0) 
		{
			return;
		}
		
		mOffsets.Add (Vector3.zero); // Add a zero position for our 0 unit.
		
		int melees = numHeroAndMeleePositions - 1; // Skip our protag
		
		int minMelees = Mathf.Max (melees, 8);
		
		float circumference = (minMelees * size) + ((minMelees - 1) * spacing);
		float back = circumference / (2.0f * Mathf.PI);
		
		float minRadius = size + spacing;
		back = Mathf.Max (minRadius, back);

		float firstAngle = 0.0f;
		float arc = Mathf.PI;
		if (melees <= 3)
		{
			firstAngle = 22.5f * Mathf.Deg2Rad;
			arc = 135.0f * Mathf.Deg2Rad;
		}
		
		float deltaAngle = 2.0f * Mathf.PI / melees;
		if (melees == 2)
		{
			deltaAngle = arc;
		}
		else if (melees == 3)
		{
			deltaAngle = arc * 0.5f;
		}
		else if (melees == 4 || melees == 5) // Explain the 5, angle is between outer melees.
		{
			deltaAngle = arc / (melees - 1);
		}

		for (int i = 0; i < melees; ++i) // Our melees -- we're skipping our protag slot
		{
			float angle = firstAngle + deltaAngle * i;
			
			Vector3 next = Vector3.zero; // Note that our GetRelativeVectors shuffle things around so the x/z plane is at our disposal.
			next.x = Mathf.Cos(angle);
			next.z = Mathf.Sin(angle);
			next *= back;
			
			mOffsets.Add (next);
		}
		
		mRadius = back;
		
		AddRangedOffsets (numRanged);
	}
	
	protected void AddRangedOffsets (int numPositions)
	{
		float arc = 135.0f * Mathf.Deg2Rad;
		if (numPositions <= 5)
		{
			arc = arc * (numPositions - 1) / 5.0f; // Shrink the arc to allow room
		}
		
		float firstAngle = -90.0f * Mathf.Deg2Rad;
		firstAngle -= arc * 0.5f;
		
		float deltaAngle = 0.0f;
		
		if (numPositions > 1)
		{
			deltaAngle = arc / (numPositions - 1);
		}

		for (int i = 0; i < numPositions; ++i) // Our rangers
		{
			float angle = firstAngle + deltaAngle * i;
			
			Vector3 next = Vector3.zero; // Note that our GetRelativeVectors shuffle things around so the x/z plane is at our disposal.
			next.x = Mathf.Cos (angle);
			next.z = Mathf.Sin (angle);
			next *= mRadius;
			
			mOffsets.Add (next);
		}
	}
	
	public void CalculatePositionsAndAssignments(List <Vector3> startPositions, List <Vector3> formationPositions, List <int> assignments, bool reserveFirstSpot)
	{
        // A Line has no centre slot (its offset 0 is just the first in the row), so every unit is
        // matched freely.
        if (Type == Types.Line) // Lines get no central assignment
		{
			reserveFirstSpot = false;
		}

		ComputeFormationPositions (formationPositions);
		
		if (reserveFirstSpot)
		{
			for (int i = 0; i < startPositions.Count; ++i)
			{
				assignments.Add (i);
			}	
			
			List <int> startPositionsToPair = new List <int> ();
			for (int i = 1; i < startPositions.Count; ++i)  // Start at 1 to skip the first
			{
				startPositionsToPair.Add (i);
			}
			
			AssignSection (startPositionsToPair, startPositionsToPair, startPositions, formationPositions, assignments);
		}
		else
		{
			AssignPositions (startPositions, formationPositions, assignments);
		}
	}

	protected void ComputeFormationPositions (List <Vector3> formationPositions)
	{
		int positionCount = mOffsets.Count;
	
		for (int i = 0; i < positionCount; ++i)
		{
			// LookRotation maps local +z onto the facing, so the x/z offsets turn with the squad,
			// and negative z ends up behind it.
			Quaternion quat = Quaternion.LookRotation (mFacing);
			Vector3 position = (quat * mOffsets[i]) + mPosition;
			
			formationPositions.Add (position);
		}
	}
		
	
	// PertainingSlotsToAssign are the indexes into startPositions and formationPositions that we are using to assign, which are all zero based
	// So the first index is zero, and the first initial position is zero.
	// We assume that we want to assign the starting positions to the same indexed form position.
	protected void AssignSection (List <int> entityIndicesToPair, List <int> formationPositionIndicesToPair, List <Vector3> startPositions, List <Vector3> formationPositions, List <int> assignments)
	{
		if (entityIndicesToPair.Count > formationPositionIndicesToPair.Count)
		{
			return;
		}
		
		List <Vector3> startPairPositions = new List <Vector3> ();
		List <Vector3> formationPairPositions = new List <Vector3> ();
		for (int i = 0; i < entityIndicesToPair.Count; ++i)
		{
			startPairPositions.Add (startPositions [entityIndicesToPair [i]]);
			formationPairPositions.Add (formationPositions [formationPositionIndicesToPair [i]]);
		}

		List <int> newAssignments = new List <int> ();
		AssignPositions (startPairPositions, formationPairPositions, newAssignments);
		
		for (int i = 0; i < newAssignments.Count; ++i)
		{
			// newAssignments indexes the local pair lists, so both sides are mapped back to global
			// entity and slot indices.
			assignments [entityIndicesToPair [i]] = formationPositionIndicesToPair [newAssignments [i]];
		}
	}

	/// <summary>
	/// Greedy matching. Formation slots are visited farthest from the units' centroid first, and
	/// each takes the nearest unit not yet used. Outer slots pick first, while the centre slots
	/// still have units close by. Distances ignore height. On success, assignments[unit] holds its
	/// slot index. Unequal counts add nothing to assignments.
	/// </summary>
	protected void AssignPositions (List <Vector3> entityPositions, List <Vector3> formationPositions, List <int> assignments)
	{	    
		if (entityPositions.Count != formationPositions.Count)
		{
			return;
		}

		if (entityPositions.Count == 1)
		{
			assignments.Add (0);
			return;
		}

		int numPos = formationPositions.Count;
		float[,] mat = new float[numPos, numPos];
		
		for (int i = 0; i < numPos; ++i)
		{
			for (int j = 0; j < numPos; ++j)
			{
				Vector3 vec = entityPositions [i] - formationPositions [j];
				vec.y = 0;
				mat[i, j] = vec.magnitude;
			}
		}
		
		Vector3 entityCenter = Vector3.zero;
		for (int i = 0; i < numPos; ++i)
		{
			entityCenter += entityPositions [i];
		}
		entityCenter *= 1.0f / numPos;

		
		// Add the Ints and sort according to position
		List <int> formationPositionsSortedByDistFromCenter = new List <int> ();
		for (int i = 0; i < numPos; ++i)
		{
			formationPositionsSortedByDistFromCenter.Add (i);
		}
		
		// Descending order (larger distance returns -1), so the outermost slot comes first.
		formationPositionsSortedByDistFromCenter.Sort ((a, b) => 
		{
			Vector3 ac = entityCenter - formationPositions [a];
			float asq = ac.sqrMagnitude;
			float bsq = (entityCenter - formationPositions [b]).sqrMagnitude;
			
			if (asq > bsq)
			{
				return - 1;
			}
			if (asq < bsq)
			{
				return 1;
			}
			return 0;
		});			


		
		System.Collections.BitArray used = new System.Collections.BitArray(numPos);
		
		// Indexed by the visiting order, not by slot, and it holds the unit chosen for that slot.
		// The final loop inverts it into per-unit slots.
		int[] positionAssignments = new int[numPos]; // Note that this is the opposite of the typical assignments.
		for (int i = 0; i < numPos; ++i)
		{
			int a = -1;
			int position = formationPositionsSortedByDistFromCenter [i];
			for (int unit = 0; unit < numPos; ++unit)
			{
				if (used [unit])
				{
					continue;
				}
				
				if (a < 0 || mat [unit, position] < mat [a, position])
				{
					a = unit;
				}
			}
			
			positionAssignments [i] = a;
			used.Set (a, true);
		}

		for (int i = 0; i < numPos; ++i)
		{
			assignments.Add (0);
		}
		
		for (int i = 0; i < numPos; ++i) // Converting one 2D array into another.
		{
			assignments [positionAssignments [i]] = formationPositionsSortedByDistFromCenter [i];
		}
	}
}
