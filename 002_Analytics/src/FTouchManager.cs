/*
 * Turns Unity touches, and optionally mouse buttons, into scaled FTouch records each frame and
 * routes them to registered handlers. Update converts raw positions into display space, then
 * passes each touch through ProcessSingleTouch. There, finger 0 can be claimed by the
 * highest-priority single touchable that accepts it, and other fingers reach that claimant only if
 * it asks for them. Multi-touch handlers get the whole list only on frames where no single
 * touchable holds input. Registrations made while Update runs are queued and applied at its end,
 * and single touchables are re-sorted by priority at the start of an Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FTouchManager
{
  /// <summary>
  /// The constructor sets this to false, so it must be set to true after an FTouchManager is
  /// created for mouse buttons to produce touches.
  /// </summary>
  public static bool ShouldMouseEmulateTouch = true;
  
	/// <summary>
	/// The touchable that claimed the current finger-0 touch on Began. It receives that touch's
	/// later phases until an Ended or Canceled phase clears it.
	/// </summary>
	private FSingleTouchableInterface mTheSingleTouchable = null;
  
  /// <summary>
  /// Scaled position of the last emulated mouse touch, used to compute the DeltaPosition of the
  /// next one.
  /// </summary>
  private Vector2 mPreviousMousePosition = new Vector2(0, 0);
  
  public FTouchManager()
  {
    Input.multiTouchEnabled = true;
    ShouldMouseEmulateTouch = false;
  }
	
	public FSingleTouchableInterface TheSingleTouchable {
    get { return mTheSingleTouchable; }
    set { mTheSingleTouchable = value; }
	}
  
  public bool DoesTheSingleTouchableExist()
  {
    return mTheSingleTouchable != null;
  } 
  
  public void ClearSingleTouchable()
  {
    mTheSingleTouchable = null;
  }
  
  /// <summary>
  /// Adds the origin offset and then multiplies by the inverse display scale, so the result is in
  /// display units while RawPosition keeps screen pixels. FingerId 0 makes the mouse act as the
  /// primary finger in ProcessSingleTouch.
  /// </summary>
  protected FTouch CreateMouseTouch(float offsetX, float offsetY, float touchScale)
  {
    FTouch touch = new FTouch();
    touch.Position = new Vector2((Input.mousePosition.x + offsetX) * touchScale, (Input.mousePosition.y + offsetY) * touchScale);
    touch.RawPosition = Input.mousePosition; //doesn't account for resolution scaling
    touch.FingerId = 0;
    touch.TapCount = 1; //assume always 1
    touch.DeltaTime = Time.deltaTime;
    return touch;
  }
  
	public void Update()
	{
    // Stays true for the whole dispatch, so Add and Remove calls made from inside handlers are
    // queued instead of changing the lists being iterated.
    mUpdating = true;

    // Sorting happens only here, before dispatch, so a priority change requested mid-frame takes
    // effect on the next Update.
    if (mNeedsPrioritySort) UpdatePrioritySorting();

	  // Example: DisplayScale 2, OriginX 0.5 and PixelWidth 1024 give scale 0.5 and displacementX
	  // -512, so a screen x of 612 becomes (612 - 512) * 0.5 = 50.
	  float scale = 1/Futile.DisplayScale;
    var displacementX = -Futile.Screen.OriginX * Futile.Screen.PixelWidth;
    var displacementY = -Futile.Screen.OriginY * Futile.Screen.PixelHeight;
    
    var touchesWithScaleAndOffset = new List<FTouch>();
    
    if(ShouldMouseEmulateTouch)
    {
      // GetMouseButton is also true on the press frame, so a Began touch and a zero-delta Moved
      // touch are both queued that frame.
      if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
      {
        FTouch touch = CreateMouseTouch(displacementX,displacementY,scale);
        touch.DeltaPosition = new Vector2(0,0);
        mPreviousMousePosition = touch.Position;
        touch.Phase = TouchPhase.Began;
        touchesWithScaleAndOffset.Add(touch);
      }
      
      if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
      {
        FTouch touch = CreateMouseTouch(displacementX,displacementY,scale);
        touch.DeltaPosition = new Vector2(touch.Position.x - mPreviousMousePosition.x, touch.Position.y - mPreviousMousePosition.y);
        mPreviousMousePosition = touch.Position;
        touch.Phase = TouchPhase.Ended;
        touchesWithScaleAndOffset.Add(touch);
      }
      
      // A held button reports Moved every frame even when the mouse is still; the delta is then
      // zero.
      if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
      {
        FTouch touch = CreateMouseTouch(displacementX,displacementY,scale);
        touch.DeltaPosition = new Vector2(touch.Position.x - mPreviousMousePosition.x, touch.Position.y - mPreviousMousePosition.y);
        mPreviousMousePosition = touch.Position;
        touch.Phase = TouchPhase.Moved;//stupid, but the way the system works
        touchesWithScaleAndOffset.Add(touch);
      }
    }
    
		// Captured before dispatch so multi-touch can be held back on the frame the single
		// touchable is released.
		bool wasSingleTouchableThere = (mTheSingleTouchable != null);
    
    int numTouches = Input.touchCount;
    
    //create a second touch array here, scaling the touches appropriately
    for(int t = 0; t < numTouches; t++)
    {
      Touch touch = Input.GetTouch(t);
      
      FTouch touchWithScaleAndOffset = new FTouch();
      // The delta is only scaled, not displaced, because a constant offset cancels out in a
      // difference.
      touchWithScaleAndOffset.DeltaPosition = new Vector2(touch.deltaPosition.x * scale, touch.deltaPosition.y * scale);
      touchWithScaleAndOffset.DeltaTime = touch.deltaTime;
      touchWithScaleAndOffset.FingerId = touch.fingerId;
      touchWithScaleAndOffset.Phase = touch.phase;
      touchWithScaleAndOffset.RawPosition = touch.position;
      touchWithScaleAndOffset.Position = new Vector2((touch.position.x + displacementX) * scale,(touch.position.y + displacementY) * scale);
      touchWithScaleAndOffset.TapCount = touch.tapCount;
      
      touchesWithScaleAndOffset.Add(touchWithScaleAndOffset);
    }
    
		for(int t = 0; t < touchesWithScaleAndOffset.Count; t++)
    {
      var touch = touchesWithScaleAndOffset[t];

      ProcessSingleTouch(touch); //this sets mTheSingleTouchable
    }
	  
    //if we weren't holding the single touchable, see if we want multiTouch!
		if(touchesWithScaleAndOffset.Count > 0 && !wasSingleTouchableThere && mTheSingleTouchable == null)//if a new one wasn't just added, don't do multitouch yet because they just let go
		{
      for(int i = 0, count = mMultiTouchables.Count; i<count;i++)
      {
        mMultiTouchables[i].HandleMultiTouch(touchesWithScaleAndOffset);
      }
    }
    
    // Pending removals are applied before pending additions. The Add and Remove methods cancel
    // opposite requests, so a touchable is never in both queues. Additions skip entries that are
    // already registered.
    for(int i = 0; i < mSingleTouchablesToRemove.Count; i++)
    {
      mSingleTouchables.Remove(mSingleTouchablesToRemove[i]);
    }
    
    for(int i = 0; i < mSingleTouchablesToAdd.Count; i++)
    {
      if(!mSingleTouchables.Contains(mSingleTouchablesToAdd[i])) mSingleTouchables.Add(mSingleTouchablesToAdd[i]);
    }
    
    for(int i = 0; i < mMultiTouchablesToRemove.Count; i++)
    {
      mMultiTouchables.Remove(mMultiTouchablesToRemove[i]);
    }
    
    for(int i = 0; i < mMultiTouchablesToAdd.Count; i++)
    {
      if(!mMultiTouchables.Contains(mMultiTouchablesToAdd[i])) mMultiTouchables.Add(mMultiTouchablesToAdd[i]);
    }
    
    mSingleTouchablesToRemove.Clear();
    mSingleTouchablesToAdd.Clear();
    mMultiTouchablesToRemove.Clear();
    mMultiTouchablesToAdd.Clear();
    
    mUpdating = false;
	}
  
  
	#region SingleTouchablePriority

	private List<FSingleTouchableInterface> mSingleTouchables = new List<FSingleTouchableInterface>();
	
  /// <summary>
  /// Only flags the list; the sort itself runs at the start of the next Update.
  /// </summary>
  public void HandleDepthChange()
  {
    mNeedsPrioritySort = true;
  }
  
	/// <summary>
	/// Returns b minus a, so higher TouchPriority sorts first: priorities 3, 10 and 7 become 10, 7,
	/// 3, and the 10 gets the first chance to claim a touch.
	/// </summary>
	private static int PriorityComparison(FSingleTouchableInterface a, FSingleTouchableInterface b)
	{
		return b.TouchPriority - a.TouchPriority;
	}
	
  private void UpdatePrioritySorting()
  {
    mNeedsPrioritySort = false;
    //sort the touchables
    mSingleTouchables.Sort(PriorityComparison);
  }
  
  #endregion

  private bool mUpdating = false;
  private bool mNeedsPrioritySort = false;
  
  #region AddRemove
  
	private List<FMultiTouchableInterface> mMultiTouchables = new List<FMultiTouchableInterface>();
  
	private List<FSingleTouchableInterface> mSingleTouchablesToAdd = new List<FSingleTouchableInterface>();
	private List<FSingleTouchableInterface> mSingleTouchablesToRemove = new List<FSingleTouchableInterface>();
	private List<FMultiTouchableInterface> mMultiTouchablesToAdd = new List<FMultiTouchableInterface>();
	private List<FMultiTouchableInterface> mMultiTouchablesToRemove = new List<FMultiTouchableInterface>();
	
	/// <summary>
	/// Outside Update the list changes immediately. Inside it the request is queued and any pending
	/// removal of the same touchable is dropped, so the latest call wins. Either way the list is
	/// flagged for re-sorting.
	/// </summary>
	public void AddSingleTouchTarget(FSingleTouchableInterface touchable)
	{
		if(mUpdating) //we're in the middle of an update
		{
			if(!mSingleTouchablesToAdd.Contains(touchable)) 
      {
        int removeIndex = mSingleTouchablesToRemove.IndexOf(touchable);
        if(removeIndex != -1) mSingleTouchablesToRemove.RemoveAt(removeIndex);
        mSingleTouchablesToAdd.Add(touchable);
      }
		}
		else
		{
      if(!mSingleTouchables.Contains(touchable)) mSingleTouchables.Add(touchable);
		}
    
    mNeedsPrioritySort = true;
	}
	
	/// <summary>
	/// Uses the same queuing as AddSingleTouchTarget, but multi-touch targets have no priority, so
	/// no sort is requested.
	/// </summary>
	public void AddMultiTouchTarget(FMultiTouchableInterface touchable)
	{
    if(mUpdating) //we're in the middle of an update
		{
			if(!mMultiTouchablesToAdd.Contains(touchable)) 
      {
        int removeIndex = mMultiTouchablesToRemove.IndexOf(touchable);
        if(removeIndex != -1) mMultiTouchablesToRemove.RemoveAt(removeIndex);
        mMultiTouchablesToAdd.Add(touchable);
      }
		}
		else
		{
      if(!mMultiTouchables.Contains(touchable)) mMultiTouchables.Add(touchable);
		}
	}
	
	/// <summary>
	/// Inside Update the removal is queued and cancels a pending add; outside Update it happens at
	/// once. mTheSingleTouchable is left as it is.
	/// </summary>
	public void RemoveSingleTouchTarget(FSingleTouchableInterface touchable)
	{
    if(mUpdating) //we're in the middle of an update
		{
			if(!mSingleTouchablesToRemove.Contains(touchable))
      {
        int addIndex = mSingleTouchablesToAdd.IndexOf(touchable);
        if(addIndex != -1) mSingleTouchablesToAdd.RemoveAt(addIndex);
        mSingleTouchablesToRemove.Add(touchable);
      }
		}
		else
		{
			mSingleTouchables.Remove(touchable);
		}
	}
	
	public void RemoveMultiTouchTarget(FMultiTouchableInterface touchable)
	{
    if(mUpdating) //we're in the middle of an update
		{
			if(!mMultiTouchablesToRemove.Contains(touchable))
      {
        int addIndex = mMultiTouchablesToAdd.IndexOf(touchable);
        if(addIndex != -1) mMultiTouchablesToAdd.RemoveAt(addIndex);
        mMultiTouchablesToRemove.Add(touchable);
      }
		}
		else
		{
			mMultiTouchables.Remove(touchable);
		}
	}
  
  #endregion

  
  /// <summary>
  /// Processes a single touch. This is used internally and should rarely be used by clients.
  /// </summary>
	public FSingleTouchableInterface ProcessSingleTouch(FTouch touch, FSingleTouchableInterface ignoreTouchable = null, FNode onlyForParent = null, bool setSingleTouchable = true)
  {
    // Non-zero fingers never start a claim. They reach the current holder only if it sets
    // WantAdditionalTouches; otherwise the method returns null and changes no state.
    if(touch.FingerId != 0)
    {
      if(mTheSingleTouchable != null && mTheSingleTouchable.WantAdditionalTouches)
      {
        mTheSingleTouchable.HandleAdditionalTouch(touch);
        return mTheSingleTouchable;
      }
      return null;
    }
    
    int count = mSingleTouchables.Count;
    
    // Candidates are offered the touch in priority order, and the first whose
    // HandleSingleTouchBegan returns true claims it. ignoreTouchable skips one target, and
    // onlyForParent limits candidates to nodes under that parent. With setSingleTouchable false
    // the winner is returned without being stored. If no candidate accepts, control falls through
    // and returns whatever was already held, possibly null.
    if(touch.Phase == TouchPhase.Began)
    {
      for(int i = 0; i < count; i++)
      {
        FSingleTouchableInterface singleTouchable = mSingleTouchables[i];
        
        if(ignoreTouchable != null)
        {
          if(singleTouchable == ignoreTouchable) continue; //ignore this one for this touch
        }
        
        if(onlyForParent != null) 
        {
          if(singleTouchable.SingleTouchableNode == null) continue;

          bool shouldThisOneCountSinceThereIsAParentReq = singleTouchable.SingleTouchableNode.HasParentInHierarchy(onlyForParent);
          
          if(!shouldThisOneCountSinceThereIsAParentReq) continue; //ignore this one for this touch
        }
          
        if(singleTouchable.HandleSingleTouchBegan(touch))
        {
          if(setSingleTouchable) 
          {
            mTheSingleTouchable = singleTouchable;
          }
          
          return singleTouchable;
        }//if this returns true, you have to keep track of it
      }
    }
    else if(touch.Phase == TouchPhase.Ended)
    {
      // Ended and Canceled notify the holder, then always clear the claim.
      if(mTheSingleTouchable != null) 
      {
        mTheSingleTouchable.HandleSingleTouchEnded(touch);
      }
      
      mTheSingleTouchable = null;
    }
    else if(touch.Phase == TouchPhase.Canceled)
    {
      if(mTheSingleTouchable != null) 
      {
        mTheSingleTouchable.HandleSingleTouchCanceled(touch);
      }
      
      mTheSingleTouchable = null;
    }
    else 
    {
      // Moved and Stationary phases both arrive here as HandleSingleTouchMoved.
      if(mTheSingleTouchable != null) 
      {
        mTheSingleTouchable.HandleSingleTouchMoved(touch);
      }
    }
    
    return mTheSingleTouchable;
  }
}
