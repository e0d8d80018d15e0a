/*
 * Builds a tappable UI node from an optional sliced background and border, a sliced foreground, a
 * second plain foreground sprite, a text label and optional side brackets, all children of one
 * node along with an FUICollider. The collider's press, move, release and cancel signals drive the
 * touch handlers. These tween the visuals between normal and pressed color and scale, then raise
 * the public events. Width and Height follow the background, and the collider is resized to the
 * background size times two scale factors whenever either changes. On HandleResize a constrained
 * button centers itself on its extents and refits its background and foregrounds.
 */
using System;
using UnityEngine;
using System.Xml;


/// <summary>
/// Simple UI button using Sprites and a Label.
/// </summary>
public class FUIButton : FNode
{
  /// <summary>
  /// Raised on press, not on release; HandleRelease fires when the collider reports a release.
  /// </summary>
  public event Action<FUIButton, FTouch> HandleTap;
  public event Action<FUIButton, FTouch> HandleMove;
  /// <summary>
  /// Raised instead of HandleTap when a disabled button is pressed; no visual change happens.
  /// </summary>
  public event Action<FUIButton, FTouch> HandleDisabled;
  public event Action<FUIButton, FTouch> HandleRelease;
  public event Action<FUIButton, FTouch> HandleCancel;

  public Color BackgroundColorNormal { get; set; }
  public Color BackgroundColorPressed { get; set; }
  
  public Color ForegroundColorNormal { get; set; }
  public Color ForegroundColorPressed { get; set; }
  
  /// <summary>
  /// Target values for the Scale tween: by default a press shrinks the parts to 0.95 and a release
  /// returns them to 1.
  /// </summary>
  public float ScaleNormal { get; set; }
  public float ScalePressed { get; set; }

  /// <summary>
  /// Duration in seconds of each press and release tween.
  /// </summary>
  public float TweenTime { get; set; }
  
  // Arbitrary user data
  public int Data { get; set; }
  
  public FLabel Label { get { return mLabel; } }
  public bool Enabled { get { return mEnabled; } }
  
  public const float cDefaultReleaseActivationDistance = 40;

  /// <summary>The name that icon sprites shown on buttons and slots are given.</summary>
  public const string cIconPlaneCategory = "IconPlane";
  
  protected FSlicedSprite mBackground;
  protected FSlicedSprite mBackgroundBorder;
  
  protected FSlicedSprite mForeground;
  /// <summary>
  /// Foreground size as a fraction of the background size, reapplied by HandleResize. It defaults
  /// to 1 on both axes.
  /// </summary>
  protected Vector2 mForegroundRatio;

  protected FSprite mForeground2;
  protected Vector2 mForeground2Ratio;

  protected FLabel mLabel;
  
  protected FUICollider mCollider;
  
  protected bool mEnabled;

  /// <summary>
  /// Multipliers from background size to collider size, so the touch area can differ from the
  /// visuals.
  /// </summary>
  protected float mColliderWidthScale;
  protected float mColliderHeightScale;


  protected FSprite mBracketLeft;
  protected FSprite mBracketRight;


  public FUIButton() : this(String.Empty)
  {
  }
  
  /// <summary>
  /// The collider is created and added before any sprite and is never null afterwards, which lets
  /// SetBackground use it unchecked. It is named from Name after the prefix is applied.
  /// </summary>
  public FUIButton(string name) 
  {
    if(!String.IsNullOrEmpty(name))
      Name = "Button" + name;
    
    BackgroundColorNormal = Color.white;
    BackgroundColorPressed = new Color(0.8f, 0.8f, 0.8f);
    
    mForegroundRatio = Vector2.one;
    mForeground2Ratio = Vector2.one;
    
    ForegroundColorNormal = Color.white;
    ForegroundColorPressed = new Color(0.8f, 0.8f, 0.8f);
    
    ScaleNormal = 1;
    ScalePressed = 0.95f;
    
    TweenTime = 0.05f;

    mColliderWidthScale = 1;
    mColliderHeightScale = 1;

    mCollider = new FUICollider(Name, false);
    // Removing each handler before adding it keeps a handler from being attached twice.
    mCollider.SignalPress -= HandleTouchBegin;
    mCollider.SignalPress += HandleTouchBegin;
    mCollider.SignalMove -= HandleTouchMove;
    mCollider.SignalMove += HandleTouchMove;
    mCollider.SignalRelease -= HandleTouchRelease;
    mCollider.SignalRelease += HandleTouchRelease;
    mCollider.SignalCancel -= HandleTouchCancel;
    mCollider.SignalCancel += HandleTouchCancel;
    mCollider.ReleaseActivationDistance = cDefaultReleaseActivationDistance;
    AddChild(mCollider);
    Data = -1;
    mEnabled = true;
  }

