// Stand-in for the DevExpress ASP.NET controls (not served here): what PointWeb calls, on System.Web's own controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxButton : Button
    {
        public bool AutoPostBack { get; set; } = true;

        protected override void OnPreRender(EventArgs e)
        {
            if (!AutoPostBack) Attributes["onclick"] += "return false;";
            base.OnPreRender(e);
        }
    }

    public class ASPxTextBox : TextBox { }
    public class ASPxLabel : Label { }
    public class ASPxHyperLink : HyperLink { }
}

namespace DevExpress.Web.ASPxPanel { public class ASPxPanel : Panel { } }

namespace DevExpress.Web.ASPxTabControl { public class ASPxPageControl : Panel { public int ActiveTabIndex { get; set; } } }

namespace DevExpress.Web.ASPxPopupControl
{
    // Hidden until the page's script shows it.
    public class ASPxPopupControl : Panel { public ASPxPopupControl() { Style["display"] = "none"; } }
}

namespace DevExpress.Web.Data
{
    /// <summary>
    /// Only NewValues here, unlike DevExpress's ASPxDataUpdatingEventArgs, which also carries the
    /// row's keys and old values and can be cancelled.
    /// </summary>
    public class ASPxDataUpdatingEventArgs : EventArgs { public IOrderedDictionary NewValues; }
    /// <summary>
    /// Only RowError here, unlike DevExpress's ASPxDataValidationEventArgs, which also gives the
    /// row's keys, its new and old values and per-column errors.
    /// </summary>
    public class ASPxDataValidationEventArgs : EventArgs { public string RowError = ""; }
}

namespace DevExpress.Web.ASPxGridView
{
    // Numbered as DataControlRowType.
    public enum GridViewRowType { Header, Footer, Data }

