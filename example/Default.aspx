<%@ Page Language="C#" %>
<%@ Register TagPrefix="common" Namespace="Common.Web.AppControl" Assembly="Common" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Common.Web" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        string word = Common.StrHelp.Random.GetRandomWord(4, Common.StrHelp.RandomWordType.WordAndNum);
        CheckCode.ImageUrl = string.Format("{0}?{1}={2}&{3}={4}", UrlInfo.Url_CommonToolsASHX, UrlInfo.Key_Ctrl_Identity,
            UrlInfo.Value_WebCheckCode_Identity, UrlInfo.Key_WebCheckCode_Param, Common.DEncrypt.Factory.GetInstanceRe().EncryptString(word));
        Upload.OnClientClick = UploadBar.GetUploadClick_Javascript;
        if (IsPostBack)
        {
            DateValue.Text = Calendar1.Value.HasValue ? Calendar1.Value.Value.ToString("yyyy-MM-dd") : "";
        }
    }

    protected void Upload_Click(object sender, EventArgs e)
    {
        string folder = Server.MapPath("~/App_Data/uploads");
        UploadBar.SaveUploadFiles(true, folder);
        foreach (string file in Directory.GetFiles(folder))
        {
            Files.Text += string.Format("<li>{0} ({1} bytes)</li>", HttpUtility.HtmlEncode(Path.GetFileName(file)), new FileInfo(file).Length);
        }
    }
</script>
<html>
<head runat="server"><title>Common library example</title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
    <p>Date: <common:WebCalendar ID="Calendar1" runat="server" />
        <asp:Button ID="ShowDate" runat="server" Text="Show date" />
        Value: <asp:Label ID="DateValue" runat="server" /></p>
    <p>Check code: <asp:Image ID="CheckCode" runat="server" /></p>
    <p><common:WebUploadProgressBar ID="UploadBar" runat="server" />
        <input type="file" name="file1" /> <input type="file" name="file2" />
        <asp:Button ID="Upload" runat="server" Text="Upload" OnClick="Upload_Click" /></p>
    <ul><asp:Literal ID="Files" runat="server" /></ul>
</form>
</body>
</html>
