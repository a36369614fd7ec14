<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Security.Principal" %>
<%@ Import Namespace="Cysania.FileExplorer" %>
<%@ Import Namespace="Cysania.Security" %>
<script runat="server">
    // ?manageName=NAME&openerControlID=ID, opened by InsertFileButton: the files of the cysania/fileExplorer
    // manage NAME. A click on a file puts its URL into the opener's control ID and closes the window.
    FileManage manage;
    string folder;

    protected override void OnInit(EventArgs e)
    {
        // No sign-in is built: this page acts in the Administrators role, as admin/edit.aspx does
        // (the site serves local requests only).
        Context.User = new GenericPrincipal(new GenericIdentity("admin"), new string[] { RoleController.Administrators });
        manage = FileExplorerConfiguration.GetConfiguration().FileExplorerCollection[Request.QueryString["manageName"]];
        folder = Server.MapPath(manage.FilePath);
        Directory.CreateDirectory(folder);
        base.OnInit(e);
    }

    protected void Upload(object sender, EventArgs e)
    {
        string fileName = Path.GetFileName(file.FileName);
        if (!manage.IsAuthorization("upload"))
            message.Text = "没有上传文件的权限。";
        else if (!manage.AuthorizationUpload(fileName))
            message.Text = "不允许上传此类文件：" + HttpUtility.HtmlEncode(fileName) + "（允许 " + manage.UploadExtensions + "）";
        else
        {
            file.SaveAs(Path.Combine(folder, fileName));
            message.Text = "已上传 " + HttpUtility.HtmlEncode(fileName);
        }
    }

    // The link that hands the file's URL to the opener.
    protected string Link(string filePath)
    {
        string url = ResolveUrl(manage.FilePath) + Path.GetFileName(filePath);
        string script = "window.opener.document.getElementById('" + HttpUtility.JavaScriptStringEncode(Request.QueryString["openerControlID"])
            + "').value='" + HttpUtility.JavaScriptStringEncode(url) + "';window.close();return false;";
        return "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" onclick=\"" + HttpUtility.HtmlAttributeEncode(script) + "\">"
            + HttpUtility.HtmlEncode(Path.GetFileName(filePath)) + "</a>";
    }
</script>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>文件管理</title></head>
<body>
<form runat="server">
<h1>文件管理 <%= HttpUtility.HtmlEncode(manage.Name) %></h1>
<p><asp:FileUpload id="file" runat="server" /> <asp:Button Text="上传" OnClick="Upload" runat="server" /></p>
<p class="message"><asp:Literal id="message" runat="server" /></p>
<% if (manage.IsAuthorization("view")) { %>
<ul class="files">
<% foreach (string f in Directory.GetFiles(folder)) { %><li><%= Link(f) %></li>
<% } %></ul>
<% } else { %><p>没有浏览文件的权限。</p><% } %>
</form>
</body>
</html>
