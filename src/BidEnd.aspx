<%@ Page Language="C#" AutoEventWireup="true" CodeFile="BidEnd.aspx.cs" Inherits="User_BidManage_BidEnd" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>竞拍成功</title></head>
<body>
<form id="form1" runat="server">
    <h2 id="tipss" runat="server"></h2>
    <div id="nocont" runat="server">您还没有竞拍成功的商品</div>
    <div id="conten" runat="server">
        <table>
            <tr><th></th><th>商品</th><th>市场价</th><th>成交价</th><th>出价</th><th></th></tr>
            <asp:Repeater ID="repf" runat="server" OnItemDataBound="repf_ItemDataBound" OnItemCommand="repf_ItemCommand">
                <ItemTemplate>
                    <tr>
                        <td><img src='<%# GetName(Eval("ShopId").ToString(), "1") %>' alt="" width="60" /></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "0") %></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "2") %></td>
                        <td><%# Eval("InitPrice") %></td>
                        <td><%# GetComTips(Eval("ID").ToString()) %></td>
                        <td>
                            <asp:HiddenField ID="hforderid" runat="server" Value='<%# Eval("OrderID") %>' />
                            <asp:LinkButton ID="subm" runat="server" CommandName="sub" CommandArgument='<%# Eval("ID") %>' Text="提交订单" />
                            <asp:LinkButton ID="hf" runat="server" Enabled="false" Text="已提交订单" />
                        </td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <!-- #include file="Paging.inc" -->
    </div>
</form>
</body>
</html>
