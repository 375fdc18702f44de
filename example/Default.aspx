<%@ Page Language="C#" %>
<%@ Register Assembly="PersianDatePickup" Namespace="PersianDatePickup" TagPrefix="pdp" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            Result.Text = Picker.SelectedDateTime.HasValue ? Picker.SelectedDateTime.Value.ToString("yyyy-MM-dd") : "none";
    }
</script>
<html>
<body>
    <form runat="server">
        <pdp:PersianDatePickup ID="Picker" runat="server" ShowPopupOnFocus="true" />
        <asp:Button runat="server" Text="Submit" />
        <asp:Label ID="Result" runat="server" />
    </form>
</body>
</html>
