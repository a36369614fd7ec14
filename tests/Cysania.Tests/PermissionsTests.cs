/*
 * Checks the section permission system. It covers what anonymous users (through the Everyone role)
 * and role members may list, read, create and edit, and the errors raised for duplicate entries
 * and unknown roles. It also covers how a custom permission name is added and seen from a
 * subcategory, and that non-local requests hit the trial check. Allow writes one PermissionInfo
 * per role and section, and later steps change it in place through GetPermission, SetPermission
 * and UpdatePermission.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Cysania.FileSystem;
using Cysania.Security.Permissions;
using Xunit;

[Collection("site")]
public class PermissionsTests
{
    readonly SiteHost host;
    public PermissionsTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); }

    /// <summary>Gives a role the listed permissions on a section.</summary>
    internal static void Allow(string path, string role, params string[] names)
    {
        PermissionInfo p = new PermissionInfo { Path = path, RoleName = role };
        foreach (string name in names) p.SetPermission(name, AccessControlEntry.Allow);
        PermissionController.AddPermission(p);
    }

    [Fact]
    public void AnonymousThroughEveryoneAndUsersThroughRoles()
    {
        host.Run("admin", () => { CategoryController.CreateDirectory("/p13/sub/"); Users.Doc("/p13/", "d"); });
        host.Run("", () =>
        {
            // Before any grant, anonymous users can neither list /p13/ nor create a category under
            // it.
            Assert.Throws<DocumentAccessDeniedException>(() => DocumentController.GetDocuments("/p13/", 0, 10));
            Assert.Throws<CategoryAccessDeniedException>(() => new Category { Path = "/p13/x/", Name = "x" }.Create());
        });
        host.Run("ed", () => Assert.Throws<DocumentAccessDeniedException>(() => Users.Doc("/p13/", "e")));
        host.Run("admin", () =>
        {
            Allow("/p13/", "Everyone", PermissionController.ListDocuments, PermissionController.ReadDocument);
            Allow("/p13/", "editors", PermissionController.CreateDocument, PermissionController.EditDocument, PermissionController.ReadDocument);
            // A second entry for the same role and path is refused.
            Assert.Throws<Exception>(() => Allow("/p13/", "Everyone", PermissionController.ListDocuments));
            Assert.Contains("角色 nobody 不存在", Assert.Throws<Exception>(() => Allow("/p13/", "nobody", PermissionController.ReadDocument)).Message);
        });
        host.Run("", () =>
        {
            Assert.Equal(1, DocumentController.GetDocuments("/p13/", 0, 10).TotalRecords);
            Assert.Equal(0, DocumentController.GetDocuments("/p13/sub/", 0, 10).TotalRecords);
            Assert.Equal("d", DocumentController.GetDocument("/p13/", "d").Name);
            // Everyone has no CreateDocument right, so an anonymous create still fails.
            Assert.Throws<DocumentAccessDeniedException>(() => Users.Doc("/p13/", "anon"));
        });
        host.Run("ed", () =>
        {
            Document e = Users.Doc("/p13/", "e");
            // The document records the creating user as its UserName.
            Assert.Equal("ed", e.UserName);
            e.Subject = "改";
            e.Update();
            Document d = DocumentController.GetDocument("/p13/", "d");
            d.Subject = "改";
            // Editors hold EditDocument, yet updating d, made by admin, is refused, while e, made
            // by ed, was updated above.
            Assert.Throws<DocumentAccessDeniedException>(() => d.Update());
            // Moving a document needs the right to create one at its new path.
            Assert.Throws<DocumentAccessDeniedException>(() => e.Update("改", "e", "/", "ed", "", DateTime.Now, DateTime.Now));
            // Editors were not given ListDocuments, so GetAllDocuments is refused.
            Assert.Throws<DocumentAccessDeniedException>(() => DocumentController.GetAllDocuments("/p13/"));
        });
        host.Run("admin", () =>
        {
            PermissionCustomPermissionController.Instance().AddPermissionName("Publish", "/p13/");
            Assert.Throws<Exception>(() => PermissionCustomPermissionController.Instance().DeletePermissionName("/p13/", PermissionController.ReadDocument));
            // The entry was added for "editors" and is fetched as "Editors", so the role name
            // matches regardless of case here.
            PermissionInfo editors = PermissionController.GetPermission("/p13/", "Editors");
            // A custom permission added after an entry exists reads as Deny for that entry.
            Assert.Equal(AccessControlEntry.Deny, editors.AccessCheck("Publish"));
            editors.SetPermission("Publish", AccessControlEntry.Allow);
            PermissionController.UpdatePermission(editors);
        });
        // The grant made on /p13/ is checked from /p13/sub/, so the subcategory takes the parent's
        // entry.
        host.Run("ed", () => Assert.True(CategoryController.GetCategory("/p13/sub/").IsAuthorization("Publish")));
        host.Run("admin", () =>
        {
            PermissionInfo p = PermissionController.GetPermission("/p13/", "Everyone");
            p.SetPermission(PermissionController.ListDocuments, AccessControlEntry.Deny);
            PermissionController.UpdatePermission(p);
            PermissionController.DeletePermission("/p13/", "Editors");
            Assert.False(PermissionController.Exists("/p13/", "Editors"));
        });
        // Everyone's ListDocuments is now Deny, so anonymous listing fails again.
        host.Run("", () => Assert.Throws<DocumentAccessDeniedException>(() => DocumentController.GetDocuments("/p13/", 0, 10)));
    }

    /// <summary>
    /// A worker request for default.aspx whose output is discarded and whose remote address is a
    /// fixed non-local one.
    /// </summary>
    public class RemoteRequest : SimpleWorkerRequest
    {
        public RemoteRequest() : base("default.aspx", "", new StringWriter()) { }
        public override string GetRemoteAddress() { return "192.0.2.1"; }
    }

    [Fact]
    public void TrialRunsOnlyForLocalRequests()
    {
        host.Run("admin", () =>
        {
            // Replaces the current context so that code reading the request's address sees the
            // remote one.
            HttpContext.Current = new HttpContext(new RemoteRequest());
            // Creating a Category from a non-local request throws, with 试用版 in the message.
            Assert.Contains("试用版", Assert.Throws<Exception>(() => new Category()).Message);
        });
    }
}
