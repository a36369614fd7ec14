/*
 * Extends Repeater with three extra templates. One separator template is inserted before every Nth
 * data item, one template replaces the normal item at a selected index, and one template is shown
 * when binding produces no items. InitializeItem decides for each item which of these to
 * instantiate. After the base binding, OnDataBinding rebuilds the control tree with the none
 * template and optional header and footer, then raises NoneItemsDataBound for it. SeparatorItems,
 * SelectIndex and ShowHeaderFooterOnNone are kept in view state, while the templates are set
 * declaratively as inner properties.
 */
using System;
using System.Web.Security;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace Cysania.UI.Controls
{
	/// <summary>
	/// RepeaterWraper 的摘要说明
	/// </summary>
    public class RepeaterWraper : Repeater
    {
        /// <devdoc>
        /// The template for multicast separator items
        /// </devdoc>
        private ITemplate _multicastItemSeparatorTemplate;  

        /// <devdoc>
        /// The template for the selected item
        /// </devdoc>
        private ITemplate _selectTemplate;

        /// <devdoc>
        /// The template for no items in data source
        /// </devdoc>
        private ITemplate _noneTemplate;
			
		/// <summary>
		/// 分隔符的多播模板
		/// </summary>
        [
        Browsable(false),
        DefaultValue(null),
        Description("定义如何在指定行数后显示的模板"),
        TemplateContainer(typeof(RepeaterItem)),
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public virtual ITemplate MulticastItemSeparatorTemplate
        {
            get 
            { 
                return this._multicastItemSeparatorTemplate;
            }
            set 
            { 
                this._multicastItemSeparatorTemplate = value;
            }
        }

		/// <summary>
		/// MulticastItemSeparatorTemplate模板的值
		/// </summary>
        [
        DefaultValue("1"),
        Category("Layout"),
        Description("在多少行后显示模板 MulticastItemSeparatorTemplate 的模板"),
        Bindable(true),
        ]
        public virtual int SeparatorItems
        {
            get 
            { 
                // A missing or non-positive value reads as 1, which puts the separator before
                // every item after the first.
                object o=ViewState["SeparatorItems"];
                if(o==null || (int)o<=0)
                return 1;
                else
                return (int)o;
            }
            set 
            { 
                if(value<=0)
                    throw new ArgumentOutOfRangeException("value");
                    ViewState["SeparatorItems"]=value;
            }
        }

       	
		/// <summary>
		/// 选中的模板
		/// </summary>
        [
        Browsable(false),
        DefaultValue(null),
        Description("指定索引显示的模板"),
        TemplateContainer(typeof(RepeaterItem)),
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public virtual ITemplate SelectTemplate
        {
            get 
            { 
                return this._selectTemplate;
            }
            set 
            { 
                this._selectTemplate = value;
            }
        }
		
		/// <summary>
		/// SelectTemplate模板的索引
		/// </summary>
        [
        DefaultValue("-1"),
        Category("Data"),
        Description("选中的索引行"),
        Bindable(true),
        ]
        public virtual int SelectIndex
        {
            get 
            { 
                // Unset reads as -1, meaning no item is selected; the setter accepts only
                // non-negative values.
                object o=ViewState["SelectIndex"];
                if(o==null || (int)o<0)
                return -1;
                else
                return (int)o;
            }
            set 
            { 
                if(value<0)
                    throw new ArgumentOutOfRangeException("value");
                    ViewState["SelectIndex"]=value;
            }
        }

		/// <summary>
		/// 默认模板
		/// </summary>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false),
        DefaultValue(null),
        Description("Defines the ITemplate to be used when no items are defined in the datasource."),
        ]
        public virtual ITemplate NoneTemplate
        {
            get 
            { 
                return this._noneTemplate;
            }
            set 
            { 
                this._noneTemplate = value;
            }
        }
		/// <summary>
		/// 是否在默认模板状态下显示Heard,Footer
		/// </summary>
        [
        DefaultValue(true),
        Description("当数据为空并且定义了NoneTemplate模板时是否显示头和尾模板"),
        ]
        public virtual bool ShowHeaderFooterOnNone
        {
            get 
            { 
                // When unset, the header and footer are shown around the none template.
                object o=ViewState["ShowHeaderFooterOnNone"];
                if(o!=null)
                return (bool)o;
                else
                return true;
            }
            set 
            { 
                ViewState["ShowHeaderFooterOnNone"]=value;
            }
        }

        /// <summary>
        /// <para>Overrides the base <see langword="Repeater"/>.<see langword="OnDataBinding"/> 
        ///    method. </para>
        /// </summary>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            // Items is checked after the base binding has run, so this branch fires only when the
            // data source produced no items and a none template exists.
            if(this.Items.Count==0 && NoneTemplate!=null)
            {
                // Clearing discards whatever the base binding created, such as the header and
                // footer, before the none layout is built by hand.
                this.Controls.Clear();
                if(ShowHeaderFooterOnNone && HeaderTemplate!=null)
                {
                // The header follows the base repeater's order: create, initialize, raise
                // ItemCreated, add, bind, then raise ItemDataBound.
                RepeaterItem headerItem = CreateItem (-1, ListItemType.Header);
				RepeaterItemEventArgs headerArgs = new RepeaterItemEventArgs (headerItem);
				InitializeItem (headerItem);
				OnItemCreated (headerArgs);
				this.Controls.Add (headerItem);
				headerItem.DataBind ();
				OnItemDataBound (headerArgs);
                }
				// The none item is built directly rather than through InitializeItem, so neither
				// the selected nor the separator template applies. It is never data bound;
				// NoneItemsDataBound is raised in place of ItemDataBound.
				RepeaterItem nitem = new RepeaterItem (-1, ListItemType.Item);
				RepeaterItemEventArgs nargs = new RepeaterItemEventArgs (nitem);
                NoneTemplate.InstantiateIn(nitem);
				OnItemCreated (nargs);
				this.Controls.Add (nitem);
                OnNoneItemsDataBound(nargs);
                if(ShowHeaderFooterOnNone && FooterTemplate!=null)
                {
				RepeaterItem footeritem= CreateItem (-1, ListItemType.Footer);
				RepeaterItemEventArgs footerargs = new RepeaterItemEventArgs (footeritem);
				InitializeItem (footeritem);
				OnItemCreated (footerargs);
				this.Controls.Add (footeritem);
				footeritem.DataBind ();
				OnItemDataBound (footerargs);
                }
                // Marking the children as created stops EnsureChildControls from rebuilding them
                // later in the request.
                this.ChildControlsCreated=true;

            }
        }
		/// <summary>
		/// 初始化项
		/// </summary>
        protected override void InitializeItem (RepeaterItem item)
		{
            if(item.ItemType == ListItemType.AlternatingItem || item.ItemType == ListItemType.Item)
            {
					if(SeparatorItems > 0 && MulticastItemSeparatorTemplate!=null)
					{
						// Example with SeparatorItems 3: items at indexes 3, 6 and 9 get the
						// separator. It is instantiated into the same item before its content, so
						// it renders just ahead of that item.
						if ((item.ItemIndex % SeparatorItems) == 0 && item.ItemIndex>0)
						{
							MulticastItemSeparatorTemplate.InstantiateIn(item);
						}
					}
                    if(SelectTemplate!=null)
                    {
                        if(SelectIndex > -1)
                        {
					        // The selected template replaces the item's normal content. Returning
					        // skips the base call, which would otherwise add ItemTemplate or
					        // AlternatingItemTemplate; a separator added above still stays.
					        if (item.ItemIndex == SelectIndex)
					        {
						        SelectTemplate.InstantiateIn(item);
                                return;
					        }
                        }
                    }
            }
			// Header, footer, separator and unselected items get the base repeater's usual
			// templates.
			base.InitializeItem (item);
		}        
		
		/// <summary>
		/// Occurs when the repeater is rendering a none item.
	    /// <para>Indicates that the repeater is rendering none item.</para>
		/// </summary>                
        public event RepeaterItemEventHandler NoneItemsDataBound
        {
            add
            {
                Events.AddHandler(EventNoneItemsDataBound, value);
            }
            remove
            {
                Events.RemoveHandler(EventNoneItemsDataBound, value);
            }
        }

		/// <summary>
		/// A single static key shared by all instances identifies this event's handlers in the
		/// Events list.
		/// </summary>
		private static readonly object EventNoneItemsDataBound = new object();

		/// <summary>
		/// Raises the <see cref="RepeaterWraper.NoneItemsDataBound"/> event.
		/// <para>This allows you to provide custom processing for 
		/// none item rendering.
		/// </para>
		/// </summary> 
        protected virtual void OnNoneItemsDataBound(RepeaterItemEventArgs e)
        {
            // Handlers are stored in the control's Events list under the static key, and the event
            // is raised only if at least one is attached.
            RepeaterItemEventHandler handler = (RepeaterItemEventHandler) Events[EventNoneItemsDataBound];
            if(handler!=null) handler(this, e);
        }

    }
}