  /// <summary>
  /// Shared target color that Flash pulses AdditiveTintColor toward; its alpha is 0.
  /// </summary>
  public static Color HintTint = new Color(0.5f,0.7f,0.5f,0);

  #region Width and Height Overrides

  /// <summary>
  /// Returns 0 when there is no background. The setter resizes the background and border together
  /// and takes the collider height from the Height getter. Example: width 100 with
  /// ColliderWidthScale 1.2 gives a collider 120 wide.
  /// </summary>
  public override float Width
  {
    get
    {
      if(mBackground == null) return 0;
      return mBackground.Width;
    }
    set
    {
      if(mBackground != null) mBackground.Width = value;
      if(mBackgroundBorder != null) mBackgroundBorder.Width = value;
      if(mCollider != null) mCollider.SetSize(value * mColliderWidthScale, Height * mColliderHeightScale);
    }
  }
  
  public override float Height
  {
    get
    {
      if(mBackground == null) return 0;
      return mBackground.Height;
    }
    set
    {
      if(mBackground != null) mBackground.Height = value;
      if(mBackgroundBorder != null) mBackgroundBorder.Height = value;
      if(mCollider != null) mCollider.SetSize(Width * mColliderWidthScale, value * mColliderHeightScale);
    }
  }
  
  #endregion

  #region Collider Sizing

  public FUICollider Collider
  {
    get { return mCollider; }
  }
  
  /// <summary>
  /// Setting either factor resizes the collider at once from the current background size.
  /// </summary>
  public float ColliderWidthScale
  {
    get { return mColliderWidthScale; }
    set
    {
      mColliderWidthScale = value;
      if(mCollider != null) mCollider.SetSize(Width * mColliderWidthScale, Height * mColliderHeightScale);
    }
  }
  
  public float ColliderHeightScale
  {
    get { return mColliderHeightScale; }
    set
    {
      mColliderHeightScale = value;
      if(mCollider != null) mCollider.SetSize(Width * mColliderWidthScale, Height * mColliderHeightScale);
    }
  }
  
  public void SetColliderSizeScale(float widthScale, float heightScale)
  {
    mColliderWidthScale = widthScale;
    mColliderHeightScale = heightScale;
    if(mCollider != null) mCollider.SetSize(Width * mColliderWidthScale, Height * mColliderHeightScale);
  }
  
  #endregion
  
  #region Background Setters

  /// <summary>
  /// Each sprite is created on first use; later calls swap its image in place, so the button keeps
  /// one background child and one border child. An empty name leaves that sprite unchanged rather
  /// than removing it. The collider is resized only when a background name is given, and both
  /// sprites take BackgroundColorNormal.
  /// </summary>
  public void SetBackground(string background, float width, float height,
                            string border, float borderSize = -1,
                           bool addBrackets = false)
  {
    if(!string.IsNullOrEmpty(background))
    {
      bool needsAdd = true;
      if(mBackground == null)
      {
        mBackground = new FSlicedSprite(background, borderSize);
      }
      else
      {
        mBackground.SetSprite(background, borderSize);
        needsAdd = false;
      }
    
      mBackground.Width = width;
      mBackground.Height = height;
      mBackground.Color = BackgroundColorNormal;
      
      if(needsAdd) AddChild(mBackground);
      
      mCollider.SetSize(mBackground.Width * mColliderWidthScale, mBackground.Height * mColliderHeightScale);
    }
    
    if(!string.IsNullOrEmpty(border))
    {
      bool needsAdd = true;
      if(mBackgroundBorder == null)
      {
        mBackgroundBorder = new FSlicedSprite(border, borderSize);
      }
      else
      {
        mBackgroundBorder.SetSprite(border, borderSize);
        needsAdd = false;
      }
      
      mBackgroundBorder.Width = width;
      mBackgroundBorder.Height = height;
      mBackgroundBorder.Color = BackgroundColorNormal;
      
      if(needsAdd) AddChild(mBackgroundBorder);
    }

    if (addBrackets)
    {
      AddBrackets();
    }
  }
  
