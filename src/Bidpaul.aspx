<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Bidpaul.aspx.cs" Inherits="User_BidManage_Bidpaul" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>保价购买</title></head>
<body>
<form id="form1" runat="server">
    <h2 id="tipss" runat="server"></h2>
    <div id="nocont" runat="server"></div>
    <div id="conten" runat="server">
        <table>
            <tr><th></th><th>商品</th><th>市场价</th><th>采购价</th><th>出价</th><th></th></tr>
            <asp:Repeater ID="repf" runat="server" OnItemDataBound="repf_ItemDataBound" OnItemCommand="repf_ItemCommand">
                <ItemTemplate>
                    <tr>
                        <td><img src='<%# GetName(Eval("ShopId").ToString(), "1") %>' alt="" width="60" /></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "0") %></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "2") %></td>
                        <td><%# GetName(Eval("ShopId").ToString(), "3") %></td>
                        <td><%# GetComTips(Eval("ID").ToString(), Eval("DepVal").ToString()) %></td>
                        <td>
                            <asp:HiddenField ID="hforderid" runat="server" Value='<%# Eval("OrderID") %>' />
                            <asp:HiddenField ID="hfstate" runat="server" Value='<%# Eval("ComState") %>' />
                            <asp:LinkButton ID="subm" runat="server" CommandName="sub" CommandArgument='<%# Eval("ID") %>' Text="保价购买" />
                            <input id="b" runat="server" type="button" value="不可购买" disabled="disabled" />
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
