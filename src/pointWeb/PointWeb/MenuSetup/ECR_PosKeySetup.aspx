<%@ Page Language="C#" Inherits="ECR_PosKeySetup" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>ECR 按鍵設定</title>
</head>
<body>
<script type="text/javascript">
var editRow;
function $(id) { return document.getElementById(id); }
function show(id, link) { if (link) editRow = $(link).closest('tr'); $(id).style.display = link ? 'block' : 'none'; }
function copy(no, name) { editRow.querySelector('[title=KEY_DATA1]').value = $(no).value; editRow.querySelector('[title=KEY_MODE]').value = $(name).value; }
function pick(e, no, name) { var c = e.target.closest('tr').cells; if (c[0].tagName == 'TD') { $(no).value = c[0].innerText; $(name).value = c[1].innerText; } }
function OnPopUp(id) { show('ASPxPopupControl1', id); }
function OnCloseUp1() { copy('carNO', 'carBRAND'); OnCloseUp2(); }
function OnCloseUp2() { show('ASPxPopupControl1'); }
function OnPopUpPLU(id) { show('ASPxPopupControl2', id); }
function OnCloseUpPLU1() { copy('PLU_ID', 'ITEM_NAME'); OnCloseUpPLU2(); }
function OnCloseUpPLU2() { show('ASPxPopupControl2'); }
</script>
<form id="form1" runat="server">
<asp:ScriptManager runat="server" />
<dx:ASPxPageControl ID="ASPxPageControl1" runat="server">
<dx:ASPxButton ID="btnDO" runat="server" Text="同步" OnClick="btnDO_Click" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="edsPOS_ecrdat" KeyFieldName="ECR_FLOOR;ECR_NO"
OnDetailRowExpandedChanged="ASPxGridView1_DetailRowExpandedChanged" OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated"
OnHtmlDataCellPrepared="ASPxGridView1_HtmlDataCellPrepared" OnHeaderFilterFillItems="ASPxGridView1_HeaderFilterFillItems">
<Columns>
<dx:GridViewDataComboBoxColumn FieldName="ECR_FLOOR" AllowHeaderFilter="True">
<PropertiesComboBox DataSourceID="edsPOS_storedat" TextField="NM_STORE" ValueField="NO_STORE" />
<DataItemTemplate><dx:ASPxLabel ID="labNO_STORE" runat="server" /></DataItemTemplate>
</dx:GridViewDataComboBoxColumn>
<dx:GridViewDataTextColumn FieldName="ECR_NO" />
</Columns>
<Templates>
<DetailRow>
<dx:ASPxGridView ID="ASPxGridView2" runat="server" DataSourceID="EntityDataSource21" KeyFieldName="ECR_NO;BTNNAME"
OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize" OnHtmlDataCellPrepared="ASPxGridView2_HtmlDataCellPrepared"
OnRowValidating="ASPxGridView2_RowValidating" OnRowUpdating="ASPxGridView2_RowUpdating" OnHtmlRowCreated="ASPxGridView2_HtmlRowCreated">
<Columns>
<dx:GridViewCommandColumn />
<dx:GridViewDataTextColumn FieldName="BTNNAME" />
<dx:GridViewDataComboBoxColumn FieldName="KEY_TYPE">
<PropertiesComboBox DataSourceID="edsSYS_keytype" TextField="CODE_TEXT" ValueField="CODE_ID" />
<DataItemTemplate><dx:ASPxLabel ID="labKEY_TYPE" runat="server" /></DataItemTemplate>
</dx:GridViewDataComboBoxColumn>
<dx:GridViewDataComboBoxColumn FieldName="KEY_FUN">
<PropertiesComboBox DataSourceID="edsPOS_keyfunc" TextField="FUNDESC" ValueField="FUNCODE" />
<DataItemTemplate><dx:ASPxLabel ID="labKEYFUNC" runat="server" /></DataItemTemplate>
</dx:GridViewDataComboBoxColumn>
<dx:GridViewDataComboBoxColumn FieldName="KEY_STATE">
<PropertiesComboBox DataSourceID="edsSYS_ONOFF" TextField="CODE_TEXT" ValueField="CODE_ID" />
<DataItemTemplate><dx:ASPxLabel ID="labKEY_STATE" runat="server" /></DataItemTemplate>
</dx:GridViewDataComboBoxColumn>
<dx:GridViewDataTextColumn FieldName="KEY_DATA1">
<EditItemTemplate>
<dx:ASPxHyperLink ID="ASPxHyperLink2" runat="server" Text="類別" OnLoad="ASPxHyperLink2_Load" />
<dx:ASPxHyperLink ID="ASPxHyperLink3" runat="server" Text="商品" OnLoad="ASPxHyperLink3_Load" />
</EditItemTemplate>
</dx:GridViewDataTextColumn>
<dx:GridViewDataTextColumn FieldName="KEY_MODE" />
</Columns>
</dx:ASPxGridView>
</DetailRow>
</Templates>
</dx:ASPxGridView>
</dx:ASPxPageControl>
<dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server">
<dx:ASPxPanel ID="ASPxPanel1" runat="server">
<dx:ASPxTextBox ID="carNO" runat="server" />
<dx:ASPxTextBox ID="carBRAND" runat="server" />
</dx:ASPxPanel>
<dx:ASPxPanel ID="ASPxPanel2" runat="server">
<dx:ASPxGridView ID="ASPxGridView7" runat="server" DataSourceID="edsSTK_CLASS" onclick="pick(event, 'carNO', 'carBRAND')"
OnHtmlRowCreated="ASPxGridView7_HtmlRowCreated">
<Columns>
<dx:GridViewDataTextColumn FieldName="CLASS_NO" />
<dx:GridViewDataTextColumn FieldName="CLASS_NAME" />
</Columns>
</dx:ASPxGridView>
</dx:ASPxPanel>
<dx:ASPxButton ID="ASPxButton2" runat="server" Text="確定" AutoPostBack="False" OnLoad="ASPxButton2_Load" />
<dx:ASPxButton ID="ASPxButton3" runat="server" Text="取消" AutoPostBack="False" OnLoad="ASPxButton3_Load" />
</dx:ASPxPopupControl>
<dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server">
<dx:ASPxPanel ID="ASPxPanel4" runat="server">
<dx:ASPxTextBox ID="PLU_ID" runat="server" />
<dx:ASPxTextBox ID="ITEM_NAME" runat="server" />
<dx:ASPxGridView ID="ASPxGridView8" runat="server" DataSourceID="edsPOS_Posplu" onclick="pick(event, 'PLU_ID', 'ITEM_NAME')">
<Columns>
<dx:GridViewDataTextColumn FieldName="PLU_ID" />
<dx:GridViewDataTextColumn FieldName="ITEM_NAME" />
</Columns>
</dx:ASPxGridView>
</dx:ASPxPanel>
<dx:ASPxButton ID="ASPxButton4" runat="server" Text="確定" AutoPostBack="False" OnLoad="ASPxButton4_Load" />
<dx:ASPxButton ID="ASPxButton5" runat="server" Text="取消" AutoPostBack="False" OnLoad="ASPxButton5_Load" />
</dx:ASPxPopupControl>
<asp:EntityDataSource ID="edsPOS_ecrdat" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="POS_ecrdat" />
<asp:EntityDataSource ID="EntityDataSource21" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="POS_poskey"
EnableUpdate="True" Where="it.COMCODE = @comcode AND it.ECR_NO = @ECR_NO">
<WhereParameters><asp:Parameter Name="ECR_SERNO" /><asp:Parameter Name="comcode" /><asp:Parameter Name="ECR_NO" /></WhereParameters>
</asp:EntityDataSource>
<asp:EntityDataSource ID="edsPOS_storedat" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="POS_storedat" />
<asp:EntityDataSource ID="edsSYS_keytype" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="SYS_keytype" />
<asp:EntityDataSource ID="edsPOS_keyfunc" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="POS_keyfunc" />
<asp:EntityDataSource ID="edsSYS_ONOFF" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="SYS_ONOFF" />
<asp:EntityDataSource ID="edsPOS_Posplu" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="POS_Posplu" />
<asp:EntityDataSource ID="edsSTK_CLASS" runat="server" ConnectionString="name=NEWPMSEntities" EntitySetName="STK_CLASS" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:NEWPMSEntities %>"
ProviderName="<%$ ConnectionStrings:NEWPMSEntities.ProviderName %>" />
</form>
</body>
</html>
