/*
 * Declares the Spine runtime's enumerations for attachment types, blend modes, texture formats,
 * filters and wraps, mixing, path-constraint modes, timeline types and bone transform inheritance.
 */
using System;

namespace Spine
{
    public enum AttachmentType
    {
        Region,
        Boundingbox,
        Mesh,
        Linkedmesh,
        Path,
        Point,
        Clipping,
    }

    public enum BlendMode
    {
        Normal,
        Additive,
        Multiply,
        Screen,
    }

    public enum Format
    {
        Alpha,
        Intensity,
        LuminanceAlpha,
        RGB565,
        RGBA4444,
        RGB888,
        RGBA8888,
    }

    public enum MixDirection
    {
        In,
        Out,
    }

    public enum MixPose
    {
        Setup,
        Current,
        CurrentLayered,
    }

    public enum PositionMode
    {
        Fixed,
        Percent,
    }

    public enum RotateMode
    {
        Tangent,
        Chain,
        ChainScale,
    }

    public enum SpacingMode
    {
        Length,
        Fixed,
        Percent,
    }

    public enum TextureFilter
    {
        Nearest,
        Linear,
        MipMap,
        MipMapNearestNearest,
        MipMapLinearNearest,
        MipMapNearestLinear,
        MipMapLinearLinear,
    }

    public enum TextureWrap
    {
        MirroredRepeat,
        ClampToEdge,
        Repeat,
    }

    /// <summary>
    /// Internal, so it is visible only inside this assembly; members are numbered 0 through 14 in
    /// declared order.
    /// </summary>
    internal enum TimelineType
    {
        Rotate,
        Translate,
        Scale,
        Shear,
        Attachment,
        Color,
        Deform,
        Event,
        DrawOrder,
        IkConstraint,
        TransformConstraint,
        PathConstraintPosition,
        PathConstraintSpacing,
        PathConstraintMix,
        TwoColor,
    }

    /// <summary>
    /// Flag values combine: NoScaleOrReflection = 6 holds the NoScale bit 2 plus bit 4, and
    /// OnlyTranslation = 7 equals NoRotationOrReflection | NoScaleOrReflection.
    /// </summary>
    [Flags]
    public enum TransformMode
    {
        Normal = 0,
        OnlyTranslation = 7,
        NoRotationOrReflection = 1,
        NoScale = 2,
        NoScaleOrReflection = 6,
    }
}
