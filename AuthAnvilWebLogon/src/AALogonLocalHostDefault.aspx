<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AALogonLocalHostDefault.aspx.cs" Inherits="AuthAnvilWebLogon._Default" %>
<!DOCTYPE html>
<html>
<head>
    <title>AuthAnvil Web Logon</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="Label1" runat="server" Text="AuthAnvil Web Logon" /></h1>
        <p><asp:Label ID="Label2" runat="server" Text="Enter your user name and passcode to continue." /></p>
        <p>
            <strong><asp:Label ID="lbl_ErrorTitle" runat="server" /></strong><br />
            <asp:Label ID="lbl_ErrorText" runat="server" />
        </p>
        <p>User name: <asp:TextBox ID="txt_Username" runat="server" /></p>
        <p>Passcode: <asp:TextBox ID="txt_Password" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="btn_Logon" runat="server" Text="Log On" OnClick="btn_Logon_Click" /></p>
    </form>
</body>
</html>
