namespace AuthAnvilWebLogon
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.42")]
    public delegate void AuthenticateCompletedEventHandler(object sender, AuthenticateCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.42")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void AuthenticateMSCHAP2CompletedEventHandler(object sender, AuthenticateMSCHAP2CompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.42")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void VersionCompletedEventHandler(object sender, VersionCompletedEventArgs e);
}
