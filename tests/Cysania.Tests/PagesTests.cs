/*
 * Drives the site's real pages through host.Get, posting forms as a browser does, and checks
 * results in the data layer through host.Run. Helpers pull hidden fields such as __VIEWSTATE out
 * of the returned HTML and build url-encoded or multipart bodies from them, so each post first
 * needs a fresh GET of the same page. The tests cover saving documents with custom properties and
 * types, section and document pages with paging, comments and a static HTML copy, error pages,
 * file upload, and view counts saved by a scheduled job. Responses are checked by prefix ("302",
 * "200"), so host.Get's result starts with the status code.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Cysania.Custom;
using Cysania.Custom.CustomPropertyControl;
using Cysania.FileSystem;
using Xunit;

/// <summary>The site's pages (jobs 1-6), requested through its own Web.config: modules, rewriting and handler.</summary>
[Collection("site")]
public class PagesTests
{
    readonly SiteHost host;
    // The edit page makes the site's starting data (Everyone may read, /news/ with properties and types, an ad).
    public PagesTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); host.Get("admin/edit.aspx", "path=/news/"); }

    /// <summary>
    /// Finds the first element whose name attribute is followed, inside the same tag, by a value
    /// attribute, and returns that value HTML-decoded; with no match, Groups[1].Value is empty and
    /// so is the result.
    /// </summary>
    static string Value(string html, string name)
    {
        Match m = Regex.Match(html, "name=\"" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"");
        return HttpUtility.HtmlDecode(m.Groups[1].Value);
    }

    /// <summary>
    /// URL-encodes the decoded value so it can be placed in a form-urlencoded body.
    /// </summary>
    static string Field(string html, string name) { return HttpUtility.UrlEncode(Value(html, name)); }

    // Saves a document through the edit page, as a browser posts its form.
    string Save(string path, string name, string subject, string author)
    {
        // The form is fetched first because the post must carry this response's view state and
        // event validation.
        string form = host.Get("admin/edit.aspx", "path=" + path);
        // The author box is found by its maxlength of 64, and its generated props$ name is used
        // exactly as rendered.
        string authorBox = Regex.Match(form, "maxlength=\"64\" name=\"(props\\$[^\"]+)\"").Groups[1].Value;
        // Finds the types select and the numeric value of its 国内 option; the lookahead keeps the
        // match from running past that select's closing tag.
        Match region = Regex.Match(form, "name=\"(types\\$typeControl_\\d+)\"[^>]*>(?:(?!</select>)[\\s\\S])*?<option value=\"(\\d+)\">国内<");
        // Fixed values fill the other editors: date 01/02/2020, price 12 and an empty image. ctl01
        // is the submit button, posted with its caption 保存.
        string post = "__VIEWSTATE=" + Field(form, "__VIEWSTATE") + "&__EVENTVALIDATION=" + Field(form, "__EVENTVALIDATION")
            + "&docName=" + name + "&subject=" + HttpUtility.UrlEncode(subject) + "&content=" + HttpUtility.UrlEncode("<p>正文</p>")
            + "&" + HttpUtility.UrlEncode(authorBox) + "=" + HttpUtility.UrlEncode(author)
            + "&props%24Published%24tbDateControl=01%2F02%2F2020&props%24Price%24tbNumericControl=12&props%24Image%24tbInsertFile="
            + "&" + HttpUtility.UrlEncode(region.Groups[1].Value) + "=" + region.Groups[2].Value + "&ctl01=" + HttpUtility.UrlEncode("保存");
        return host.Get("admin/edit.aspx", "path=" + path, post);
    }

    [Fact]
    public void EditPageSavesDocumentWithPropertiesAndTypes()
    {
        // A 302 shows the page saved and redirected rather than returning the form or an error
        // page.
        Assert.StartsWith("302", Save("/news/", "saved", "保存的文档", "张三"));
        host.Run("", () =>
        {
            Document d = DocumentController.GetDocument("/news/", "saved");
            Assert.Equal("保存的文档", d.Subject);
            Assert.Equal("张三", d.GetPropertyValue("Author"));
            // Price was posted as "12" and is read back as the double 12.0.
            Assert.Equal(12.0, d.GetPropertyValue("Price"));
            // Only the one option selected in the post is attached as a type.
            Assert.Equal(1, d.GetTypes().Count);
            Assert.NotNull(d.GetTypes()["国内"]);
        });

        // An editor whose stored controlName differs in case from cysania/CustomPropertyControls is read back too.
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/cpc5/");
            DocumentCustomPropertyController.Instance().AddCustomProperty(new CustomProperty { Name = "Note", Path = "/cpc5/", PropertyType = typeof(string) });
            // The XML describes a text box labelled 备注 with 20 columns; the edit page renders it,
            // and the regex below finds its input right after the label.
            CustomPropertyControlController.CreateCustomPropertyControl(new CustomPropertyControlInfo { Path = "/cpc5/",
                CustomPropertyID = DocumentCustomPropertyController.Instance().GetCustomProperty("/cpc5/", "Note").CustomPropertyID,
                ControlXMLData = "<CustomPropertyControl controlName='cpctextbox'><control><label text='备注' /><set columns='20' /></control></CustomPropertyControl>" });
        });
        string form = host.Get("admin/edit.aspx", "path=/cpc5/");
        string noteBox = Regex.Match(form, "备注<input[^>]*name=\"([^\"]+)\"").Groups[1].Value;
        // The post carries only the fields this section needs: name, subject, content and the note
        // box found above.
        Assert.StartsWith("302", host.Get("admin/edit.aspx", "path=/cpc5/", "__VIEWSTATE=" + Field(form, "__VIEWSTATE") + "&__EVENTVALIDATION="
            + Field(form, "__EVENTVALIDATION") + "&docName=n&subject=s&content=c&" + HttpUtility.UrlEncode(noteBox) + "=" + HttpUtility.UrlEncode("备注值") + "&ctl01=" + HttpUtility.UrlEncode("保存")));
        host.Run("", () => Assert.Equal("备注值", DocumentController.GetDocument("/cpc5/", "n").GetPropertyValue("Note")));

        // Reading Values leaves the editors on the page.
        File.WriteAllText(System.IO.Path.Combine(host.SiteDir, "admin", "values.aspx"), "<%@ Page Language=\"C#\" %><script runat=\"server\">"
            + "void Page_Load(object s, EventArgs e) { props.FindControl(\"Author\"); Response.Write(props.Values.Count); }</script>"
            + "<form runat=\"server\"><cpc:DocumentCustomPropertyControlsStage id=\"props\" Path=\"/news/\" runat=\"server\" /></form>");
        Assert.Contains("name=\"props$Published$tbDateControl\"", host.Get("admin/values.aspx"));
    }

    [Fact]
    public void SectionPageListsPagesAndFiltersDocuments()
    {
        // Saves six documents, item1 to item6, into /news/list/ through the edit page.
        for (int i = 1; i <= 6; i++) Assert.StartsWith("302", Save("/news/list/", "item" + i, "文档" + i, "作者" + i));
        // The newest comes first: 文档6 is on the first page while 文档1 is pushed to default_2.aspx,
        // so a page holds fewer than six.
        string first = host.Get("news/list/default.aspx");
        Assert.StartsWith("200", first);
        Assert.Contains("文档6", first);
        Assert.Contains("作者6", first);
        Assert.Contains("[国内]", first);
        // The trailing < ties the match to the end of an element's text.
        Assert.DoesNotContain("文档1<", first);
        Assert.Contains("default_2.aspx", first);
        Assert.Contains("<span id=\"pager\"><a id=\"pager_Prev\"", first);
        Assert.Contains("新闻", first);             // SiteMapPath
        Assert.Contains("Cysania 新闻", first);     // AdRotator
        string second = host.Get("news/list/default_2.aspx");
        Assert.Contains("文档1<", second);
        Assert.DoesNotContain("文档6", second);
        Assert.Contains("list/", host.Get("news/default.aspx"));   // CategoriesRepeater
        // The path query value lacks its slashes, yet the same documents are listed and the pager
        // links use the full /news/list/ path.
        string queried = host.Get("default.aspx", "path=news/list");   // the path query value, repaired
        Assert.Contains("文档6", queried);
        Assert.Contains("\"/news/list/default_2.aspx\"", queried);
    }

    [Fact]
    public void DocumentPageShowsPagesCommentsAndWritesStaticCopy()
    {
        // Extra pages and comments are documents in parallel trees, /pages/news/paged/ and
        // /comments/news/paged/.
        Assert.StartsWith("302", Save("/news/", "paged", "分页文档", "李四"));
        Assert.StartsWith("302", Save("/pages/news/paged/", "p2", "第二页", "李四"));
        Assert.StartsWith("302", Save("/comments/news/paged/", "c1", "一条评论", "王五"));
        string page = host.Get("news/paged.aspx");
        Assert.StartsWith("200", page);
        Assert.Contains("分页文档", page);
        Assert.Contains("李四", page);
        // Page links use the _pn_N suffix, and comment paging uses _ci_N.
        Assert.Contains("paged_pn_2.aspx", page);
        Assert.Contains("一条评论", page);
        Assert.Contains("第二页", host.Get("news/paged_pn_2.aspx"));
        // Five more comments make six in all, enough for a link to the second comment page.
        host.Run("admin", () => { for (int i = 2; i <= 6; i++) Users.Doc("/comments/news/paged/", "c" + i); });
        Assert.Contains("\"/news/paged_ci_2.aspx\"", host.Get("document.aspx", "path=news&DocumentName=paged"));

        // enabledToStatic: the page was written to paged.html, which is served until it is older than its minutes.
        string html = System.IO.Path.Combine(host.SiteDir, "news", "paged.html");
        Assert.Contains("分页文档", File.ReadAllText(html));
        // Overwriting the file shows that the next request is answered from it rather than
        // rendered again.
        File.WriteAllText(html, "static copy");
        Assert.Contains("static copy", host.Get("news/paged.aspx"));
        // Backdating it by an hour makes the copy stale, so the real page is rendered again.
        File.SetLastWriteTime(html, DateTime.Now.AddHours(-1));
        Assert.Contains("分页文档", host.Get("news/paged.aspx"));

        // The site's first run related /pages and /comments to every section: they follow the document.
        host.Run("admin", () =>
        {
            DocumentController.Delete("/news/", "paged");
            Assert.Null(CategoryController.GetCategory("/pages/news/paged/"));
            Assert.Null(CategoryController.GetCategory("/comments/news/paged/"));
        });
    }

    [Fact]
    public void FrameworkExceptionShowsErrorPage()
    {
        // An unknown section is answered with an error page that names CategoryNotFoundException.
        string page = host.Get("nosuch/default.aspx");
        Assert.Contains("class=\"error\"", page);
        Assert.Contains("CategoryNotFoundException", page);
        Assert.Contains("DocumentNotFoundException", host.Get("admin/edit.aspx", "path=/news/&DocumentName=nosuch"));
    }

    // Posts a file to the file explorer page that the insert-file buttons open, as a browser posts its form.
    string Upload(string query, string fileName)
    {
        // Gets the page first to read its submit button's name and hidden fields, then builds the
        // multipart body by hand with boundary ----cysania.
        string page = "HtmlEditorProviders/FileExplorer/FileManage.aspx", form = host.Get(page, query);
        string button = Regex.Match(form, "type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value, b = "----cysania";
        string post = "";
        foreach (string name in new[] { "__VIEWSTATE", "__EVENTVALIDATION", button })
            post += "--" + b + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + (name == button ? "上传" : Value(form, name)) + "\r\n";
        // The file part holds a short GIF header; only the file name differs between an allowed
        // and a refused upload.
        post += "--" + b + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\nGIF89a\r\n--" + b + "--\r\n";
        return host.Get(page, query, post, "multipart/form-data; boundary=" + b);
    }

    [Fact]
    public void FileManagePageUploadsAllowedFilesAndListsThem()
    {
        // openerControlID names the image box on the edit page, and the listing must echo it back.
        string query = "manageName=image&openerControlID=props_Image_tbInsertFile";
        Assert.Contains("已上传 a.png", Upload(query, "a.png"));
        Assert.Contains("不允许上传此类文件：b.aspx", Upload(query, "b.aspx"));
        string list = host.Get("HtmlEditorProviders/FileExplorer/FileManage.aspx", query);
        Assert.Contains("href=\"/upload/image/a.png\"", list);
        Assert.Contains("props_Image_tbInsertFile", list);
        Assert.DoesNotContain("b.aspx", list);
        Assert.True(File.Exists(System.IO.Path.Combine(host.SiteDir, "upload", "image", "a.png")));
    }

    [Fact]
    public void ViewIsCountedAndSavedByCounterJobOnSchedule()
    {
        Assert.StartsWith("302", Save("/news/", "viewed", "浏览的文档", "赵六"));
        // One request to the document page counts a view; the stored TotalViews changes only once
        // CounterJob runs.
        host.Get("document.aspx", "path=/news/&DocumentName=viewed");
        // One of the application's pooled instances goes; the others keep the jobs running.
        host.Run("", () => { Cysania.HttpModule.JobsModule module = new Cysania.HttpModule.JobsModule(); module.Init(null); module.Dispose(); });
        // JobsModule started JobController; CounterJob runs every minute (site Web.config) and saves the view.
        DateTime end = DateTime.Now.AddSeconds(150);
        // Polls every five seconds for up to 150 seconds, retrying after each failed assertion and
        // rethrowing the last one once the deadline has passed.
        while (true)
        {
            // Reads through DataProvider so the stored count is checked, not a value held by
            // Counter.
            try { host.Run("", () => Assert.Equal(1, Cysania.Data.DataProvider.Instance().GetDocument("/news/", "viewed").TotalViews)); return; }
            catch (Exception) { if (DateTime.Now > end) throw; System.Threading.Thread.Sleep(5000); }
        }
    }
}