    public class GridViewColumn : BoundField { }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get { return DataField; } set { DataField = HeaderText = value; } }
        public bool AllowHeaderFilter { get; set; }
        public ITemplate DataItemTemplate { get; set; }
        public ITemplate EditItemTemplate { get; set; }

        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            bool edit = (rowState & DataControlRowState.Edit) != 0, data = cellType == DataControlCellType.DataCell;
            if (data && !edit && DataItemTemplate != null) DataItemTemplate.InstantiateIn(cell);
            else base.InitializeCell(cell, cellType, rowState, rowIndex);
            if (data && edit && EditItemTemplate != null) EditItemTemplate.InstantiateIn(cell);
        }

        // With the edit template beside it, the editor is bound on its own.
        protected override void OnDataBindField(object sender, EventArgs e)
        {
            Control cell = (Control)sender;
            base.OnDataBindField(cell.Controls.Count > 1 ? cell.Controls[0] : sender, e);
        }
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }

    public class ComboBoxProperties
    {
        public string DataSourceID { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
    }

    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        public ComboBoxProperties PropertiesComboBox { get; } = new ComboBoxProperties();

        protected override void InitializeDataCell(DataControlFieldCell cell, DataControlRowState rowState)
        {
            if ((rowState & DataControlRowState.Edit) == 0) base.InitializeDataCell(cell, rowState);
            else cell.Controls.Add(new ComboBoxEditor { Properties = PropertiesComboBox });
        }
    }

    // A text editor shown as a list of its data source's items.
    public class ComboBoxEditor : TextBox
    {
        public ComboBoxProperties Properties;

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<select name=\"" + UniqueID + "\">");
            foreach (DataRowView item in ((SqlDataSource)Page.FindControl(Properties.DataSourceID)).Select(DataSourceSelectArguments.Empty))
            {
                string value = item[Properties.ValueField].ToString();
                writer.Write("<option value=\"{0}\"{1}>{2}</option>", value, value == Text ? " selected" : "", HttpUtility.HtmlEncode(item[Properties.TextField]));
            }
            writer.Write("</select>");
        }
    }

    public class GridViewCommandColumn : CommandField { public GridViewCommandColumn() { ShowEditButton = true; } }
    public class GridViewTemplates { public ITemplate DetailRow { get; set; } }
    public class ASPxGridViewDetailRowEventArgs : EventArgs { public int VisibleIndex; }
    public class ASPxGridViewEditorEventArgs : EventArgs { public GridViewDataColumn Column; public TextBox Editor; }
    public class ASPxGridViewTableDataCellEventArgs : EventArgs { public int VisibleIndex; public GridViewDataColumn DataColumn; public object CellValue; }
    public class ASPxGridViewTableRowEventArgs : EventArgs { public GridViewRow Row; public GridViewRowType RowType; }

    public class ASPxGridViewHeaderFilterEventArgs : EventArgs
    {
        public GridViewDataColumn Column;
        public List<ListItem> Values = new List<ListItem>();
        /// <summary>
        /// The value argument is ignored and query becomes the list item's value, unlike
        /// DevExpress, which keeps value and query apart.
        /// </summary>
        public void AddValue(string displayText, string value, string query) { Values.Add(new ListItem(displayText, query)); }
        public void AddShowAll() { Values.Add(new ListItem("(全部)", "")); }
    }

    public class ASPxGridView : GridView
    {
        GridViewRow boundRow;

        public ASPxGridView() { AutoGenerateColumns = false; }

        /// <summary>
        /// Write-only here, unlike DevExpress, where KeyFieldName can also be read; each
        /// ';'-separated name becomes one DataKeyNames entry.
        /// </summary>
        public string KeyFieldName { set { DataKeyNames = value.Split(';'); } }
        public GridViewTemplates Templates { get; } = new GridViewTemplates();
        public int FocusedRowIndex { get { return (int?)ViewState["FocusedRowIndex"] ?? 0; } set { ViewState["FocusedRowIndex"] = value; } }
        int ExpandedRowIndex { get { return (int?)ViewState["ExpandedRowIndex"] ?? -1; } set { ViewState["ExpandedRowIndex"] = value; } }
        string FilterExpression { get { return (string)ViewState["FilterExpression"] ?? ""; } set { ViewState["FilterExpression"] = value; } }
        /// <summary>
        /// Always false in this stub, unlike DevExpress's ASPxGridView, where it is true while a
        /// new row is being edited.
        /// </summary>
        public bool IsNewRowEditing => false;

        public event EventHandler<ASPxGridViewDetailRowEventArgs> DetailRowExpandedChanged;
        public event EventHandler<ASPxGridViewEditorEventArgs> CellEditorInitialize;
        public event EventHandler<ASPxGridViewTableDataCellEventArgs> HtmlDataCellPrepared;
        public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowCreated;
        public event EventHandler<ASPxGridViewHeaderFilterEventArgs> HeaderFilterFillItems;
        public event EventHandler<ASPxDataValidationEventArgs> RowValidating;
        public new event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;

        // Only the key fields are kept across postbacks.
        public object GetRowValues(int visibleIndex, string fieldName) => DataKeys[visibleIndex][fieldName];

        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            GridViewRow row = boundRow != null && boundRow.RowIndex == visibleIndex ? boundRow : Rows[visibleIndex];
            return row.Cells[Columns.IndexOf(column)].FindControl(id);
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            if (data is DataView view) view.RowFilter = FilterExpression;
            base.PerformDataBinding(data);
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            int count = base.CreateChildControls(dataSource, dataBinding);
            if (Templates.DetailRow == null || ExpandedRowIndex < 0 || ExpandedRowIndex >= Rows.Count) return count;
            GridViewRow detail = new GridViewRow(-1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal), master = Rows[ExpandedRowIndex];
            TableCell cell = new TableCell { ColumnSpan = Columns.Count };
            detail.Cells.Add(cell);
            Templates.DetailRow.InstantiateIn(cell);
            ((Table)master.Parent).Rows.AddAt(((Table)master.Parent).Rows.GetRowIndex(master) + 1, detail);
            if (dataBinding) detail.DataBind();
            return count;
        }

        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            GridViewRow row = e.Row;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!(Columns[i] is GridViewDataColumn column)) continue;
                if (row.RowType == DataControlRowType.Header && column.AllowHeaderFilter)
                {
                    ASPxGridViewHeaderFilterEventArgs args = new ASPxGridViewHeaderFilterEventArgs { Column = column };
                    HeaderFilterFillItems?.Invoke(this, args);
                    DropDownList list = new DropDownList { AutoPostBack = true };
                    list.Items.AddRange(args.Values.ToArray());
                    list.SelectedValue = FilterExpression;
                    list.SelectedIndexChanged += (s, a) => { FilterExpression = list.SelectedValue; RequiresDataBinding = true; };
                    row.Cells[i].Controls.Add(new LiteralControl(column.HeaderText + " "));
                    row.Cells[i].Controls.Add(list);
                }
                TextBox editor = row.Cells[i].Controls.Count > 0 ? row.Cells[i].Controls[0] as TextBox : null;
                if ((row.RowState & DataControlRowState.Edit) == 0 || editor == null) continue;
                CellEditorInitialize?.Invoke(this, new ASPxGridViewEditorEventArgs { Column = column, Editor = editor });
                // A rebind keeps what the user typed, as DevExpress editors do.
                editor.DataBinding += (s, a) => editor.Text = HttpContext.Current.Request.Form[editor.UniqueID] ?? editor.Text;
            }
            if (row.RowType == DataControlRowType.DataRow && Templates.DetailRow != null)
                row.Cells[0].Controls.Add(new LinkButton { Text = row.RowIndex == ExpandedRowIndex ? "[-]" : "[+]", CommandName = "ExpandDetailRow", CommandArgument = row.RowIndex.ToString() });
            HtmlRowCreated?.Invoke(this, new ASPxGridViewTableRowEventArgs { Row = row, RowType = (GridViewRowType)row.RowType });
            base.OnRowCreated(e);
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            base.OnRowDataBound(e);
            boundRow = e.Row;
            if (e.Row.RowType != DataControlRowType.DataRow || (e.Row.RowState & DataControlRowState.Edit) != 0) return;
            foreach (GridViewDataColumn column in Columns.OfType<GridViewDataColumn>())
                HtmlDataCellPrepared?.Invoke(this, new ASPxGridViewTableDataCellEventArgs { VisibleIndex = e.Row.RowIndex, DataColumn = column, CellValue = DataBinder.Eval(e.Row.DataItem, column.FieldName) });
        }

        protected override void OnRowCommand(GridViewCommandEventArgs e)
        {
            if (e.CommandName != "ExpandDetailRow") return;
            int index = int.Parse((string)e.CommandArgument);
            ExpandedRowIndex = index == ExpandedRowIndex ? -1 : index;
            RequiresDataBinding = true;
            DetailRowExpandedChanged?.Invoke(this, new ASPxGridViewDetailRowEventArgs { VisibleIndex = index });
        }

        // RowValidating's RowError keeps the row in edit; what RowUpdating leaves in NewValues is saved.
        protected override void OnRowUpdating(GridViewUpdateEventArgs e)
        {
            ASPxDataValidationEventArgs validation = new ASPxDataValidationEventArgs();
            RowValidating?.Invoke(this, validation);
            e.Cancel = validation.RowError != "";
            if (!e.Cancel) RowUpdating?.Invoke(this, new ASPxDataUpdatingEventArgs { NewValues = e.NewValues });
            base.OnRowUpdating(e);
        }
    }
}
