<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Default.aspx.cs" Inherits="User_BidManage_Default" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>我的竞拍</title></head>
<body>
<form id="form1" runat="server">
    <h2><asp:Label ID="tipss" runat="server" /></h2>
    <div id="nocont" runat="server">您还没有参与竞拍</div>
    <div id="conten" runat="server">
        <table>
            <tr><th></th><th>商品</th><th>说明</th><th>市场价</th><th>竞拍情况</th></tr>
            <asp:Repeater ID="repf" runat="server">
                <ItemTemplate>
                    <tr>
                        <td><img src='<%# GetName(Eval("ShopId").ToString(), "4") %>' alt="" width="60" /></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "3") %></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "1") %></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "2") %></td>
                        <td><%# GetComTips(Eval("ID").ToString()) %></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <!-- #include file="Paging.inc" -->
    </div>
</form>
</body>
</html>
