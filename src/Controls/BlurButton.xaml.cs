/*
 * Draws a rounded rectangle with centred text directly in OnRender, without a template. Each
 * property setter stores its value and calls InvalidateVisual. Text and Foreground also rebuild
 * the cached FormattedText that OnRender measures and draws. Mouse enter and leave flip a shared
 * hover flag and attach or remove a zero-depth drop shadow, so hovering shows the ActiveBackground
 * fill with a glow around it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace FPet.Controls
{
    public class BlurButton : FrameworkElement
    {
        /// <summary>
        /// A shadow with depth 0 spreads evenly on all sides as a glow. Its colour is copied from
        /// ActiveBackground only in the constructor, so a later ActiveBackground change alters the
        /// fill but not the glow.
        /// </summary>
        private DropShadowEffect _effect = new DropShadowEffect();
        private Typeface _typeface = new Typeface("微软雅黑");
        private bool _isIn = false;
        private Rect _rect;
        private FormattedText? _fmt;
        /// <summary>
        /// Reused on each render as the text's top-left corner, while _rect holds the current size
        /// with its origin left at 0,0.
        /// </summary>
        private Point _p;

        private string _text = string.Empty;
        public string Text {
            get => _text;
            set {
                _text = value;
                InitFormattedText();
                InvalidateVisual();
            }
        }
        private Pen _border = new Pen(Brushes.Gray, 0);
        public Pen Border {
            get => _border;
            set {
                _border = value;
                InvalidateVisual();
            }
        }
        private double _radiusX = 3;
        public double RadiusX {
            get => _radiusX;
            set {
                _radiusX = value;
                InvalidateVisual();
            }
        }
        private double _radiusY = 3;
        public double RadiusY {
            get => _radiusY;
            set {
                _radiusY = value;
                InvalidateVisual();
            }
        }
        private Brush _foreground = Brushes.Gray;
        public Brush Foreground {
            get => _foreground;
            set {
                _foreground = value;
                InitFormattedText();
                InvalidateVisual();
            }
        }
        /// <summary>
        /// Alpha 1 keeps the fill almost invisible but non-null, so the whole rectangle is painted
        /// and takes part in mouse hit testing, not just the text glyphs.
        /// </summary>
        private Brush _background = new SolidColorBrush(Color.FromArgb(1,255,255,255));
        public Brush Background {
            get => _background;
            set {
                _background = value;
                InvalidateVisual();
            }
        }
        private SolidColorBrush _activeBackground = Brushes.DeepSkyBlue;
        public SolidColorBrush ActiveBackground {
            get => _activeBackground;
            set {
                _activeBackground = value;
                InvalidateVisual();
            }
        }

        public BlurButton()
        {
            _effect.ShadowDepth = 0;
            _effect.Color = _activeBackground.Color;
            // Built once here too, so a button drawn before Text or Foreground is set has text.
            InitFormattedText();
        }

        private void InitFormattedText()
        {
            try
            {
                // Text and Foreground are both baked into the FormattedText, so it is rebuilt at
                // size 12 and 96 pixels per inch whenever either changes.
                _fmt = new FormattedText(Text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, 12, Foreground, 96);
            }
            catch (Exception)
            {

                throw;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            _isIn = true;
            Effect = _effect;
            InvalidateVisual();
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _isIn = false;
            Effect = null;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            {
                _rect.Width = ActualWidth;
                _rect.Height = ActualHeight;
                // Centring example: a 100-wide button with 40-wide text gives X = 50 - 20 = 30,
                // and Y is worked out the same way from the heights.
                _p.X = _rect.Width / 2 - _fmt.Width / 2;
                _p.Y = _rect.Height / 2 - _fmt.Height / 2;

                // The mouse handlers set _isIn and then invalidate, so each hover change repaints
                // with the other fill.
                if (_isIn)
                {
                    drawingContext.DrawRoundedRectangle(_activeBackground, _border, _rect, _radiusX, _radiusY);
                }
                else
                {
                    drawingContext.DrawRoundedRectangle(_background, _border, _rect, _radiusX, _radiusY);
                }
                drawingContext.DrawText(_fmt, _p);
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