  /// <summary>
  /// Uses a 1 by 1 size and no border; SetBackgroundSize or a constrained HandleResize sets the
  /// real size later.
  /// </summary>
  public void SetBackground(string background, bool addBrackets = false)
  {
    SetBackground(background, 1, 1, string.Empty, -1, addBrackets);
  }

  public void FlipBackground(bool x, bool y = false)
  {
    if (mBackground != null)
      mBackground.FlipSprite(x, y);
  }
  
  //sets the current value for the background and its pressed & normal tweened colors
  public void SetBackgroundColor(Color backgroundColor)
  {
    // Running tweens are killed first so a press or release tween cannot overwrite the new color.
    // Both normal and pressed colors are set, so afterwards a press tweens only the scale.
    if(mBackground != null)
    {
      Go.killAllTweensWithTarget(mBackground);
      mBackground.Color = backgroundColor;
    }
    
    BackgroundColorNormal = backgroundColor;
    BackgroundColorPressed = backgroundColor;
  }
  
  #endregion
  
  #region Foreground Setters
  
  public void SetForeground(string foreground)
  {
    SetForeground(foreground, -1, -1, -1);
  }

  public void SetForeground(string foreground, float size, float borderSize)
  {
    SetForeground(foreground, size, size, borderSize);
  }
  
  public void SetForeground(string foreground, float size)
  {
    SetForeground(foreground, size, size, -1);
  }
  
  /// <summary>
  /// A width or height of 0 or less leaves that dimension unchanged. A positive size also records
  /// its ratio to the current background for HandleResize. Example: a 40-wide foreground on a
  /// 100-wide background gives ratio 0.4, so a resize to 200 makes the foreground 80 wide. With no
  /// background yet, the previous ratio is kept.
  /// </summary>
  public void SetForeground(string foreground, float width, float height, float borderSize)
  {
    if(!string.IsNullOrEmpty(foreground))
    {
      if (mForeground == null) {
        mForeground = new FSlicedSprite(foreground, borderSize);
      } else {
      	mForeground.SetSprite(foreground, borderSize);
      }
      
      if (width > 0) {
      	mForeground.Width = width;
        if (mBackground != null)
          mForegroundRatio.x = width/mBackground.Width;
      }
      if (height > 0) {
      	mForeground.Height = height;
        if (mBackground != null)
          mForegroundRatio.y = height/mBackground.Height;
      }
      
      mForeground.Color = ForegroundColorNormal;
      
      if(!mForeground.OnStage) AddChild(mForeground);
      
    }
    else
    {
      // Detaches the sprite but keeps the reference, so a later call with a name reuses it and
      // re-adds it when OnStage reports false.
      if(mForeground != null) RemoveChild(mForeground);
    }
  }
  
  //sets the current value for the foreground and its pressed & normal tweened colors
  public void SetForegroundColor(Color foregroundColor)
  {
    // Also recolors the label, which uses the foreground colors in the press and release tweens.
    if(mForeground != null)
    {
      Go.killAllTweensWithTarget(mForeground);
      mForeground.Color = foregroundColor;
    }
    if (mLabel != null)
    {
      Go.killAllTweensWithTarget(mLabel);
      mLabel.Color = foregroundColor;
    }
    
    ForegroundColorNormal = foregroundColor;
    ForegroundColorPressed = foregroundColor;
  }
  
  public string GetForegroundName()
  {
  	string foregroundName = null;
  	// Returns null when there is no foreground or it has no element.
  	if(mForeground != null && mForeground.Element != null) {
  		foregroundName = mForeground.Element.Name;
  	}
  	return foregroundName;
  }
  
  public FSlicedSprite GetForeground()
  {
  	return mForeground;
  }
  
  #endregion
  
  #region Foreground2
  
  public void SetForeground2(string foreground2)
  {
    // Keeps the current ratio when only the image changes.
    SetForeground2(foreground2, -1, -1, mForeground2Ratio);
  }

  public void SetForeground2(string foreground2, Vector2 ratio)
  {
    SetForeground2(foreground2, -1, -1, ratio);
  }
  
