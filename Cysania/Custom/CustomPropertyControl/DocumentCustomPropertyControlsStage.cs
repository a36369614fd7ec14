/*
 * Renders the custom property editors for a path or a single document and collects their edited
 * values. CreateChildControls makes one placeholder per property column. It then builds each
 * property's editor from its control XML and configured editor type, names it after the property,
 * and puts it in its column's footer panel, or directly on this control when no column matches.
 * The Values getter walks the same tree, matches each editor's ID back to a property and asks the
 * editor type to read it. Path and Name are kept in view state and choose which properties and
 * values are used.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cysania.Custom;
using Cysania.FileSystem;
using System.ComponentModel;

namespace Cysania.Custom.CustomPropertyControl
{
    /// <summary>
    /// INamingContainer scopes the child IDs, so the property names used as editor IDs need only be
    /// unique within this control.
    /// </summary>
    public class DocumentCustomPropertyControlsStage : Control, INamingContainer
    {
        /// <summary>
        /// 文档的路径
        /// </summary>
        [DefaultValue(""), Bindable(true), Category("Appearance")]
        public string Path {
            get
            {
                // Returns null when Path was never set; otherwise the stored path passes through
                // CheckRepairPath on every read.
                object pathObj = ViewState["Path"];
                if (pathObj != null)
                    return Cysania.FileSystem.Path.CheckRepairPath(pathObj as string);
                else
                    return null;
            }
            set { ViewState["Path"] = value; } 
        }
        /// <summary>
        ///文档的名称
        /// </summary>
        [DefaultValue(""), Bindable(true), Category("Appearance")]
        public string Name {
            get
            {
                object nameObj = ViewState["Name"];
                if (nameObj != null)
                    return (nameObj as string);
                else
                    return null;
            }
            set { ViewState["Name"] = value; }
        }

       
        protected override void CreateChildControls()
        {
            CustomPropertyControlCollection controls = GetCustomPropertyControls();
            CustomPropertyValueCollection values = GetCustomPropertyValues();
            PropertyColumnCollection columns = GetPropertyColumns();

            foreach (PropertyColumn item in columns)
            {
                // Each column placeholder holds the header panel at index 0 and the footer panel
                // at index 1; editors are later added to the footer, and Values reads them from
                // Controls[1].
                PlaceHolder preStage = new PlaceHolder();
                Panel preStageHeader = new Panel();//链接预展的标题栏
                Literal headerLiteral = new Literal();
                
                headerLiteral.Text = item.Title;
                // The ID "propertyColumn-" plus the column Id is rebuilt from PropertyColumnID
                // when placing editors, and Values uses this prefix to tell column placeholders
                // from editors.
                preStage.ID = "propertyColumn-" + item.Id.ToString();
                preStageHeader.CssClass = "propertyColumnHeader";
                preStageHeader.Controls.Add(headerLiteral);

                Panel preStageFooter = new Panel();
                preStageFooter.CssClass = "propertyColumnFooter";

                preStage.Controls.Add(preStageHeader);
                preStage.Controls.Add(preStageFooter);
                this.Controls.Add(preStage);
            }


            // Columns are created before editors because each editor is placed by finding its
            // column placeholder.
            foreach (CustomPropertyControlInfo controlInfo in controls)
            {
                CustomProperty property = this.GetPropertyByControlInfo(controlInfo);
                System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                xml.LoadXml(controlInfo.ControlXMLData);
                System.Xml.XmlNode XmlControlObj = xml.SelectSingleNode("CustomPropertyControl");
                foreach (ConfigControl config in ControlConfiguration.GetControlConfiguration().Controls)
                {
                    // Editor types are matched by controlName ignoring case, and each matching
                    // configuration entry builds an editor.
                    if (config.ControlName.ToLower() == XmlControlObj.Attributes["controlName"].Value.ToLower())
                    {
                        // The configured type name is loaded with Type.GetType and instantiated
                        // through its parameterless constructor.
                        ICustomPropertyControl propertyControl = Activator.CreateInstance(System.Type.GetType(config.ControlType)) as ICustomPropertyControl;
                        // The current value is passed as text; with no Name set it comes from a
                        // fresh CustomPropertyValue, otherwise from the stored document.
                        Control control = propertyControl.Constructor(XmlControlObj, values[property.Name].PropertyValue.ToString());
                        // The editor's ID is the property name, and Values relies on this to find
                        // which property an editor belongs to, so the two must stay in step.
                        control.ID = property.Name;
                        PlaceHolder stage = (PlaceHolder)this.FindControl("propertyColumn-" + property.PropertyColumnID.ToString());
                        // A property whose column has no placeholder is added straight to this
                        // control, where Values still picks it up as a top-level editor.
                        if (stage == null)
                        {
                            this.Controls.Add(control);
                        }
                        else
                        {
                            stage.Controls[1].Controls.Add(control);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Writes each editor's current input into a Clone of the fetched values and returns it.
        /// Example: a date editor named after property X is passed back to CPCDateControl.GetValue,
        /// which reads its text box.
        /// </summary>
        public CustomPropertyValueCollection Values
        {
            get
            {
                CustomPropertyValueCollection values = GetCustomPropertyValues();
                CustomPropertyValueCollection newValues = (CustomPropertyValueCollection)values.Clone();
                
                // The editors are gathered into a list and stay on the page, so a later render or
                // read still finds them.
                System.Collections.Generic.List<Control> editors = new System.Collections.Generic.List<Control>();
                Control[] controls = new Control[this.Controls.Count];
                this.Controls.CopyTo(controls, 0);
                foreach (Control control in controls)
                {
                    // Column placeholders are recognised by their ID prefix and type, and their
                    // footer children are the editors; any other top-level child is itself an
                    // editor placed without a column.
                    if (control.ID != null && control.ID.StartsWith("propertyColumn-") && control is PlaceHolder)
                    {
                        Control[] subControls = new Control[control.Controls[1].Controls.Count];
                        control.Controls[1].Controls.CopyTo(subControls, 0);
                        for(int i=0;i<subControls.Length;i++)
                        {
                            editors.Add(subControls[i]);
                        }
                    }
                    else
                    {
                        editors.Add(control);
                    }

                    
                }
                
                
                foreach (Control item in editors)
                {

                    // The control infos are fetched again for every editor and scanned for the one
                    // whose property name equals the editor ID.
                    CustomPropertyControlCollection propertyControls = GetCustomPropertyControls();
                    foreach (CustomPropertyControlInfo controlInfo in propertyControls)
                    {

                        if (this.GetPropertyByControlInfo(controlInfo).Name == item.ID)
                        {
                            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                            xml.LoadXml(controlInfo.ControlXMLData);
                            System.Xml.XmlNode XmlControlObj = xml.SelectSingleNode("CustomPropertyControl");
                            foreach (ConfigControl config in ControlConfiguration.GetControlConfiguration().Controls)
                            {
                                if (config.ControlName.ToLower() == XmlControlObj.Attributes["controlName"].Value.ToLower())
                                {
                                    ICustomPropertyControl propertyControl = Activator.CreateInstance(System.Type.GetType(config.ControlType)) as ICustomPropertyControl;
                                    // The break stops after the first configuration whose name
                                    // matches, so one value is read per matching control info.
                                    newValues[item.ID].PropertyValue = propertyControl.GetValue(item);
                                    break;
                                }
                            }
                        }
                    }
                }
                return newValues;
            }
        }


        /// <summary>
        /// 根据直接在文档中存储的
        /// </summary>
        /// <returns></returns>
        private CustomPropertyValueCollection GetCustomPropertyValues()
        {
            // With Name set, values come from the stored document at Path; without it, each
            // property of Path gets a new CustomPropertyValue, so editors start from whatever that
            // constructor holds.
            if (!string.IsNullOrEmpty(Name))
            {
                //如果使用了文件名参数，则不再使用传进的属性名
                Document document = DocumentController.GetDocument(Path, Name);
                return document.PropertyValues;
            }
            else
            {
                CustomPropertyCollection customProperties = GetCustomProperties();
                CustomPropertyValueCollection customPropertyValues = new CustomPropertyValueCollection();
                foreach (CustomProperty item in customProperties)
                {
                    CustomPropertyValue tmpValue = new CustomPropertyValue(item);
                    customPropertyValues.Add(tmpValue);
                }
                return customPropertyValues;
            }
        }

        private CustomPropertyCollection GetCustomProperties()
        {
            return DocumentCustomPropertyController.Instance().GetCustomProperties(this.Path);
        }

        /// <summary>
        /// Keeps only control infos whose CustomPropertyID belongs to a property of this path, in
        /// property order, so a property with two infos contributes both.
        /// </summary>
        private CustomPropertyControlCollection GetCustomPropertyControls()
        {
            CustomPropertyControlCollection tmpControlInfos = new CustomPropertyControlCollection();
            CustomPropertyControlCollection controlInfos = CustomPropertyControlController.GetCustomPropertyControls(Path);
            foreach (CustomProperty property in GetCustomProperties())
            {
                foreach (CustomPropertyControlInfo controlInfo in controlInfos)
                {
                    if (controlInfo.CustomPropertyID == property.CustomPropertyID)
                    {
                        tmpControlInfos.Add(controlInfo);
                    }
                }
            }
            return tmpControlInfos;
        }
        /// <summary>
        /// Scans every property without stopping, so the last one with a matching CustomPropertyID
        /// wins; returns null when none matches.
        /// </summary>
        private CustomProperty GetPropertyByControlInfo(CustomPropertyControlInfo controlInfo)
        {
            CustomProperty property = null;
            foreach (CustomProperty item in GetCustomProperties())
            {
                if (controlInfo.CustomPropertyID == item.CustomPropertyID)
                {
                    property = item;
                }
            }
            return property;
        }

        private PropertyColumnCollection GetPropertyColumns()
        {
            return DocumentCustomPropertyController.Instance().GetPropertyColumns(Path);
        }

    }
}
