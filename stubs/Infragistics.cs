// Stand-in for the Infragistics controls the module uses, built on the WinForms controls: an
// expandable group box that collapses to its header, a label and panel with appearances, and the
// UltraGrid family over a DataGridView (columns by key, active and selected rows and cells).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum GradientStyle
    {
        None,
        Vertical
    }

    public enum UIElementBorderStyle
    {
        None,
        Rounded4,
        Rounded4Thick
    }

    public class Appearance
    {
        public Appearance()
        {
            FontData = new FontDataSettings();
        }

        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public object FontData { get; private set; }
        public string ForceApplyResources { get; set; }

        public class FontDataSettings
        {
            public string Bold { get; set; }
        }
    }
}

namespace Infragistics.Win.Misc
{
    public enum GroupBoxBorderStyle
    {
        Default,
        RectangularSolid
    }

    public enum GroupBoxCaptionAlignment
    {
        Default,
        Center
    }

    public enum GroupBoxExpansionIndicator
    {
        Default,
        None,
        CheckBox
    }

    public enum GroupBoxHeaderClickAction
    {
        Default,
        ToggleExpansion,
        None
    }

    /// <summary>
    /// A bordered box with a header line; collapsed, it shrinks to the header. A header click
    /// toggles it unless HeaderClickAction is None.
    /// </summary>
    public class UltraExpandableGroupBox : Control, ISupportInitialize
    {
        const int HeaderHeight = 20;
        bool _expanded = true;
        GroupBoxExpansionIndicator _expansionIndicator;

