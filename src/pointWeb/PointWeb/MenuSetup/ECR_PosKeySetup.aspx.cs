/*
 * Serves a page for setting up POS keys on cash registers: a master grid (ASPxGridView1) lists
 * registers, and a detail grid (ASPxGridView2) nested inside it lists the keys of one register.
 * The detail grid's EntityDataSource21 is filtered by the focused master row's ECR_FLOOR and
 * ECR_NO. Page_Load sets that filter on every request, and expanding a detail row sets it again.
 * Page_Load also narrows the store and register data sources to what the logged-in user's store
 * may see. Cell handlers turn stored codes into readable names, and RowUpdating normalises
 * undefined keys before they are saved. btnDO sends the focused register's number to
 * lib.NEWPOS_POSKEY for syncing and reports the result in a browser alert.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Web.ASPxPopupControl;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxPanel;
using DevExpress.Web.ASPxTabControl;
using System.Web.UI.HtmlControls;
// Linq
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq.Expressions;
using dblib;

/// <summary>
/// Implements IRequiresSessionState because the handlers read Session["LoginUserId"] to check
/// permissions and store scope.
/// </summary>
public class ECR_PosKeySetup : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected ASPxButton btnDO;
    protected ASPxGridView ASPxGridView1;
    protected ASPxPanel ASPxPanel1;
    protected ASPxTextBox carNO;
    protected ASPxGridView ASPxGridView7;
    protected ASPxButton ASPxButton2;
    protected ASPxButton ASPxButton3;
    protected ASPxTextBox carBRAND;
    protected ASPxPanel ASPxPanel2;
    protected ASPxPopupControl ASPxPopupControl1;
    protected ASPxTextBox PLU_ID;
    protected ASPxGridView ASPxGridView8;
    protected ASPxButton ASPxButton4;
    protected ASPxButton ASPxButton5;
    protected ASPxTextBox ITEM_NAME;
    protected ASPxPanel ASPxPanel4;
    protected ASPxPopupControl ASPxPopupControl2;
    protected EntityDataSource edsPOS_ecrdat;
    protected EntityDataSource EntityDataSource21;
    protected EntityDataSource edsSYS_keytype;
    protected EntityDataSource edsPOS_keyfunc;
    protected EntityDataSource edsSYS_ONOFF;
    protected EntityDataSource edsPOS_Posplu;
    protected EntityDataSource edsSTK_CLASS;
    protected SqlDataSource SqlDataSource1;
    protected EntityDataSource edsPOS_storedat;
    protected ASPxPageControl ASPxPageControl1;

    //訊息狀態，成功用的常數
    private int CONST_SUCCEED;
    /// <summary>
    /// btnDO_Click compares ServiceStatus against this value; any other status is reported as a
    /// successful sync.
    /// </summary>
    private int CONST_FAILURE = 1;
    /// <summary>
    /// Typed access to the request's profile, cast from Context.Profile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    /// <summary>
    /// Typed access to the running application instance, cast from Context.ApplicationInstance.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// 依ID找網頁上的控制項(單一)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="id"></param>
    /// <returns></returns>
    public T FindControl<T>(string id) where T : Control
    {
        // Starts the recursive search from the page root, so the first matching control anywhere
        // in the page tree is returned.
        return FindControl<T>(this.Page, id);
    }

    /// <summary>
    /// 依ID找網頁上的控制項(多種,遞迴!)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="startingControl"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public static T FindControl<T>(Control startingControl, string id) where T : Control
    {
        // Depth-first search over child controls. A control of type T is only compared by ID, and
        // its own children are not searched; any other control is searched recursively.
        T found = default(T);

        int controlCount = startingControl.Controls.Count;
        if (controlCount > 0)
        {
            for (int i = 0; i < controlCount; i++)
            {
                Control activeControl = startingControl.Controls[i];
                if (activeControl is T)
                {
                    found = startingControl.Controls[i] as T;
                    // The ID comparison ignores case, so "aspxgridview2" matches "ASPxGridView2".
                    if (String.Compare(id, found.ID, true) == 0)
                    {
                        break;
                    }
                    // Clears a type match whose ID differs, so that the loop does not return it if
                    // it ends without a hit.
                    found = default(T);
                }
                else
                {
                    found = FindControl<T>(activeControl, id);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
        }

        // Returns null when no control matches, including when startingControl has no children.
        return found;
    }
    /// <summary>
    /// 共用的SHOW訊息
    /// </summary>
    /// <param name="mesg"></param>
    public void showAlert(string mesg)
    {
        // Because the key "ALERT" is fixed, only the first alert registered under this page type
        // and key in a request takes effect.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "ALERT", "alert('" + mesg + "');", true);
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        // The helper library is used both for the permission check and for looking up the user's
        // store.
        mainlib.mainfunc lib = new mainlib.mainfunc();
        //只有在PageLoad初始時用
        if (!this.Page.IsPostBack)
        {
            //判斷該目錄是否有寫入的權限
            if (lib.CheckUserMenu(Session["LoginUserId"].ToString(), "ECR_PosKeySetup") == 0)
                Response.Redirect("MainPage.aspx?Sel=" + "ECR_PosKeySetup");
            else
            {
                //set defalut tab control
                ASPxPageControl1.ActiveTabIndex = 0;
            }
        }
        // Runs on every request, postbacks included, so the detail grid always binds to the keys
        // of the currently focused register. ECR_SERNO is left empty here.
        ASPxGridView ASPxGridView1 = this.FindControl<ASPxGridView>("ASPxGridView1");
        if (ASPxGridView1 != null)
        {
            ASPxGridView childGrid = FindControl<ASPxGridView>(ASPxGridView1, "ASPxGridView2");
            if (childGrid != null)
            {
                this.EntityDataSource21.WhereParameters["ECR_SERNO"].DefaultValue = "";
                // The register's ECR_FLOOR value (its store code) is passed to the detail source
                // as the "comcode" parameter.
                this.EntityDataSource21.WhereParameters["comcode"].DefaultValue = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "ECR_FLOOR").ToString();
                this.EntityDataSource21.WhereParameters["ECR_NO"].DefaultValue = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "ECR_NO").ToString();
                childGrid.DataBind();
            }
        }
        

        //增加權限

        String UserNO_STORE =  lib.GetUserNO_STORE(Session["LoginUserId"].ToString());
        // A user tied to a store sees only that store and that store's registers. Single quotes
        // are doubled so the code stays one string literal in the Where clause.
        if (UserNO_STORE.Length > 0)//-------門市只看該門市
        {
            edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", UserNO_STORE.Replace("'", "''"));
            edsPOS_ecrdat.Where = string.Format("it.ECR_FLOOR = '{0}'", UserNO_STORE.Replace("'", "''"));
        }
        else//-------總部只看門市
        {
            // A head-office user gets a store list that leaves out the head-office code, and the
            // register list is not narrowed. A null code is formatted as an empty string, which
            // gives "it.NO_STORE <> ''".
            UserNO_STORE = lib.GetUserNO_STORE_HQ(Session["LoginUserId"].ToString());//===總部
            edsPOS_storedat.Where = string.Format("it.NO_STORE <> '{0}'", UserNO_STORE == null ? UserNO_STORE : UserNO_STORE.Replace("'", "''"));
        }
    }

    /// <summary>
    /// 若展開子表格時
    /// 要依母表格設定條件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ASPxGridView1_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
    {
        //找到主表格
        ASPxGridView ASPxGridView1 = this.FindControl<ASPxGridView>("ASPxGridView1");
        // Focuses the expanded row, so that this handler, later Page_Load runs and btnDO_Click all
        // read that register's values.
        if (ASPxGridView1 != null)
        {
            //將選中顯示在第幾列
            ASPxGridView1.FocusedRowIndex = e.VisibleIndex;

            //SERIES
            string SERIES = string.Empty;
            // Reads the filter values from the focused row that was just set, so the detail list
            // matches the row the user expanded.
            string comcode = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "ECR_FLOOR").ToString();
            string ECR_NO = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "ECR_NO").ToString();

            //條件放入
            EntityDataSource21.WhereParameters["ECR_SERNO"].DefaultValue = SERIES;
            EntityDataSource21.WhereParameters["comcode"].DefaultValue = comcode;
            EntityDataSource21.WhereParameters["ECR_NO"].DefaultValue = ECR_NO;
            // Rebinds the source so the expanded detail grid picks up the new parameters.
            EntityDataSource21.DataBind();
        }
    }

    protected void ASPxGridView2_CellEditorInitialize(object sender, ASPxGridViewEditorEventArgs e)
    {
        string fieldname = e.Column.FieldName;
        // BTNNAME is shown in the edit form but cannot be changed there.
        if (fieldname == "BTNNAME")
        {
            e.Editor.ReadOnly = true;
            e.Editor.BackColor = System.Drawing.Color.LightGray;
        }
    }

    /// <summary>
    /// Runs for each detail cell and fills the template label with text for three columns: key
    /// type, key function and key state. CodeText starts empty, so a code with no matching row
    /// shows as blank.
    /// </summary>
    protected void ASPxGridView2_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
    {
        //找到主表格
        ASPxGridView ASPxGridView1 = this.FindControl<ASPxGridView>("ASPxGridView1");
        if (ASPxGridView1 != null)
        {
            //找到子表格
            ASPxGridView ASPxGridView2 = FindControl<ASPxGridView>(ASPxGridView1, "ASPxGridView2");
            if (ASPxGridView2 != null)
            {
                string CodeText = "";
                // transfer name for key type
                if (e.DataColumn.FieldName == "KEY_TYPE")
                {
                    // Opens a new context and runs one query for each KEY_TYPE cell. If several
                    // rows match, the last one's text wins.
                    using (NEWPMSEntities db = new NEWPMSEntities())
                    {
                        try
                        {
                            //來源字串為代碼
                            var keytypes = from a in db.SYS_keytype where a.CODE_ID == e.CellValue.ToString() select a;
                            //轉換成名稱
                            foreach (var c in keytypes)
                                CodeText = c.CODE_TEXT;
                        }
                        catch (Exception ex)
                        {
                            // If the lookup fails, the label shows the exception text instead of a
                            // name.
                            CodeText = ex.ToString();
                        }
                        DevExpress.Web.ASPxEditors.ASPxLabel lb = ASPxGridView2.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "labKEY_TYPE") as DevExpress.Web.ASPxEditors.ASPxLabel;
                        lb.Text = CodeText;
                    }
                }
                // transfer name for key func
                if (e.DataColumn.FieldName == "KEY_FUN")
                {
                    using (NEWPMSEntities db = new NEWPMSEntities())
                    {
                        try
                        {
                            // A KEY_FUN value that is not an integer throws here, and the catch
                            // below shows the exception text.
                            int intFUNCODE = Convert.ToInt32(e.CellValue.ToString());
                            //來源字串為代碼
                            var keyfuncs = from a in db.POS_keyfunc where a.FUNCODE == intFUNCODE select a;
                            //轉換成名稱
                            foreach (var c in keyfuncs)
                                CodeText = c.FUNDESC;
                        }
                        catch (Exception ex)
                        {
                            CodeText = ex.ToString();
                        }
                        DevExpress.Web.ASPxEditors.ASPxLabel lb = ASPxGridView2.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "labKEYFUNC") as DevExpress.Web.ASPxEditors.ASPxLabel;
                        lb.Text = CodeText;
                    }
                }
                // transfer name for key state
                if (e.DataColumn.FieldName == "KEY_STATE")
                {
                    DevExpress.Web.ASPxEditors.ASPxLabel lb = ASPxGridView2.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "labKEY_STATE") as DevExpress.Web.ASPxEditors.ASPxLabel;
                    // A value of 1 shows "開" in black, and any other value shows "關" in red. This
                    // conversion is outside any try block.
                    int intKEY_STATE = Convert.ToInt32(e.CellValue.ToString());
                    if (intKEY_STATE == 1)
                    {
                        CodeText = "開";
                        lb.ForeColor = System.Drawing.Color.Black;
                    }
                    else
                    {
                        CodeText = "關";
                        lb.ForeColor = System.Drawing.Color.Red;
                    }
                    lb.Text = CodeText;
                }
            }
        }
    }


    /// <summary>
    /// Normalises key rows before they are saved. Example: KEY_TYPE "F" with KEY_FUN -1 becomes
    /// KEY_TYPE "U", KEY_DATA1 "UNDEFINED" and KEY_MODE "未定義". Types other than U, F and S pass
    /// through unchanged.
    /// </summary>
    protected void ASPxGridView2_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        mainlib.mainfunc lib = new mainlib.mainfunc();
        String KEY_TYPE = e.NewValues["KEY_TYPE"].ToString();
        if (KEY_TYPE == "U")
        {
            // A boxed Int16 rather than an int literal is put into NewValues.
            Int16 undefined = -1;
            e.NewValues["KEY_FUN"] = undefined;    //數值
            e.NewValues["KEY_DATA1"] = "UNDEFINED";
            e.NewValues["KEY_MODE"] = "未定義";
        }
        else if (KEY_TYPE == "F" || KEY_TYPE == "S")  //功能鍵
        {   //設定數值
            // For a function or special key, function code -1 means no function, so the row is
            // turned into an undefined key.
            if (Convert.ToInt16(e.NewValues["KEY_FUN"]) == -1)
            {
                Int16 undefined = -1;
                e.NewValues["KEY_FUN"] = undefined;    //數值
                e.NewValues["KEY_TYPE"] = "U";
                e.NewValues["KEY_DATA1"] = "UNDEFINED";
                e.NewValues["KEY_MODE"] = "未定義";
            }
            // If KEY_MODE is empty or only whitespace after lib.ISDBNULLT, it gets the placeholder
            // text.
            if (lib.ISDBNULLT(e.NewValues["KEY_MODE"]).ToString().Trim().Length == 0)
            {
                e.NewValues["KEY_MODE"] = "未定義";
            }
        }
    }

    /// <summary>
    /// Syncs the focused register's key setup through lib.NEWPOS_POSKEY. On CONST_FAILURE it shows
    /// the service message and stops; otherwise it shows a success message.
    /// </summary>
    protected void btnDO_Click(object sender, EventArgs e)
    {
        mainlib.mainfunc lib = new mainlib.mainfunc();
        mainlib.ServiceResultStatus WebResultStatus = new mainlib.ServiceResultStatus();
        //找到主表格
        ASPxGridView ASPxGridView1 = this.FindControl<ASPxGridView>("ASPxGridView1");
        if (ASPxGridView1 != null)
        {
            // Uses the register focused through DetailRowExpandedChanged or the grid's own focus.
            string ECR_NO = ASPxGridView1.GetRowValues(ASPxGridView1.FocusedRowIndex, "ECR_NO").ToString();
            WebResultStatus = lib.NEWPOS_POSKEY(ECR_NO);
            if (WebResultStatus.ServiceStatus == CONST_FAILURE)
            {
                showAlert(WebResultStatus.ServiceMessage);
                return;
            }
            showAlert("同步作業成功。");
        }
    }
    protected void ASPxGridView2_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        Boolean Err = false;
        string showMsg = "";
        if (Err == true)
        {
            if (ASPxGridView1.IsNewRowEditing == true)
                e.RowError = "新增錯誤" + showMsg;
            else
                e.RowError = "修改錯誤" + showMsg;
        }
    }
    // Function to add errors easily
    void AddError(Dictionary<GridViewColumn, string> errors, GridViewColumn column, string errorText)
    {
        // Keeps the first error text for a column; later errors for the same column are ignored.
        if (errors.ContainsKey(column)) return;
        errors[column] = errorText;
    }



    /// <summary>
    /// On mouseover, stores the row's current background in the client global defcolor and
    /// highlights the row; on mouseout it restores defcolor.
    /// </summary>
    protected void ASPxGridView2_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        if (e.RowType != GridViewRowType.Data) return;
        e.Row.Attributes.Add("onmouseover", "defcolor=this.style.backgroundColor;this.style.backgroundColor='#FFBB33';");
        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=defcolor;");
    }
    /// <summary>
    /// Same hover highlight for master rows; it shares the same defcolor global.
    /// </summary>
    protected void ASPxGridView1_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        if (e.RowType != GridViewRowType.Data) return;
        e.Row.Attributes.Add("onmouseover", "defcolor=this.style.backgroundColor;this.style.backgroundColor='#FFBB33';");
        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=defcolor;");
    }
    /// <summary>
    /// Each link's click calls the client OnPopUp with the link's own client ID.
    /// </summary>
    protected void ASPxHyperLink2_Load(object sender, EventArgs e)
    {
        ASPxHyperLink hyperlink = sender as ASPxHyperLink;
        hyperlink.Attributes.Add("onclick", "OnPopUp('" + hyperlink.ClientID + "');");
    }
    /// <summary>
    /// Binds this button's client click to OnCloseUp1.
    /// </summary>
    protected void ASPxButton2_Load(object sender, EventArgs e)
    {
        ASPxButton button = sender as ASPxButton;
        button.Attributes.Add("onclick", "OnCloseUp1();");
    }
    /// <summary>
    /// Binds this button's client click to OnCloseUp2.
    /// </summary>
    protected void ASPxButton3_Load(object sender, EventArgs e)
    {
        ASPxButton button = sender as ASPxButton;
        button.Attributes.Add("onclick", "OnCloseUp2();");
    }
    /// <summary>
    /// Same hover highlight for the rows of ASPxGridView7.
    /// </summary>
    protected void ASPxGridView7_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        if (e.RowType != GridViewRowType.Data) return;
        e.Row.Attributes.Add("onmouseover", "defcolor=this.style.backgroundColor;this.style.backgroundColor='#FFBB33';");
        e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=defcolor;");
    }

    /// <summary>
    /// Replaces the ECR_FLOOR header filter with every row of POS_storedat, whatever the Where
    /// limits set in Page_Load. Example: NO_STORE "A01" with NM_STORE "X" gives the item "A01-X"
    /// with the filter [ECR_FLOOR] = 'A01'.
    /// </summary>
    protected void ASPxGridView1_HeaderFilterFillItems(object sender, ASPxGridViewHeaderFilterEventArgs e)
    {
        if (e.Column.FieldName == "ECR_FLOOR")
        {

            // Drops the default distinct values and keeps a "show all" entry first.
            e.Values.Clear();
            e.AddShowAll();
            DataView SHOPList = new DataView();
            SqlDataSource1.SelectCommand = "select NO_STORE,NM_STORE from dbo.POS_storedat order by NO_STORE";
            SqlDataSource1.SelectParameters.Clear();
            SHOPList = (DataView)SqlDataSource1.Select(DataSourceSelectArguments.Empty);
            if (SHOPList.Count > 0)
            {
                DataTable OutputTable = SHOPList.ToTable();
                string strSQL_NO_STORE = string.Empty;
                string strSQL_NM_STORE = string.Empty;
                // Both columns are read by name for each row, so every item pairs the code and
                // name from the same row.
                foreach (DataRow dr in OutputTable.Rows)
                {
                    foreach (DataColumn dc in OutputTable.Columns)
                    {
                        if (dc.ColumnName == "NO_STORE")
                            strSQL_NO_STORE = dr[dc].ToString();
                        else if (dc.ColumnName == "NM_STORE")
                            strSQL_NM_STORE = dr[dc].ToString();
                    }
                    e.AddValue(String.Format("{0}-{1}", strSQL_NO_STORE, strSQL_NM_STORE), "", string.Format("[ECR_FLOOR] = '{0}'", strSQL_NO_STORE));
                }
            }
        }
    }
    /// <summary>
    /// Shows the store name for each register's ECR_FLOOR code, with one lib.GetPOS_NM_STORE call
    /// per row. The label text is whatever NM_STORE the call returns.
    /// </summary>
    protected void ASPxGridView1_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
    {
        mainlib.mainfunc lib = new mainlib.mainfunc();
        ASPxGridView gridview = sender as ASPxGridView;
        if (gridview != null)
        {
            if (e.DataColumn.FieldName == "ECR_FLOOR")
            {
                DevExpress.Web.ASPxEditors.ASPxLabel lb = gridview.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "labNO_STORE") as DevExpress.Web.ASPxEditors.ASPxLabel;
                dblib.cPOS_NM_STORE cPOS_NM;
                cPOS_NM = new dblib.cPOS_NM_STORE();
                cPOS_NM.MsgId = "";
                cPOS_NM.NO_STORE = lib.ISDBNULLT(e.CellValue.ToString());
                cPOS_NM.NM_STORE = "";
                cPOS_NM.KEY_TEXT = "";
                cPOS_NM = lib.GetPOS_NM_STORE(cPOS_NM);
                lb.Text = cPOS_NM.NM_STORE;
            }
        }
    }


    /// <summary>
    /// Each PLU link's click calls the client OnPopUpPLU with the link's own client ID.
    /// </summary>
    protected void ASPxHyperLink3_Load(object sender, EventArgs e)
    {
        ASPxHyperLink hyperlink = sender as ASPxHyperLink;
        hyperlink.Attributes.Add("onclick", "OnPopUpPLU('" + hyperlink.ClientID + "');");
    }
    /// <summary>
    /// Binds the first PLU popup button to the client OnCloseUpPLU1.
    /// </summary>
    protected void ASPxButton4_Load(object sender, EventArgs e)
    {
        ASPxButton button = sender as ASPxButton;
        button.Attributes.Add("onclick", "OnCloseUpPLU1();");
    }
    /// <summary>
    /// Binds the second PLU popup button to the client OnCloseUpPLU2.
    /// </summary>
    protected void ASPxButton5_Load(object sender, EventArgs e)
    {
        ASPxButton button = sender as ASPxButton;
        button.Attributes.Add("onclick", "OnCloseUpPLU2();");
    }

}
