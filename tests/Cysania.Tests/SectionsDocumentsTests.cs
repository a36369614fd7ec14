/*
 * Tests the site's sections (Category), documents, types, rates, custom properties, permissions
 * and view counters through their controllers, inside the hosted site's domain, and check that
 * lookups made after each create, update, move or delete agree with the change. Each test body
 * goes through SiteHost.Run as "admin", so the code runs with that user as the current principal.
 * Users creates the roles once per domain from its static constructor. Each test class's
 * constructor calls Users.Ensure through an anonymous Run, so that setup has happened before any
 * test needs "admin" or "ed". The tests share one site and database through the "site" collection,
 * so each one works under its own top-level path.
 */
using System;
using System.Web.Security;
using Cysania.FileSystem;
using Xunit;

/// <summary>Users of the site's role store, set up once per site domain: "admin" (Administrators), "ed" (Editors); and the role Everyone.</summary>
public static class Users
{
    /// <summary>
    /// Runs once in the site's domain, the first time Ensure or Doc touches the class. The empty
    /// catches keep a failing call, such as creating a role that already exists, from ending the
    /// setup; an exception escaping a static constructor would leave the type unusable for the rest
    /// of the domain's life.
    /// </summary>
    static Users()
    {
        // Each role gets its own try, so one failure does not skip the roles after it.
        foreach (string role in new[] { "Administrators", "Editors", "Everyone" }) try { Roles.CreateRole(role); } catch (Exception) { }
        try { Roles.AddUserToRole("admin", "Administrators"); } catch (Exception) { }
        try { Roles.AddUserToRole("ed", "Editors"); } catch (Exception) { }
    }

    /// <summary>
    /// The empty body is enough: calling it forces the static constructor to run in the domain
    /// where Roles uses the site's configuration.
    /// </summary>
    public static void Ensure() { }

    /// <summary>Saves a new document as the current user.</summary>
    public static Document Doc(string path, string name, string subject = "主题")
    {
        // No UserName is set here; the test in DocumentsListPageSortMoveAndDelete expects "admin",
        // so the owner must come from the current user of the Run call.
        Document d = new Document { Path = path, Name = name, Subject = subject, Content = "<p>正文</p>" };
        d.Create();
        return d;
    }
}

