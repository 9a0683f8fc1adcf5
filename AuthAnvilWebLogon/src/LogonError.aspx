<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LogonError.aspx.cs" Inherits="AuthAnvilWebLogon.LogonError" %>
<!DOCTYPE html>
<html>
<head>
    <title>AuthAnvil Web Logon - Error</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="Label2" runat="server" Text="AuthAnvil Web Logon Error" /></h1>
        <p><asp:Label ID="Label3" runat="server" Text="The logon could not be completed:" /></p>
        <p><asp:Label ID="Label1" runat="server" /></p>
    </form>
</body>
</html>
