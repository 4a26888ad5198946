// Stand-in for the maker's controls library (Obrabex.Sdx.Controls): the themed panel and button of
// the client's dialogs.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrabex.Sdx.Controls
{
    public enum GradientThemes
    {
        BlueLight
    }

    public enum ButtonThemes
    {
        BlueEtched
    }

    /// <summary>
    /// A panel that paints a vertical gradient in the colours of its theme.
    /// </summary>
    public class GradientPanel : Panel
    {
        private GradientThemes _theme = GradientThemes.BlueLight;

        public GradientPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public GradientThemes Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (ClientSize.Width <= 0 || ClientSize.Height <= 0)
            {
                base.OnPaintBackground(e);
                return;
            }

            // BlueLight is the only theme: a pale blue fading into a light blue.
            using (var brush = new LinearGradientBrush(ClientRectangle,
                                                       Color.FromArgb(240, 246, 252),
                                                       Color.FromArgb(210, 226, 242),
                                                       LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }

    /// <summary>
    /// A button with an icon beside its text, drawn in the colours of its theme.
    /// </summary>
    public class ObrabexButton : Button
    {
        private bool _showFocus = true;
        private ButtonThemes _theme;

        /// <summary>
        /// The image drawn left of the text, or null.
        /// </summary>
        public Image Icon
        {
            get { return Image; }
            set
            {
                Image = value;
                ImageAlign = ContentAlignment.MiddleLeft;
                TextImageRelation = TextImageRelation.ImageBeforeText;
            }
        }

        /// <summary>
        /// Whether the focus rectangle is drawn.
        /// </summary>
        public bool ShowFocus
        {
            get { return _showFocus; }
            set
            {
                _showFocus = value;
                Invalidate();
            }
        }

        /// <summary>
        /// BlueEtched, the only theme: a flat button with a blue border and blue text.
        /// </summary>
        public ButtonThemes Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                FlatStyle = FlatStyle.Flat;
                FlatAppearance.BorderColor = Color.FromArgb(41, 145, 199);
                ForeColor = Color.FromArgb(41, 145, 199);
            }
        }

        protected override bool ShowFocusCues
        {
            get { return _showFocus && base.ShowFocusCues; }
        }
    }
}
