<%@ Page Language="C#" %>
<%@ Import Namespace="Cysania.FileSystem" %>
<%@ Import Namespace="Cysania.Custom" %>
<script runat="server">
    // Property values and types of a listed document.
    protected string Props(object o)
    {
        DocumentBase d = (DocumentBase)o;
        string s = "";
        foreach (CustomProperty p in d.Properties) s += p.Name + "=" + d.GetPropertyValue(p.Name) + "; ";
        foreach (TypeInfo t in d.GetTypes()) s += "[" + t.Name + "] ";
        return HttpUtility.HtmlEncode(s);
    }

    protected string SectionPath { get { return Cysania.FileSystem.Path.CheckRepairPath(Request.QueryString["path"] ?? "/"); } }
</script>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>Cysania</title></head>
<body>
<form runat="server">
<div class="sitemap"><cy:SiteMapPath runat="server" /></div>
<cy:CategoryObject id="category" runat="server" />
<h1><%= HttpUtility.HtmlEncode(category.CurrentCategory == null ? "" : category.CurrentCategory.Name) %></h1>
<ads:AdRotator SectionPath="/ads/" AdColumnName="top" Width="468" Height="60" runat="server" />
<cy:CategoriesRepeater runat="server">
    <HeaderTemplate><ul class="categories"></HeaderTemplate>
    <ItemTemplate><li><a href="<%# Eval("Url") %>"><%# Eval("Name") %></a></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
</cy:CategoriesRepeater>
<cy:DocumentsRepeater id="documents" PagerID="pager" PageSize="5" SortBy="CreationDate" SortOrder="Descending" runat="server">
    <HeaderTemplate><ul class="documents"></HeaderTemplate>
    <ItemTemplate>
        <li><a href="<%# Eval("Url") %>"><%# Eval("Subject") %></a> <%# Eval("CreationDate", "{0:yyyy-MM-dd HH:mm}") %>
        <%# Eval("UserName") %> <span class="props"><%# Props(Container.DataItem) %></span></li>
    </ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
    <NoneTemplate><p>没有文档。</p></NoneTemplate>
</cy:DocumentsRepeater>
<div class="pager"><cy:HyperLinkNumericPager id="pager" runat="server" /></div>
<p class="types">分类：<% foreach (TypeInfo t in TypeController.GetTypes(SectionPath)) { %>
    <a href="<%= Cysania.Globals.ApplicationPath %>/default.aspx?path=<%= Server.UrlEncode(SectionPath) %>&amp;TypeName=<%= Server.UrlEncode(t.Name) %>"><%= HttpUtility.HtmlEncode(t.Name) %></a>
<% } %></p>
<p><a href="<%= Cysania.Globals.ApplicationPath %>/admin/edit.aspx?path=<%= Server.UrlEncode(SectionPath) %>">新建文档</a></p>
</form>
</body>
</html>