  /// <summary>
  /// Unlike SetForeground, this takes the ratio from the caller instead of computing it from the
  /// background. The ratio is stored even when no size is passed.
  /// </summary>
  public void SetForeground2(string foreground2, float width, float height, Vector2 ratio)
  {
    if(!string.IsNullOrEmpty(foreground2))
    {
      if (mForeground2 == null) {
        mForeground2 = new FSprite(foreground2);
      } else {
      	mForeground2.SetSprite(foreground2);
      }
      
      if (width > 0) {
      	mForeground2.Width = width;
      }
      if (height > 0) {
      	mForeground2.Height = height;
      }
      
      mForeground2Ratio = ratio;
      
      mForeground2.Color = ForegroundColorNormal;
      
      if(!mForeground2.OnStage) AddChild(mForeground2);
      
    }
    else
    {
      if(mForeground2 != null) RemoveChild(mForeground2);
    }
  }
  
  public string GetForeground2Name()
  {
    string foreground2Name = null;
    if(mForeground2 != null && mForeground2.Element != null) {
      foreground2Name = mForeground2.Element.Name;
    }
    return foreground2Name;
  }
  
  public FSprite GetForeground2()
  {
    return mForeground2;
  }
  
  public FSlicedSprite GetBackground()
  {
    return mBackground;
  }
  
  public string GetBackgroundName()
  {
    string backgroundName = null;
    if(mBackground != null && mBackground.Element != null) {
      backgroundName = mBackground.Element.Name;
    }
    return backgroundName;
  }
  
  #endregion
  
  #region Text
  
  public void JustifyText(Sides jx,  Sides jy = Sides.CenterY) 
  {
    if(mLabel != null)
    {
      mLabel.Justify(jx, jy);
    }
  }
  
  /// <summary>
  /// The label is created once, with four constraints that pull each of its edges in by border.
  /// Later calls ignore font, pointSize and border and update only the text and color.
  /// </summary>
  public void SetText(string text, string font, float pointSize, float border = 14)
  {
    bool needsAdd = true;
    if (mLabel == null)
    {
      mLabel = new FLabel(Name + "ButtonLabel", font, text, pointSize, true, FLabel.cMinPointSize);
    }
    else
    {
    needsAdd = false;
    }
    
    mLabel.Color = ForegroundColorNormal;
    
    // need constraints to set a reasonable place for it
    if(needsAdd)
    {
    mLabel.AddConstraint(Sides.Left, null, Sides.Left, border, ScaleControls.ScaleRelativeXY);
    mLabel.AddConstraint(Sides.Right, null, Sides.Right, -border, ScaleControls.ScaleRelativeXY);
    
    mLabel.AddConstraint(Sides.Top, null, Sides.Top, -border, ScaleControls.ScaleRelativeXY);
    mLabel.AddConstraint(Sides.Bottom, null, Sides.Bottom, border, ScaleControls.ScaleRelativeXY);
      
      AddChild(mLabel);
    }
    
    mLabel.Text = text;
  }
  
    public string Text()
    {
        if (mLabel != null)
            return mLabel.Text;
        else
            return null;
  }
  
  /// <summary>
  /// Does nothing until the other SetText overload has created the label.
  /// </summary>
  public void SetText(string text)
  {
  	if(mLabel != null)
    {
      mLabel.Text = text;
    }
  }

  /// <summary>
  /// Both brackets share one image, and the right one is mirrored horizontally. Constraints are
  /// added and children inserted only on the call that creates the left bracket; their X
  /// constraints mirror each other with offsets of plus and minus pixelSize. MoveToBottom places
  /// each bracket at the bottom of the child order.
  /// </summary>
  public void AddBrackets(string bracket = "OuterButtonFrame.png", float width = 26f, float height = 52f)
  {
    bool needsAddLeft = true;

    if (mBracketLeft == null)
    {
      mBracketLeft = new FSprite(Name + "LeftBracket", bracket);
    }
    else
    {
      needsAddLeft = false;
    }

    if (mBracketRight == null)
    {
      mBracketRight = new FSprite(Name + "RightBracket", bracket);
      mBracketRight.FlipSprite(true, false);
    }

    float pixelSize = 9;
    if (needsAddLeft)
    {
      mBracketLeft.AddSimpleConstraintX(width, null, Sides.Left, Sides.Right, pixelSize, ScaleControls.ScaleRelativeXY);
      mBracketLeft.AddSimpleConstraintY(height, null, Sides.CenterY, Sides.CenterY, 0, ScaleControls.ScaleRelativeXY);
      AddChild(mBracketLeft);
      mBracketLeft.MoveToBottom();

      mBracketRight.AddSimpleConstraintX(width, null, Sides.Right, Sides.Left, -pixelSize, ScaleControls.ScaleRelativeXY);
      mBracketRight.AddSimpleConstraintY(height, null, Sides.CenterY, Sides.CenterY, 0, ScaleControls.ScaleRelativeXY);
      AddChild(mBracketRight);
      mBracketRight.MoveToBottom();
    }
  }
  
