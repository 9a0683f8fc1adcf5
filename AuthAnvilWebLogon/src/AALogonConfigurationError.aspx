<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AALogonConfigurationError.aspx.cs" Inherits="AuthAnvilWebLogon.ConfigurationErrorPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>AuthAnvil Web Logon - Configuration Error</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="Label1" runat="server" Text="Web Logon Agent Configuration Error" /></h1>
        <p><asp:Label ID="Label2" runat="server" Text="This error is most likely due an invalid configuration. Please rerun the configuration wizard." /></p>
    </form>
</body>
</html>
