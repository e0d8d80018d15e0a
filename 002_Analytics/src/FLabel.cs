/*
 * Lays out a string as letter quads from a font, places them around an anchor point, and copies
 * them into the render layer. Setters for text, spacing, wrap and clipping only raise dirty flags.
 * RedrawPrep then runs justification, text rebuild and local positioning in that order, and
 * RedrawInternal writes the mesh when it is dirty. With shrink-to-fit on and extents present,
 * CreateTextQuads steps the point size up toward a desired size or down toward a minimum,
 * rebuilding each time until the text fits. For SDF fonts, outline and shadow settings live in a
 * separate info object, and changing any of them releases the shader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FLabel : FFacetElementNode {
    /// <summary>
    /// cMinPointSize is the default floor for shrinking. cPointSizeIncrement is the step size used
    /// when sizes are not clamped to the font's own sizes.
    /// </summary>
    public const float cMinPointSize = 8.0f;
    protected const float cPointSizeIncrement = 2.0f;

    protected FFont mFont;
    protected string mFontStyleName;
    protected string mText;

    /// <summary>
    /// These are the lines returned by the last GetQuadInfoForText call. Their total quad count is
    /// the facet count.
    /// </summary>
    protected List<FLetterQuadLine> mLetterQuadLines;

    /// <summary>
    /// Each anchor is the fraction of the text bounds placed at the node origin: 0 is left or
    /// bottom, 1 is right or top.
    /// </summary>
    protected float mAnchorX = 0.5f;
    protected float mAnchorY = 0.5f;

    protected FNode.Sides mJustificationX = FNode.Sides.CenterX;
    protected FNode.Sides mJustificationY = FNode.Sides.CenterY;

    protected bool mMeshIsDirty;
    /// <summary>
    /// This scale is applied on top of the node's matrix so the fetched font renders at the
    /// requested point size.
    /// </summary>
    protected Vector2 mLocalScale;
    /// <summary>
    /// The concatenated matrix pre-scaled by mLocalScale. Glyph vertices are transformed through
    /// it.
    /// </summary>
    protected FMatrix mLocalConcatenatedMatrix;

    protected float mLineHeightDelta;
    protected float mLetterSpacingDelta;

    protected bool mDoesTextNeedUpdate;
    protected bool mDoesLocalPositionNeedUpdate;
    protected bool mDoesJustificationNeedUpdate;

    protected bool mShrinkToFitContainer = true;
    protected bool mClampToFontPointSize = true;

    protected bool mClipX;
    protected bool mClipY;

    /// <summary>
    /// Text bounds in unscaled local units, set by UpdateLocalPosition. TextWidth and TextHeight
    /// scale them.
    /// </summary>
    protected Rect mTextRect;

    /// <summary>
    /// A value of -1 means not set yet; the first PointSize assignment records it. Shrink-to-fit
    /// never grows past this size or shrinks below mMinPtSize.
    /// </summary>
    protected float mDesiredPtSize = -1.0f;
    protected float mMinPtSize = cMinPointSize;

    /// <summary>
    /// Lets the fit loop grow the text. It is cleared once growth fails or any shrink happens, and
    /// reset by ResetText and HandleResize.
    /// </summary>
    protected bool mTryExpand = true;

    protected FTextParams mTextParams;

    /// <summary>
    /// Wrap width factor passed to the font while fitting. It stays 1 when clamped and takes the
    /// residual scale otherwise.
    /// </summary>
    protected float mWrapScale = 1.0f;

    protected FLineNode mShrinkIndicator;

    /// <summary>
    /// Non-null only for SDF fonts. Without it, the SDF properties return defaults and ignore
    /// assignments.
    /// </summary>
    protected FFontSDFInfo mSDFInfo;

    public FLabel(string name, string fontStyleName, string text, float pointSize, bool shrinkToFitContainer = true, float minPtSize = cMinPointSize) : this(name, fontStyleName, text, new FTextParams(), pointSize, shrinkToFitContainer, minPtSize) {

    }

    public FLabel(string fontStyleName, string text, float pointSize, bool shrinkToFitContainer = true, float minPtSize = cMinPointSize) : this(string.Empty, fontStyleName, text, new FTextParams(), pointSize, shrinkToFitContainer, minPtSize) {

    }

    public FLabel(string name, string fontStyleName, string text, FTextParams textParams, float pointSize, bool shrinkToFitContainer = true, float minPtSize = cMinPointSize) : base(name) {
        mLocalScale = Vector2.one;
        mLocalConcatenatedMatrix = new FMatrix();
        mShrinkToFitContainer = shrinkToFitContainer;
        mMinPtSize = minPtSize;

        mFontStyleName = fontStyleName;
        mText = text;

        float scaleMultiplier = 1.0f;

        // This first lookup only supplies the element for Init. The PointSize assignment below
        // fetches the font again and sets the scale.
        mFont = Futile.AtlasManager.GetFontWithStyleAndSize(mFontStyleName, Mathf.RoundToInt(pointSize), out scaleMultiplier);
        mTextParams = textParams;

        // The node starts with zero facets; CreateTextQuads sets the real count.
        Init(FFacetType.Quad, mFont.element, 0);

        if (mFont.UseSDF) {
            mSDFInfo = new FFontSDFInfo();
        }

        UpdateShader();

        mDoesTextNeedUpdate = true;

        PointSize = pointSize;
        mDesiredPtSize = pointSize;

        CreateTextQuads();
    }

    /// <summary>
    /// Applies the change right away by restarting the fit from the desired size.
    /// </summary>
    public void ShrinkToFitContainer(bool which, float minPtSize = cMinPointSize) {
        mShrinkToFitContainer = which;
        mMinPtSize = minPtSize;
        ResetText();
    }

    public void ClampToFontPointSize(bool clamp) {
        mClampToFontPointSize = clamp;
        ResetText();
    }

    protected void ResetText() {
        // Fitting restarts from the desired size with growth allowed. Justification runs first so
        // the clip sizes match the current extents before the quads are rebuilt.
        PointSize = mDesiredPtSize;
        mTryExpand = true;
        UpdateJustification();
        CreateTextQuads();
    }

    #region Properties

    public string Text {
        get {
            return mText;
        }
        set {
            // Unchanged text does nothing. With shrink-to-fit the rebuild happens immediately;
            // otherwise it waits for RedrawPrep through the Invalidate flags.
            if (mText != value) {
                mText = value;
                Invalidate();
                
                if (mShrinkToFitContainer) {
                    ResetText();
                } 
            }
        }
    }

    public float AnchorX {
        get {
            return mAnchorX;
        }
        set {
            // Only repositioning is needed, not a quad rebuild. When constraints exist,
            // UpdateJustification overwrites the anchors.
            if (mAnchorX != value) {
                mAnchorX = value;
                mDoesLocalPositionNeedUpdate = true;
            }
        }
    }

    public float AnchorY {
        get {
            return mAnchorY;
        }
        set {
            if (mAnchorY != value) {
                mAnchorY = value;
                mDoesLocalPositionNeedUpdate = true;
            }
        }
    }

    public FNode.Sides JustificationX {
        get {
            return mJustificationX;
        }
        set {
            if (mJustificationX != value) {
                mJustificationX = value;

                mDoesJustificationNeedUpdate = true;
            }
        }
    }

    public FNode.Sides JustificationY {
        get {
            return mJustificationY;
        }
        set {
            if (mJustificationY != value) {
                mJustificationY = value;
                mDoesJustificationNeedUpdate = true;
            }
        }
    }

    public float lineHeightDelta {
        get {
            return mLineHeightDelta;
        }
        set {
            if (mLineHeightDelta != value) {
                mLineHeightDelta = value;
                mDoesTextNeedUpdate = true;
            }
        }
    }

    public virtual Vector2 LocalScale {
        get {
            return mLocalScale;
        }
        set {
            mLocalScale = value;
            // Marks the matrix dirty so UpdateLocalMatrix rebuilds mLocalConcatenatedMatrix.
            mMatrixIsDirty = true;
        }
    }

    public virtual float PointSize {
        get {
            // The effective size is the scale times the fetched font's size. For example, a
            // 24-point font at scale 0.5 reports 12.
            return mLocalScale.x * mFont.PointSize;
        }
        set {
            float scaleMultiplier = 1.0f;
            // The atlas returns a font for the rounded size along with a scale multiplier.
            mFont = Futile.AtlasManager.GetFontWithStyleAndSize(mFontStyleName, Mathf.RoundToInt(value), out scaleMultiplier);

            if (mClampToFontPointSize) {
                mLocalScale.Set(scaleMultiplier, scaleMultiplier);
                mWrapScale = 1;
            } else {
                // For example, if a 12-point font with multiplier 1 is returned for 13, the scale
                // becomes 13/12 ≈ 1.083 and mWrapScale ≈ 1.083.
                mLocalScale.x = value / mFont.PointSize;
                mLocalScale.y = value / mFont.PointSize;
                mWrapScale = mLocalScale.x / scaleMultiplier;
            }

            mMatrixIsDirty = true;

            //set the desired point size if we haven't yet done so
            if (mDesiredPtSize < 0) {
                mDesiredPtSize = value;
            }
        }
    }

    public float letterSpacingDelta {
        get {
            return mLetterSpacingDelta;
        }
        set {
            if (mLetterSpacingDelta != value) {
                mLetterSpacingDelta = value;
                mDoesTextNeedUpdate = true;
            }
        }
    }

    public float TextWidth {
        get {
            // Combines the raw text width with both the node's own ScaleX and the font-fitting
            // local scale.
            return (mTextRect.width * ScaleX) * mLocalScale.x;
        }
    }

    public float TextHeight {
        get {
            return (mTextRect.height * ScaleY) * mLocalScale.y;
        }
    }

    public FTextParams TextParams {
        get {
            return mTextParams;
        }
        set {
            mTextParams = value;
        }
    }

    public override void Invalidate() {
        // Both flags are set because a text change can alter clip sizes as well as layout.
        mDoesTextNeedUpdate = true;
        mDoesJustificationNeedUpdate = true;
    }

    /// <summary>
    /// Turning wrap on or off turns horizontal clipping on or off with it.
    /// </summary>
    public bool Wrap {
        get {
            return mTextParams.Wrap;
        }
        set {
            // ClipX follows Wrap without an equality check, so this setter always invalidates.
            mTextParams.Wrap = value;
            mClipX = value;

            Invalidate();
        }
    }

    public bool ClipX {
        get {
            return mClipX;
        }
        set {
            if (mClipX != value) {
                mClipX = value;
                Invalidate();
            }
        }
    }

    public bool ClipY {
        get {
            return mClipY;
        }
        set {
            if (mClipY != value) {
                mClipY = value;
                Invalidate();
            }
        }
    }

    public override Color Color {
        get {
            return mColor;
        }
        set {
            if (mColor != value) {
                mColor = value;
                // A color change only marks alpha dirty, and the existing quads are reused.
                mAlphaIsDirty = true;
            }
        }
    }

    public Color OutlineColor {
        get {
            if (mSDFInfo == null) {
                return Color.white;
            }
            return mSDFInfo.OutlineColor;
        }
        set {
            if (mSDFInfo == null) {
                return;
            }
            // The shader is released before the value changes. The null shader then makes
            // RedrawPrep call UpdateShader.
            ReleaseShader();
            mSDFInfo.OutlineColor = value;
        }
    }

    public Color ShadowColor {
        get {
            if (mSDFInfo == null) {
                return Color.white;
            }
            return mSDFInfo.ShadowColor;
        }
        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.ShadowColor = value;
        }
    }

    public float ShadowOffsetX {
        get {
            if (mSDFInfo == null) {
                return 0;
            }
            return mSDFInfo.ShadowOffsetX;
        }

        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.ShadowOffsetX = value;
        }
    }

    public float ShadowOffsetY {
        get {
            if (mSDFInfo == null) {
                return 0;
            }
            return mSDFInfo.ShadowOffsetY;
        }

        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.ShadowOffsetY = value;
        }
    }

    public bool ShadowEnabled {
        get {
            if (mSDFInfo == null) {
                return false;
            }
            return mSDFInfo.ShadowEnabled;
        }
        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.ShadowEnabled = value;
        }
    }

    public float SmoothingFactor {
        get {
            if (mSDFInfo == null) {
                return 0;
            }
            return mSDFInfo.SmoothingFactor;
        }
        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.SmoothingFactor = value;
        }
    }

    public float OutlineCenter {
        get {
            if (mSDFInfo == null) {
                return 0;
            }
            return mSDFInfo.OutlineCenter;
        }
        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.OutlineCenter = value;
        }
    }

    public float OutlineEnd {
        get {
            if (mSDFInfo == null) {
                return 0;
            }
            return mSDFInfo.OutlineEnd;
        }
        set {
            if (mSDFInfo == null) {
                return;
            }
            ReleaseShader();
            mSDFInfo.OutlineEnd = value;
        }
    }

    public bool BlankMissingGlyphs { get; set; }

    public string FontStyleName {
        get {
            return mFontStyleName;
        }
    }

    public float DesiredPointSize {
        get {
            return mDesiredPtSize;
        }
    }

    #endregion
    public override void DelayedDispose() {
        base.DelayedDispose();
        // The shader is released after base disposal, through the same path the SDF setters use.
        ReleaseShader();
    }

    protected void UpdateShader() {
        if (!mFont.UseSDF) {
            mShader = FShader.DefaultShader;
            return;
        }
    }

    protected void ReleaseShader() {
        // The shader and its SDF info are handed back to the material manager, and the reference
        // is cleared.
        FFontMaterialManager.ReleaseFutileShader(mShader, mSDFInfo);
        mShader = null;
    }

    protected void CreateTextQuadsInternal() {
        // With no font the previous quads and facet count stay as they are.
        if (mFont == null) {
            return;
        }

        //see if we'll need to clip
        bool willClip = false;
        // Clipping is requested only while fitting and while a smaller size is still available.
        // mWrapScale is passed only while fitting.
        float wrapScale = 1.0f;
        if (mShrinkToFitContainer && HasExtents) {
            float newPointSize;
            if (CanDecPointSize(out newPointSize)) {
                willClip = true;
            }

            wrapScale = mWrapScale;
        }

        int oldNumOfFacets = mNumberOfFacetsNeeded;
        mLetterQuadLines = mFont.GetQuadInfoForText(mText, mTextParams, willClip, wrapScale, BlankMissingGlyphs);

        mNumberOfFacetsNeeded = 0;
        // The facet count is the sum of the quads on every line.
        for (int i = 0, count = mLetterQuadLines.Count; i < count; ++i) {
            mNumberOfFacetsNeeded += mLetterQuadLines[i].quads.Count;
        }

        // The stage reallocates only when the node is on stage and the count has changed.
        if (mOnStage && mNumberOfFacetsNeeded != oldNumOfFacets) {
            mStage.HandleFacetsChanged();
        }

        // Positions are refreshed so TextWidth and TextHeight reflect the new layout, which the
        // fit loop reads.
        UpdateLocalPosition();
    }

    public void CreateTextQuads() {
        mDoesTextNeedUpdate = false;

        // Any shrink indicator lines from a previous pass are cleared before the rebuild.
        if (mShrinkIndicator != null) {
            mShrinkIndicator.Points.Clear();
            mShrinkIndicator.Colors.Clear();
        }

        CreateTextQuadsInternal();

        int count = -1;
        bool altered = false;
        // The fit loop runs only when shrink-to-fit is on and the node has extents.
        if (mShrinkToFitContainer && HasExtents) {
            bool stop = false;
            while (!stop) {
                count++;

                //if we're set to clamped to the font point size,
                //we can bail after a couple in order to avoid artifacts
                if (mClampToFontPointSize && count > 10) {
                    stop = true;
                    break;
                }

                if (mTryExpand) {
                    // Growth happens if either dimension is under 90% of the extents. For example,
                    // with extents 200×40 and text 150×38, 150 < 180, so the text grows one step.
                    if (TextWidth < Extents.width * 0.9f ||
                        TextHeight < Extents.height * 0.9f) {
                        bool didInc = IncPointSize();
                        if (didInc) {
                            CreateTextQuadsInternal();
                            altered = true;
                        } else {
                            mTryExpand = false;
                        }

                        continue;
                    }
                }

                if (TextWidth > Extents.width ||
                    TextHeight > Extents.height) {
                    bool didDec = DecPointSize();
                    // After any shrink attempt, later passes only shrink. This keeps the loop from
                    // going back and forth between sizes.
                    mTryExpand = false;

                    if (didDec) {
                        CreateTextQuadsInternal();
                        altered = true;
                    } else {
                        stop = true;                        
                    }
                } else {
                    stop = true;
                }
            }
        }
    }

    protected override void UpdateLocalMatrix() {
        // The local scale is pre-applied to the concatenated matrix, so glyph vertices stay in
        // font units.
        mLocalConcatenatedMatrix.PreScale(mLocalScale.x, mLocalScale.y, mConcatenatedMatrix);
    }

    public void UpdateLocalPosition() {
        mDoesLocalPositionNeedUpdate = false;

        int lineCount = mLetterQuadLines.Count;

        // With no lines the text rect collapses to zero, and the mesh is still flagged.
        if (lineCount <= 0) {
            mTextRect.Set(0, 0, 0, 0);
            mMeshIsDirty = true;
            return;
        }

        float minX = 100000000;
        float maxX = -100000000;

        float minY = float.MaxValue;
        float maxY = float.MinValue;

        // The vertical offset comes from the bounds of all lines together, so the block is
        // anchored as one unit.
        for (int i = 0; i < lineCount; ++i) {
            var line = mLetterQuadLines[i];

            minY = Math.Min(line.bounds.yMin, minY);
            maxY = Math.Max(line.bounds.yMax, maxY);
        }

        // Example with yMin -10, yMax 30 and anchor 0.5: delta = -(-10 + 40 × 0.5) = -10, so the
        // block spans -20..20 before the centering offset.
        float anchorYDelta = -(minY + (maxY - minY) * mAnchorY);
        anchorYDelta += mAnchorY * mFont.VerticalCenteringOffset; //simple fix to center glyphs vertically.
        anchorYDelta = Mathf.Round(anchorYDelta); //fix for float rounding errors

        for (int i = 0; i < lineCount; ++i) {
            FLetterQuadLine letterQuadLine = mLetterQuadLines[i];

            // Each line is anchored horizontally on its own. For example, width 101 at anchor 0.5
            // gives -50.5, which Mathf.Round turns into -50.
            float anchorXDelta = -letterQuadLine.bounds.width * mAnchorX;
            anchorXDelta = Mathf.Round(anchorXDelta); //fix for float rounding errors

            minX = Math.Min(anchorXDelta, minX);
            maxX = Math.Max(anchorXDelta + letterQuadLine.bounds.width, maxX);

            for (int j = 0, count = letterQuadLine.quads.Count; j < count; ++j) {
                FLetterQuad letterQuad = letterQuadLine.quads[j];

                // Each quad's corner vectors are computed from the offsets and the combined x
                // scale.
                letterQuad.CalculateVectors(anchorXDelta, anchorYDelta, ScaleX * mLocalScale.x);
            }
        }

        mTextRect.x = minX;
        // The rect is in unscaled units, with y shifted by the same vertical offset applied to the
        // quads.
        mTextRect.y = minY + anchorYDelta;
        mTextRect.width = maxX - minX;
        mTextRect.height = maxY - minY;

        mMeshIsDirty = true;
    }

    public void UpdateJustification() {
        mDoesJustificationNeedUpdate = false;

        // Without constraints or computable extents, the position, anchors and clip sizes are left
        // unchanged.
        if (!HasConstraints()) {
            return;
        }

        if (!CalculateExtents()) {
            return;
        }

        if (mClipX) {
            // The extents are converted into unscaled font units. For example, width 200 with
            // ScaleX 1 and local scale 0.5 gives ClipWidth 400.
            mTextParams.ClipWidth = (1.0f / (ScaleX * mLocalScale.x)) * mExtents.width;
        }

        if (mClipY) {
            mTextParams.ClipHeight = (1.0f / (ScaleY * mLocalScale.y)) * mExtents.height;
        }

        // Justification places the node on an edge or center of the extents and overrides the
        // anchor to match. Any other Sides value leaves both unchanged.
        switch (mJustificationX) {
            case FNode.Sides.Left:
                mPosition.x = mExtents.xMin;
                mAnchorX = 0.0f;
                break;
            case FNode.Sides.Right:
                mPosition.x = mExtents.xMax;
                mAnchorX = 1.0f;
                break;
            case FNode.Sides.CenterX:
                mPosition.x = mExtents.center.x;
                mAnchorX = 0.5f;
                break;
        }

        switch (mJustificationY) {
            case FNode.Sides.Bottom:
                mPosition.y = mExtents.yMin;
                mAnchorY = 0.0f;
                break;
            case FNode.Sides.Top:
                mPosition.y = mExtents.yMax;
                mAnchorY = 1.0f;
                break;
            case FNode.Sides.CenterY:
                mPosition.y = mExtents.center.y;
                mAnchorY = 0.5f;
                break;
        }

        mDoesLocalPositionNeedUpdate = true;
    }

    public override void RedrawPrep(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty) {
        if (mShader == null) {
            // A null shader left by ReleaseShader is restored here.
            UpdateShader();
        }

        // Justification runs before the text is rebuilt, because the rebuild reads the clip sizes
        // it sets. Local positioning runs last, because it reads the new line bounds.
        if (mDoesJustificationNeedUpdate) {
            UpdateJustification();
        }

        if (mDoesTextNeedUpdate) {
            CreateTextQuads();
        }

        // A matrix, depth, alpha or forced change all require the vertices to be rewritten.
        if (wasMatrixDirty || shouldForceDirty || shouldUpdateDepth) {
            mMeshIsDirty = true;
        }

        if (wasAlphaDirty || shouldForceDirty) {
            mMeshIsDirty = true;
        }

        if (mDoesLocalPositionNeedUpdate) {
            UpdateLocalPosition();
        }
    }

    public override void RedrawInternal(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty) {
        if (mMeshIsDirty) {
            PopulateRenderLayer();
        }
    }

    public override void PopulateRenderLayer() {
        if (mOnStage && mNumberOfFacetsNeeded > 0) {
            // UpdateFacets may assign the slot, and without one nothing is written.
            UpdateFacets();

            if (_firstFacetIndex == -1) {
                return;
            }

            mMeshIsDirty = false;

            //get our arrays of verticies, uv coordinates, colors
            Vector3[] vertices = _renderLayer.vertices;
            Vector2[] uvs = _renderLayer.uvs;
            Color[] colors = _renderLayer.colors;
            Vector4[] colors2 = _renderLayer.colors2;

            // Each quad fills four consecutive vertices in the order topLeft, topRight,
            // bottomRight, bottomLeft, with matching UVs.
            int firstVertIndex = _firstFacetIndex * 4;

            int lastVertIndex = firstVertIndex + 1;
            int lastVertIndex2 = firstVertIndex + 2;
            int lastVertIndex3 = firstVertIndex + 3;

            Vector4 addCol = ConcatenatedAdditiveTintColor;

            // Every vertex gets the same tint: the concatenated color with its alpha multiplied by
            // the concatenated alpha.
            Color multCol = mConcatenatedColor.CloneWithMultipliedAlpha(mConcatenatedAlpha);

            for (int i = 0, count = mLetterQuadLines.Count; i < count; ++i) {
                List<FLetterQuad> letterQuads = mLetterQuadLines[i].quads;
                for (int j = 0, countB = letterQuads.Count; j < countB; ++j) {
                    FLetterQuad letterQuad = letterQuads[j];

                    mLocalConcatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[firstVertIndex],
                                                                          letterQuad.topLeft);
                    mLocalConcatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[lastVertIndex],
                                                                          letterQuad.topRight);
                    mLocalConcatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[lastVertIndex2],
                                                                          letterQuad.bottomRight);
                    mLocalConcatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[lastVertIndex3],
                                                                          letterQuad.bottomLeft);

                    uvs[firstVertIndex] = letterQuad.uvTopLeft;
                    uvs[lastVertIndex] = letterQuad.uvTopRight;
                    uvs[lastVertIndex2] = letterQuad.uvBottomRight;
                    uvs[lastVertIndex3] = letterQuad.uvBottomLeft;

                    colors[firstVertIndex] = multCol;
                    colors[lastVertIndex] = multCol;
                    colors[lastVertIndex2] = multCol;
                    colors[lastVertIndex3] = multCol;

                    colors2[firstVertIndex] = addCol;
                    colors2[lastVertIndex] = addCol;
                    colors2[lastVertIndex2] = addCol;
                    colors2[lastVertIndex3] = addCol;

                    firstVertIndex += 4;
                    lastVertIndex += 4;
                    lastVertIndex2 += 4;
                    lastVertIndex3 += 4;
                }
            }

            _renderLayer.HandleVertsChange();
        }

        base.PopulateRenderLayer();
    }


    public override void HandleResize() {
        if (HasConstraints() && CalculateExtents()) {
            if (mShrinkToFitContainer) {
                // Fitting restarts from the desired size so a larger container can show larger
                // text again.
                PointSize = mDesiredPtSize;
                mTryExpand = true;
            }

            // The node is centered first, then justification moves it and sets the anchors and
            // clip sizes, and the quads are repositioned.
            Position = mExtents.center;
            UpdateJustification();
            UpdateLocalPosition();

            if (mShrinkToFitContainer) {
                // Quads are rebuilt here only for shrink-to-fit; otherwise the existing layout is
                // kept.
                CreateTextQuads();
            }
        }

        for (int i = 0; i < mChildNodes.Count; ++i) {
            mChildNodes[i].HandleResize();
        }
    }

    public void Justify(FNode.Sides jx, FNode.Sides jy = FNode.Sides.CenterY) {
        JustificationX = jx;
        JustificationY = jy;
    }

    public void ClipAndWrap(bool v) {
        ClipX = v;
        ClipY = v;
        // The setters already invalidate, so this final call only repeats the flags.
        Wrap = v;
        Invalidate();
    }

    public bool HasAllGlyphsForText() {
        if (mFont == null) {
            return false;
        }

        return mFont.HasAllGlyphsForText(mText);
    }

    protected bool CanIncPointSize(out float newPointSize) {
        newPointSize = -1;

        float curPointSize = PointSize;
        // Sizes within 0.1 of the desired size count as reached.
        if (curPointSize >= mDesiredPtSize - 0.1f) {
            return false;
        }

        if (mClampToFontPointSize) {
            int currPointSize = Mathf.RoundToInt(curPointSize);
            int nextPointSize = Futile.AtlasManager.GetNextLargerPointSize(mFontStyleName, currPointSize);

            // A step is refused if the atlas has no larger size, the size returned is not larger,
            // or it would reach the desired size plus Epsilon.
            if (nextPointSize < 0 || nextPointSize <= currPointSize || nextPointSize >= mDesiredPtSize + FUtil.Epsilon) {
                return false;
            }

            newPointSize = nextPointSize;
        } else {
            // For example, size 10 with desired size 11 gives min(12, 11) = 11.
            newPointSize = Mathf.Min(curPointSize + cPointSizeIncrement, mDesiredPtSize);
        }

        return true;
    }

    protected bool CanDecPointSize(out float newPointSize) {
        newPointSize = -1;

        float curPointSize = PointSize;
        // Sizes within 0.1 of the floor count as reached.
        if (curPointSize <= mMinPtSize + 0.1f) {
            return false;
        }

        if (mClampToFontPointSize) {
            int currPointSize = Mathf.RoundToInt(curPointSize);
            int nextPointSize = Futile.AtlasManager.GetNextSmallerPointSize(mFontStyleName, currPointSize);

            // A step is refused if the atlas has no smaller size, the size returned is not
            // smaller, or it falls within Epsilon of the floor.
            if (nextPointSize < 0 || nextPointSize >= currPointSize || nextPointSize <= mMinPtSize - FUtil.Epsilon) {
                return false;
            }

            newPointSize = nextPointSize;
        } else {
            // For example, size 9 with floor 8 gives max(7, 8) = 8.
            newPointSize = Mathf.Max(curPointSize - cPointSizeIncrement, mMinPtSize);
        }

        return true;
    }

    protected bool IncPointSize() {
        float newPointSize = -1;
        bool canInc = CanIncPointSize(out newPointSize);
        if (!canInc || newPointSize < 0) {
            return false;
        }

        // The PointSize setter swaps the font and scale. The caller must rebuild the quads
        // afterwards.
        PointSize = newPointSize;
        return true;
    }

    protected bool DecPointSize() {
        float newPointSize = -1;
        bool canDec = CanDecPointSize(out newPointSize);
        if (!canDec || newPointSize < 0) {
            return false;
        }

        PointSize = newPointSize;
        return true;
    }
}