  #endregion
  
  /// <summary>
  /// The collider is resized only when a background exists; otherwise it keeps its previous size.
  /// </summary>
  public void SetBackgroundSize(float width, float height)
  {
    if (mBackground != null)
    {
      mBackground.Width = width;
      mBackground.Height = height;
      
      mCollider.SetSize(mBackground.Width * mColliderWidthScale, mBackground.Height * mColliderHeightScale);
    }
    if (mBackgroundBorder != null)
    {
      mBackgroundBorder.Width = width;
      mBackgroundBorder.Height = height;
    }
  }
  
  public virtual void SetForegroundSize(float width, float height)
  {
    if (mForeground != null)
    {
      mForeground.Width = width;
      mForeground.Height = height;
    }
  }
  
  public virtual void SetForeground2Size(float width, float height)
  {
    if (mForeground2 != null)
    {
      mForeground2.Width = width;
      mForeground2.Height = height;
    }
  }
  
  #region CheckHandling

  /// <summary>
  /// Each Check method raises its event only when the event has subscribers.
  /// </summary>
  public void CheckHandleTap(FTouch touch)
  {
    if(HandleTap != null) HandleTap(this, touch);
  }
  
  public void CheckHandleDisabled(FTouch touch)
  {
    if(HandleDisabled != null) HandleDisabled(this, touch);
  }
  
  public void CheckHandleRelease(FTouch touch)
  {
    if(HandleRelease != null) HandleRelease(this, touch);
  }
  
  public void CheckHandleCancel(FTouch touch)
  {
    if(HandleCancel != null) HandleCancel(this, touch);
  }
  #endregion

  #region Touch Handling

  /// <summary>
  /// For each part that exists, running tweens are killed before the pressed tween starts, so a
  /// quick re-press does not compete with a release tween. The background and border use the
  /// background colors, while both foregrounds and the label use the foreground colors. Every part
  /// tweens Scale to ScalePressed.
  /// </summary>
  public virtual void HandleTouchBegin(FUICollider button, FTouch touch) 
  {
    if(!mEnabled) 
    {
      CheckHandleDisabled(touch);
      return;
    }
    
    var backgroundColorConfig = new GoTweenConfig().colorProp("Color", BackgroundColorPressed).floatProp("Scale", ScalePressed);
    if(mBackground != null)
    {
      Go.killAllTweensWithTarget(mBackground);
      Go.to(mBackground, TweenTime, backgroundColorConfig);
    }
    if(mBackgroundBorder != null)
    {
      Go.killAllTweensWithTarget(mBackgroundBorder);
      Go.to(mBackgroundBorder, TweenTime, backgroundColorConfig);
    }

    var foregroundColorConfig = new GoTweenConfig().colorProp("Color", ForegroundColorPressed).floatProp("Scale", ScalePressed);
    if(mForeground != null)
    {
      Go.killAllTweensWithTarget(mForeground);
      Go.to(mForeground, TweenTime, foregroundColorConfig);
    }
    if(mForeground2 != null)
    {
      Go.killAllTweensWithTarget(mForeground2);
      Go.to(mForeground2, TweenTime, foregroundColorConfig);
    }
    if(mLabel != null)
    {
      Go.killAllTweensWithTarget(mLabel);
      Go.to(mLabel, TweenTime, foregroundColorConfig);
    }
    
    CheckHandleTap(touch);
  }
  
  public virtual void HandleTouchMove(FUICollider button, FTouch touch) 
  {
    // While disabled, move, release and cancel are ignored entirely, so no event is raised and no
    // tween runs.
    if(!mEnabled) return;
    
    if(HandleMove != null) HandleMove(this, touch);
  }
  
  public virtual void HandleTouchRelease(FUICollider button, FTouch touch) 
  {
    if(!mEnabled) return;
    
    // Release and cancel both restore the normal look; only the raised event differs.
    TweenToNormal();
    
    CheckHandleRelease(touch);
  }
  
  public virtual void HandleTouchCancel(FUICollider button, FTouch touch) 
  {
    if(!mEnabled) return;
    
    TweenToNormal();
    
    CheckHandleCancel(touch);
  }

  #endregion

