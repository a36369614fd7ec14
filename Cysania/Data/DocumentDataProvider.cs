using System;
using System.Data;
using Cysania.FileSystem;
using Cysania.Framework;
using Cysania.Custom;

namespace Cysania.Data
{
	/// <summary>
	/// Abstract class DocumentDataProvider
	/// </summary>
	public abstract class DocumentDataProvider
	{

		#region Constructor
			// singleton reference to the instantiated object 
            static DocumentDataProvider objProvider = null;                         
                                                 
            // constructor 
			static DocumentDataProvider()                 
            {                 
                // Created once, on the first use of this type; if the provider lookup throws, the
                // type cannot be used for the rest of the application domain.
                CreateProvider();                 
            } 
                 
            // dynamically create provider                 
            private static void CreateProvider()                 
            {                 
                // The type is taken from the provider configured under "documentData", and it must
                // derive from DocumentDataProvider, or this cast fails.
                objProvider = (DocumentDataProvider) Reflection.CreateObjectByProviderType("documentData");                 
            }                 
                 
            // return the provider                 
            public static DocumentDataProvider Instance()                 
            {                 
                // A single shared instance is returned to all callers.
                return objProvider;                 
            }                 

		protected DocumentDataProvider()
		{
		}
		#endregion

		#region Abstract methods

		 
		/// <summary>
		/// Create a new DocumentBase document
		/// </summary>
		public abstract void CreateDocument(DocumentBase document);

		/// <summary>
		/// Delete a DocumentBase
		/// </summary>
		public abstract void DeleteDocument(Guid documentID);
		/// <summary>
		/// Update a DocumentBase
		/// </summary>
        public abstract void UpdateDocument (DocumentBase document);
	    
		/// <summary>
		/// Update a document from the given field values
		/// </summary>
		public abstract void UpdateDocument(Guid documentID, string subject, string name, string path, string userName, string content, DateTime creationDate, DateTime updateDate);

       /// <summary>
        /// Retrieves a Document.
        /// </summary>
		public abstract Document GetDocument(string path, string name);

		/// <summary>
		/// Returns a collection of all documents
		/// </summary>
		public abstract DocumentCollection GetAllDocuments(string path);

		/// <summary>
		/// Returns a collection of batch documents
		/// </summary>
		public abstract DocumentCollection GetDocuments(string path, int pageIndex, int pageSize, out int totalRecords);

		/// <summary>
		/// Returns a collection of batch documents by a specific type
		/// </summary>
		public abstract DocumentCollection GetDocuments(string path, int typeID, int pageIndex, int pageSize, out int totalRecords);

		/// <summary>
		/// Returns a collection of batch documents match give index datetime (Create Date or Update Date)
		/// </summary>
		public abstract DocumentCollection GetIndexDocuments(string path, DateTime lastIndexCompleted, out DateTime lastDocumentCreateDate);

		/// <summary>
		/// Add a document to IndexTask Table
		/// </summary>
		public abstract void Indexer_AddDocument(Guid documentID, string indexCategoryPath);
		/// <summary>
		/// Get idexed deleted Documents
		/// </summary>
		public abstract Guid[] Indexer_GetDeletedDocuments(DateTime deletedDateTime, string indexCategoryPath);
		/// <summary>
		/// Remove deleted Documents from indexing
		/// </summary>
		public abstract void Indexer_RemoveDocuments(DateTime deletedDateTime, string indexCategoryPath);
		#endregion
		#region Utility methods
        
        public static FileSystem.Document PopulateDocumentFromIDataReader( IDataReader dr)
        {
            Custom.CustomPropertyValueCollection propertyValues = new Custom.CustomPropertyValueCollection();

            Document d = new Document();
            // DocumentID must be a string that Guid can parse. Convert.ToString turns a DBNull
            // into an empty string, and parsing that throws.
            d.DocumentID = new Guid(Convert.ToString(dr["DocumentID"]));
            d.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            d.Name = Convert.ToString(dr["Name"]);
            d.UpdateDate = Convert.ToDateTime(dr["UpdateDate"]);
            d.Content = Convert.ToString(dr["Content"]);
            d.Subject = Convert.ToString(dr["Subject"]);
            d.Path = Convert.ToString(dr["Path"]);
            d.UserName = Convert.ToString(dr["UserName"]);
			// totalViews must convert to Int32; a DBNull value makes Convert.ToInt32 throw, unlike
			// the string columns, which become empty.
			d.Initialize(Convert.ToString(dr["CategoryName"]), Convert.ToInt32(dr["totalViews"]));

            //get fields
            string fieldNames  = Convert.ToString(dr["PropertyNames"]);
            // Property names are stored as one colon-separated string; the positions in this array
            // are matched against the stored values during parsing.
            string [] fieldArray   = fieldNames.Split(new char[]{':'});
            // values of Property
            string values  = Convert.ToString(dr["PropertyValuesString"]) ;
            // the buffer holds the recordset
            byte [] buffer = null;
            // if the string of values is not empty, the binary values are read from the relative field 
            if (!String.IsNullOrEmpty ( values)){
            // bit of code to get the relative field, reading informations from the datareader and inserting into the buffer
            int iPVB           = dr.GetOrdinal("PropertyValuesBinary");      // get the index of the relative field of the datareader
            // Calling with a null buffer returns only the field length, which is then used to size
            // the buffer before reading. The cast assumes the data fits in an Int32 length.
            int iSizeData      = (int)  dr.GetBytes( iPVB,0,null,0,0);	// get the whole size of the record
            buffer             = new byte[iSizeData];											// create the buffer
            dr.GetBytes( iPVB,0, buffer, 0, iSizeData);}	// read the binary and store into the buffer

            else {
                 // When there are no string values, the binary column is skipped and an empty
                 // buffer is passed on instead.
                 buffer         = new byte[0];}


            // init the properties
			foreach (CustomProperty p in d.Properties)
			{
                
				// ProviderSpecific is resolved to String for primitive types and strings, and to
				// Xml for everything else, before the values are parsed.
				if (p.SerializeAs == CustomSerializeAs.ProviderSpecific)
				{
					if (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string))
					{
						p.SerializeAs = CustomSerializeAs.String;
					}
					else
					{
						p.SerializeAs = CustomSerializeAs.Xml;
					}
				}

				// Empty values are created for every property first, and ParseDataFromDB then
				// fills them from the stored data.
				propertyValues.Add(new CustomPropertyValue(p));
			}

            // fill the buffers with the readed values
			CustomHelper.ParseDataFromDB(fieldArray, values, buffer, propertyValues);

	        //set value to property 
			d.SetPropertyValues(propertyValues);

            return d;
        }
            
		#endregion

	}

}
