/*
 * Draws a rounded bar that fills Value out of MaxValue, with a full-width border and a centred
 * "value/max" label. Setting either number triggers a redraw.
 */
using System.Windows;
using System.Windows.Media;

namespace FPet.Controls.Widget
{
    public class PropertyBar : FrameworkElement
    {
        public double Value { get; set { field = value; InvalidateVisual(); } } = 50;
        public double MaxValue { get; set { field = value; InvalidateVisual(); } } = 100;
        public Pen BorderPen { get; set; } = new Pen(new SolidColorBrush(Color.FromArgb(0xff, 0x1e, 0x1e, 0x1e)), 1);
        public Brush ActiveBrush { get; set; } = Brushes.Orange;
        public Pen ActivePen { get; set; } = new Pen(Brushes.Transparent, 0);

        //剩余量 背景计算和圆角
        private Rect clientRect;

        //初始化本地化格式
        private System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("zh-cn");
        //初始化字体规范文本
        private Typeface tf = new Typeface("宋体");
        public Brush Foreground { get; set; } = Brushes.Gray;
        Point p = new Point();

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Any exception while drawing is swallowed, so the rest of that render pass is
            // skipped.
            try
            {
                //宽度
                double totalWidth = ActualWidth - Margin.Left - Margin.Right;
                //左侧间距
                clientRect.X = Margin.Left;
                //顶部间距
                clientRect.Y = Margin.Top;
                //动态宽度
                clientRect.Width = Value * totalWidth / MaxValue;
                //高度
                clientRect.Height = ActualHeight - Margin.Top - Margin.Bottom;

                //实际颜色
                drawingContext.DrawRoundedRectangle(ActiveBrush, ActivePen, clientRect, clientRect.Height / 2, clientRect.Height / 2);
                //固定背景透明框
                clientRect.Width = totalWidth;
                // Drawn after the fill so the border sits on top of it.
                drawingContext.DrawRoundedRectangle(Brushes.Transparent, BorderPen, clientRect, clientRect.Height / 2, clientRect.Height / 2);

                // Both numbers are truncated to whole numbers, so 49.9 shows as 49.
                FormattedText vft = new FormattedText($"{(int)Value}/{(int)MaxValue}", culture, FlowDirection.LeftToRight, tf, 12, Foreground, 96);
                // The label is centred on the whole element, ignoring the margins.
                p.X = ActualWidth / 2 - vft.Width / 2;
                p.Y = ActualHeight / 2 - vft.Height / 2;
                drawingContext.DrawText(vft, p);
            }
            catch { }
        }
    }
}
