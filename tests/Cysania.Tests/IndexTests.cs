/*
 * Builds a Lucene index over documents under /i7/ and searches it with a prefix query on the
 * subject field, two results per page, sorted by document name. The test checks paging and reverse
 * order, and searching on a custom property indexed under its numeric ID. It also rebuilds after a
 * delete, removes a subcategory from the index, and shows that repeated builds do not add a
 * document twice.
 */
using Cysania.Custom;
using Cysania.FileSystem;
using Cysania.IndexEngine;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Xunit;

[Collection("site")]
public class IndexTests
{
    readonly SiteHost host;
    public IndexTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); }

    /// <summary>
    /// Page size is 2 and results are sorted on documentName, and reverse flips that order.
    /// </summary>
    static DocumentSet Find(int pageIndex, bool reverse)
    {
        return Search.SearchDocuments("/i7/", pageIndex, 2, new PrefixQuery(new Term("subject", "apple")), "documentName", reverse);
    }

    [Fact]
    public void IndexBuiltSearchedAndDeletedDocumentsRemoved()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/i7/sub/");
            DocumentCustomPropertyController.Instance().AddCustomProperty(new CustomProperty { Name = "Author", Path = "/i7/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String, IsIndexField = true });
            Users.Doc("/i7/", "a", "Apple pie");
            Document b = new Document { Path = "/i7/", Name = "b", Subject = "apples 苹果", Content = "" };
            b.SetPropertyValue("Author", "张三");
            b.Create();
            Users.Doc("/i7/sub/", "c", "apple tree");
            Users.Doc("/i7/", "d", "banana");
            System.Xml.XmlDocument job = new System.Xml.XmlDocument();
            job.LoadXml("<job type=\"Cysania.IndexEngine.IndexDocumentJob\" enabled=\"true\" path=\"/i7/\" />");
            // Runs the index job directly, with the XML element a scheduler would pass, limited to
            // /i7/.
            new IndexDocumentJob().Execute(job.DocumentElement);

            DocumentSet found = Find(0, false);
            // a, b and the subcategory's c match the prefix "apple", while d ("banana") does not;
            // "Apple pie" matching the lowercase term shows subjects are searchable in lowercase.
            Assert.Equal(3, found.TotalRecords);
            Assert.Equal("a", found.Documents[0].Name);
            // With two per page, page 1 holds only the third match, c, and reversing the order
            // puts c first on page 0.
            Assert.Equal("c", Find(1, false).Documents[0].Name);
            Assert.Equal("c", Find(0, true).Documents[0].Name);
            Assert.Equal("张三", found.Documents[1].GetPropertyValue("Author"));
            // An indexed custom property is searched under its CustomPropertyID as the field name,
            // not under "Author".
            string field = DocumentCustomPropertyController.Instance().GetCustomProperty("/i7/", "Author").CustomPropertyID.ToString();
            Assert.Equal("b", Search.SearchDocuments("/i7/", 0, 10, new PrefixQuery(new Term(field, "张")), null, false).Documents[0].Name);
            Assert.Equal("/i7/sub/", Find(1, false).Documents[0].Path);

            DocumentController.Delete("/i7/", "a");
            Users.Doc("/i7/", "e", "apple juice");
            // After a is deleted and e added, the rebuild leaves b, c and e, so b now sorts first
            // and the count stays 3.
            new IndexManager(new IndexDocuments()).BuildIndex("/i7/");
            Assert.Equal("b", Find(0, false).Documents[0].Name);
            Assert.Equal(3, Find(0, false).TotalRecords);

            // Removes the /i7/sub/ entries from the index, so c drops out and b and e remain.
            Search.Delete("/i7/", "/i7/sub/");
            Assert.Equal(2, Find(0, false).TotalRecords);

            // A run adds only what changed since the last: the newest document is not added again
            // (its date must come back as stored, which fails for some milliseconds, so ten of them).
            for (int i = 1; i <= 10; i++)
            {
                Users.Doc("/i7/", "k" + i, "kiwi");
                new IndexManager(new IndexDocuments()).BuildIndex("/i7/");
                new IndexManager(new IndexDocuments()).BuildIndex("/i7/");
                // After two builds in each round exactly i kiwi documents are found, so the second
                // build added nothing again.
                Assert.Equal(i, Search.SearchDocuments("/i7/", 0, 20, new PrefixQuery(new Term("subject", "kiwi")), null, false).TotalRecords);
            }
        });
    }
}
