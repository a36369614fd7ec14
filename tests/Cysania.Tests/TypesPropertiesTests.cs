/*
 * Tests types (tags grouped into columns) and custom properties of documents and sections, run in
 * the hosted site as "admin": how they are created, how names collide, how values are stored, read
 * back, formatted and defaulted, and where property edit controls are registered. It shares the
 * "site" host and the Users setup with the other test classes, and each test uses its own paths.
 */
using System;
using Cysania.Custom;
using Cysania.Custom.CustomPropertyControl;
using Cysania.FileSystem;
using Xunit;

[Collection("site")]
public class TypesPropertiesTests
{
    readonly SiteHost host;
    public TypesPropertiesTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); }

    [Fact]
    public void TypesColumnsAndDocumentsByType()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/t10/sub/");
            TypeController.CreateTypeColumn(new TypeColumn { Title = "分类", Path = "/t10/" });
            TypeColumn column = TypeController.GetTypeColumns("/t10/")[0];
            // news goes in the column, while blog below gets none, so filtering by the column
            // finds only news.
            TypeController.CreateType(new TypeInfo { Path = "/t10/", Name = "news", TypeColumnID = column.ID });
            TypeController.CreateType("/t10/", "blog");
            // Type names compare without regard to case, so "News" collides with news.
            Assert.Throws<TypeExistsException>(() => TypeController.CreateType("/t10/", "News"));
            TypeController.CreateType("/t10/sub/", "only");
            // A name already defined in a subsection cannot be defined again in its parent.
            Assert.Throws<Exception>(() => TypeController.CreateType("/t10/", "only"));
            Assert.NotNull(TypeController.GetTypes("/t10/", column)["news"]);
            Assert.Null(TypeController.GetTypes("/t10/", column)["blog"]);

            Document a = Users.Doc("/t10/", "a"), b = Users.Doc("/t10/", "b");
            Users.Doc("/t10/", "c");
            a.AddType("news");
            b.AddType("blog");
            Assert.Equal("news", a.GetTypes()["news"].Name);
            Assert.Equal("a", DocumentController.GetDocuments("/t10/", "news", 0, 10).Documents[0].Name);
            // Either type matches: a and b give 2, and c, which has no type, is left out.
            Assert.Equal(2, DocumentController.GetDocuments("/t10/", new[] { "news", "blog" }, 0, 10).TotalRecords);
            Assert.Throws<TypeNotFoundException>(() => DocumentController.GetDocuments("/t10/", "none", 0, 10));

            TypeInfo news = TypeController.GetType("/t10/", "news");
            news.Name = "press";
            // After the rename, document a is found under press.
            TypeController.UpdateType(news);
            Assert.Equal(1, DocumentController.GetDocuments("/t10/", "press", 0, 10).TotalRecords);
            a.ClearTypes();
            Assert.Empty(a.GetTypes());
            TypeController.DeleteType("/t10/", "blog");
            Assert.False(TypeController.Exists("/t10/", "blog"));
        });
    }

    [Fact]
    public void PropertyValuesStoredAndReadBack()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/c11/");
            DocumentCustomPropertyController docs = DocumentCustomPropertyController.Instance();
            docs.CreatePropertyColumn(new PropertyColumn { Title = "扩展", Path = "/c11/" });
            PropertyColumn column = docs.GetPropertyColumns("/c11/")[0];
            // The format string is used only when the value is read with the formatted flag, as
            // the asserts below show.
            docs.AddCustomProperty(new CustomProperty { Name = "Author", Path = "/c11/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String, PropertyValueFormatString = "作者：{0}", PropertyColumnID = column.Id });
            docs.AddCustomProperty(new CustomProperty { Name = "Tags", Path = "/c11/", PropertyType = typeof(string[]), SerializeAs = CustomSerializeAs.Xml });
            docs.AddCustomProperty(new CustomProperty { Name = "Scores", Path = "/c11/", PropertyType = typeof(int[]), SerializeAs = CustomSerializeAs.Binary });
            // The default is given as the text "7" but comes back as the int 7, and formatted as
            // "007".
            docs.AddCustomProperty(new CustomProperty { Name = "Size", Path = "/c11/", PropertyType = typeof(int), SerializeAs = CustomSerializeAs.String, DefaultValue = "7", PropertyValueFormatString = "{0:000}" });
            docs.AddCustomProperty(new CustomProperty { Name = "Note", Path = "/c11/", PropertyType = typeof(string[]) });
            // Property names compare without regard to case, so "author" collides with Author.
            Assert.Throws<CustomPropertyExistsException>(() => docs.AddCustomProperty(new CustomProperty { Name = "author", Path = "/c11/", PropertyType = typeof(string) }));
            // Filtering by column returns only Author, the one property placed in it.
            Assert.Equal("Author", docs.GetProperties("/c11/", column)[0].Name);

            Document d = new Document { Path = "/c11/", Name = "d", Subject = "s", Content = "" };
            // Values are set before Create and saved with it.
            d.SetPropertyValue("Author", "张三");
            d.SetPropertyValue("Tags", new[] { "甲", "乙" });
            d.SetPropertyValue("Scores", new[] { 1, 2 });
            d.Create();
            // Even after Create, an undeclared name throws.
            Assert.Throws<CustomPropertyNotFoundException>(() => d.SetPropertyValue("None", 1));

            d = DocumentController.GetDocument("/c11/", "d");
            Assert.Equal("作者：张三", d.GetPropertyValue("Author", true));
            Assert.Equal(new[] { "甲", "乙" }, (string[])d.GetPropertyValue("Tags"));
            Assert.Equal(new[] { 1, 2 }, (int[])d.GetPropertyValue("Scores"));
            // Size was never set, so its default applies.
            Assert.Equal(7, d.GetPropertyValue("Size"));
            Assert.Equal("007", d.GetPropertyValue("Size", true));
            // Note has no value and no default, so the formatted read gives an empty string.
            Assert.Equal("", d.GetPropertyValue("Note", true));

            // Section properties are kept by a separate controller, created with new here instead
            // of Instance().
            CategoryCustomPropertyController sections = new CategoryCustomPropertyController();
            sections.AddCustomProperty(new CustomProperty { Name = "Banner", Path = "/c11/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String });
            Category c = CategoryController.GetCategory("/c11/");
            c.SetPropertyValue("Banner", "横幅");
            c.Update();
            Assert.Equal("横幅", CategoryController.GetCategory("/c11/").GetPropertyValue("Banner"));

            sections.AddCustomProperty(new CustomProperty { Name = "Footer", Path = "/c11/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String, DefaultValue = "无" });
            // Added after the section was saved, yet its default already shows on a fresh lookup;
            // the same holds for documents below.
            Assert.Equal("无", CategoryController.GetCategory("/c11/").GetPropertyValue("Footer"));
            docs.AddCustomProperty(new CustomProperty { Name = "Extra", Path = "/c11/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String, DefaultValue = "无" });
            Assert.Equal("无", DocumentController.GetDocument("/c11/", "d").GetPropertyValue("Extra"));

            // Values of a document and a section whose properties are all binary (the string part is empty).
            CategoryController.CreateDirectory("/c11b/");
            docs.AddCustomProperty(new CustomProperty { Name = "Marks", Path = "/c11b/", PropertyType = typeof(int[]), SerializeAs = CustomSerializeAs.Binary });
            Document bin = new Document { Path = "/c11b/", Name = "d", Subject = "s", Content = "" };
            bin.SetPropertyValue("Marks", new[] { 3 });
            bin.Create();
            Assert.Equal(new[] { 3 }, (int[])DocumentController.GetDocument("/c11b/", "d").GetPropertyValue("Marks"));
            sections.AddCustomProperty(new CustomProperty { Name = "Logo", Path = "/c11b/", PropertyType = typeof(byte[]), SerializeAs = CustomSerializeAs.Binary });
            c = CategoryController.GetCategory("/c11b/");
            c.SetPropertyValue("Logo", new byte[] { 1, 2 });
            c.Update();
            Assert.Equal(new byte[] { 1, 2 }, (byte[])CategoryController.GetCategory("/c11b/").GetPropertyValue("Logo"));

            // With no default, a typed property gives its type's default, also once saved (When is kept as Xml).
            docs.AddCustomProperty(new CustomProperty { Name = "Count", Path = "/c11/", PropertyType = typeof(int) });
            docs.AddCustomProperty(new CustomProperty { Name = "When", Path = "/c11/", PropertyType = typeof(DateTime) });
            d = DocumentController.GetDocument("/c11/", "d");
            Assert.Equal(0, d.GetPropertyValue("Count"));
            d.Update();
            Assert.Equal(DateTime.MinValue, DocumentController.GetDocument("/c11/", "d").GetPropertyValue("When"));

            // Edits go into a copy of the values (as DocumentCustomPropertyControlsStage.Values makes it), not the cached document.
            CustomPropertyValueCollection edited = (CustomPropertyValueCollection)DocumentController.GetDocument("/c11/", "d").PropertyValues.Clone();
            edited["Author"].PropertyValue = "李四";
            // A fresh lookup still shows the saved value.
            Assert.Equal("张三", DocumentController.GetDocument("/c11/", "d").GetPropertyValue("Author"));
        });
    }

    [Fact]
    public void PropertyControlRegistry()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/c12/");
            DocumentCustomPropertyController docs = DocumentCustomPropertyController.Instance();
            docs.AddCustomProperty(new CustomProperty { Name = "Photo", Path = "/c12/", PropertyType = typeof(string), SerializeAs = CustomSerializeAs.String });
            // The control registry is keyed by path plus this numeric ID.
            int id = docs.GetCustomProperty("/c12/", "Photo").CustomPropertyID;
            // The XML names the control element that edits the property.
            CustomPropertyControlInfo info = new CustomPropertyControlInfo { Path = "/c12/", CustomPropertyID = id, ControlXMLData = "<CPCInsertFile />" };
            CustomPropertyControlController.CreateCustomPropertyControl(info);
            // Registering the same path and ID a second time throws.
            Assert.Throws<Exception>(() => CustomPropertyControlController.CreateCustomPropertyControl(info));

            info = CustomPropertyControlController.GetCustomPropertyControl("/c12/", id);
            info.ControlXMLData = "<CPCTextBox />";
            // A fetched record is changed and saved back; the next lookup shows the new XML.
            CustomPropertyControlController.UpdateCustomPropertyControl(info);
            Assert.Equal("<CPCTextBox />", CustomPropertyControlController.GetCustomPropertyControl("/c12/", id).ControlXMLData);
            CustomPropertyControlController.DeleteCustomPropertyControl("/c12/", id);
            Assert.False(CustomPropertyControlController.Exists("/c12/", id));
        });
    }
}
