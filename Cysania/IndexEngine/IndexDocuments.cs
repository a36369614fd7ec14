/*
 * Turns a DocumentBase into a Lucene Document. It adds fixed fields for the subject, the content
 * with HTML removed, the dates, the name and the user. It then adds one field for each indexable
 * custom property of the document and of the category at its path. Category lookups are cached for
 * five seconds, so a batch of documents in one folder does not query the data provider for every
 * document.
 */
using System;
using System.Web;
using Lucene.Net.Documents;
using Document = Lucene.Net.Documents.Document;
using Cysania.FileSystem;
using Cysania.Data;

namespace Cysania.IndexEngine
{
    public class IndexDocuments : EntryData
    {
        public IndexDocuments() { }


        protected override Document CreateDoc(DocumentBase d)
        {
            Document doc = new Document();
            // Field.Text is stored, indexed and tokenized, so the subject can be searched by word.
            doc.Add(Field.Text("subject", d.Subject));
            string content = d.Content;
            if (content.Length > 0)
            {
                // UnStored content is searchable but cannot be read back from the index; empty
                // content adds no field.
                doc.Add(Field.UnStored("content", RegexStripHTML.Replace(content, String.Empty)));
            }
            // Keyword fields are stored and indexed as one untokenized term, so they match only
            // exactly.
            doc.Add(Field.Keyword("creationDate", d.CreationDate));
            doc.Add(Field.Keyword("updateDate", d.UpdateDate));
            doc.Add(Field.Keyword("documentName", d.Name));
            doc.Add(Field.Keyword("userName", d.UserName));
            foreach (Custom.CustomProperty cp in d.Properties)
            {
                if (cp.IsIndexField)
                {
                    // The field name is the property's ID as text, not its display name; the value
                    // is turned into a string with ToString.
                    doc.Add(
                        new Field(
                        cp.CustomPropertyID.ToString(),
                        d.GetPropertyValue(cp.Name).ToString(),
                        cp.IndexedFieldInfo.IsStored,
                        cp.IndexedFieldInfo.IsIndexed,
                        cp.IndexedFieldInfo.IsTokenized,
                        cp.IndexedFieldInfo.IsTermVectorStored)
                        );
                }
            }



            Category category = GetCategory(d.Path);
            // With no category, the document gets only its own fields.
            if (category == null) return doc;
            foreach (Custom.CustomProperty cp in category.Properties)
            {
                if (cp.IsIndexField)
                {
                    doc.Add(new Field(cp.CustomPropertyID.ToString(),
                        category.GetPropertyValue(cp.Name).ToString(),
                        cp.IndexedFieldInfo.IsStored,
                        cp.IndexedFieldInfo.IsIndexed,
                        cp.IndexedFieldInfo.IsTokenized,
                        cp.IndexedFieldInfo.IsTermVectorStored)
                    );
                }
            }

            return doc;
        }

        private Category GetCategory(string path)
        {
            // The path goes through CheckRepairPath before the key is built, so the cache key and
            // the provider call use the same path.
            path = Cysania.FileSystem.Path.CheckRepairPath(path);
            string cacheName = string.Format("Index-Category-{0}", path);
            Category category = (Category)HttpRuntime.Cache.Get(cacheName);
            if (category == null)
            {
                category = DataProvider.Instance().GetCategory(path);
                if (category != null)
                {
                    // The entry expires five seconds after insertion, with no sliding renewal. A
                    // null category is not cached, so a missing path queries the provider on every
                    // call.
                    HttpRuntime.Cache.Insert(cacheName, category, null, DateTime.Now.AddSeconds(5), TimeSpan.Zero);
                }
            }
            return category;
        }
    }
}
