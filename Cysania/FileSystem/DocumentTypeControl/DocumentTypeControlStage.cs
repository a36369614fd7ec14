/*
 * Web control that renders one multi-select ListBox per type column of a folder, plus one extra
 * column titled 其他. When Name is set, each list pre-selects the types the named document already
 * has. Path and Name live in ViewState and must be set before child controls are created, because
 * CreateChildControls reads both. Types then reads the user's selections back from those lists and
 * turns them into TypeInfo objects.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cysania.FileSystem;
using Cysania.Security;

namespace Cysania.FileSystem.DocumentTypeControl
{
    public class DocumentTypeControlStage : Control, INamingContainer
    {
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Path
        {
            get
            {
                object path =ViewState["Path"];
                if (path != null)
                {
                    // The stored value is passed through CheckRepairPath on every read; null is
                    // returned when Path was never set.
                    return Cysania.FileSystem.Path.CheckRepairPath(path as string);
                }
                return null;
            }
            set
            {
                ViewState["Path"] = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string Name
        {
            get
            {
                object name = ViewState["Name"];
                if (name != null)
                {
                    return name as string;
                }
                return null;
            }
            set
            {
                ViewState["Name"] = value;
            }
        }

        /// <summary>
        /// Built fresh on each read. Every child control is cast to ListBox, so a child of any
        /// other kind would throw InvalidCastException. The placeholder value "未选择" is skipped, and
        /// each other value is parsed as an integer type ID and resolved against Path.
        /// </summary>
        public TypeCollection Types
        {
            get
            {
                TypeCollection types = new TypeCollection();
                foreach (Control control in Controls)
                {
                    ListBox listBox = ((ListBox)control);
                    foreach (ListItem item in listBox.Items)
                    {
                        if (item.Selected && item.Value != "未选择")
                        {
                            TypeInfo type = TypeController.GetType(Path,int.Parse(item.Value));
                            types.Add(type);
                        }
                    }
                }
                return types;
            }
        }

        /// <summary>
        /// 为每个分类生成一个多选列表
        /// </summary>
        protected override void CreateChildControls()
        {
            /// 取得分类
            TypeColumnCollection typeColumns = TypeController.GetTypeColumns(Path);
            // An extra column with ID 0 is appended so that one more list, with the ID
            // typeControl_0, is rendered after the real columns.
            TypeColumn others = new TypeColumn();
            others.ID = 0;
            others.Path = Path; 
            others.Title = "其他";
            typeColumns.Add(others);
            

            foreach (TypeColumn typeColumn in typeColumns)
            {
                /// 生成listBox控件
                ListBox lb = new ListBox();
                lb.Rows = 5;
                lb.SelectionMode = ListSelectionMode.Multiple;
                // Deriving the ID from the column ID keeps each list distinct inside the naming
                // container; column 3 gives "typeControl_3".
                lb.ID = "typeControl_" + typeColumn.ID.ToString();
                lb.DataTextField = "name";
                lb.DataValueField = "TypeID";
                // Placeholder first item; its value "未选择" is what the Types getter ignores when
                // collecting selections.
                lb.Items.Add(new ListItem("选择" + typeColumn.Title + "分类","未选择"));
                /// 生成lb填充数据
                foreach (TypeInfo typeInfo in TypeController.GetTypes(Path,typeColumn))
                {
                    ListItem tempItem = new ListItem();
                    tempItem.Text = typeInfo.Name;
                    tempItem.Value = typeInfo.TypeID.ToString();
                    // ItemSelected loads the document again for each item, so a list with 8 types
                    // triggers 8 document lookups.
                    tempItem.Selected = ItemSelected(typeInfo.TypeID);
                    lb.Items.Add(tempItem);
                }
                ///　添加的controls集合中
                Controls.Add(lb);
           }
            ///　清除“其他” typeColumn
                typeColumns.Remove(typeColumns.Count - 1);
        }

        /// <summary>
        /// 根据文档类型判断此项是否应该选择
        /// </summary>
        private bool ItemSelected(int typeID)
        {
            /// 如果文档名称没有赋值，不选择任何项
            if (string.IsNullOrEmpty(Name)) return false;

            // A type is pre-selected only if its ID appears among the types of the document found
            // by Path and Name.
            Document document = DocumentController.GetDocument(Path, Name);
            TypeCollection types = document.GetTypes();
            foreach (TypeInfo info in types)
            {
                if (info.TypeID == typeID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
