// Stand-in for the Actipro Gauge types the dashboard's theme (DashboardTheme) sets: the look
// enumerations of frames, rims, backgrounds, pointers and tick marks.
namespace ActiproSoftware.Windows.Controls.Gauge
{
    public enum CircularBackgroundType
    {
        Flat,
        Metallic,
        IndigoMetallic,
        RedMetallic,
    }

    public enum CircularRimType
    {
        LargeRectangularSemiSquare,
        CircleWithMetallic,
        NotchedSemiGaugeWithDoubleBorder,
        Notched,
    }

    public enum RectangularRimType
    {
        SingleRoundedRectangular,
        SingleOuterRectangular,
        MultipleOuterRectangularConvex,
    }

    public enum CircularFrameType
    {
        DoubleRoundedAndClippedCorners,
        Simple,
        BackBorderWithMetallicDoubleRing,
        Thick,
        IndigoMetallicRing,
        ThickWithDropShadow,
    }

    public enum RectangularFrameType
    {
        Rounded,
        FrontAndSideShaded,
        ThickWithShadow,
    }

    public enum PointerNeedleType
    {
        CircularFeather,
        CircularThick,
        Needle,
    }

    public enum PointerCapType
    {
        Circular,
    }

    public enum TickMarkType
    {
        Diamond,
        Circle,
        OutsideDoubleTriangle,
    }
}
