using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A node in the stage's tree: a place, scale, rotation, colour and alpha relative to its container,
/// children, layout constraints against its container's sides, and actions run each frame while it
/// is on the stage.
/// </summary>
public class FNode
{
	/// <summary>
	/// The files name the sides in several spellings; each spelling is the same side. The centre is one
	/// side for both axes, taken along the axis of the constraint or justification that uses it.
	/// </summary>
	public enum Sides
	{
		Left, Right, Top, Bottom, Center,
		CenterX = Center, CenterY = Center, Middle = Center,
		LEFT = Left, RIGHT = Right, TOP = Top, BOTTOM = Bottom, CENTER = Center, MIDDLE = Center,
		CENTER_X = Center, CENTER_Y = Center,
		kLeft = Left, kRight = Right, kTop = Top, kBottom = Bottom, kCenter = Center, kMiddle = Center
	}

	/// <summary>
	/// How a constraint's sizes follow a change of display scale. The constraint keeps it; the one
	/// screen of the stand-in engine never changes scale, so sizes and offsets are used as given.
	/// </summary>
	public enum ScaleControls
	{
		ScaleRelativeXY, All, IMAGE, kScaleParent, NotScaled, Size, Uniform, WidthScale, Internal
	}

	public class Constraint
	{
		public bool IsX;
		public Sides Side;
		public FNode RelativeTo;
		public Sides RelativeSide;
		public float Offset;
		/// <summary>A size of zero or less leaves the size to the other constraints or the node.</summary>
		public float Size = -1;
		public ScaleControls Scale;
	}

	public string Name;

	protected Vector2 mPosition;
	protected float mScaleX = 1;
	protected float mScaleY = 1;
	protected float mRotation;
	protected float mAlpha = 1;
	protected Color mColor = Color.white;
	protected Color mAdditiveTintColor = new Color(0, 0, 0, 0);
	protected bool mVisible = true;
	protected float mSortZ;
	protected Vector2 mSize;

	protected FNode mContainer;
	protected List<FNode> mChildNodes = new List<FNode>();
	protected FStage mStage;
	protected bool mOnStage;
	protected int mDepth;

	protected FMatrix mMatrix = new FMatrix();
	protected FMatrix mConcatenatedMatrix = new FMatrix();
	protected bool mMatrixIsDirty = true;
	protected bool mAlphaIsDirty = true;
	protected float mConcatenatedAlpha = 1;
	protected Color mConcatenatedColor = Color.white;
	protected Vector4 mConcatenatedAdditiveTint;

	protected List<Constraint> mConstraints = new List<Constraint>();
	protected Rect mExtents;
	protected bool mHasExtents;

	protected List<FNodeAction> mActions = new List<FNodeAction>();

	public FNode() : this(string.Empty)
	{
	}

	public FNode(string name)
	{
		Name = name;
	}

	#region Place and look

	public Vector2 Position
	{
		get { return mPosition; }
		set { mPosition = value; mMatrixIsDirty = true; }
	}

	public float x
	{
		get { return mPosition.x; }
		set { mPosition.x = value; mMatrixIsDirty = true; }
	}

	public float y
	{
		get { return mPosition.y; }
		set { mPosition.y = value; mMatrixIsDirty = true; }
	}

	/// <summary>Reads the horizontal scale; sets both.</summary>
	public float Scale
	{
		get { return mScaleX; }
		set { mScaleX = mScaleY = value; mMatrixIsDirty = true; }
	}

	public float ScaleX
	{
		get { return mScaleX; }
		set { mScaleX = value; mMatrixIsDirty = true; }
	}

	public float ScaleY
	{
		get { return mScaleY; }
		set { mScaleY = value; mMatrixIsDirty = true; }
	}

	/// <summary>Degrees, clockwise.</summary>
	public float Rotation
	{
		get { return mRotation; }
		set { mRotation = value; mMatrixIsDirty = true; }
	}

