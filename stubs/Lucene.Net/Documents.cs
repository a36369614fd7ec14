// Stands in for the Lucene.Net 1.x API (Lucene.Net.Documents) that the index engine calls, and hands
// the work on to Lucene.Net 4.8.
extern alias lucene48;
using System;
using System.Collections.Generic;
using System.Globalization;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Documents
{
    public sealed class Document
    {
        internal readonly L.Documents.Document inner;

        public Document() : this(new L.Documents.Document()) { }

        internal Document(L.Documents.Document inner) { this.inner = inner; }

        public void Add(Field field) { inner.Add(field.inner); }

        /// <summary>The first stored value of the field, or null.</summary>
        public string Get(string name) { return inner.Get(name); }

        public IEnumerable<Field> Fields()
        {
            List<Field> fields = new List<Field>();
            foreach (L.Index.IIndexableField f in inner.Fields) fields.Add(new Field(f));
            return fields;
        }
    }

    public sealed class Field
    {
        internal readonly L.Index.IIndexableField inner;

        internal Field(L.Index.IIndexableField inner) { this.inner = inner; }

        public Field(string name, string value, bool store, bool index, bool token, bool termVector)
        {
            L.Documents.FieldType type = new L.Documents.FieldType();
            type.IsStored = store;
            type.IsIndexed = index;
            type.IsTokenized = token;
            type.StoreTermVectors = termVector;
            type.Freeze();
            inner = new L.Documents.Field(name, value, type);
        }

        /// <summary>Stored, indexed and tokenized.</summary>
        public static Field Text(string name, string value) { return new Field(name, value, true, true, true, false); }

        /// <summary>Indexed and tokenized, not stored.</summary>
        public static Field UnStored(string name, string value) { return new Field(name, value, false, true, true, false); }

        /// <summary>Stored and indexed as one term, so it can be matched exactly, by prefix and sorted on.</summary>
        public static Field Keyword(string name, string value) { return new Field(name, value, true, true, false, false); }

        public static Field Keyword(string name, DateTime value) { return Keyword(name, DateField.DateToString(value)); }

        public string Name() { return inner.Name; }

        public bool IsStored() { return inner.IndexableFieldType.IsStored; }
    }

    /// <summary>Dates as fixed-width strings that sort in date order and read back exactly.</summary>
    public static class DateField
    {
        private const string Format = "yyyyMMddHHmmssfffffff";

        public static string DateToString(DateTime date) { return date.ToString(Format, CultureInfo.InvariantCulture); }

        public static DateTime StringToDate(string s) { return DateTime.ParseExact(s, Format, CultureInfo.InvariantCulture); }
    }
}
