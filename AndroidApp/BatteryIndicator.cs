/*
 * Custom-drawn battery gauge. On each draw it computes a padded rectangle from the view's size,
 * strokes its outline with a tip on the right, and fills a bar whose width is proportional to a
 * level from 0 to 10. SetBatteryLevel stores the level and invalidates the view, so the next
 * OnDraw repaints with it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using System.Timers;

namespace AndroidApp
{
    public class BatteryIndicator : LinearLayout
    {
        /// <summary>
        /// Drawing bounds in pixels, computed once from the first size seen in OnDraw.
        /// </summary>
        private int batteryWidth;
        private int startX;
        private int startY;
        private int stopX;
        private int stopY;

        private const int MAX = 10;
        /// <summary>
        /// Padding as fractions of the view's width and height; the right padding is larger to
        /// leave room for the tip.
        /// </summary>
        private static readonly float LEFTPADDING = 0.06f;
        private static readonly float RIGHTPADDING = 0.15f;
        private static readonly float VERTICALPADDING = 0.08f;


        private static readonly Color FillColor = Color.White;
        private static readonly Color BorderColor = Color.GhostWhite;
        private static readonly int BatteryOutlineStrokeWidth = 2;

        /// <summary>
        /// Set after SetDimensions first runs; the bounds are not recomputed afterwards, so a later
        /// size change keeps the first rectangle.
        /// </summary>
        private bool _set = false;
        private int _currentLevel = 0;

        public BatteryIndicator(Context context) : base(context)
        {
            Initialize();
        }

        public BatteryIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public BatteryIndicator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            SetBackgroundColor(Color.Transparent);
        }

        /// <summary>
        /// Each bound is the scaled float truncated toward zero by Calc. For example, a
        /// 200-pixel-wide view puts startX near 12 and stopX near 170, so batteryWidth is near 158.
        /// </summary>
        public void SetDimensions()
        {
            if (_set)
            {
                return;
            }
            startX = Calc(this.Width * LEFTPADDING);
            startY = Calc(this.Height * VERTICALPADDING);
            stopX = Calc(this.Width - this.Width * RIGHTPADDING);
            stopY = Calc(this.Height - this.Height * VERTICALPADDING);

            batteryWidth = stopX - startX;
            _set = true;
        }

        int Calc(float val)
        {
            return (int)(val);
        }

        protected override void OnDraw(Canvas canvas)
        {
            SetDimensions();
            DrawBatteryOutline(canvas);
            DrawLevel(canvas);
        }

        /// <summary>
        /// Sets the battery level in a value between 0-10
        /// </summary>
        /// <param name="outOfScale">Out of scale.</param>
        public void SetBatteryLevel(int outOfScale)
        {
            // The level is stored as given, with no clamping to the 0 to 10 range.
            _currentLevel = outOfScale;
            Invalidate();
        }

        /// <summary>
        /// The fill width is a tenth of batteryWidth per level step, so level 5 on a 158-pixel body
        /// fills 79 pixels. Every edge is inset by the stroke width so the fill sits inside the
        /// outline.
        /// </summary>
        private void DrawLevel(Canvas canvas)
        {
            var width = (float)((batteryWidth / 10f) * _currentLevel);
            using (var paint = GeneratePaint(Paint.Style.Fill, FillColor))
            {
                canvas.DrawRect(startX + BatteryOutlineStrokeWidth, startY + BatteryOutlineStrokeWidth,
                                startX + width - BatteryOutlineStrokeWidth, stopY - BatteryOutlineStrokeWidth,
                                paint);
            }
        }

        /// <summary>
        /// The tip is inset vertically by the outline height divided by 3.5 on each side. With
        /// startY 8 and stopY 92, the height is 84, the pad is 24, and the tip spans y 32 to 68,
        /// running from stopX out to the view width minus the left padding.
        /// </summary>
        private void DrawBatteryTip(Canvas canvas)
        {
            var pad = (stopY - startY) / 3.5f;

            using (var paint = GeneratePaint(Paint.Style.Fill, BorderColor))
            {
                canvas.DrawRect(stopX, startY + pad, this.Width - this.Width * LEFTPADDING, stopY- pad, paint);
            }
        }

        private void DrawBatteryOutline(Canvas canvas)
        {
            using (var paint = GeneratePaint(Paint.Style.Stroke, BorderColor))
            {
                canvas.DrawRect(startX, startY, stopX, stopY, paint);
            }

            DrawBatteryTip(canvas);
        }

        /// <summary>
        /// Each call creates a new Paint that carries the outline stroke width; callers dispose of
        /// it through using after a single DrawRect.
        /// </summary>
        private Paint GeneratePaint(Paint.Style style, Color color)
        {
            Paint paint = new Paint();

            paint.SetStyle(style);
            paint.Color = color;
            paint.StrokeWidth = BatteryOutlineStrokeWidth;
            return paint;
        }


    }
}
