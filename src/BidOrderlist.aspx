<%@ Page Language="C#" AutoEventWireup="true" CodeFile="BidOrderlist.aspx.cs" Inherits="User_BidManage_BidOrderlist" %>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>填写订单</title></head>
<body>
<form id="form1" runat="server">
    <asp:HiddenField ID="hftype" runat="server" /><asp:HiddenField ID="hfid" runat="server" />
    <asp:HiddenField ID="hfcid" runat="server" /><asp:HiddenField ID="prodectid" runat="server" />
    <h2>填写订单</h2>
    <table>
        <tr><td>采购价</td><td><asp:Label ID="lbllinkpri" runat="server" /></td></tr>
        <tr><td>出价保证金</td><td><asp:Label ID="lblbaodian" runat="server" /></td></tr>
        <tr><td>应付价格</td><td><asp:Label ID="lblshijia" runat="server" /></td></tr>
        <tr><td>收货地址</td><td><asp:DropDownList ID="dddizhi" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dddizhi_SelectedIndexChanged" /></td></tr>
        <tr><td>收货人</td><td><asp:TextBox ID="Receiver" runat="server" /></td></tr>
        <tr><td>省份</td><td><asp:DropDownList ID="DropDownList1" runat="server" /></td></tr>
        <tr><td>地址</td><td><asp:TextBox ID="Jiedao" runat="server" /></td></tr>
        <tr><td>邮编</td><td><asp:TextBox ID="ZipCode" runat="server" /></td></tr>
        <tr><td>电话</td><td><asp:TextBox ID="Phone" runat="server" /></td></tr>
        <tr><td>手机</td><td><asp:TextBox ID="Mobile" runat="server" /></td></tr>
        <tr><td>Email</td><td><asp:TextBox ID="Email" runat="server" /></td></tr>
        <tr><td></td><td><asp:CheckBox ID="ckdizhi" runat="server" Text="保存为收货地址" /></td></tr>
        <tr><td>支付平台</td><td><asp:DropDownList ID="Payment" runat="server" /></td></tr>
        <tr><td>送货方式</td><td><asp:DropDownList ID="Delivery" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Delivery_SelectedIndexChanged1" />
            运费：<asp:Label ID="lblYunFei" runat="server" /></td></tr>
        <tr><td>送货时间</td><td><asp:DropDownList ID="Deliverytime" runat="server">
            <asp:ListItem Value="1">工作日、双休日与节假日均可送货</asp:ListItem>
            <asp:ListItem Value="2">只双休日、节假日送货</asp:ListItem>
            <asp:ListItem Value="3">只工作日送货</asp:ListItem></asp:DropDownList></td></tr>
        <tr><td>发票</td><td><asp:CheckBox ID="Invoiceneeds" runat="server" Text="需要发票" /> 抬头 <asp:TextBox ID="Invoice" runat="server" /></td></tr>
        <tr><td>使用积分</td><td><input type="text" name="jifen" value="0" /></td></tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="提交订单" OnClick="Button1_Click" />
    <asp:Label ID="Label1" runat="server" />
</form>
</body>
</html>
