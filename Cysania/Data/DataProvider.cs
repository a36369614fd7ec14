/*
 * Defines the abstract storage contract for categories, documents, custom properties, permissions,
 * types, rates, polls, relationships, indexing and hits, with a single process-wide instance of a
 * concrete provider. The static constructor creates that instance once through
 * Reflection.CreateObjectByProviderType with the "data" key, and Instance hands it out. The static
 * Populate methods turn the current IDataReader row into entity objects for implementations to
 * use. The permission, category and document mappers also unpack custom property values stored as
 * a colon-separated name list, a string column and a binary column, and pass them to
 * CustomHelper.ParseDataFromDB.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using Cysania.Polls;
using Cysania.Rates;
using Cysania.FileSystem;
using Cysania.Framework;
using Cysania.Security.Permissions;
using Cysania.Custom;
using Cysania.Custom.CustomPropertyControl;

namespace Cysania.Data
{
	/// <summary>
	/// DataProvider
	/// </summary>
	public abstract class DataProvider
	{
		/// <summary>
		/// Set only by CreateProvider; Instance returns whatever is stored here and does no lazy
		/// creation or locking of its own.
		/// </summary>
		private static DataProvider objProvider = null;

		/// <summary>
		/// Runs once before the first static member is used; an exception thrown here surfaces as
		/// TypeInitializationException and leaves the type unusable for the rest of the AppDomain.
		/// </summary>
		static DataProvider()
		{
		    CreateProvider();
		}

		private static void CreateProvider()
		{
            // The cast throws InvalidCastException if the created object does not derive from
            // DataProvider.
            objProvider = (DataProvider)Reflection.CreateObjectByProviderType("data");
		}

		public static DataProvider Instance()
		{
			return objProvider;
		}

        /// <summary>
        /// Reads one row into a CustomProperty. Convert.ToInt32 and Convert.ToBoolean throw on
        /// DBNull, while Convert.ToString turns DBNull into an empty string. Type.GetType is called
        /// with throwOnError and ignoreCase both true, so an unknown FullTypeName throws.
        /// Enum.Parse is case-sensitive here and throws on a name that is not a CustomSerializeAs
        /// member.
        /// </summary>
        public static CustomProperty PopulateCustomPropertyFromIDataReader(IDataReader dr)
        {
            CustomProperty property = new CustomProperty();
            property.CustomPropertyID = Convert.ToInt32(dr["CustomPropertyID"]);
            // Stored as the raw column value, so a null column arrives as DBNull rather than null.
            property.DefaultValue = dr["DefaultValue"];
            property.Name = Convert.ToString(dr["Name"]);
            property.Path = Convert.ToString(dr["Path"]);
            property.PropertyType = Type.GetType(Convert.ToString(dr["FullTypeName"]), true, true);
            property.SerializeAs = (CustomSerializeAs)Enum.Parse(typeof(CustomSerializeAs), Convert.ToString(dr["SerializeAs"]));
            property.PropertyColumnID = Convert.ToInt32(dr["PropertyColumnID"]);
            property.Description = Convert.ToString(dr["Description"]);
            property.PropertyValueFormatString = Convert.ToString(dr["PropertyValueFormatString"]);
            property.IsIndexField = Convert.ToBoolean(dr["IsIndexField"]);
            // Only the IsStored column is null-checked; when it holds a value, the other three
            // index flags are read too, and each throws if it is DBNull. When IsStored is null,
            // IndexedFieldInfo keeps whatever values it already had.
            if (!dr.IsDBNull(dr.GetOrdinal("IsStored")))
            {
                property.IndexedFieldInfo.IsStored = Convert.ToBoolean(dr["IsStored"]);
                property.IndexedFieldInfo.IsIndexed = Convert.ToBoolean(dr["IsIndexed"]);
                property.IndexedFieldInfo.IsTokenized = Convert.ToBoolean(dr["IsTokenized"]);
                property.IndexedFieldInfo.IsTermVectorStored = Convert.ToBoolean(dr["IsTermVectorStored"]);
            }
            return property;
        }

        /// <summary>
        /// Maps PropertyColumnID, Title and Path; a DBNull id throws.
        /// </summary>
        public static PropertyColumn PopulatePropertyColumnFromIDataReader(IDataReader dr)
        {
            PropertyColumn column = new PropertyColumn();
            column.Id = Convert.ToInt32(dr["PropertyColumnID"]);
            column.Title = Convert.ToString(dr["Title"]);
            column.Path = Convert.ToString(dr["Path"]);
            return column;
        }

        /// <summary>
        /// Maps a type row, including the TypeColumnID that links it to its column.
        /// </summary>
        public static TypeInfo PopulateTypeFromIDataReader(IDataReader dr)
        {
            TypeInfo type = new TypeInfo();
            type.TypeID = Convert.ToInt32(dr["TypeID"]);
            type.Name = Convert.ToString(dr["Name"]);
            type.Path = Convert.ToString(dr["Path"]);
            type.Description = Convert.ToString(dr["Description"]);
            type.TypeColumnID = Convert.ToInt32(dr["TypeColumnID"]);
            return type;
        }

        /// <summary>
        /// The id comes from the TypeColumnID column and is stored in the ID property.
        /// </summary>
        public static TypeColumn PopulateTypeColumnFromIDataReader(IDataReader dr)
        {
            TypeColumn column = new TypeColumn();
            column.ID = Convert.ToInt32(dr["TypeColumnID"]);
            column.Title = Convert.ToString(dr["Title"]);
            column.Path = Convert.ToString(dr["Path"]);
            return column;
        }

		/// <summary>
		/// Builds a PermissionInfo from a row, then fills its custom property values from the three
		/// serialized columns. The property definitions come from the new object's own Properties
		/// collection, so those definitions decide which values the parser can fill.
		/// </summary>
		public static PermissionInfo PopulatePermissionsFromIDataReader(IDataReader dr)
		{
            CustomPropertyValueCollection customPropertyValues = new CustomPropertyValueCollection();

            string[] propertyNames;
            string propertyValueString;
            byte[] propertyValueBinary = null;
            PermissionInfo permissionInfo = new PermissionInfo();
            permissionInfo.PermissionID = Convert.ToInt32(dr["PermissionID"]);
            permissionInfo.RoleName = Convert.ToString(dr["RoleName"]);
            permissionInfo.Path = Convert.ToString(dr["Path"]);

            // A null or empty PropertyNames column becomes "", and Split then yields a one-element
            // array holding an empty string, not an empty array.
            propertyNames = Convert.ToString(dr["PropertyNames"]).Split(':');
            propertyValueString = Convert.ToString(dr["PropertyValuesString"]);

            // The binary column is fetched whenever it holds a value, even when every property is
            // binary and the string part is empty; otherwise an empty array is passed so the parser
            // never receives null.
            if (!dr.IsDBNull(dr.GetOrdinal("PropertyValuesBinary")))
            {
                int iBinary = dr.GetOrdinal("PropertyValuesBinary");

                // With a null buffer, GetBytes returns the field's total length, which sizes the
                // array for the second call.
                int size = (int)dr.GetBytes(iBinary, 0, null, 0, 0);

                propertyValueBinary = new byte[size];
                dr.GetBytes(iBinary, 0, propertyValueBinary, 0, size);
            }
            else
            {
                propertyValueBinary = new byte[0];
            }

            // The value collection must be built before ParseDataFromDB runs, because the parser
            // fills the entries created in this loop.
            CustomPropertyCollection props = permissionInfo.Properties;
            foreach (CustomProperty prop in props)  //把CustomProperty转换为CustomPropertyValue
            {
                if (prop.SerializeAs == CustomSerializeAs.ProviderSpecific)  //如果序列化类型是 当前提供程序指定的类型，则查看其实际存储类型
                {
                    // The assignment changes the CustomProperty object taken from the collection.
                    // For example, an int or bool property becomes String, while DateTime and
                    // decimal are not primitive and become Xml.
                    if (prop.PropertyType.IsPrimitive ||
                        prop.PropertyType == typeof(string))
                    {
                        prop.SerializeAs = CustomSerializeAs.String;
                    }
                    else
                    {
                        prop.SerializeAs = CustomSerializeAs.Xml;
                    }
                }
                customPropertyValues.Add(new CustomPropertyValue(prop));
            }

            // Receives the split names, the string column and the binary bytes together with the
            // value entries, and SetPropertyValues then attaches the filled collection to the
            // permission.
            CustomHelper.ParseDataFromDB(propertyNames, propertyValueString, propertyValueBinary, customPropertyValues);
            permissionInfo.SetPropertyValues(customPropertyValues);

            return permissionInfo;
		}

        /// <summary>
        /// Reads the weight from the Value column.
        /// </summary>
        public static Rate PopulateRateItemFromIDataReader(IDataReader dr)
        {
            Rate rateItem = new Rate();
            rateItem.RateItemID = Convert.ToInt32(dr["RateItemID"]);
            rateItem.ItemName = Convert.ToString(dr["ItemName"]);
            rateItem.Path = Convert.ToString(dr["Path"]);
            rateItem.Value = Convert.ToInt32(dr["Value"]);
            return rateItem;
        }

        /// <summary>
        /// Reads the ItemName column into RateName, unlike Rate, which keeps it in ItemName.
        /// </summary>
        public static DocumentRate PopulateDocumentRateFromIDataReader(IDataReader dr)
        {
            DocumentRate rate = new DocumentRate();
            rate.RateItemID = Convert.ToInt32(dr["RateItemID"]);
            rate.RateName = Convert.ToString(dr["ItemName"]);
            rate.Quality = Convert.ToInt32(dr["Quality"]);
            return rate;
        }

        /// <summary>
        /// Reads lower-case column names that differ from the PollItem property names.
        /// </summary>
        public static PollItem PopulatePollFromIDataReader(IDataReader dr)
        {
            PollItem poll = new PollItem();
            poll.Title = Convert.ToString(dr["pollItemName"]);
            poll.PollItemID = Convert.ToInt32(dr["pollItemID"]);
            poll.Value= Convert.ToInt32(dr["pollItemValue"]);
            return poll;
        }

        /// <summary>
        /// Builds a Category with the same three-column unpacking as the permission and document
        /// mappers, so any change to the stored property format has to be made in all three.
        /// </summary>
        public static Category PopulateCategoryFromIDataReader(IDataReader dr)
        {
            CustomPropertyValueCollection customPropertyValues = new CustomPropertyValueCollection();

            string[] propertyNames;
            string propertyValueString;
            byte[] propertyValueBinary = null;
            Category category = new Category();
            // Parses the id through its string form; the Guid constructor throws FormatException
            // if that text is not a GUID.
            category.CategoryID = new Guid(Convert.ToString(dr["CategoryID"]));
            category.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            category.Name = Convert.ToString(dr["Name"]);
            category.Path = Convert.ToString(dr["Path"]);
            category.UpdateDate = Convert.ToDateTime(dr["UpdateDate"]);

            propertyNames = Convert.ToString(dr["PropertyNames"]).Split(':');
            propertyValueString = Convert.ToString(dr["PropertyValuesString"]);

            if (!dr.IsDBNull(dr.GetOrdinal("PropertyValuesBinary")))
            {
                int iBinary = dr.GetOrdinal("PropertyValuesBinary");

                int size = (int)dr.GetBytes(iBinary, 0, null, 0, 0);

                propertyValueBinary = new byte[size];
                dr.GetBytes(iBinary, 0, propertyValueBinary, 0, size);
            }
            else
            {
                propertyValueBinary = new byte[0];
            }

            // ProviderSpecific properties are resolved to String or Xml before parsing, as in the
            // permission mapper.
            CustomPropertyCollection props = category.Properties;
            foreach (CustomProperty prop in props)  //把CustomProperty转换为CustomPropertyValue
            {
                if (prop.SerializeAs == CustomSerializeAs.ProviderSpecific)  //如果序列化类型是 当前提供程序指定的类型，则查看其实际存储类型
                {
                    if (prop.PropertyType.IsPrimitive ||
                        prop.PropertyType == typeof(string))
                    {
                        prop.SerializeAs = CustomSerializeAs.String;
                    }
                    else
                    {
                        prop.SerializeAs = CustomSerializeAs.Xml;
                    }
                }
                customPropertyValues.Add(new CustomPropertyValue(prop));
            }

            CustomHelper.ParseDataFromDB(propertyNames, propertyValueString, propertyValueBinary, customPropertyValues);
            category.SetPropertyValues(customPropertyValues);

            return category;
        }

        /// <summary>
        /// Builds a Document from a row; TotalViews and TotalRatings throw if their columns are
        /// DBNull.
        /// </summary>
        public static Document PopulateDocumentFromIDataReader(IDataReader dr)
        {
            CustomPropertyValueCollection customPropertyValues = new CustomPropertyValueCollection();

            string[] propertyNames;
            string propertyValueString;
            byte[] propertyValueBinary = null;
            Document document = new Document();

            document.DocumentID = new Guid(Convert.ToString(dr["DocumentID"]));
            document.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            document.Name = Convert.ToString(dr["Name"]);
            document.UpdateDate = Convert.ToDateTime(dr["UpdateDate"]);
            document.Content = Convert.ToString(dr["Content"]);
            document.Subject = Convert.ToString(dr["Subject"]);
            document.Path = Convert.ToString(dr["Path"]);
            document.UserName = Convert.ToString(dr["UserName"]);
            document.TotalViews = Convert.ToInt32(dr["TotalViews"]);
            document.TotalRatings = Convert.ToInt32(dr["TotalRatings"]);

            propertyNames = Convert.ToString(dr["PropertyNames"]).Split(':');
            propertyValueString = Convert.ToString(dr["PropertyValuesString"]);

            // An empty array, never null, reaches the parser when the binary column is null.
            if (!dr.IsDBNull(dr.GetOrdinal("PropertyValuesBinary")))
            {
                int iBinary = dr.GetOrdinal("PropertyValuesBinary");

                int size = (int)dr.GetBytes(iBinary, 0, null, 0, 0);

                propertyValueBinary = new byte[size];
                dr.GetBytes(iBinary, 0, propertyValueBinary, 0, size);
            }
            else
            {
                propertyValueBinary = new byte[0];
            }

            CustomPropertyCollection props = document.Properties;
            foreach (CustomProperty prop in props)  //把CustomProperty转换为CustomPropertyValue
            {
                if (prop.SerializeAs == CustomSerializeAs.ProviderSpecific)  //如果序列化类型是 当前提供程序指定的类型，则查看其实际存储类型
                {
                    if (prop.PropertyType.IsPrimitive ||
                        prop.PropertyType == typeof(string))
                    {
                        prop.SerializeAs = CustomSerializeAs.String;
                    }
                    else
                    {
                        prop.SerializeAs = CustomSerializeAs.Xml;
                    }
                }
                customPropertyValues.Add(new CustomPropertyValue(prop));
            }

            // The parser fills the value entries created for each entry in document.Properties,
            // and SetPropertyValues then stores them on the document.
            CustomHelper.ParseDataFromDB(propertyNames, propertyValueString, propertyValueBinary, customPropertyValues);
            document.SetPropertyValues(customPropertyValues);

            return document;
        }

        #region Custom Properties

        /// <summary>
        /// The identifier is passed alongside the path-bearing property; its meaning is left to the
        /// implementation.
        /// </summary>
        public abstract void AddCustomProperty(CustomProperty property, string identifier);

        public abstract void DeleteCustomProperty(int customPropertyID);

        public abstract void UpdateCustomProperty(CustomProperty property);

        /// <summary>
        /// Lookups are keyed by a path together with the same identifier used when adding.
        /// </summary>
        public abstract CustomPropertyCollection GetCustomProperties(string path, string identifier);

        public abstract void CreatePropertyColumn(PropertyColumn column, string identifier);

        public abstract void DeletePropertyColumn(int propertyColumnID);

        public abstract void UpdatePropertyColumn(PropertyColumn column);

        /// <summary>
        /// Implementations can build the result with PopulatePropertyColumnFromIDataReader.
        /// </summary>
        public abstract PropertyColumnCollection GetPropertyColumns(string path, string identifier);

        #endregion 

        #region Permissions

        public abstract void AddPermission(PermissionInfo permission);

        public abstract void DeletePermission(int permissionID);

        public abstract void UpdatePermission(PermissionInfo permission);

        /// <summary>
        /// Implementations can map each row with PopulatePermissionsFromIDataReader.
        /// </summary>
        public abstract PermissionCollection GetPermissions(string path);

        #endregion 

        #region Document Types

        public abstract void CreateDocumentType(TypeInfo type);

        public abstract void DeleteDocumentType(int typeID);

        public abstract void UpdateDocumentType(TypeInfo type);

        /// <summary>
        /// Implementations can map rows with PopulateTypeFromIDataReader.
        /// </summary>
        public abstract TypeCollection GetTypes(string path);

        /// <summary>
        /// Links a document to one type; ClearDocumentTypes removes a document's links, and
        /// GetTypesForDocument reads them back.
        /// </summary>
        public abstract void AddDocumentToType(Guid documentID, int typeID);

        public abstract void ClearDocumentTypes(Guid documentID);

        public abstract TypeCollection GetTypesForDocument(Guid documentID);

        public abstract void CreateTypeColumn(TypeColumn column);

        public abstract void DeleteTypeColumn(int typeColumnID);

        public abstract void UpdateTypeColumn(TypeColumn column);

        /// <summary>
        /// Implementations can map rows with PopulateTypeColumnFromIDataReader.
        /// </summary>
        public abstract TypeColumnCollection GetTypeColumns(string path);

        #endregion 

        #region Custom Property Control

        public abstract void AddCustomPropertyControl(CustomPropertyControlInfo controlInfo);

        public abstract void DeleteCustomPropertyControl(int customPropertyControlID);

        public abstract void UpdateCustomPropertyControl(CustomPropertyControlInfo controlInfo);

        /// <summary>
        /// Returns the control definitions stored for a path.
        /// </summary>
        public abstract CustomPropertyControlCollection GetCustomPropertyControls(string path);

        #endregion CustomPropertyControl

        #region Rate

        /// <summary>
        /// 为某一个 扩展项 取得其权重
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public abstract RateCollection GetRateItems(string path);

        /// <summary>
        /// Creates a rate item from a path, name and integer weight instead of a Rate object.
        /// </summary>
        public abstract void CreateRateItem(string path, string rateName, int value);

        public abstract void UpdateRateItem(Rate rateItem);

        public abstract void DeleteRateItem(int rateItemID);

        /// <summary>
        /// 进行评价
        /// </summary>
        /// <param name="rateID"></param>
        /// <param name="path"></param>
        /// <param name="documentName"></param>
        /// <param name="quality"></param>
        public abstract void RedressalRate(int rateID, string path, string documentName, int quality);

        /// <summary>
        /// Implementations can map rows with PopulateDocumentRateFromIDataReader.
        /// </summary>
        public abstract DocumentRateCollection GetDocumentRates(Guid documentID);

        #endregion 

        #region Poll
        /// <summary>
        /// Looks up a document by path and name rather than by id; rows can be mapped with
        /// PopulatePollFromIDataReader.
        /// </summary>
        public abstract PollItemCollection GetPollResults(string path, string documentName);

        public abstract void CreatePollItem(PollItem poll, Guid documentID);

        public abstract void UpdatePollItem(PollItem poll);

        public abstract void DeletePollItem(int pollID);

        #endregion 

        #region Category

        /// <summary>
        /// Returns a bool, which implementations use to report the outcome of the create.
        /// </summary>
        public abstract bool CreateCategory(CategoryBase category);

        public abstract void DeleteCategory(string path);

        public abstract bool UpdateCategory(CategoryBase category);

        /// <summary>
        /// Implementations can map the row with PopulateCategoryFromIDataReader.
        /// </summary>
        public abstract Category GetCategory(string path);

        public abstract CategoryCollection GetCategories(string path);

        #endregion 

        #region Relationship

        /// <summary>
        /// Returns relationships as plain strings; the entry format is set by the implementation.
        /// </summary>
        public abstract StringCollection GetRelationships();

        public abstract void DeletePrimaryRelationships(string foreignPath);

        public abstract void AddRelationship(string primaryPath, string foreignPath);

        public abstract void DeleteRelationship(string primaryPath, string foreignPath);

        #region New

        /// <summary>
        /// This region and the Indexing and Hits regions sit inside the Relationship region, whose
        /// #endregion is the last one before the class closes.
        /// </summary>
        public abstract void CreateDocument(DocumentBase document);

        public abstract void DeleteDocument(Guid documentID);

        public abstract void UpdateDocument(DocumentBase document);

        /// <summary>
        /// Overload taking each field separately instead of a DocumentBase.
        /// </summary>
        public abstract void UpdateDocument(Guid documentID, string subject, string name, string path, string userName, string content, DateTime creationDate, DateTime updateDate);

        /// <summary>
        /// Documents are addressed by path plus name here, and by Guid elsewhere.
        /// </summary>
        public abstract Document GetDocument(string path, string name);

        public abstract DocumentCollection GetAllDocuments(string path);

        /// <summary>
        /// Returns one page of documents and reports the overall match count through totalRecords.
        /// </summary>
        public abstract DocumentCollection GetDocuments(
            string path,
            int pageIndex,
            int pageSize,
            SortDocumentsBy sortDocumentsBy,
            SortOrder sortOrder,
            out int totalRecords);

        /// <summary>
        /// Same paging contract, restricted to a single type id.
        /// </summary>
        public abstract DocumentCollection GetDocuments(
            string path, 
            int typeID, 
            int pageIndex,
            int pageSize, 
            SortDocumentsBy sortDocumentsBy, 
            SortOrder sortOrder, 
            out int totalRecords);

        /// <summary>
        /// Same paging contract, taking an array of type ids.
        /// </summary>
        public abstract DocumentCollection GetDocuments(
            string path,
            int[] typeID,
            int pageIndex,
            int pageSize,
            SortDocumentsBy sortDocumentsBy,
            SortOrder sortOrder,
            out int totalRecords);


        /// <summary>
        /// Pages a user's documents under a path, without sort parameters.
        /// </summary>
        public abstract DocumentCollection FindDocumentsByUserName(
            string path,
            string userName,
            int pageIndex,
            int pageSize,
            out int totalRecords);


        #endregion New

        #region Indexing

        /// <summary>
        /// Returns documents for indexing based on lastIndexCompleted and passes a creation date
        /// back through lastDocumentCreateDate.
        /// </summary>
        public abstract DocumentCollection GetIndexDocuments(string path, DateTime lastIndexCompleted, out DateTime lastDocumentCreateDate);
        
        /// <summary>
        /// Records a document against an index category path; Indexer_GetDeletedDocuments returns
        /// ids for the same kind of path.
        /// </summary>
        public abstract void Indexer_AddDocument(Guid documentID, string indexCategoryPath);

        public abstract Guid[] Indexer_GetDeletedDocuments(string indexCategoryPath);

        #endregion Indexing

        #region Hits

        /// <summary>
        /// Takes a non-generic Hashtable, so the key and value types are set only by
        /// implementations and callers.
        /// </summary>
        public abstract void SaveHits(System.Collections.Hashtable hits);

        /// <summary>
        /// Counts views of one document between the start and end dates.
        /// </summary>
        public abstract int GetViewCount(Guid documentID, DateTime start, DateTime end);

        #endregion Hits

        #endregion
    }
}