  /// <summary>
  /// Returns early when the state is unchanged, unless force is set. The whole node is tinted white
  /// or grey, on top of the per-part colors that the tweens change.
  /// </summary>
  public void Enable(bool v, bool force=false)
  {
    if (!force && mEnabled == v)
      return;
    mEnabled = v;
    if (mEnabled)
    {
      Color = Color.white;
    }
    else
    {
      Color = Color.grey;
    }
  }

  /// <summary>
  /// Does the same work as HandleTouchBegin, but with the normal colors and ScaleNormal.
  /// </summary>
  protected virtual void TweenToNormal()
  {
    var backgroundColorConfig = new GoTweenConfig().colorProp("Color", BackgroundColorNormal).floatProp("Scale", ScaleNormal);
    if(mBackground != null)
    {
      Go.killAllTweensWithTarget(mBackground);
      Go.to(mBackground, TweenTime, backgroundColorConfig);
    }
    if(mBackgroundBorder != null)
    {
      Go.killAllTweensWithTarget(mBackgroundBorder);
      Go.to(mBackgroundBorder, TweenTime, backgroundColorConfig);
    }

    var foregroundColorConfig = new GoTweenConfig().colorProp("Color", ForegroundColorNormal).floatProp("Scale", ScaleNormal);
    if(mForeground != null)
    {
      Go.killAllTweensWithTarget(mForeground);
      Go.to(mForeground, TweenTime, foregroundColorConfig);
    }
    if(mForeground2 != null)
    {
      Go.killAllTweensWithTarget(mForeground2);
      Go.to(mForeground2, TweenTime, foregroundColorConfig);
    }
    if(mLabel != null)
    {
      Go.killAllTweensWithTarget(mLabel);
      Go.to(mLabel, TweenTime, foregroundColorConfig);
    }
  }
  
  #region FNode Overrides
  
  public override bool CalculateExtents()
  {
    // Extents count as found only when both the node's own extents and the label's are found.
    bool extentsFound = base.CalculateExtents();
    
    if (mLabel != null) 
    {
      extentsFound &= mLabel.CalculateExtents();
    }
    
    return extentsFound;
  }
  
  public override void HandleResize()
  {
    // Only a constrained button whose extents are found is moved and resized. It centers on the
    // extents, the background takes their full size, and each foreground takes that size times its
    // ratio. Example: extents of 200 by 80 with ratio 0.5 give a 100 by 40 foreground. Children
    // are resized in every case.
    if(HasConstraints() && CalculateExtents())
    {
      Position = mExtents.center;
      
      SetBackgroundSize(mExtents.width, mExtents.height);
      SetForegroundSize(mExtents.width * mForegroundRatio.x, mExtents.height * mForegroundRatio.y);
      SetForeground2Size(mExtents.width * mForeground2Ratio.x, mExtents.height * mForeground2Ratio.y);
    }
    
    for(int i = 0; i < mChildNodes.Count; i++)
    {
      mChildNodes[i].HandleResize();
    }
  }

  protected override bool ParseXmlAttributes(FNode parent, XmlElement xmlNode)
  {
    // Returns false when the base parse fails. Width and Height default to 0 and BorderSize to -1,
    // and the values go straight into SetBackground without brackets.
    bool parsed = base.ParseXmlAttributes(parent, xmlNode);
    if (!parsed)
      return false;

    string bg = xmlNode.GetAttrib("Background");
    string border = xmlNode.GetAttrib("BackgroundBorder");
    float width = xmlNode.GetAttrib("Width", 0);
    float height = xmlNode.GetAttrib("Height", 0);
    float borderSize = xmlNode.GetAttrib("BorderSize", -1);

    SetBackground(bg, width, height, border, borderSize);
    return true;
  }
  #endregion
	
  public void Flash()
  {
    // Earlier tweens on the node are killed and the tint is cleared, so repeated flashes do not
    // stack. The tween ping-pongs AdditiveTintColor toward HintTint for 6 iterations of 0.2
    // seconds: three out-and-back pulses over 1.2 seconds.
    Go.killAllTweensWithTarget(this);
    AdditiveTintColor = new Color(0,0,0,0);

    var t = new GoTween(this, 0.2f, 
      new GoTweenConfig().colorProp("AdditiveTintColor", HintTint).setIterations(2 * 3, GoLoopType.PingPong));
    Go.addTween(t);
  }
  
  public void ClearFlash()
  {
    // Sets the tint to transparent black without touching any running tween.
    AdditiveTintColor = new Color(0,0,0,0);
  }
}
