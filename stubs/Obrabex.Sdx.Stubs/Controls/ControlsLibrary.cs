// Stand-in for the maker's controls library (Obrabex.Sdx.ControlsLibrary and its DialogHeader):
// the dialog header, the section heading and the choice of a temporary folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Obrabex.Sdx.ControlsLibrary
{
    /// <summary>
    /// A heading in bold with a line under it.
    /// </summary>
    public class SectionHeading : Control
    {
        private string _sectionText;

        public SectionHeading()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public string SectionText
        {
            get { return _sectionText; }
            set
            {
                _sectionText = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var font = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, _sectionText, font, new Point(0, 2), ForeColor);
                int lineTop = 4 + font.Height;
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, lineTop, Width, lineTop);
            }
        }
    }

    public static class SDXTempLocation
    {
        /// <summary>
        /// The temporary folder, ending in a directory separator, when its drive has at least
        /// size bytes free; otherwise an empty string.
        /// </summary>
        public static string GetTempLocation(IWin32Window owner, long size)
        {
            string path = Path.GetTempPath();
            var drive = new DriveInfo(Path.GetPathRoot(path));
            if (drive.AvailableFreeSpace < size)
            {
                return string.Empty;
            }
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }
    }
}

namespace Obrabex.Sdx.ControlsLibrary.DialogHeader
{
    /// <summary>
    /// The white band at the top of a dialog: a title, a description under it and an image on the
    /// right.
    /// </summary>
    public class DialogHeader : Control
    {
        private string _headerTitle;
        private string _headerDescription;
        private Image _headerImage;
        private Color _headerTextColor = SystemColors.ControlText;

        public DialogHeader()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public string HeaderTitle
        {
            get { return _headerTitle; }
            set
            {
                _headerTitle = value;
                Invalidate();
            }
        }

        public string HeaderDescription
        {
            get { return _headerDescription; }
            set
            {
                _headerDescription = value;
                Invalidate();
            }
        }

        public Image HeaderImage
        {
            get { return _headerImage; }
            set
            {
                _headerImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The colour of the title.
        /// </summary>
        public Color HeaderTextColor
        {
            get { return _headerTextColor; }
            set
            {
                _headerTextColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int textRight = Width - 10;
            if (_headerImage != null)
            {
                // The image keeps its size unless it is taller than the header.
                int side = Math.Min(_headerImage.Height, Height - 8);
                int width = _headerImage.Width * side / Math.Max(1, _headerImage.Height);
                int left = Width - width - 10;
                e.Graphics.DrawImage(_headerImage, left, (Height - side) / 2, width, side);
                textRight = left - 10;
            }

            using (var titleFont = new Font(Font, FontStyle.Bold))
            {
                var titleBounds = new Rectangle(15, 10, Math.Max(0, textRight - 15), titleFont.Height);
                TextRenderer.DrawText(e.Graphics, _headerTitle, titleFont, titleBounds, _headerTextColor,
                                      TextFormatFlags.EndEllipsis);

                var descriptionBounds = new Rectangle(25, titleBounds.Bottom + 4, Math.Max(0, textRight - 25),
                                                      Math.Max(0, Height - titleBounds.Bottom - 8));
                TextRenderer.DrawText(e.Graphics, _headerDescription, Font, descriptionBounds, ForeColor,
                                      TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