[Collection("site")]
public class SectionsDocumentsTests
{
    readonly SiteHost host;
    /// <summary>
    /// xUnit builds a new instance for every test, so this anonymous Run happens before each test;
    /// only the first call in the domain does any work.
    /// </summary>
    public SectionsDocumentsTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); }

    [Fact]
    public void SectionsCreateMoveDeleteKeepCachesInStep()
    {
        host.Run("admin", () =>
        {
            // Only /s8/a/ is named, but later asserts expect /s8/ to exist as its parent, so the
            // missing levels are created too.
            CategoryController.CreateDirectory("/s8/a/");
            Category b = new Category { Path = "/s8/b/", Name = "b" };
            Assert.True(b.Create());
            // A second Create on the same path returns false rather than throwing.
            Assert.False(new Category { Path = "/s8/b/", Name = "b" }.Create());
            // This one throws instead, because its parent /s8/x/ does not exist.
            Assert.Throws<Exception>(() => new Category { Path = "/s8/x/y/", Name = "y" }.Create());
            Assert.Equal(2, CategoryController.GetChildCategories("/s8/").Count);
            Category a = CategoryController.GetCategory("/s8/a/");
            // Siblings leave out a itself, so b is the first entry.
            Assert.Equal("/s8/b/", a.GetSiblingCategories()[0].Path);
            Assert.Equal("/s8/", a.ParentCategory.Path);

            a.Name = "甲";
            Assert.True(a.Update());
            // A fresh lookup must already show the new name, so Update has to refresh what
            // GetCategory returns.
            Assert.Equal("甲", CategoryController.GetCategory("/s8/a/").Name);

            Category copy = new Category();
            // The copy takes a's current values, including the name "甲", and only the path is
            // changed before Create.
            a.CopyTo(copy);
            copy.Path = "/s8/c/";
            Assert.True(copy.Create());
            Assert.Equal("甲", CategoryController.GetCategory("/s8/c/").Name);
            // Removed again so that /s8/ has just one child after the move below.
            copy.Delete();

            Users.Doc("/s8/a/", "d");
            Assert.False(CategoryController.GetCategory("/s8/b/").HasChild);
            // Moves a with its document to /s8/b/a/. Afterwards /s8/ holds only b (1), and b's
            // HasChild changes from false to true.
            a.MoveTo("/s8/b/");
            Assert.NotNull(DocumentController.GetDocument("/s8/b/a/", "d"));
            Assert.Null(CategoryController.GetCategory("/s8/a/"));
            Assert.Equal("甲", CategoryController.GetCategory("/s8/b/a/").Name);
            Assert.Equal(1, CategoryController.GetChildCategories("/s8/").Count);
            Assert.True(CategoryController.GetCategory("/s8/b/").HasChild);

            // Deleting b must also remove the nested /s8/b/a/, and /s8/ falls to 0 children.
            CategoryController.GetCategory("/s8/b/").Delete();
            Assert.Null(CategoryController.GetCategory("/s8/b/a/"));
            Assert.Equal(0, CategoryController.GetChildCategories("/s8/").Count);
            // The root section cannot be deleted.
            Assert.Throws<Exception>(() => CategoryController.GetCategory("/").Delete());
        });
    }

    [Fact]
    public void RelatedSectionsFollowMoveAndDelete()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/r8/news/");
            CategoryController.CreateDirectory("/r8/old/");
            // /r8en/ holds a mirror of the /r8/ tree; the relationship added next links /r8/ to
            // it.
            CategoryController.CreateDirectory("/r8en/r8/news/");
            CategoryController.GetCategory("/r8/").AddRelationship("/r8en");
            Category news = CategoryController.GetCategory("/r8/news/");
            // The entries are checked for null before their Path is read.
            Assert.Contains(System.Linq.Enumerable.Cast<Category>(news.GetRelationCategories()), c => c != null && c.Path == "/r8en/");

            // The test expects the mirror to move from /r8en/r8/news/ to /r8en/r8/old/news/, even
            // though /r8en/r8/old/ was never created directly.
            news.MoveTo("/r8/old/");
            Assert.Null(CategoryController.GetCategory("/r8en/r8/news/"));
            Assert.NotNull(CategoryController.GetCategory("/r8en/r8/old/news/"));

            // Deleting the section also removes its mirror.
            CategoryController.GetCategory("/r8/old/news/").Delete();
            Assert.Null(CategoryController.GetCategory("/r8en/r8/old/news/"));
        });
    }

    [Fact]
    public void DocumentsListPageSortMoveAndDelete()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/d9/sub/");
            // Created in the order b, a, c, so sorting by name differs from creation order.
            Users.Doc("/d9/", "b");
            Users.Doc("/d9/", "a");
            Users.Doc("/d9/", "c");
            Document a = DocumentController.GetDocument("/d9/", "a");
            Assert.Equal("admin", a.UserName);

            // Page index 1 with size 2, ascending by name: page 0 is a, b and page 1 holds only c,
            // so pages count from zero. TotalRecords still counts all 3.
            DocumentSet page = DocumentController.GetDocuments("/d9/", 1, 2, SortDocumentsBy.Name, SortOrder.Ascending);
            Assert.Equal(3, page.TotalRecords);
            Assert.Equal("c", page.Documents[0].Name);
            Assert.Equal("c", DocumentController.GetDocuments("/d9/", 1, SortDocumentsBy.Name, SortOrder.Descending)[0].Name);
            // With no sort given, the test expects c, the last one created, first.
            Assert.Equal("c", DocumentController.GetDocuments("/d9/", 1)[0].Name);
            Assert.Equal(3, DocumentController.FindDocumentsByUserName("/d9/", "admin", 0, 10).TotalRecords);
            Assert.Equal(0, DocumentController.FindDocumentsByUserName("/d9/", "ed", 0, 10).TotalRecords);

            a.Subject = "新";
            a.Path = "/d9/sub/";
            // Changing Path before Update moves the document, so it is gone from /d9/.
            a.Update();
            Assert.Null(DocumentController.GetDocument("/d9/", "a"));
            Assert.Equal("新", DocumentController.GetDocument("/d9/sub/", "a").Subject);
            // Only b and c remain; a in /d9/sub/ is not counted for /d9/.
            Assert.Equal(2, DocumentController.GetAllDocuments("/d9/").Count);
            Assert.Single(CategoryController.GetCategory("/d9/sub/").GetDocumentsOnlySelf());
            Document b = DocumentController.GetDocument("/d9/", "b");
            Assert.Equal(1, DocumentController.GetDocuments("/d9/sub/", 0, 10).TotalRecords);
            // This overload moves b to /d9/sub/ and renames its subject in one call, giving the
            // section 2 documents.
            b.Update("乙", "b", "/d9/sub/", "admin", "", b.CreationDate, DateTime.Now);
            Assert.Equal(2, DocumentController.GetDocuments("/d9/sub/", 0, 10).TotalRecords);
            Assert.Equal("乙", DocumentController.GetDocument("/d9/sub/", "b").Subject);
            DocumentController.Delete("/d9/sub/", "b");

            DocumentController.Delete("/d9/sub/", "a");
            Assert.Null(DocumentController.GetDocument("/d9/sub/", "a"));
            Assert.Empty(DocumentController.GetAllDocuments("/d9/sub/"));
            // An unknown section throws rather than returning an empty list.
            Assert.Throws<CategoryNotFoundException>(() => DocumentController.GetAllDocuments("/d9/none/"));
        });
    }

    // A path is matched as written when caches are cleared, "+" and "." included.
    [Fact]
    public void PathWithRegexCharactersKeepsCachesInStep()
    {
        host.Run("admin", () =>
        {
            // /c++/ is created as the parent of /c++/v1.0/.
            CategoryController.CreateDirectory("/c++/v1.0/");
            // Each read that comes before a create sees the empty state first, so the read after
            // the create shows whether the change is visible for this path.
            Assert.Empty(TypeController.GetTypes("/c++/"));
            TypeController.CreateTypeColumn(new TypeColumn { Title = "分类", Path = "/c++/" });
            TypeController.CreateType("/c++/", "stl");
            Assert.Single(TypeController.GetTypeColumns("/c++/"));
            Assert.Single(TypeController.GetTypes("/c++/"));
            Assert.Empty(Cysania.Rates.RateController.GetRateItems("/c++/"));
            Cysania.Rates.RateController.CreateRateItem("/c++/", "好", 1);
            Assert.Single(Cysania.Rates.RateController.GetRateItems("/c++/"));
            Cysania.Custom.DocumentCustomPropertyController.Instance().AddCustomProperty(new Cysania.Custom.CustomProperty { Name = "Lang", Path = "/c++/", PropertyType = typeof(string) });
            // The control record is keyed by this numeric ID, not by the property name.
            int lang = Cysania.Custom.DocumentCustomPropertyController.Instance().GetCustomProperty("/c++/", "Lang").CustomPropertyID;
            Cysania.Custom.CustomPropertyControl.CustomPropertyControlController.CreateCustomPropertyControl(
                new Cysania.Custom.CustomPropertyControl.CustomPropertyControlInfo { Path = "/c++/", CustomPropertyID = lang, ControlXMLData = "<CPCTextBox />" });
            Assert.True(Cysania.Custom.CustomPropertyControl.CustomPropertyControlController.Exists("/c++/", lang));
            PermissionsTests.Allow("/c++/", "Editors", Cysania.Security.Permissions.PermissionController.ReadDocument);
            Assert.True(Cysania.Security.Permissions.PermissionController.Exists("/c++/", "Editors"));
            Cysania.Security.Permissions.PermissionController.DeletePermission("/c++/", "Editors");
            Assert.False(Cysania.Security.Permissions.PermissionController.Exists("/c++/", "Editors"));
            Assert.Equal(0, DocumentController.GetDocuments("/c++/v1.0/", 0, 10).TotalRecords);
            Users.Doc("/c++/v1.0/", "d");
            Assert.Equal(1, DocumentController.GetDocuments("/c++/v1.0/", 0, 10).TotalRecords);
            Counter.AddViewCount("/c++/v1.0/", "d");
            // The view is counted only after the job runs, so the job is started directly before
            // the total is read.
            new CounterJob().Execute(null);
            Assert.Equal(1, Counter.GetViewCount("/c++/v1.0/", "d", ViewCounterType.Total));
            Category v = CategoryController.GetCategory("/c++/v1.0/");
            // Moving to "/" puts the section at /v1.0/, and its document goes with it.
            v.MoveTo("/");
            Assert.NotNull(DocumentController.GetDocument("/v1.0/", "d"));
            Assert.Empty(CategoryController.GetChildCategories("/c++/"));
            // /c++/ is now empty and can be deleted.
            CategoryController.GetCategory("/c++/").Delete();
            Assert.Null(CategoryController.GetCategory("/c++/"));
        });
    }

    [Fact]
    public void PagesAndCommentsOfADocument()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/p9/");
            Document d = Users.Doc("/p9/", "art");
            // Pages and comments of a document live in sections that repeat its path under /pages/
            // and /comments/, with the document's name as the last level.
            CategoryController.CreateDirectory("/pages/p9/art/");
            CategoryController.CreateDirectory("/comments/p9/art/");
            Users.Doc("/pages/p9/art/", "p1", "第二页");
            Users.Doc("/pages/p9/art/", "p2", "第三页");
            for (int i = 0; i < 3; i++) Users.Doc("/comments/p9/art/", "c" + i);

            PageCollection pages = d.GetPages();
            Assert.Equal(2, pages.Count);
            Assert.Equal("第二页", pages[0].Subject);
            // Numbering starts at the document itself: p1 is page 2 and p2, at pages[1], is page
            // 3, hence art_pn_3.
            Assert.EndsWith("/p9/art_pn_3.aspx", pages[1].Url);
            // Page index 1 with size 2 over 3 comments leaves one, c2, keyed by its section path
            // plus its name.
            CommentSet comments = d.GetComments(1, 2);
            Assert.Equal(3, comments.TotalRecords);
            Assert.Single(comments.Comments);
            Assert.NotNull(comments.Comments["/comments/p9/art/c2"]);

            // With /p9/ related to /pages, renaming the document moves its pages section from
            // /pages/p9/art/ to /pages/p9/art2/, and both pages stay with it.
            CategoryController.GetCategory("/p9/").AddRelationship("/pages");
            d.Name = "art2";
            d.Update();
            Assert.Null(CategoryController.GetCategory("/pages/p9/art/"));
            Assert.Equal(2, d.GetPages().Count);
            // Deleting the document also removes its pages section.
            d.Delete();
            Assert.Null(CategoryController.GetCategory("/pages/p9/art2/"));
        });
    }
}