	public float Alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; mAlphaIsDirty = true; }
	}

	public virtual Color Color
	{
		get { return mColor; }
		set { mColor = value; mAlphaIsDirty = true; }
	}

	/// <summary>Added to the drawn colour of this node and everything under it.</summary>
	public Color AdditiveTintColor
	{
		get { return mAdditiveTintColor; }
		set { mAdditiveTintColor = value; mAlphaIsDirty = true; }
	}

	public Color ConcatenatedColor { get { return mConcatenatedColor; } }
	public Vector4 ConcatenatedAdditiveTintColor { get { return mConcatenatedAdditiveTint; } }

	public bool Visible
	{
		get { return mVisible; }
		set
		{
			if(mVisible == value) return;
			mVisible = value;
			if(mStage != null) mStage.HandleFacetsChanged();
		}
	}

	public float sortZ
	{
		get { return mSortZ; }
		set { mSortZ = value; }
	}

	public virtual float Width
	{
		get { return mSize.x; }
		set { mSize.x = value; }
	}

	public virtual float Height
	{
		get { return mSize.y; }
		set { mSize.y = value; }
	}

	public void SetSize(float width, float height)
	{
		Width = width;
		Height = height;
	}

	/// <summary>Marks the node's content for rebuilding at the next redraw.</summary>
	public virtual void Invalidate()
	{
		mMatrixIsDirty = true;
	}

	/// <summary>Rebuilds the node's content and its children's.</summary>
	public virtual void Refresh()
	{
		Invalidate();
		for(int i = 0; i < mChildNodes.Count; i++) mChildNodes[i].Refresh();
	}

	#endregion

	#region Tree

	public FNode Container { get { return mContainer; } }
	public bool OnStage { get { return mOnStage; } }

	public virtual void AddChild(FNode node)
	{
		if(node.mContainer != null) node.RemoveFromContainer();

		mChildNodes.Add(node);
		node.mContainer = this;
		node.mMatrixIsDirty = true;
		if(mOnStage)
		{
			node.mStage = mStage;
			node.HandleAddedToStage();
		}
		// A child that comes with constraints takes its place against this node at once.
		if(node.HasConstraints()) node.HandleResize();
	}

	/// <summary>Adds the node among the children at the index, so it is drawn behind those after it.</summary>
	public void AddChildAtIndex(FNode node, int index)
	{
		AddChild(node);
		mChildNodes.Remove(node);
		mChildNodes.Insert(Mathf.Clamp(index, 0, mChildNodes.Count), node);
		if(mStage != null) mStage.HandleFacetsChanged();
	}

	public void RemoveChild(FNode node)
	{
		if(node.mContainer != this) return;
		if(node.mOnStage) node.HandleRemovedFromStage();
		mChildNodes.Remove(node);
		node.mContainer = null;
	}

	public void RemoveFromContainer()
	{
		if(mContainer != null) mContainer.RemoveChild(this);
	}

	/// <summary>Puts this node first among its siblings, so it is drawn behind them.</summary>
	public void MoveToBottom()
	{
		if(mContainer == null) return;
		mContainer.mChildNodes.Remove(this);
		mContainer.mChildNodes.Insert(0, this);
		if(mStage != null) mStage.HandleFacetsChanged();
	}

	/// <summary>Puts this node last among its siblings, so it is drawn over them.</summary>
	public void MoveToTop()
	{
		if(mContainer == null) return;
		mContainer.mChildNodes.Remove(this);
		mContainer.mChildNodes.Add(this);
		if(mStage != null) mStage.HandleFacetsChanged();
	}

	public bool HasParentInHierarchy(FNode parent)
	{
		for(FNode node = mContainer; node != null; node = node.mContainer)
		{
			if(node == parent) return true;
		}
		return false;
	}

	/// <summary>This node or the nearest container of the type.</summary>
	public T FindNodeOfType<T>() where T : FNode
	{
		for(FNode node = this; node != null; node = node.mContainer)
		{
			T found = node as T;
			if(found != null) return found;
		}
		return null;
	}

	public virtual void HandleAddedToStage()
	{
		mOnStage = true;
		mMatrixIsDirty = true;
		mAlphaIsDirty = true;
		mStage.HandleFacetsChanged();
		Futile.Instance.SignalUpdate -= HandleUpdate;
		Futile.Instance.SignalUpdate += HandleUpdate;
		for(int i = 0; i < mChildNodes.Count; i++)
		{
			mChildNodes[i].mStage = mStage;
			mChildNodes[i].HandleAddedToStage();
		}
	}

	public virtual void HandleRemovedFromStage()
	{
		mOnStage = false;
		Futile.Instance.SignalUpdate -= HandleUpdate;
		if(mStage != null) mStage.HandleFacetsChanged();
		for(int i = 0; i < mChildNodes.Count; i++) mChildNodes[i].HandleRemovedFromStage();
		mStage = null;
	}

	/// <summary>Once a frame while on the stage: runs the node's actions.</summary>
	protected virtual void HandleUpdate()
	{
		float deltaTime = Time.deltaTime;
		foreach(FNodeAction action in mActions.ToArray())
		{
			if(mActions.Contains(action) && action.Update(deltaTime)) mActions.Remove(action);
		}
	}

	/// <summary>Takes the node out of its container and ends its actions, and its children's.</summary>
	public virtual void DelayedDispose()
	{
		StopAllActions();
		RemoveFromContainer();
		foreach(FNode child in mChildNodes.ToArray()) child.DelayedDispose();
	}

	public static void Cleanup(FNode node)
	{
		if(node != null) node.DelayedDispose();
	}

	#endregion

	#region Actions

	public void AddAction(FNodeAction action)
	{
		action.Start(this);
		mActions.Add(action);
	}

	/// <summary>Ends the running actions; with finish, each first jumps to where it would end.</summary>
	public void StopAllActions(bool finish = false)
	{
		if(finish)
		{
			// Each call can end one step of a sequence; a repeat without end is cut at its bound.
			for(int i = 0; i < mActions.Count; i++)
			{
				for(int step = 0; step < 100 && !mActions[i].Update(float.MaxValue); step++) {}
			}
		}
		mActions.Clear();
	}

	#endregion

	#region Matrices and drawing

	/// <summary>From this node's space to the stage's, worked out afresh up the containers.</summary>
	public FMatrix ScreenConcatenatedMatrix
	{
		get
		{
			FMatrix matrix = new FMatrix();
			for(FNode node = this; node != null; node = node.mContainer)
			{
				FMatrix local = new FMatrix();
				local.SetScaleThenRotate(node.mPosition.x, node.mPosition.y, node.mScaleX, node.mScaleY, node.mRotation);
				matrix.ConcatAndCopyValues(matrix, local);
			}
			return matrix;
		}
	}

	/// <summary>Brings the matrices and colours down from the container, then draws this node and
	/// its children. The stage calls it on itself each frame.</summary>
	public void Redraw(bool shouldForceDirty, bool shouldUpdateDepth)
	{
		bool wasMatrixDirty = mMatrixIsDirty || shouldForceDirty;
		bool wasAlphaDirty = mAlphaIsDirty || shouldForceDirty;
		if(shouldUpdateDepth) mDepth = mStage.NextDepth();

		if(wasMatrixDirty)
		{
			mMatrixIsDirty = false;
			mMatrix.SetScaleThenRotate(mPosition.x, mPosition.y, mScaleX, mScaleY, mRotation);
			if(mContainer != null) mConcatenatedMatrix.ConcatAndCopyValues(mMatrix, mContainer.mConcatenatedMatrix);
			else mConcatenatedMatrix.CopyValues(mMatrix);
			UpdateLocalMatrix();
		}

		if(wasAlphaDirty)
		{
			mAlphaIsDirty = false;
			if(mContainer != null)
			{
				mConcatenatedAlpha = mContainer.mConcatenatedAlpha * mAlpha;
				mConcatenatedColor = mContainer.mConcatenatedColor * mColor;
				mConcatenatedAdditiveTint = mContainer.mConcatenatedAdditiveTint + (Vector4)mAdditiveTintColor;
			}
			else
			{
				mConcatenatedAlpha = mAlpha;
				mConcatenatedColor = mColor;
				mConcatenatedAdditiveTint = mAdditiveTintColor;
			}
		}

		RedrawPrep(shouldForceDirty, shouldUpdateDepth, wasMatrixDirty, wasAlphaDirty);
		RedrawInternal(shouldForceDirty, shouldUpdateDepth, wasMatrixDirty, wasAlphaDirty);

		for(int i = 0; i < mChildNodes.Count; i++)
		{
			if(mChildNodes[i].mVisible) mChildNodes[i].Redraw(shouldForceDirty || wasMatrixDirty || wasAlphaDirty, shouldUpdateDepth);
		}
	}

	/// <summary>Derived nodes work out further matrices from the concatenated one here.</summary>
	protected virtual void UpdateLocalMatrix()
	{
	}

	public virtual void RedrawPrep(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty)
	{
	}

	public virtual void RedrawInternal(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty)
	{
	}

	#endregion

	#region Constraints

	public Rect Extents { get { return mExtents; } }
	public bool HasExtents { get { return mHasExtents; } }

	public bool HasConstraints()
	{
		return mConstraints.Count > 0;
	}

	public void RemoveConstraints()
	{
		mConstraints.Clear();
		mHasExtents = false;
	}

	/// <summary>Puts one side of this node at a side of relativeTo (the container when null), plus offset.</summary>
	public void AddConstraint(Sides side, FNode relativeTo, Sides relativeSide, float offset, ScaleControls scale = ScaleControls.ScaleRelativeXY)
	{
		mConstraints.Add(new Constraint { IsX = side == Sides.Left || side == Sides.Right || side == Sides.Center, Side = side, RelativeTo = relativeTo, RelativeSide = relativeSide, Offset = offset, Scale = scale });
	}

	/// <summary>A width, with one side of this node at a side of relativeTo (the container when null), plus offset.</summary>
	public void AddSimpleConstraintX(float width, FNode relativeTo, Sides side, Sides relativeSide, float offset = 0, ScaleControls scale = ScaleControls.ScaleRelativeXY)
	{
		mConstraints.Add(new Constraint { IsX = true, Size = width, Side = side, RelativeTo = relativeTo, RelativeSide = relativeSide, Offset = offset, Scale = scale });
	}

	public void AddSimpleConstraintX(float width, Sides side, Sides relativeSide, float offset = 0, ScaleControls scale = ScaleControls.ScaleRelativeXY)
	{
		AddSimpleConstraintX(width, null, side, relativeSide, offset, scale);
	}

	public void AddSimpleConstraintY(float height, FNode relativeTo, Sides side, Sides relativeSide, float offset = 0, ScaleControls scale = ScaleControls.ScaleRelativeXY)
	{
		mConstraints.Add(new Constraint { IsX = false, Size = height, Side = side, RelativeTo = relativeTo, RelativeSide = relativeSide, Offset = offset, Scale = scale });
	}

	public void AddSimpleConstraintY(float height, Sides side, Sides relativeSide, float offset = 0, ScaleControls scale = ScaleControls.ScaleRelativeXY)
	{
		AddSimpleConstraintY(height, null, side, relativeSide, offset, scale);
	}

	/// <summary>A size, centred in the container, moved by offset.</summary>
	public void AddSimpleConstraint(Vector2 size, Vector2 offset)
	{
		AddSimpleConstraintX(size.x, Sides.Center, Sides.Center, offset.x);
		AddSimpleConstraintY(size.y, Sides.Center, Sides.Center, offset.y);
	}

	public void AddSimpleConstraint(Vector2 size)
	{
		AddSimpleConstraint(size, Vector2.zero);
	}

	public void AddSimpleConstraint(float width, float height)
	{
		AddSimpleConstraint(new Vector2(width, height), Vector2.zero);
	}

	/// <summary>The rect this node covers in its container's space.</summary>
	public Rect BoundsInContainer
	{
		get
		{
			if(mHasExtents) return mExtents;
			float width = Width * mScaleX;
			float height = Height * mScaleY;
			return new Rect(mPosition.x - width / 2, mPosition.y - height / 2, width, height);
		}
	}

	/// <summary>The rect this node offers its children: its extents or size around its origin, else
	/// its container's, seen from here.</summary>
	public virtual Rect LocalBounds
	{
		get
		{
			if(mHasExtents) return new Rect(-mExtents.width / 2, -mExtents.height / 2, mExtents.width, mExtents.height);
			if(Width > 0 && Height > 0) return new Rect(-Width / 2, -Height / 2, Width, Height);
			if(mContainer == null) return new Rect(0, 0, 0, 0);
			Rect outer = mContainer.LocalBounds;
			return new Rect(outer.x - mPosition.x, outer.y - mPosition.y, outer.width, outer.height);
		}
	}

	private static float Edge(Rect rect, Sides side, bool isX)
	{
		switch(side)
		{
			case Sides.Left: return rect.xMin;
			case Sides.Right: return rect.xMax;
			case Sides.Bottom: return rect.yMin;
			case Sides.Top: return rect.yMax;
			default: return isX ? rect.center.x : rect.center.y;
		}
	}

	/// <summary>Works out the extents, in the container's space, from the constraints. False when
	/// there are none.</summary>
	public virtual bool CalculateExtents()
	{
		if(!HasConstraints()) return false;

		float xMin, xMax, yMin, yMax;
		Rect current = BoundsInContainer;
		SolveAxis(true, current.xMin, current.xMax, out xMin, out xMax);
		SolveAxis(false, current.yMin, current.yMax, out yMin, out yMax);
		mExtents = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		mHasExtents = true;
		return true;
	}

	private void SolveAxis(bool isX, float currentMin, float currentMax, out float min, out float max)
	{
		float size = currentMax - currentMin;
		bool hasMin = false, hasMax = false, hasCenter = false;
		float center = (currentMin + currentMax) / 2;
		min = currentMin;
		max = currentMax;

		for(int i = 0; i < mConstraints.Count; i++)
		{
			Constraint constraint = mConstraints[i];
			if(constraint.IsX != isX) continue;
			if(constraint.Size > 0) size = constraint.Size;

			Rect reference = constraint.RelativeTo != null ? constraint.RelativeTo.BoundsInContainer :
				(mContainer != null ? mContainer.LocalBounds : new Rect(0, 0, 0, 0));
			float value = Edge(reference, constraint.RelativeSide, isX) + constraint.Offset;

			if(constraint.Side == Sides.Left || constraint.Side == Sides.Bottom) { min = value; hasMin = true; }
			else if(constraint.Side == Sides.Right || constraint.Side == Sides.Top) { max = value; hasMax = true; }
			else { center = value; hasCenter = true; }
		}

		if(hasMin && hasMax) return;
		if(hasMin) max = min + size;
		else if(hasMax) min = max - size;
		else if(hasCenter) { min = center - size / 2; max = center + size / 2; }
	}

	/// <summary>A constrained node takes its place and size from its extents; then its children follow.</summary>
	public virtual void HandleResize()
	{
		if(HasConstraints() && CalculateExtents())
		{
			Position = mExtents.center;
			Width = mExtents.width;
			Height = mExtents.height;
		}
		ResizeChildren();
	}

	public void ResizeChildren()
	{
		for(int i = 0; i < mChildNodes.Count; i++) mChildNodes[i].HandleResize();
	}

	#endregion

	#region XML

	/// <summary>Reads the node's attributes, then each child element, from a layout file.</summary>
	public bool LoadXml(FNode parent, XmlElement root)
	{
		if(!ParseXmlAttributes(parent, root)) return false;
		foreach(XmlNode child in root.ChildNodes)
		{
			XmlElement element = child as XmlElement;
			if(element != null && !ParseXmlElement(parent, element)) return false;
		}
		return true;
	}

	protected virtual bool ParseXmlAttributes(FNode parent, XmlElement xmlNode)
	{
		string name = xmlNode.GetAttrib("Name");
		if(!string.IsNullOrEmpty(name)) Name = name;
		x = xmlNode.GetAttrib("X", x);
		y = xmlNode.GetAttrib("Y", y);
		Width = xmlNode.GetAttrib("Width", Width);
		Height = xmlNode.GetAttrib("Height", Height);
		return true;
	}

	/// <summary>An element that no node type reads makes the layout fail.</summary>
	protected virtual bool ParseXmlElement(FNode parent, XmlElement element)
	{
		return false;
	}

	#endregion
}
