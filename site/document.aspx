<%@ Page Language="C#" %>
<%@ Import Namespace="Cysania.FileSystem" %>
<%@ Import Namespace="Cysania.Custom" %>
<script runat="server">
    // Property values and types of the document.
    protected string Props(DocumentBase d)
    {
        string s = "";
        foreach (CustomProperty p in d.Properties) s += p.Name + "=" + d.GetPropertyValue(p.Name) + "; ";
        foreach (TypeInfo t in d.GetTypes()) s += "[" + t.Name + "] ";
        return HttpUtility.HtmlEncode(s);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing document shows the framework's error page (admin/error.html).
        if (doc.CurrentDocument == null)
            throw new Cysania.Rates.DocumentNotFoundException(string.Format(
                Cysania.Resources.Exceptions.ResourceManager.GetString("Document_not_found"), doc.Path + doc.DocumentName));
    }
</script>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title><%= HttpUtility.HtmlEncode(doc.CurrentPage.Subject) %></title></head>
<body>
<cy:DocumentObject id="doc" runat="server" />
<div class="sitemap"><cy:SiteMapPath runat="server" /></div>
<h1><%= HttpUtility.HtmlEncode(doc.CurrentPage.Subject) %></h1>
<p class="props"><%= Props(doc.CurrentDocument) %></p>
<div class="content"><%= doc.CurrentPage.Content %></div>
<cy:DocumentPages id="pages" PagerID="pagesPager" runat="server">
    <HeaderTemplate><ol class="pages"></HeaderTemplate>
    <ItemTemplate><li><a href="<%# Eval("Url") %>"><%# Eval("Subject") %></a></li></ItemTemplate>
    <SelectTemplate><li><b><%# Eval("Subject") %></b></li></SelectTemplate>
    <FooterTemplate></ol></FooterTemplate>
</cy:DocumentPages>
<div class="pager"><cy:HyperLinkNumericPager id="pagesPager" runat="server" /></div>
<h2>评论</h2>
<cy:DocumentComments id="comments" PagerID="commentsPager" PageSize="5" runat="server">
    <ItemTemplate><div class="comment"><b><%# Eval("Subject") %></b> <%# Eval("UserName") %> <%# Eval("Content") %></div></ItemTemplate>
</cy:DocumentComments>
<div class="pager"><cy:HyperLinkNumericPager id="commentsPager" runat="server" /></div>
<p class="views"><cy:DocumentCounter runat="server">今日浏览 <ViewCounter Type="Day" />，总浏览 <ViewCounter Type="Total" /></cy:DocumentCounter></p>
<p><a href="<%= Cysania.Globals.ApplicationPath %>/admin/edit.aspx?path=<%= Server.UrlEncode(doc.Path) %>&amp;DocumentName=<%= Server.UrlEncode(doc.DocumentName) %>">编辑</a></p>
</body>
</html>
