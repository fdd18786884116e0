/*
 * Renders a rotating text clock with five concentric rings of Chinese-numeral labels for month,
 * day, hour, minute and second. Each ring is turned so that its current value sits at angle zero,
 * level with and to the right of the centre. The constructor builds the label arrays and starts
 * DrawClock on a background task, which calls Draw once and then again whenever the wall-clock
 * second changes. Draw records into a shared DrawingGroup on the UI thread and invalidates, and
 * OnRender only replays that group. Draw must set deltaAngle, p, centerX and centerY before each
 * ring, because DrawText and CalAngle read those fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace FPet.Controls.Widget
{
    public class ClockControl : FrameworkElement
    {
        /// <summary>
        /// Draw fills this group and OnRender replays it; reopening the group replaces the previous
        /// frame's content.
        /// </summary>
        private DrawingGroup? _drawGp;
        private Rect clientRect;
        private Point p;
        private RotateTransform rotateTransform;
        private bool _isFirst = true;
        /// <summary>
        /// Time of the last Draw. DrawClock compares its Second with the current time so that a
        /// redraw happens once per second.
        /// </summary>
        private DateTime drawTime = DateTime.Now;
        private FormattedText fmt;
        private string[] days;

        private Brush brushBackground = Brushes.Black;
        private Pen penBorder = new Pen(Brushes.Black, 1);
        private Brush brushText = new SolidColorBrush(Color.FromArgb(255, 53, 53, 53));
        private Brush brushActive = Brushes.Black;
        private Typeface typefaceActive = new Typeface(new FontFamily("宋体"), FontStyles.Italic, FontWeights.Bold, FontStretches.Normal);
        private Typeface typefaceNormal = new Typeface("宋体");
        /// <summary>
        /// Each entry's index equals the value of its numeral, 0 to 10, which ParseChineseNumber
        /// relies on.
        /// </summary>
        private string[] cnum = new string[]{
            "零","一","二","三","四","五","六","七","八","九","十"
        };
        /// <summary>
        /// Transforms are reused by angle, and each draw moves their pivot to the current centre.
        /// </summary>
        private Dictionary<double, RotateTransform> transforms = new Dictionary<double, RotateTransform>();
        /// <summary>
        /// Keyed by label text. Slot 0 holds the bold, italic, one-size-larger style for the
        /// current value and slot 1 the normal style; both are created on first use.
        /// </summary>
        private Dictionary<string, FormattedText[]> formattedText = new Dictionary<string, FormattedText[]>();
        private string[] monthes = new string[12];
        private string[] hours = new string[24];
        private string[] mins = new string[60];
        private string[] secs = new string[60];
        private double deltaAngle;
        private double angle;
        private double centerX, centerY;
        private CancellationTokenSource _cts = new CancellationTokenSource();

        private double fontSize = 10;
        /// <summary>
        /// Radial gap between rings. fontSize is also used to centre each label vertically on the
        /// ring's horizontal line.
        /// </summary>
        private double distance = 35;
        private CultureInfo culture = new CultureInfo("zh-cn");

        public ClockControl()
        {
            try
            {
                _drawGp = new DrawingGroup();
                for (int i = 0; i < 12; i++)
                {
                    monthes[i] = ParseChineseNumber(i + 1) + "月";
                }
                DateTime now = DateTime.Now;
                // The last day of this month is the first of the month, plus one month, minus one
                // second. For February 2024 this gives 29. Draw resizes the day ring when the month
                // has another number of days.
                now = DateTime.Parse(now.ToString("yyyy-MM-01"));
                now = now.AddMonths(1);
                now = now.AddSeconds(-1);
                int dayCount = now.Day;
                days = new string[dayCount];
                for (int i = 0; i < dayCount; i++)
                {
                    days[i] = ParseChineseNumber(i + 1) + "日";
                }
                for (int i = 0; i < 60; i++)
                {
                    if (i < 24)
                    {
                        hours[i] = ParseChineseNumber(i) + "点";
                    }
                    mins[i] = ParseChineseNumber(i) + "分";
                    secs[i] = ParseChineseNumber(i) + "秒";
                }
                CancellationToken token = _cts.Token;
                // The task starts here, before the control is loaded, and DrawClock waits until
                // ActualWidth is non-zero.
                Task task = new Task(() => DrawClock(token));
                task.Start();
                // Unloading stops the drawing loop, and loading again starts a new one.
                this.Unloaded += (s, e) => _cts.Cancel();
                this.Loaded += (s, e) => { if (_cts.IsCancellationRequested) { _cts = new CancellationTokenSource(); CancellationToken t = _cts.Token; Task.Run(() => DrawClock(t)); } };
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds a numeral from 0 to 99. Values up to 10 are a direct lookup. Larger values join
        /// tens and units, and a tens digit of one is written as the ten sign alone: 15 gives
        /// cnum[10]+cnum[5], and 23 gives cnum[2]+cnum[3].
        /// </summary>
        private string ParseChineseNumber(int num)
        {
            string fmt;
            try
            {
                if (num <= 10)
                {
                    fmt = cnum[num];
                }
                else
                {
                    int shi = num / 10;
                    int ge = num % 10;
                    if (shi == 1)
                    {
                        fmt = cnum[10] + cnum[ge];
                    }
                    else
                    {
                        fmt = cnum[shi] + cnum[ge];
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
            return fmt;
        }

        private void DrawClock(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Nothing is drawn until layout gives the control a width, because every ring
                // position comes from the actual size.
                if (ActualWidth != 0)
                {
                    if (_isFirst)
                    {
                        _isFirst = false;
                        Draw();
                    }
                    else if(DateTime.Now.Second != drawTime.Second)
                    {
                        Draw();
                    }
                    // Checking about every 10 ms lets the redraw land soon after each second
                    // boundary.
                    Thread.Sleep(10);
                }
            }
        }
        private void Draw()
        {
            try
            {
                drawTime = DateTime.Now;
                // The day ring is rebuilt when the month has a different length, for example
                // moving from a 31-day to a 30-day month, so each day keeps its own slot.
                if (days.Length != DateTime.DaysInMonth(drawTime.Year, drawTime.Month))
                {
                    string[] monthDays = new string[DateTime.DaysInMonth(drawTime.Year, drawTime.Month)];
                    for (int i = 0; i < monthDays.Length; i++)
                    {
                        monthDays[i] = ParseChineseNumber(i + 1) + "日";
                    }
                    days = monthDays;
                }
            clientRect.Width = ActualWidth;
            clientRect.Height = ActualHeight;
            centerX = clientRect.Width / 2;
            centerY = clientRect.Height / 2;
            // DrawingGroup and InvalidateVisual belong to the UI thread, so recording goes through
            // Dispatcher.Invoke while Draw itself runs on the background task.
            Dispatcher.Invoke(() => {
                using (var dc = _drawGp.Open())
                {
                    //月
                    deltaAngle = 30f;
                    // The first ring starts 20 units right of centre and is raised by half the
                    // font size so the text straddles the horizontal line. Each later ring adds
                    // distance to X.
                    p.X = centerX + 20;
                    p.Y = centerY - fontSize / 2;
                    for (int i = 0; i < monthes.Length; i++)
                    {
                        DrawText(dc, i, drawTime.Month - 1, monthes[i]);
                    }
                    //日
                    deltaAngle = (double)360 / days.Length;
                    p.X += distance;
                    for (int i = 0; i < days.Length; i++)
                    {
                        DrawText(dc, i, drawTime.Day - 1, days[i]);
                    }
                    //时
                    deltaAngle = 15f;
                    p.X += distance;
                    for (int i = 0; i < hours.Length; i++)
                    {
                        DrawText(dc, i, drawTime.Hour, hours[i]);
                    }
                    //分
                    deltaAngle = 6f;
                    p.X += distance;
                    for (int i = 0; i < mins.Length; i++)
                    {
                        DrawText(dc, i, drawTime.Minute, mins[i]);
                    }
                    //秒
                    p.X += distance;
                    for (int i = 0; i < secs.Length; i++)
                    {
                        DrawText(dc, i, drawTime.Second, secs[i]);
                    }
                }

                InvalidateVisual();
                });
            }
            catch { }
        }

        /// <summary>
        /// Turns a value's offset from the current value into a rotation. With a 30-degree step,
        /// value 3 and current value 5, diff is -2 and the angle is 60. The current value always
        /// gets 0.
        /// </summary>
        private double CalAngle(double deltaAngle, int val, int cval)
        {
            int diff = val - cval;
            return 0- diff * deltaAngle;
        }

        private void DrawText(DrawingContext dc, int index, int currentIndex, string text)
        {
            try
            {
                angle = CalAngle(deltaAngle, index, currentIndex);
                // Angles repeat across rings and across seconds, so transforms are shared by angle
                // and the pivot set below is applied again for every label.
                if (transforms.ContainsKey(angle))
                {
                    rotateTransform = transforms[angle];
                }
                else
                {
                    rotateTransform = new RotateTransform(angle);
                    transforms.Add(angle, rotateTransform);
                }
                rotateTransform.CenterX = centerX;
                rotateTransform.CenterY = centerY;
                if (formattedText.ContainsKey(text))
                {
                    if (index == currentIndex)
                    {
                        fmt = formattedText[text][0];
                    }
                    else
                    {
                        fmt = formattedText[text][1];
                    }
                }
                else
                {
                    FormattedText[] fmts = new FormattedText[2];
                    fmts[0] = new FormattedText(text, culture, FlowDirection.LeftToRight, typefaceActive, fontSize + 1, brushActive, 96);
                    fmts[1] = new FormattedText(text, culture, FlowDirection.LeftToRight, typefaceNormal, fontSize, brushText, 96);
                    formattedText.Add(text, fmts);
                    if (index == currentIndex)
                    {
                        fmt = fmts[0];
                    }
                    else
                    {
                        fmt = fmts[1];
                    }
                }
                // Pushing the rotation about the centre before drawing at p swings the label into
                // its place on the ring. Pop restores the context for the next label.
                dc.PushTransform(rotateTransform);
                dc.DrawText(fmt, p);
                dc.Pop();
            }
            catch (Exception)
            {

                throw;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            {
                if (_drawGp != null)
                {
                    drawingContext.DrawDrawing(_drawGp);
                }
            }
            catch
            {

            
            }
        }
    }
}
