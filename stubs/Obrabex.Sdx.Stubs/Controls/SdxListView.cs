// Stand-in for the maker's controls library (Obrabex.Sdx.Controls): a list of rows whose cells show
// an image, a text or a link, one cell per column.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrabex.Sdx.Controls
{
    /// <summary>
    /// Shows its rows top to bottom, each row's cells left to right in column order; the last
    /// column takes the rest of the width. Rows show as soon as they are added. There are no
    /// column headers and no selection.
    /// </summary>
    public class SdxListView : UserControl, ISupportInitialize
    {
        private const int RowHeight = 22;

        private readonly List<Column> _columns = new List<Column>();
        private readonly RowCollection _rows;
        private ScrollBars _scrollBars = ScrollBars.Both;
        private bool _initializing;

        public SdxListView(IContainer container)
        {
            container.Add(this);
            _rows = new RowCollection(this);
            AutoScroll = true;
        }

        public List<Column> Columns
        {
            get { return _columns; }
        }

        public RowCollection Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// Whether scroll bars may show as needed; any value but None lets them.
        /// </summary>
        public ScrollBars ScrollBars
        {
            get { return _scrollBars; }
            set
            {
                _scrollBars = value;
                AutoScroll = value != ScrollBars.None;
            }
        }

        /// <summary>
        /// Kept for the designer code; headers are not drawn.
        /// </summary>
        public ColumnHeaderStyle ColumnHeaderStyle { get; set; }

        /// <summary>
        /// Kept for the designer code; rows show in the order added.
        /// </summary>
        public IComparer<Row> ItemComparer { get; set; }

        /// <summary>
        /// Kept for the designer code; the list has no selection.
        /// </summary>
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Kept for the designer code; no tool tips are shown.
        /// </summary>
        public bool ShowItemToolTips { get; set; }

        /// <summary>
        /// Kept for the designer code; all rows are real.
        /// </summary>
        public int VirtualListSize { get; set; }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            RebuildCells();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            PlaceCells();
        }

        /// <summary>
        /// Replaces the cell controls by new ones for the current rows.
        /// </summary>
        private void RebuildCells()
        {
            if (_initializing)
            {
                return;
            }

            SuspendLayout();
            while (Controls.Count > 0)
            {
                Controls[0].Dispose();
            }
            foreach (Row row in _rows)
            {
                for (int column = 0; column < _columns.Count; column++)
                {
                    Cell cell;
                    if (row.Cells.TryGetValue(column, out cell))
                    {
                        Controls.Add(cell.CreateView());
                    }
                }
            }
            PlaceCells();
            ResumeLayout();
        }

        /// <summary>
        /// Puts each cell control in its row and column.
        /// </summary>
        private void PlaceCells()
        {
            if (_initializing)
            {
                return;
            }

            int index = 0;
            for (int rowIndex = 0; rowIndex < _rows.Count; rowIndex++)
            {
                int left = 0;
                for (int column = 0; column < _columns.Count; column++)
                {
                    int width = Math.Max(_columns[column].Width, _columns[column].MinimumWidth);
                    if (column == _columns.Count - 1)
                    {
                        width = Math.Max(_columns[column].MinimumWidth, ClientSize.Width - left);
                    }
                    if (_rows[rowIndex].Cells.ContainsKey(column))
                    {
                        Controls[index].Bounds = new Rectangle(left + AutoScrollPosition.X,
                                                               rowIndex * RowHeight + AutoScrollPosition.Y,
                                                               width,
                                                               RowHeight);
                        index++;
                    }
                    left += width;
                }
            }
        }

        /// <summary>
        /// The rows of a list; the list shows every change at once.
        /// </summary>
        public class RowCollection : Collection<Row>
        {
            private readonly SdxListView _owner;

            internal RowCollection(SdxListView owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, Row item)
            {
                base.InsertItem(index, item);
                _owner.RebuildCells();
            }

            protected override void SetItem(int index, Row item)
            {
                base.SetItem(index, item);
                _owner.RebuildCells();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                _owner.RebuildCells();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                _owner.RebuildCells();
            }
        }
    }

    /// <summary>
    /// A column of an SdxListView.
    /// </summary>
    public class Column
    {
        public bool Clickable { get; set; }

        public Image Image { get; set; }

        public int MinimumWidth { get; set; }

        public bool Resizable { get; set; }

        public string Text { get; set; }

        public int Width { get; set; }
    }

    /// <summary>
    /// A row of an SdxListView: its cells by column index.
    /// </summary>
    public class Row
    {
        private readonly Dictionary<int, Cell> _cells = new Dictionary<int, Cell>();

        public Row()
        {
            Selectable = true;
        }

        public Dictionary<int, Cell> Cells
        {
            get { return _cells; }
        }

        /// <summary>
        /// Kept for callers; the list has no selection.
        /// </summary>
        public bool Selectable { get; set; }
    }

    /// <summary>
    /// A cell of a row; makes the control that shows it.
    /// </summary>
    public abstract class Cell
    {
        internal abstract Control CreateView();
    }

    /// <summary>
    /// A cell showing an image.
    /// </summary>
    public class ImageCell : Cell
    {
        private Image _image;
        private ContentAlignment _contentAlignment = ContentAlignment.MiddleCenter;
        private Label _view;

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                if (_view != null)
                {
                    _view.Image = value;
                }
            }
        }

        public ContentAlignment ContentAlignment
        {
            get { return _contentAlignment; }
            set
            {
                _contentAlignment = value;
                if (_view != null)
                {
                    _view.ImageAlign = value;
                }
            }
        }

        internal override Control CreateView()
        {
            _view = new Label { Image = _image, ImageAlign = _contentAlignment };
            return _view;
        }
    }

    /// <summary>
    /// A cell showing a line of text.
    /// </summary>
    public class TextCell : Cell
    {
        private string _text;
        private Label _view;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                if (_view != null)
                {
                    _view.Text = value;
                }
            }
        }

        internal override Control CreateView()
        {
            _view = new Label { Text = _text, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            return _view;
        }
    }

    /// <summary>
    /// A cell showing a text with a link in it; raises LinkClick when the link is clicked.
    /// </summary>
    public class LinkCell : Cell
    {
        private string _text;
        private LinkArea _linkArea = new LinkArea(0, -1);
        private LinkLabel _view;

        public event EventHandler LinkClick;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                if (_view != null)
                {
                    _view.Text = value;
                }
            }
        }

        public LinkArea LinkArea
        {
            get { return _linkArea; }
            set
            {
                _linkArea = value;
                if (_view != null)
                {
                    _view.LinkArea = value;
                }
            }
        }

        internal override Control CreateView()
        {
            _view = new LinkLabel { Text = _text, LinkArea = _linkArea, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            _view.LinkClicked += OnLinkClicked;
            return _view;
        }

        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (LinkClick != null)
            {
                LinkClick(this, EventArgs.Empty);
            }
        }
    }
}
