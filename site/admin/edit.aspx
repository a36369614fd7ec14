<%@ Page Language="C#" ValidateRequest="false" %>
<%@ Import Namespace="System.Security.Principal" %>
<%@ Import Namespace="System.Web.Security" %>
<%@ Import Namespace="Cysania.FileSystem" %>
<%@ Import Namespace="Cysania.Custom" %>
<%@ Import Namespace="Cysania.Custom.CustomPropertyControl" %>
<%@ Import Namespace="Cysania.Security" %>
<%@ Import Namespace="Cysania.Security.Permissions" %>
<script runat="server">
    // ?path=SECTION[&DocumentName=NAME]: creates a document in SECTION (made if missing, e.g. the
    // /pages/... or /comments/... section of a document), or edits document NAME.
    string path, name;

    protected override void OnInit(EventArgs e)
    {
        // No sign-in is built: this page acts in the Administrators role, which passes every
        // permission check of CategoryBase.IsAuthorization (the site serves local requests only).
        Context.User = new GenericPrincipal(new GenericIdentity("admin"), new string[] { RoleController.Administrators });
        if (!PermissionController.Exists("/", RoleController.Everyone)) Setup();
        path = Cysania.FileSystem.Path.CheckRepairPath(Request.QueryString["path"] ?? "/news/");
        name = Request.QueryString["DocumentName"];
        if (!CategoryController.Exists(path)) CategoryController.CreateDirectory(path);
        // A missing document shows the framework's error page (admin/error.html), as on document.aspx.
        if (name != null && DocumentController.GetDocument(path, name) == null)
            throw new Cysania.Rates.DocumentNotFoundException(string.Format(
                Cysania.Resources.Exceptions.ResourceManager.GetString("Document_not_found"), path + name));
        props.Path = types.Path = path;
        props.Name = types.Name = name;
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack || name == null) return;
        Document d = DocumentController.GetDocument(path, name);
        docName.Text = d.Name; docName.Enabled = false;
        subject.Text = d.Subject;
        content.Text = d.Content;
    }

    protected void Save(object sender, EventArgs e)
    {
        if (!IsValid) return;
        Document d = name == null ? new Document() : DocumentController.GetDocument(path, name);
        if (name == null)
        {
            d.Path = path;
            if (docName.Text.Trim().Length > 0) d.Name = docName.Text.Trim();
        }
        d.Subject = subject.Text;
        d.Content = content.Text;
        d.SetPropertyValues(props.Values);
        if (name == null) d.Create(); else d.Update();
        d.ClearTypes();
        foreach (TypeInfo t in types.Types) d.AddType(t.TypeID);
        Response.Redirect("edit.aspx?path=" + Server.UrlEncode(path) + "&DocumentName=" + Server.UrlEncode(d.Name));
    }

    // First run: anonymous reading through Everyone at "/", a section /news/ with document
    // properties, their editors and types, an ad slot /ads/top/ with one ad, and the relation
    // sections /pages and /comments, whose documents follow a moved, renamed or deleted document.
    void Setup()
    {
        // A permission is granted only to a role of the role store, which may hold it already.
        try { Roles.CreateRole(RoleController.Everyone); }
        catch (System.Configuration.Provider.ProviderException) { }
        CategoryController.AddRelationship(CategoryController.SystemRootPath, "/pages");
        CategoryController.AddRelationship(CategoryController.SystemRootPath, "/comments");
        PermissionInfo everyone = new PermissionInfo();
        everyone.Path = "/";
        everyone.RoleName = RoleController.Everyone;
        everyone.SetPermission(PermissionController.ReadCategory, AccessControlEntry.Allow);
        everyone.SetPermission(PermissionController.ListDocuments, AccessControlEntry.Allow);
        everyone.SetPermission(PermissionController.ReadDocument, AccessControlEntry.Allow);
        PermissionController.AddPermission(everyone);

        Category news = new Category();
        news.Path = "/news/";
        news.Name = "新闻";
        news.Create();
        PropertyColumn column = new PropertyColumn();
        column.Path = "/news/";
        column.Title = "基本信息";
        DocumentCustomPropertyController.Instance().CreatePropertyColumn(column);
        int columnID = DocumentCustomPropertyController.Instance().GetPropertyColumns("/news/")[0].Id;
        AddProperty("/news/", "Author", typeof(string), "", columnID, "CPCTextBox", "<label text='作者' /><set columns='20' maxLength='64' />");
        AddProperty("/news/", "Published", typeof(DateTime), "2000-01-01", columnID, "CPCDateControl", "<label text='发布日期' /><range MinimumValue='2000-01-01' MaximumValue='2099-12-31' />");
        AddProperty("/news/", "Featured", typeof(bool), "False", 0, "CPCBooleanControl", "<label text='推荐' />");
        AddProperty("/news/", "Price", typeof(double), "0", 0, "CPCNumericControl", "<label text='价格' /><range MinimumValue='0' MaximumValue='1000000' />");
        AddProperty("/news/", "Image", typeof(string), "", 0, "CPCInsertFile", "<label text='图片' />");
        TypeColumn region = new TypeColumn();
        region.Path = "/news/";
        region.Title = "地区";
        TypeController.CreateTypeColumn(region);
        int regionID = TypeController.GetTypeColumns("/news/")[0].ID;
        foreach (string typeName in new string[] { "国内", "国际", "专题" })
        {
            TypeInfo type = new TypeInfo();
            type.Path = "/news/";
            type.Name = typeName;
            type.TypeColumnID = typeName == "专题" ? 0 : regionID;
            TypeController.CreateType(type);
        }

        CategoryController.CreateDirectory("/ads/top/");
        AddProperty("/ads/", "NavigateUrl", typeof(string), "", 0, null, null);
        AddProperty("/ads/", "AdMedia", typeof(string), "", 0, null, null);
        AddProperty("/ads/", "Impressions", typeof(int), "1", 0, null, null);
        AddProperty("/ads/", "AdType", typeof(Cysania.Ads.AdType), "Html", 0, null, null);
        Cysania.Ads.Advertisement ad = new Cysania.Ads.Advertisement();
        ad.Path = "/ads/top/";
        ad.Subject = "Cysania";
        ad.NavigateUrl = "/news/default.aspx";
        ad.AdMedia = "<a href=\"/news/default.aspx\">Cysania 新闻</a>";
        ad.Impressions = 1;
        ad.AdType = Cysania.Ads.AdType.Html;
        ad.Create();
    }

    // A document property of a section and, with controlName, its editor (CustomPropertyControls).
    void AddProperty(string section, string propertyName, Type type, string defaultValue, int columnID, string controlName, string settings)
    {
        CustomProperty property = new CustomProperty();
        property.Path = section;
        property.Name = propertyName;
        property.PropertyType = type;
        property.DefaultValue = defaultValue;
        property.PropertyColumnID = columnID;
        DocumentCustomPropertyController.Instance().AddCustomProperty(property);
        if (controlName == null) return;
        CustomPropertyControlInfo control = new CustomPropertyControlInfo();
        control.Path = section;
        control.CustomPropertyID = DocumentCustomPropertyController.Instance().GetCustomProperty(section, propertyName).CustomPropertyID;
        control.ControlXMLData = "<CustomPropertyControl controlName='" + controlName + "'><control>" + settings + "</control></CustomPropertyControl>";
        CustomPropertyControlController.CreateCustomPropertyControl(control);
    }
</script>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>编辑文档</title></head>
<body>
<form runat="server">
<h1>编辑文档 <%= HttpUtility.HtmlEncode(path + name) %></h1>
<p>名称 <asp:TextBox id="docName" runat="server" /> （新文档可留空）</p>
<p>标题 <asp:TextBox id="subject" Columns="60" runat="server" /></p>
<p>内容<br /><asp:TextBox id="content" TextMode="MultiLine" Rows="8" Columns="60" runat="server" /></p>
<cpc:DocumentCustomPropertyControlsStage id="props" runat="server" />
<dtc:DocumentTypeControlStage id="types" runat="server" />
<p><asp:Button Text="保存" OnClick="Save" runat="server" /></p>
<% if (name != null) { %>
<p><a href="<%= Cysania.Globals.ApplicationPath + path + name %>.aspx">查看</a>
 | <a href="edit.aspx?path=<%= Server.UrlEncode("/pages" + path + name) %>">添加子页</a>
 | <a href="edit.aspx?path=<%= Server.UrlEncode("/comments" + path + name) %>">添加评论</a></p>
<% } %>
</form>
</body>
</html>
