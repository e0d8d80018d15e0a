/*
 * Draws a Width × Height rectangle centered on the node's origin and fills it with a color
 * gradient made from a list of stops, one quad for each pair of neighbouring stops. Adding or
 * clearing stops, or changing size or direction, only flags the local geometry. The update signal
 * handler then rebuilds the vertex and color lists and tells the stage when the facet count
 * changes. Redraw transforms those vertices by the concatenated matrix and writes them into the
 * render layer at the node's facet slot. Size comes from XML attributes and stops from "Point"
 * child elements.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class FGradientNode : FFacetElementNode {
    protected float mWidth;
    protected float mHeight;
    /// <summary>
    /// True runs the gradient from bottom to top; false runs it from left to right.
    /// </summary>
    protected bool mIsVertical = true;
    /// <summary>
    /// Stops are used in the order they were added. A Location of 0 maps to the bottom or left edge
    /// and 1 maps to the top or right edge.
    /// </summary>
    protected List<FGradientPoint> mPoints = new List<FGradientPoint>();

    /// <summary>
    /// Four local corners per quad, centered on the origin. mLocalColors runs in parallel and holds
    /// one color for each vertex.
    /// </summary>
    protected List<Vector2> mLocalVertices = new List<Vector2>();
    protected List<Color> mLocalColors = new List<Color>();

    /// <summary>
    /// mIsMeshDirty means the render layer must be rewritten. mAreLocalVerticesDirty means the
    /// quads must be rebuilt on the next update.
    /// </summary>
    protected bool mIsMeshDirty = true;
    protected bool mAreLocalVerticesDirty = true;
    public bool IsVertical {
        get {
            return mIsVertical;
        }
        set {
            if (mIsVertical != value) {
                mIsVertical = value;
                Invalidate();
            }
        }
    }

    public override float Width {
        get {
            return mWidth;
        }
        set {
            // There is no equality check, so assigning the same width still forces a rebuild.
            mWidth = value;
            Invalidate();
        }
    }

    public override float Height {
        get {
            return mHeight;
        }
        set {
            mHeight = value;
            Invalidate();
        }
    }
    public FGradientNode()
        : base() {
        // The element is a white square, so sampling it leaves only the vertex colors visible. The
        // node starts with one facet until the first rebuild sets the real count.
        mElement = Futile.AtlasManager.GetElementWithName("WhiteSquare.png", false);
        mShader = FShader.DefaultShader;
        Init(FFacetType.Quad, mElement, 1);
    }

    /// <summary>
    /// Only the geometry is flagged here. UpdateLocalVertices marks the mesh dirty when it runs.
    /// </summary>
    public override void Invalidate() {
        mAreLocalVerticesDirty = true;
    }

    public void AddPoint(float location, Color color) {
        mPoints.Add(new FGradientPoint(location, color));
        mAreLocalVerticesDirty = true;
    }

    public void ClearPoints() {
        mPoints.Clear();
        mAreLocalVerticesDirty = true;
    }

    public override void RedrawInternal(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty) {
        // A depth change re-acquires the facet slot before anything is written into it.
        if (shouldUpdateDepth) {
            UpdateFacets();
        }

        if (wasMatrixDirty || shouldForceDirty || shouldUpdateDepth || wasAlphaDirty) {
            mIsMeshDirty = true;
        }

        if (mIsMeshDirty) {
            PopulateRenderLayer();
        }
    }

    public override void HandleAddedToStage() {
        base.HandleAddedToStage();

        // Unsubscribing first keeps the handler from being attached twice if the node is added to
        // the stage more than once.
        Futile.Instance.SignalUpdate -= HandleUpdate;
        Futile.Instance.SignalUpdate += HandleUpdate;
    }

    protected override void HandleUpdate() {
        base.HandleUpdate();

        if (mAreLocalVerticesDirty) {
            // The old facet count is kept so the stage is asked to reallocate only when the quad
            // count actually changes.
            int oldNumberOfFacetsNeeded = mNumberOfFacetsNeeded;
            UpdateLocalVertices();

            if (oldNumberOfFacetsNeeded != mNumberOfFacetsNeeded) {
                mStage.HandleFacetsChanged();
            }
        }
    }

    protected virtual void UpdateLocalVertices() {
        mAreLocalVerticesDirty = false;
        mIsMeshDirty = true;
        mLocalVertices.Clear();
        mLocalColors.Clear();

        // No stops means no quads. A single stop also gives zero facets, through Count - 1 below.
        if (mPoints.Count < 1) {
            mNumberOfFacetsNeeded = 0;
            return;
        }

        // Example: Height 100 with stops at 0, 0.5 and 1 gives bottom -50 and dif 100, so the
        // quads span -50..0 and 0..50.
        mNumberOfFacetsNeeded = mPoints.Count - 1;

        float left = -0.5f * Width;
        float right = 0.5f * Width;
        float bottom = -0.5f * Height;
        float top = 0.5f * Height;

        if (IsVertical) {
            float dif = top - bottom;
            for (int i = 0; i < mPoints.Count - 1; i++) {
                float begin = bottom + mPoints[i].Location * dif;
                float end = bottom + mPoints[i + 1].Location * dif;

                // The vertex order is left-begin, left-end, right-end, right-begin. The colors
                // below match it, so the begin edge takes stop i's color and the end edge takes
                // stop i+1's.
                mLocalVertices.Add(new Vector2(left, begin));
                mLocalVertices.Add(new Vector2(left, end));
                mLocalVertices.Add(new Vector2(right, end));
                mLocalVertices.Add(new Vector2(right, begin));

                mLocalColors.Add(mPoints[i].Color);
                mLocalColors.Add(mPoints[i + 1].Color);
                mLocalColors.Add(mPoints[i + 1].Color);
                mLocalColors.Add(mPoints[i].Color);
            }
        } else {
            float dif = right - left;
            for (int i = 0; i < mPoints.Count - 1; i++) {
                float begin = left + mPoints[i].Location * dif;
                float end = left + mPoints[i + 1].Location * dif;

                // Here the quads run horizontally, and the begin edge is the left side of each
                // quad.
                mLocalVertices.Add(new Vector2(begin, bottom));
                mLocalVertices.Add(new Vector2(begin, top));
                mLocalVertices.Add(new Vector2(end, top));
                mLocalVertices.Add(new Vector2(end, bottom));

                mLocalColors.Add(mPoints[i].Color);
                mLocalColors.Add(mPoints[i].Color);
                mLocalColors.Add(mPoints[i + 1].Color);
                mLocalColors.Add(mPoints[i + 1].Color);
            }
        }
    }

    public override void PopulateRenderLayer() {
        // Nothing is written until the node is on stage and the stage has assigned it a facet
        // slot.
        if (mOnStage && _firstFacetIndex != -1) {
            mIsMeshDirty = false;

            //get our arrays of verticies, uv coordinates, colors
            Vector3[] vertices = _renderLayer.vertices;
            Vector2[] uvs = _renderLayer.uvs;
            Color[] colors = _renderLayer.colors;
            Vector4[] colors2 = _renderLayer.colors2;

            Vector4 addCol = ConcatenatedAdditiveTintColor;

            // Every local vertex is transformed first, and the copy loop below reads the
            // transformed positions.
            Vector3[] tempVertices = new Vector3[mLocalVertices.Count];
            for (int i = 0; i < mLocalVertices.Count; i++) {
                mConcatenatedMatrix.ApplyVector3FromLocalVector2(ref tempVertices[i], mLocalVertices[i], 0f);
            }

            // Every vertex samples the center of the element, which keeps the texture lookup
            // uniform.
            Vector2 uv = 0.5f * (mElement.uvBottomLeft + mElement.uvTopRight);

            // Each facet has four vertices. The loop writes exactly mNumberOfFacetsNeeded × 4 of
            // them, starting at this node's slot.
            int firstVertIndex = _firstFacetIndex * 4;
            int lastIndex = mNumberOfFacetsNeeded * 4;
            for (int i = 0; i < lastIndex; i++) {
                vertices[firstVertIndex] = tempVertices[i];
                uvs[firstVertIndex] = uv;
                colors2[firstVertIndex] = addCol;
                colors[firstVertIndex] = mLocalColors[i] * ConcatenatedColor;
                ++firstVertIndex;
            }

            _renderLayer.HandleVertsChange();
        }

        base.PopulateRenderLayer();
    }

    public override void HandleResize() {
        // Under constraints the node takes on the computed extents, and the Width and Height
        // setters flag a rebuild.
        if (HasConstraints() && CalculateExtents()) {
            Position = mExtents.center;
            Width = mExtents.width;
            Height = mExtents.height;
        }

        for (int i = 0; i < mChildNodes.Count; i++) {
            mChildNodes[i].HandleResize();
        }
    }

    protected override bool ParseXmlAttributes(FNode parent, XmlElement xmlNode) {
        if (!base.ParseXmlAttributes(parent, xmlNode)) {
            return false;
        }

        // Width and Height are read as integers. If either attribute is missing, the whole parse
        // fails.
        int width = 0;
        if (!xmlNode.GetAttrib("Width", ref width)) {
            return false;
        }

        int height = 0;
        if (!xmlNode.GetAttrib("Height", ref height)) {
            return false;
        }

        Width = width;
        Height = height;

        return true;
    }

    protected override bool ParseXmlElement(FNode parent, XmlElement element) {
        if (element.Name == "Point") {
            // Location defaults to 0. The Color attribute is converted by FUtil.FromHex, which
            // also receives the node's current Color.
            float location = element.GetAttrib("Location", 0.0f);
            Color color = FUtil.FromHex(Color, element.GetAttrib("Color"));

            AddPoint(location, color);
            return true;
        } else {
            return base.ParseXmlElement(parent, element);
        }
    }
}