        public UltraExpandableGroupBox()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>Children are laid out below the header, inside the border.</summary>
        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(1, HeaderHeight, Math.Max(0, Width - 2), Math.Max(0, Height - HeaderHeight - 1)); }
        }

        public GroupBoxBorderStyle BorderStyle { get; set; }
        public GroupBoxCaptionAlignment CaptionAlignment { get; set; }
        public Size ExpandedSize { get; set; }
        public GroupBoxHeaderClickAction HeaderClickAction { get; set; }

        public GroupBoxExpansionIndicator ExpansionIndicator
        {
            get { return _expansionIndicator; }
            set
            {
                _expansionIndicator = value;
                Invalidate();
            }
        }

        public event EventHandler ExpandedStateChanged;

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                if (_expanded == value)
                    return;
                if (!value)
                    ExpandedSize = Size;
                _expanded = value;
                Height = value ? ExpandedSize.Height : HeaderHeight;
                Invalidate();
                EventHandler handler = ExpandedStateChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string caption = (ExpansionIndicator == GroupBoxExpansionIndicator.CheckBox ? (_expanded ? "[x] " : "[ ] ") : string.Empty) + Text;
            TextFormatFlags alignment = CaptionAlignment == GroupBoxCaptionAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
            TextRenderer.DrawText(e.Graphics, caption, Font, new Rectangle(4, 0, Width - 8, HeaderHeight), ForeColor, alignment | TextFormatFlags.VerticalCenter);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Y < HeaderHeight && HeaderClickAction != GroupBoxHeaderClickAction.None)
                Expanded = !Expanded;
        }
    }//end of class UltraExpandableGroupBox

    public class UltraExpandableGroupBoxPanel : Panel
    {
    }

    public class UltraLabel : Label
    {
        Infragistics.Win.Appearance _appearance;

        public Infragistics.Win.Appearance Appearance
        {
            get { return _appearance; }
            set
            {
                _appearance = value;
                // This stub copies only BackColor to the label. Infragistics also paints
                // BackColor2 with BackGradientStyle and applies FontData, but here those settings
                // have no visible effect.
                if (value != null)
                    BackColor = value.BackColor;
            }
        }

        /// <summary>
        /// Both border styles are only stored and never drawn, so the label keeps the plain
        /// WinForms Label border whatever these are set to, unlike the Infragistics label, which
        /// draws them.
        /// </summary>
        public Infragistics.Win.UIElementBorderStyle BorderStyleInner { get; set; }
        public Infragistics.Win.UIElementBorderStyle BorderStyleOuter { get; set; }
    }

    /// <summary>A panel whose children go into its client area.</summary>
    public class UltraPanel : Control
    {
        readonly Panel _clientArea = new Panel { Dock = DockStyle.Fill };

        public UltraPanel()
        {
            Controls.Add(_clientArea);
        }

        public Control ClientArea { get { return _clientArea; } }
        /// <summary>
        /// The border style is only stored; this panel draws no border, unlike the Infragistics
        /// panel.
        /// </summary>
        public Infragistics.Win.UIElementBorderStyle BorderStyle { get; set; }
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    public enum CellClickAction
    {
        Default,
        CellSelect,
        RowSelect
    }

    public enum ExcludeFromColumnChooser
    {
        Default,
        True,
        False
    }

    public enum UpdateMode
    {
        OnRowChange,
        OnUpdate
    }

    public class AfterSelectChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A grid over a DataGridView. A cell is active when one was clicked; once whole rows are
    /// selected through their selectors there is an active row but no active cell.
    /// </summary>
    public class UltraGrid : Control
    {
        readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            ReadOnly = true,
            SelectionMode = DataGridViewSelectionMode.RowHeaderSelect
        };

        public UltraGrid()
        {
            Controls.Add(_grid);
            DisplayLayout = new UltraGridLayout(_grid);
            Rows = new RowsCollection(_grid);
            Selected = new Selected(_grid);
            _grid.CurrentCellChanged += (sender, e) => { if (AfterCellActivate != null) AfterCellActivate(this, EventArgs.Empty); };
            _grid.SelectionChanged += (sender, e) => { if (AfterSelectChange != null) AfterSelectChange(this, new AfterSelectChangeEventArgs()); };
        }

        public DataGridView Grid { get { return _grid; } }
        public UltraGridLayout DisplayLayout { get; private set; }
        public RowsCollection Rows { get; private set; }
        public Selected Selected { get; private set; }
        /// <summary>
        /// UpdateMode is stored and never read in this stub, so it has no effect on when edits are
        /// committed.
        /// </summary>
        public UpdateMode UpdateMode { get; set; }

        public event EventHandler AfterCellActivate;
        public event EventHandler<AfterSelectChangeEventArgs> AfterSelectChange;

        public UltraGridCell ActiveCell
        {
            get { return _grid.CurrentCell == null || _grid.SelectedRows.Count > 0 ? null : new UltraGridCell(_grid.CurrentCell); }
        }

        /// <summary>
        /// Each read of ActiveRow, ActiveCell, Selected.Rows[i] or Cells[key] builds a new wrapper
        /// in this stub. Infragistics hands back the same row object for the same row, but here two
        /// reads are never reference-equal and a Tag set on a row goes to the DataGridViewRow, not
        /// to the wrapper.
        /// </summary>
        public UltraGridRow ActiveRow
        {
            get { return _grid.CurrentRow == null ? null : new UltraGridRow(_grid.CurrentRow); }
        }

        /// <summary>Commits a pending edit, so the rows reflect the data.</summary>
        public void UpdateData()
        {
            _grid.EndEdit();
        }
    }//end of class UltraGrid

    public class UltraGridRow
    {
        readonly DataGridViewRow _row;

        public UltraGridRow(DataGridViewRow row)
        {
            _row = row;
            Cells = new CellsCollection(row);
        }

        public CellsCollection Cells { get; private set; }
        public object ListObject { get { return _row.DataBoundItem; } }
        public object Tag { get { return _row.Tag; } set { _row.Tag = value; } }
    }

    public class UltraGridCell
    {
        readonly DataGridViewCell _cell;

        public UltraGridCell(DataGridViewCell cell)
        {
            _cell = cell;
        }

        public object Value { get { return _cell.Value; } }
        public UltraGridRow Row { get { return new UltraGridRow(_cell.OwningRow); } }
    }

    public class CellsCollection
    {
        readonly DataGridViewRow _row;

        public CellsCollection(DataGridViewRow row)
        {
            _row = row;
        }

        public UltraGridCell this[string key] { get { return new UltraGridCell(_row.Cells[key]); } }
    }

    public class UltraGridFilterRow
    {
        /// <summary>This grid has no filter row, so it is never the active one.</summary>
        public bool IsActiveRow { get { return false; } }
    }

    public class RowsCollection
    {
        readonly DataGridView _grid;

        public RowsCollection(DataGridView grid)
        {
            _grid = grid;
            FilterRow = new UltraGridFilterRow();
        }

        public UltraGridFilterRow FilterRow { get; private set; }
        public int Count { get { return _grid.Rows.Count; } }
    }

    public class Selected
    {
        public Selected(DataGridView grid)
        {
            Rows = new SelectedRowsCollection(grid);
            Cells = new SelectedCellsCollection(grid);
        }

        public SelectedRowsCollection Rows { get; private set; }
        public SelectedCellsCollection Cells { get; private set; }
    }

    public class SelectedRowsCollection
    {
        readonly DataGridView _grid;

        public SelectedRowsCollection(DataGridView grid)
        {
            _grid = grid;
        }

        public int Count { get { return _grid.SelectedRows.Count; } }
        public UltraGridRow this[int index] { get { return new UltraGridRow(_grid.SelectedRows[index]); } }

        public void CopyTo(UltraGridRow[] array, int index)
        {
            for (int i = 0; i < Count; i++)
                array[index + i] = this[i];
        }
    }

    public class SelectedCellsCollection
    {
        readonly DataGridView _grid;

        public SelectedCellsCollection(DataGridView grid)
        {
            _grid = grid;
        }

        public int Count { get { return _grid.SelectedCells.Count; } }
        public UltraGridCell this[int index] { get { return new UltraGridCell(_grid.SelectedCells[index]); } }
    }

    public class UltraGridLayout
    {
        public UltraGridLayout(DataGridView grid)
        {
            Override = new UltraGridOverride(grid);
            Bands = new BandsCollection(grid);
        }

        public UltraGridOverride Override { get; private set; }
        public BandsCollection Bands { get; private set; }
    }

    public class UltraGridOverride
    {
        readonly DataGridView _grid;

        public UltraGridOverride(DataGridView grid)
        {
            _grid = grid;
        }

        /// <summary>CellSelect: a click selects the cell, and row selectors still select rows.</summary>
        public CellClickAction CellClickAction
        {
            // Default and CellSelect both map to RowHeaderSelect here, and the property has no
            // getter in this stub.
            set { _grid.SelectionMode = value == CellClickAction.RowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect; }
        }
    }

    /// <summary>One band: the grid shows a flat table.</summary>
    public class BandsCollection
    {
        readonly UltraGridBand _band;

        public BandsCollection(DataGridView grid)
        {
            _band = new UltraGridBand(grid);
        }

        /// <summary>
        /// The index is ignored, so any index, even a negative one, gives the single band.
        /// Infragistics throws for an index outside its bands.
        /// </summary>
        public UltraGridBand this[int index] { get { return _band; } }
    }

    public class UltraGridBand
    {
        public UltraGridBand(DataGridView grid)
        {
            Columns = new ColumnsCollection(grid);
        }

        public ColumnsCollection Columns { get; private set; }
    }

    public class ColumnsCollection
    {
        readonly DataGridView _grid;

        public ColumnsCollection(DataGridView grid)
        {
            _grid = grid;
        }

        public UltraGridColumn this[string key] { get { return new UltraGridColumn(_grid.Columns[key]); } }
    }

    public class UltraGridColumn
    {
        readonly DataGridViewColumn _column;

        public UltraGridColumn(DataGridViewColumn column)
        {
            _column = column;
            Header = new ColumnHeader(column);
        }

        public bool Hidden { set { _column.Visible = !value; } }
        /// <summary>
        /// This grid has no column chooser, so the value is stored and never read in this stub.
        /// </summary>
        public ExcludeFromColumnChooser ExcludeFromColumnChooser { get; set; }
        public ColumnHeader Header { get; private set; }
    }

    public class ColumnHeader
    {
        readonly DataGridViewColumn _column;

        public ColumnHeader(DataGridViewColumn column)
        {
            _column = column;
        }

        public int VisiblePosition { set { _column.DisplayIndex = value; } }
    }
}
