/*
 * Holds the look of one dashboard gauge as read-only properties that raise PropertyChanged, so
 * bound gauge controls redraw when a preset is applied. SetThemeType fills the shape, size and
 * angle settings from a layout preset and the gauge kind. SetThemeColor fills the brushes from a
 * colour preset. SetLinearGaugeOrientation stores the orientation. The first two methods write
 * separate sets of properties, so they can be called in either order and repeated. Until one has
 * run, its properties keep their field defaults: null brushes, zero numbers and the first enum
 * values.
 */
using BelveNex.SMC.GUI.Constructs;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Data;
using ActiproSoftware.Windows.Controls.Gauge;

using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Implements INotifyPropertyChanged so data bindings can follow it. Every setter is private,
    /// so outside code can only read values. Values change only through the Set methods below, and
    /// each property write raises its own change event.
    /// </summary>
    public class DashboardTheme : INotifyPropertyChanged
    {

        #region " Fields "

        /// <summary>
        /// Colour fields, written only by SetThemeColor. They stay null until it is called, so a
        /// bound gauge draws those parts with no brush until then.
        /// </summary>
        private Brush m_BackgroundBrush;
        private Brush m_RimBrush;
        private Brush m_ScaleBackgroundBrush;
        private Brush m_PointerBackgroundBrush;
        private Brush m_PointerCapBrush;
        private Brush m_TickMarkBackgroundBrush;
        private Brush m_TickMarkBorderBrush;
        private Brush m_FontForeground;
        /// <summary>
        /// Shape choices from the gauge library's enums, written by SetThemeType. Circular and
        /// rectangular frame and rim types are both stored, so one theme serves either gauge shape.
        /// </summary>
        private CircularBackgroundType m_BackgroundType;
        private CircularRimType m_CircularRimType;
        private RectangularRimType m_RectangularRimType;
        private CircularFrameType m_CircularFrameType;
        private RectangularFrameType m_RectangularFrameType;
        private PointerNeedleType m_PointerNeedleType;
        private PointerCapType m_PointerCapType;
        private TickMarkType m_MajorTickMarkType;
        private TickMarkType m_MinorTickMarkType;
        /// <summary>
        /// Width of the tick-mark outline. The presets use 1 for Rounded_Rectangle and 0 for the
        /// others, which draws no visible border even though TickMarkBorderBrush is set.
        /// </summary>
        private double m_TickMarkBorderWidth;
        /// <summary>
        /// Sizes held as Unit percentages rather than absolute lengths, so the presets scale with
        /// the gauge. For example, PointerExtent is 75, 95 or 98 percent depending on the layout
        /// preset.
        /// </summary>
        private Unit m_MajorTickMarkExtent;
        private Unit m_MajorTickMarkAscent;
        private Unit m_MinorTickMarkExtent;
        private Unit m_MinorTickMarkAscent;
        private Unit m_PointerExtent;
        private Unit m_PointerAscent;
        private Unit m_PointerCapExtent;
        /// <summary>
        /// The field initialiser gives this property its value. SetThemeType and SetThemeColor do
        /// not write it, so every theme starts with this family.
        /// </summary>
        private FontFamily m_FontFamily = new FontFamily("Verdana");
        private Unit m_FontSize;
        private Unit m_FontScaleOffset;
        /// <summary>
        /// Stored as a plain string, exactly as passed to SetLinearGaugeOrientation. It is null
        /// until that method runs.
        /// </summary>
        private string m_LinearGaugeOrientation;
        /// <summary>
        /// Start angle and sweep angle, in degrees, for circular gauges. The arc ends at start plus
        /// sweep.
        /// </summary>
        private double m_CircularGaugeStartAngle;
        private double m_CircularGaugeSweepAngle;

        #endregion

        #region " Methods "

        /// <summary>
        /// Applies a layout preset for the given gauge kind. The outer switch picks the preset.
        /// Inside each case, SemiCircularGauge gets its own frame, rim, background and font size,
        /// and every other gauge kind gets a full-circle variant. The gauge kind alone then sets
        /// the angles. For example, Clipped_Rectangle with SemiCircularGauge gives the
        /// BackBorderWithMetallicDoubleRing frame, font size 11%, pointer extent 95%, start 185 and
        /// sweep 170. Each call raises 21 PropertyChanged events, even when a value is unchanged.
        /// </summary>
        public void SetThemeType(DashboardThemesType dashboardThemesType, CounterControlType counterControlType)
        {
            // Each case ends by setting the same 15 shared properties. Any preset added here must
            // set all of them, or values from the previous preset will stay in place.
            switch (dashboardThemesType)
            {
                case DashboardThemesType.Rounded_Rectangle:

                    // Only SemiCircularGauge takes this branch. Every other CounterControlType
                    // value gets the full-circle settings in the else branch.
                    if (counterControlType == CounterControlType.SemiCircularGauge)
                    {
                        this.CircularFrameType = CircularFrameType.DoubleRoundedAndClippedCorners;
                        this.CircularRimType = CircularRimType.LargeRectangularSemiSquare;
                        this.BackgroundType = CircularBackgroundType.Flat;
                        this.FontSize = Unit.Percentage(9);
                    }
                    else
                    {
                        this.CircularFrameType = CircularFrameType.Simple;
                        this.CircularRimType = CircularRimType.CircleWithMetallic;
                        this.BackgroundType = CircularBackgroundType.Metallic;
                        this.FontSize = Unit.Percentage(10);
                    }

                    // These settings do not depend on the gauge kind within this preset.
                    this.RectangularFrameType = RectangularFrameType.Rounded;
                    this.RectangularRimType = RectangularRimType.SingleRoundedRectangular;
                    this.PointerNeedleType = PointerNeedleType.CircularFeather;
                    this.PointerCapType = PointerCapType.Circular;
                    this.MajorTickMarkType = TickMarkType.Diamond;
                    this.MinorTickMarkType = TickMarkType.Circle;
                    this.TickMarkBorderWidth = 1;
                    this.MajorTickMarkExtent = Unit.Percentage(15);
                    this.MajorTickMarkAscent = Unit.Percentage(8);
                    this.MinorTickMarkExtent = Unit.Percentage(5);
                    this.MinorTickMarkAscent = Unit.Percentage(1);
                    this.PointerExtent = Unit.Percentage(75);
                    this.PointerAscent = Unit.Percentage(6);
                    this.PointerCapExtent = Unit.Percentage(25);
                    this.FontScaleOffset = Unit.Percentage(15);
                    break;
                case DashboardThemesType.Clipped_Rectangle:
                    if (counterControlType == CounterControlType.SemiCircularGauge)
                    {
                        this.CircularFrameType = CircularFrameType.BackBorderWithMetallicDoubleRing;
                        this.CircularRimType = CircularRimType.NotchedSemiGaugeWithDoubleBorder;
                        this.BackgroundType = CircularBackgroundType.IndigoMetallic;
                        this.FontSize = Unit.Percentage(11);
                    }
                    else
                    {
                        this.CircularFrameType = CircularFrameType.Thick;
                        this.CircularRimType = CircularRimType.CircleWithMetallic;
                        this.BackgroundType = CircularBackgroundType.Metallic;
                        this.FontSize = Unit.Percentage(12);
                    }

                    this.RectangularFrameType = RectangularFrameType.FrontAndSideShaded;
                    this.RectangularRimType = RectangularRimType.SingleOuterRectangular;
                    this.PointerNeedleType = PointerNeedleType.CircularThick;
                    this.PointerCapType = PointerCapType.Circular;
                    this.MajorTickMarkType = TickMarkType.OutsideDoubleTriangle;
                    this.MinorTickMarkType = TickMarkType.Circle;
                    this.TickMarkBorderWidth = 0;
                    this.MajorTickMarkExtent = Unit.Percentage(10);
                    this.MajorTickMarkAscent = Unit.Percentage(3);
                    this.MinorTickMarkExtent = Unit.Percentage(5);
                    this.MinorTickMarkAscent = Unit.Percentage(1);
                    this.PointerExtent = Unit.Percentage(95);
                    this.PointerAscent = Unit.Percentage(6);
                    this.PointerCapExtent = Unit.Percentage(25);
                    this.FontScaleOffset = Unit.Percentage(10);
                    break;
                case DashboardThemesType.Circular:
                // Any DashboardThemesType value without its own case, including values outside the
                // enum, gets the Circular preset.
                default:
                    if (counterControlType == CounterControlType.SemiCircularGauge)
                    {
                        this.CircularFrameType = CircularFrameType.IndigoMetallicRing;
                        this.CircularRimType = CircularRimType.Notched;
                        this.BackgroundType = CircularBackgroundType.RedMetallic;
                        this.FontSize = Unit.Percentage(11);
                    }
                    else
                    {
                        this.CircularFrameType = CircularFrameType.ThickWithDropShadow;
                        this.CircularRimType = CircularRimType.CircleWithMetallic;
                        this.BackgroundType = CircularBackgroundType.Metallic;
                        this.FontSize = Unit.Percentage(12);
                    }
                    this.RectangularFrameType = RectangularFrameType.ThickWithShadow;
                    this.RectangularRimType = RectangularRimType.MultipleOuterRectangularConvex;
                    this.PointerNeedleType = PointerNeedleType.Needle;
                    this.PointerCapType = PointerCapType.Circular;
                    this.MajorTickMarkType = TickMarkType.Circle;
                    this.MinorTickMarkType = TickMarkType.Circle;
                    this.TickMarkBorderWidth = 0;
                    this.MajorTickMarkExtent = Unit.Percentage(8);
                    this.MajorTickMarkAscent = Unit.Percentage(2);
                    this.MinorTickMarkExtent = Unit.Percentage(5);
                    this.MinorTickMarkAscent = Unit.Percentage(1);
                    this.PointerExtent = Unit.Percentage(98);
                    this.PointerAscent = Unit.Percentage(3);
                    this.PointerCapExtent = Unit.Percentage(25);
                    this.FontScaleOffset = Unit.Percentage(9);
                    break;
            }

            // The angles depend only on the gauge kind, not on the preset, so they are set after
            // the switch for all three presets.
            if (counterControlType == CounterControlType.SemiCircularGauge)
            {
                // The semicircular arc runs from 185 to 185 + 170 = 355 degrees. That leaves a
                // 10-degree gap at each end of the half circle.
                this.CircularGaugeStartAngle = 185;
                this.CircularGaugeSweepAngle = 170;
            }
            else
            {
                // The full gauge sweeps 270 degrees from 135 to 405, which is 45 past a full turn.
                // This leaves a 90-degree opening.
                this.CircularGaugeStartAngle = 135;
                this.CircularGaugeSweepAngle = 270;
            }
        }

        /// <summary>
        /// Applies a colour preset by replacing all eight brush properties in every case, so no
        /// brush from an earlier colour survives. Only Gray gives ScaleBackgroundBrush a gradient;
        /// the other cases set it to null. Any value without its own case falls through to Blue.
        /// </summary>
        public void SetThemeColor(DashboardThemesColor dashboardThemesColor)
        {
            // All switch sections share one variable scope in C#, which is why each case gives its
            // gradient brush a different local name.
            switch (dashboardThemesColor)
            {
                case DashboardThemesColor.Gray:
                    // Only StartPoint is set, and a LinearGradientBrush's EndPoint defaults to
                    // (1,1). The gradient therefore runs vertically, with stop 0 at the top edge
                    // and stop 1 at the bottom.
                    LinearGradientBrush scaleBackground = new LinearGradientBrush()
                    {
                        StartPoint = new Point(1.0, 0.0)
                    };
                    scaleBackground.GradientStops.Add(new GradientStop(Colors.Gray, 0));
                    scaleBackground.GradientStops.Add(new GradientStop(Colors.DarkGray, 1));

                    //Red
                    LinearGradientBrush pointerBackground = new LinearGradientBrush()
                    {
                        StartPoint = new Point(1.0, 0.0)
                    };
                    pointerBackground.GradientStops.Add(new GradientStop(Color.FromRgb(219, 7, 7), 0));
                    pointerBackground.GradientStops.Add(new GradientStop(Color.FromRgb(255, 4, 4), 1));

                    LinearGradientBrush pointerCap = new LinearGradientBrush()
                    {
                        StartPoint = new Point(1.0, 0.0)
                    };
                    pointerCap.GradientStops.Add(new GradientStop(Color.FromRgb(117, 21, 21), 0));
                    pointerCap.GradientStops.Add(new GradientStop(Color.FromRgb(153, 14, 14), 1));

                    // New brush objects are created on every call. A later call swaps in different
                    // instances rather than changing these, and the binding sees the change
                    // through PropertyChanged.
                    this.BackgroundBrush = new SolidColorBrush(Color.FromRgb(68, 68, 68));
                    this.RimBrush = new SolidColorBrush(Color.FromRgb(68, 68, 68));
                    this.ScaleBackgroundBrush = scaleBackground;
                    this.TickMarkBackgroundBrush = Brushes.White;
                    this.TickMarkBorderBrush = Brushes.Black;
                    this.PointerBackgroundBrush = pointerBackground;
                    this.PointerCapBrush = pointerCap;
                    this.FontForeground = Brushes.White;
                    break;
                case DashboardThemesColor.Green:

                    // Turning the green up slightly on the pointer
                    LinearGradientBrush pointer = new LinearGradientBrush()
                    {
                        StartPoint = new Point(1.0, 0.0)
                    };
                    pointer.GradientStops.Add(new GradientStop(Color.FromRgb(153, 163, 255), 0));
                    pointer.GradientStops.Add(new GradientStop(Colors.DarkBlue, 1));

                    this.BackgroundBrush = new SolidColorBrush(Color.FromRgb(140, 219, 140));
                    this.RimBrush = new SolidColorBrush(Color.FromRgb(24, 91, 58));
                    // A null ScaleBackgroundBrush leaves the scale band with no fill, which clears
                    // any gradient set earlier by the Gray preset.
                    this.ScaleBackgroundBrush = null;
                    this.TickMarkBackgroundBrush = Brushes.White;
                    this.TickMarkBorderBrush = Brushes.Black;
                    this.PointerBackgroundBrush = pointer;
                    this.PointerCapBrush = new SolidColorBrush(Color.FromRgb(75, 84, 160));
                    this.FontForeground = Brushes.Black;
                    break;
                case DashboardThemesColor.Red:

                    //Fire Red
                    LinearGradientBrush redPointer = new LinearGradientBrush()
                    {
                        StartPoint = new Point(1.0, 0.0)
                    };
                    redPointer.GradientStops.Add(new GradientStop(Colors.IndianRed, 0));
                    redPointer.GradientStops.Add(new GradientStop(Colors.Salmon, 1));

                    // The static Brushes members are shared, frozen WPF instances, so they can be
                    // assigned directly without creating new objects.
                    this.BackgroundBrush = Brushes.IndianRed;
                    this.RimBrush = Brushes.Firebrick;
                    this.ScaleBackgroundBrush = null;
                    this.TickMarkBackgroundBrush = Brushes.White;
                    this.TickMarkBorderBrush = Brushes.Black;
                    this.PointerBackgroundBrush = redPointer;
                    this.PointerCapBrush = Brushes.Firebrick;
                    this.FontForeground = Brushes.White;
                    break;
                // White uses only solid system brushes and no gradients. It is also the only
                // preset that draws tick marks in black.
                case DashboardThemesColor.White:
                    this.BackgroundBrush = Brushes.LightGray;
                    this.RimBrush = Brushes.Gainsboro;
                    this.ScaleBackgroundBrush = null;
                    this.TickMarkBackgroundBrush = Brushes.Black;
                    this.TickMarkBorderBrush = Brushes.Black;
                    this.PointerBackgroundBrush = Brushes.DimGray;
                    this.PointerCapBrush = Brushes.DimGray;
                    this.FontForeground = Brushes.Black;
                    break;
                case DashboardThemesColor.Blue:
                // Any colour value without its own case, including values outside the enum, ends
                // up with the Blue brushes.
                default:

                    // Turning the blue up slightly on the pointer
                    LinearGradientBrush bluePointer = new LinearGradientBrush()
                    {
                        StartPoint = new Point(1.0, 0.0)
                    };
                    bluePointer.GradientStops.Add(new GradientStop(Colors.CornflowerBlue, 0));
                    bluePointer.GradientStops.Add(new GradientStop(Color.FromRgb(75, 84, 160), 1));

                    this.BackgroundBrush = new SolidColorBrush(Color.FromRgb(86, 118, 121));
                    this.RimBrush = new SolidColorBrush(Color.FromRgb(14, 9, 67));
                    this.ScaleBackgroundBrush = null;
                    this.TickMarkBackgroundBrush = Brushes.White;
                    this.TickMarkBorderBrush = Brushes.White;
                    this.PointerBackgroundBrush = bluePointer;
                    this.PointerCapBrush = new SolidColorBrush(Color.FromRgb(75, 84, 160));
                    this.FontForeground = Brushes.White;
                    break;
            }
        }

        /// <summary>
        /// Stores the value without checking it, so any string, including null, is passed on to
        /// bindings unchanged.
        /// </summary>
        public void SetLinearGaugeOrientation(string orientation)
        {
            this.LinearGaugeOrientation = orientation;
        }

        public void SetServerType(ServerType serverType)
        {
        }

        #endregion

        #region " Properties "

        /// <summary>
        /// Every property below follows the same pattern. The getter returns the field, and the
        /// private setter stores the value and then raises PropertyChanged with a name that must
        /// match the property name exactly for bindings to refresh.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return m_BackgroundBrush; }
            private set
            {
                m_BackgroundBrush = value;
                // The event fires after the field is written, so handlers that read the property
                // see the new value.
                OnPropertyChanged("BackgroundBrush");
            }
        }

        public Brush RimBrush
        {
            get { return m_RimBrush; }
            private set
            {
                m_RimBrush = value;
                OnPropertyChanged("RimBrush");
            }
        }

        public Brush ScaleBackgroundBrush
        {
            get { return m_ScaleBackgroundBrush; }
            private set
            {
                m_ScaleBackgroundBrush = value;
                OnPropertyChanged("ScaleBackgroundBrush");
            }
        }

        public Brush PointerBackgroundBrush
        {
            get { return m_PointerBackgroundBrush; }
            private set
            {
                m_PointerBackgroundBrush = value;
                OnPropertyChanged("PointerBackgroundBrush");
            }
        }

        public Brush PointerCapBrush
        {
            get { return m_PointerCapBrush; }
            private set
            {
                m_PointerCapBrush = value;
                OnPropertyChanged("PointerCapBrush");
            }
        }

        public Brush TickMarkBackgroundBrush
        {
            get { return m_TickMarkBackgroundBrush; }
            private set
            {
                m_TickMarkBackgroundBrush = value;
                OnPropertyChanged("TickMarkBackgroundBrush");
            }
        }

        public Brush TickMarkBorderBrush
        {
            get { return m_TickMarkBorderBrush; }
            private set
            {
                m_TickMarkBorderBrush = value;
                OnPropertyChanged("TickMarkBorderBrush");
            }
        }

        public Brush FontForeground
        {
            get { return m_FontForeground; }
            private set
            {
                m_FontForeground = value;
                OnPropertyChanged("FontForeground");
            }
        }

        /// <summary>
        /// Applies to circular gauges only. It is paired with the gauge-kind choice in
        /// SetThemeType: Flat, IndigoMetallic or RedMetallic for semicircular gauges, and Metallic
        /// for the others.
        /// </summary>
        public CircularBackgroundType BackgroundType
        {
            get { return m_BackgroundType; }
            private set
            {
                m_BackgroundType = value;
                OnPropertyChanged("BackgroundType");
            }
        }

        public CircularRimType CircularRimType
        {
            get { return m_CircularRimType; }
            private set
            {
                m_CircularRimType = value;
                OnPropertyChanged("CircularRimType");
            }
        }

        public RectangularRimType RectangularRimType
        {
            get { return m_RectangularRimType; }
            private set
            {
                m_RectangularRimType = value;
                OnPropertyChanged("RectangularRimType");
            }
        }

        public CircularFrameType CircularFrameType
        {
            get { return m_CircularFrameType; }
            private set
            {
                m_CircularFrameType = value;
                OnPropertyChanged("CircularFrameType");
            }
        }

        public RectangularFrameType RectangularFrameType
        {
            get { return m_RectangularFrameType; }
            private set
            {
                m_RectangularFrameType = value;
                OnPropertyChanged("RectangularFrameType");
            }
        }

        public PointerNeedleType PointerNeedleType
        {
            get { return m_PointerNeedleType; }
            private set
            {
                m_PointerNeedleType = value;
                OnPropertyChanged("PointerNeedleType");
            }
        }

        public PointerCapType PointerCapType
        {
            get { return m_PointerCapType; }
            private set
            {
                m_PointerCapType = value;
                OnPropertyChanged("PointerCapType");
            }
        }

        public TickMarkType MajorTickMarkType
        {
            get { return m_MajorTickMarkType; }
            private set
            {
                m_MajorTickMarkType = value;
                OnPropertyChanged("MajorTickMarkType");
            }
        }

        public TickMarkType MinorTickMarkType
        {
            get { return m_MinorTickMarkType; }
            private set
            {
                m_MinorTickMarkType = value;
                OnPropertyChanged("MinorTickMarkType");
            }
        }

        /// <summary>
        /// A double rather than a Unit, so this width is a plain number, not a percentage.
        /// </summary>
        public double TickMarkBorderWidth
        {
            get { return m_TickMarkBorderWidth; }
            private set
            {
                m_TickMarkBorderWidth = value;
                OnPropertyChanged("TickMarkBorderWidth");
            }
        }

        public Unit MajorTickMarkExtent
        {
            get { return m_MajorTickMarkExtent; }
            private set
            {
                m_MajorTickMarkExtent = value;
                OnPropertyChanged("MajorTickMarkExtent");
            }
        }

        public Unit MajorTickMarkAscent
        {
            get { return m_MajorTickMarkAscent; }
            private set
            {
                m_MajorTickMarkAscent = value;
                OnPropertyChanged("MajorTickMarkAscent");
            }
        }

        public Unit MinorTickMarkExtent
        {
            get { return m_MinorTickMarkExtent; }
            private set
            {
                m_MinorTickMarkExtent = value;
                OnPropertyChanged("MinorTickMarkExtent");
            }
        }

        public Unit MinorTickMarkAscent
        {
            get { return m_MinorTickMarkAscent; }
            private set
            {
                m_MinorTickMarkAscent = value;
                OnPropertyChanged("MinorTickMarkAscent");
            }
        }

        public Unit PointerExtent
        {
            get { return m_PointerExtent; }
            private set
            {
                m_PointerExtent = value;
                OnPropertyChanged("PointerExtent");
            }
        }

        public Unit PointerAscent
        {
            get { return m_PointerAscent; }
            private set
            {
                m_PointerAscent = value;
                OnPropertyChanged("PointerAscent");
            }
        }

        public Unit PointerCapExtent
        {
            get { return m_PointerCapExtent; }
            private set
            {
                m_PointerCapExtent = value;
                OnPropertyChanged("PointerCapExtent");
            }
        }

        /// <summary>
        /// Reads the field initialised to Verdana. The private setter would raise FontFamily like
        /// the other properties.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return m_FontFamily; }
            private set
            {
                m_FontFamily = value;
                OnPropertyChanged("FontFamily");
            }
        }

        public Unit FontSize
        {
            get { return m_FontSize; }
            private set
            {
                m_FontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// Set per preset to 15%, 10% or 9%, alongside FontSize.
        /// </summary>
        public Unit FontScaleOffset
        {
            get { return m_FontScaleOffset; }
            private set
            {
                m_FontScaleOffset = value;
                OnPropertyChanged("FontScaleOffset");
            }
        }

        /// <summary>
        /// Raises LinearGaugeOrientation each time SetLinearGaugeOrientation is called, even when
        /// the same string is passed again.
        /// </summary>
        public string LinearGaugeOrientation
        {
            get { return m_LinearGaugeOrientation; }
            private set
            {
                m_LinearGaugeOrientation = value;
                OnPropertyChanged("LinearGaugeOrientation");
            }
        }

        /// <summary>
        /// Together with CircularGaugeSweepAngle, this is written as a pair at the end of
        /// SetThemeType. Between the two writes, a listener can briefly see the new start with the
        /// old sweep.
        /// </summary>
        public double CircularGaugeStartAngle
        {
            get { return m_CircularGaugeStartAngle; }
            private set
            {
                m_CircularGaugeStartAngle = value;
                OnPropertyChanged("CircularGaugeStartAngle");
            }
        }

        public double CircularGaugeSweepAngle
        {
            get { return m_CircularGaugeSweepAngle; }
            private set
            {
                m_CircularGaugeSweepAngle = value;
                OnPropertyChanged("CircularGaugeSweepAngle");
            }
        }

        #endregion

        #region " INotifyPropertyChanged Members "

        /// <summary>
        /// Raised once per property write with that property's name. No batched or empty-name event
        /// is sent, so a whole preset arrives as a series of separate notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All setters route through this method so the null check lives in one place.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // The check skips raising when nothing is subscribed. Without it, invoking a null
            // delegate would throw a NullReferenceException when a preset is applied before any
            // binding attaches.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
