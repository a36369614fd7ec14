using System;
using System.Data;
using Cysania.FileSystem;
using Cysania.Framework;
using Cysania.Custom;

namespace Cysania.Data
{
	/// <summary>
	/// Abstract class CategoryDataProvider
	/// </summary>
	public abstract class CategoryDataProvider
	{
		#region Constructor
			// singleton reference to the instantiated object 
            static CategoryDataProvider objProvider = null;                         
                                                 
            // constructor 
			static CategoryDataProvider()                 
            {                 
                // The provider is built once per application domain, the first time this type is
                // touched; if the lookup throws, the type fails to initialize and stays unusable.
                CreateProvider();                 
            } 
                 
            // dynamically create provider                 
            private static void CreateProvider()                 
            {                 
                // The concrete class comes from the provider configured under the key
                // "categoryData" and must derive from CategoryDataProvider, or this cast throws.
                objProvider = (CategoryDataProvider) Reflection.CreateObjectByProviderType("categoryData");                 
            }                 
                 
            // return the provider                 
            public static CategoryDataProvider Instance()                 
            {                 
                // Every caller receives the same shared instance.
                return objProvider;                 
            }                 
                                   

		protected CategoryDataProvider()
		{
		}
		#endregion

		#region Abstract methods

		 
		/// <summary>
		/// Create a new CategoryData
		/// </summary>
		public abstract bool CreateCategory(CategoryBase category);
		/// <summary>
		/// Delete a CategoryData
		/// </summary>
		public abstract void DeleteCategory(string path);
		/// <summary>
		/// Update a CategoryData
		/// </summary>
        public abstract bool UpdateCategory(CategoryBase category);
	    
		/// <summary>
		/// Returns a CategoryData object filled with the data taken from the data source
		/// </summary>
		public abstract Category GetCategory(string path);

		public abstract CategoryCollection GetCategories(string path);


        #endregion

		#region Utility methods
        
        public static Category PopulateCategoryFromIDataReader( IDataReader dr)
        {
            CustomPropertyValueCollection propertyValues = new CustomPropertyValueCollection();
            
            Category c = new Category();
            
            // CategoryID must hold a string that Guid can parse, otherwise this throws
            // FormatException.
            c.CategoryID = new Guid(Convert.ToString(dr["CategoryID"]));
            c.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            c.Name = Convert.ToString(dr["Name"]);
            c.Path = Convert.ToString(dr["Path"]);
            c.UpdateDate = Convert.ToDateTime(dr["UpdateDate"]);
            
            //get fields
            string fieldNames  = Convert.ToString(dr["PropertyNames"]);
            // Property names come as one colon-separated string. An empty string still gives an
            // array with one empty element.
            string [] fieldArray   = fieldNames.Split(new char[]{':'});
            // values of Property
            string values  = Convert.ToString(dr["PropertyValuesString"]) ;
            // the buffer holds the recordset
            byte [] buffer = null;
            // if the string of values is not empty, the binary values are read from the relative field 
            if (!String.IsNullOrEmpty ( values)){
            // bit of code to get the relative field, reading informations from the datareader and inserting into the buffer
            int iPVB           = dr.GetOrdinal("PropertyValuesBinary");      // get the index of the relative field of the datareader
            // Passing a null buffer asks the reader only for the field length, so the array can be
            // sized exactly before the second call reads the data.
            int iSizeData      = (int)  dr.GetBytes( iPVB,0,null,0,0);	// get the whole size of the record
            buffer             = new byte[iSizeData];											// create the buffer
            dr.GetBytes( iPVB,0, buffer, 0, iSizeData);}	// read the binary and store into the buffer

            else {
                 // When there are no string values the binary field is never read, and an empty
                 // buffer is passed on instead.
                 buffer         = new byte[0];}


            // init the properties
			foreach (CustomProperty p in c.Properties)
			{
                
				// A ProviderSpecific setting is resolved here: primitive types and strings are
				// stored as String, and every other type as Xml.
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

				// One value is created per property of the category, in property order, before
				// parsing fills them in.
				propertyValues.Add(new CustomPropertyValue(p));
			}

            // fill the buffers with the readed values
			CustomHelper.ParseDataFromDB(fieldArray, values, buffer, propertyValues);

	        //set value to property 
			c.SetPropertyValues(propertyValues);

            return c;
        }
		#endregion


	}

}
