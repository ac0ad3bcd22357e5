<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>订单完成</title></head>
<body>
    <h2>订单已提交</h2>
    <p>订单号：<%= HttpUtility.HtmlEncode(Request.QueryString["OrderCode"]) %></p>
</body>
</html>
