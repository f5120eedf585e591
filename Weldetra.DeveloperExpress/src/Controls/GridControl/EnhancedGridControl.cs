/*
 * Adds a right-click menu to a DevExpress grid for saving, loading, deleting and resetting named
 * layouts, which are stored through a Layouts data-access object, and also for editing columns,
 * printing and exporting. When designer initialization ends, OnEndInit fixes a layout key.
 * LoadLayouts then records the view's starting layout and column edit flags, fetches the saved
 * layouts for the user, machine and layout keys, applies the one marked default and builds the
 * Load and Delete submenus. m_layouts and m_currentCustomization are shared state: saving,
 * deleting and changing the default update them and rebuild the submenus, and MenuOpening reads
 * them with Options to show or hide items. Each path that restores a layout then calls
 * ValidateEditors, so the edit flags recorded at load time override those in the restored layout.
 * Printing and export create their components on first use and raise events that let the host add
 * headers and footers or supply export settings.
 */
using Weldetra.DeveloperExpress.BusinessObjects;
using Weldetra.DeveloperExpress.DataAccess;
using Weldetra.DeveloperExpress.Dialogs;
using Weldetra.Framework.BaseObjects;
using Weldetra.Framework.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.ComponentModel;
using MessageBox = Weldetra.DeveloperExpress.Dialogs.MessageBox;
using SortOrder = Weldetra.Framework.Enums.SortOrder;

namespace Weldetra.DeveloperExpress.Controls.GridControl
{
#region EnhancedGridControl
  /// <summary>
  /// This contains the enhanced GridControl.  It includes several additional properties and methods.
  /// </summary>
  public class EnhancedGridControl : DevExpress.XtraGrid.GridControl
  {
    /// <summary>
    /// Per-grid switches for layouts, editing, printing and export. SetupGlobalOptions runs in the
    /// constructor and acts on the object created here, as it stands at that moment.
    /// </summary>
    private EnhancedGridOptions m_options = new EnhancedGridOptions();

    /// <summary>
    /// The saved layouts for this grid. LoadCustomizations fills it with Assign, CreateSubMenus
    /// sorts it in place by title, and each submenu item's Tag refers to one of its elements.
    /// </summary>
    private LayoutCollection m_layouts = new LayoutCollection();
    /// <summary>
    /// The layout most recently applied from a menu, applied as the default, or saved. It stays
    /// null until one of those happens, and while it is null Save Layout and Save Layout as Default
    /// do nothing.
    /// </summary>
    private Layout m_currentCustomization;

    /// <summary>
    /// The constructor and OnEndInit catch exceptions and store ex.ToString() here instead of
    /// rethrowing, so a failed setup shows only through ErrorMessage.
    /// </summary>
    private string m_errorMessage;

    /// <summary>
    /// Full-layout bytes of the main view, taken by LoadLayouts before any saved layout is applied.
    /// ResetLayout restores them. The field stays null until LoadLayouts gets past its early
    /// returns, and until then Reset Layout does nothing.
    /// </summary>
    private byte[] m_defaultLayout = null;

    /// <summary>
    /// Maps each column field name to its AllowEdit value as captured in LoadLayouts.
    /// ValidateEditors writes these values back after a layout restore.
    /// </summary>
    private BaseGenericDictionary<string, bool> m_columnEditingList = new BaseGenericDictionary<string, bool>();

    /// <summary>
    /// Text of the last exception caught by the constructor or OnEndInit. It is null unless one was
    /// caught or a caller set it.
    /// </summary>
    public string ErrorMessage
    {
      get
      {
        return m_errorMessage;
      }
      set
      {
        m_errorMessage = value;
      }
    }

    /// <summary>
    /// Shown as an expandable node in the property grid, and the designer serializes its
    /// sub-properties rather than replacing the object.
    /// </summary>
    [Category("Weldetra"), Description("Options")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public EnhancedGridOptions Options
    {
      get
      {
        return m_options;
      }
      set
      {
        m_options = value;
      }
    }

    /// <summary>
    /// Wraps PrintableComponentLink1, which is null until the first print or export creates it.
    /// PrintData and ExportData create new components only when it is null, so a link assigned here
    /// is used in their place.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PrintableComponentLink GridPrintableComponentLink
    {
      get
      {
        return PrintableComponentLink1;
      }
      set
      {
        PrintableComponentLink1 = value;
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public LayoutCollection Layouts
    {
      get
      {
        return m_layouts;
      }
      set
      {
        // A null assignment is ignored, so m_layouts is never set to null through this property.
        if(value == null)
        {
          return;
        }

        m_layouts = value;
        // Reloads right away. If the options allow loading, LoadLayouts takes a new reset snapshot
        // of the view as it is now and assigns the looked-up layouts into the collection just set.
        LoadLayouts();
      }
    }

    /// <summary>
    /// Setting this does not restore the layout into the view. It only changes what Save Layout
    /// overwrites and which title the menu labels show.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Layout CurrentCustomization
    {
      get
      {
        return m_currentCustomization;
      }
      set
      {
        m_currentCustomization = value;
      }
    }

    /// <summary>
    /// The order matters: WireUpEvents subscribes to the menu items that CreateMenus creates. Any
    /// exception is stored in m_errorMessage, and the remaining steps are skipped.
    /// </summary>
    public EnhancedGridControl()
    {
      try
      {
        CreateMenus();
        WireUpEvents();
        SetupGlobalOptions();
      }
      catch(Exception ex)
      {
        m_errorMessage = ex.ToString();
      }
    }

    /// <summary>
    /// When UseGlobalSecurity is true, the seven permission flags are overwritten with the values
    /// from GlobalOptions.GridSecurity. Otherwise the per-grid values are left as they are.
    /// </summary>
    private void SetupGlobalOptions()
    {
      if(Options.UseGlobalSecurity == true)
      {
        Options.AllowLayoutLoading = GlobalOptions.GridSecurity.AllowLayoutLoading;
        Options.AllowLayoutSaving = GlobalOptions.GridSecurity.AllowLayoutSaving;
        Options.AllowLayoutDeleting = GlobalOptions.GridSecurity.AllowLayoutDeleting;

        Options.AllowAdvancedGridSettings = GlobalOptions.GridSecurity.AllowAdvancedGridSettings;
        Options.AllowColumnEditing = GlobalOptions.GridSecurity.AllowColumnEditing;

        Options.AllowExporting = GlobalOptions.GridSecurity.AllowExporting;
        Options.AllowPrinting = GlobalOptions.GridSecurity.AllowPrinting;
      }
    }

    #region Events

    /// <summary>
    /// Load Layout and Delete Layout get no click handler, because the items CreateSubMenus puts
    /// under them carry their own LoadCustomizationMenuClick and DeleteCustomizationMenuClick
    /// handlers.
    /// </summary>
    private void WireUpEvents()
    {
      this.ExportToolStripMenuItem.Click += new System.EventHandler(this.ExportToolStripMenuItem_Click);
      this.PrintToolStripMenuItem.Click += new System.EventHandler(this.PrintToolStripMenuItem_Click);

      this.EditColumnsToolStripMenuItem.Click += new System.EventHandler(this.EditColumnsToolStripMenuItem_Click);
      this.AdvancedConfigurationToolStripMenuItem.Click += new System.EventHandler(this.AdvancedConfigurationToolStripMenuItem_Click);

      this.SaveNewLayoutToolStripMenuItem.Click += new System.EventHandler(SaveNewLayoutToolStripMenuItem_Click);
      this.SaveLayoutToolStripMenuItem.Click += new System.EventHandler(SaveLayoutToolStripMenuItem_Click);
      this.SaveLayoutAsDefaultToolStripMenuItem.Click += new System.EventHandler(SaveLayoutAsDefaultToolStripMenuItem_Click);
      this.ResetLayoutToolStripMenuItem.Click += new System.EventHandler(ResetLayoutToolStripMenuItem_Click);

      // Opening recomputes item visibility and labels every time the menu is shown, so changes to
      // Options or to the layouts take effect on the next right-click.
      this.ContextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(MenuOpening);
      this.ContextMenuStrip1.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(MenuClosed);
      this.ContextMenuStrip1.Closing += new ToolStripDropDownClosingEventHandler(MenuClosing);
    }

    private void ResetLayoutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ResetLayout();
    }

    /// <summary>
    /// Restores the snapshot taken by LoadLayouts into DefaultView. m_currentCustomization is not
    /// changed, so a later Save Layout writes the reset layout over the current saved layout.
    /// </summary>
    public void ResetLayout()
    {
      MemoryStream retVal = null;

      if(m_defaultLayout == null)
      {
        return;
      }

      retVal = new MemoryStream();
      retVal.Write(m_defaultLayout, 0, m_defaultLayout.Length);
      // Write leaves the stream position at the end, so it is moved back to the start before
      // RestoreLayoutFromStream reads from it.
      retVal.Seek(0, SeekOrigin.Begin);

      this.DefaultView.RestoreLayoutFromStream(retVal, OptionsLayoutBase.FullLayout);
      // The restored layout may carry different AllowEdit flags, so the recorded ones are applied
      // again.
      ValidateEditors();
    }

    #endregion

    #region Override

    /// <summary>
    /// Runs once designer initialization has finished. At design time it returns early, so no
    /// layout key is fixed and no database lookup happens in the designer.
    /// </summary>
    protected override void OnEndInit()
    {
      base.OnEndInit();

      if(this.IsDesignMode)
      {
        return;
      }

      try
      {
        if(Options.CustomLayoutKey == null || Options.CustomLayoutKey == "")
        {
          // Fixes the key once, so later calls to GetLayoutKey return this stored value instead of
          // rebuilding it from the current parent chain. For example, grid "grid1" in panel
          // "panel1" on form "OrderForm" gives "Grid.OrderForm.panel1.grid1".
          Options.CustomLayoutKey = GetLayoutKey();
        }

        LoadLayouts();
      }
      catch(Exception ex)
      {
        m_errorMessage = ex.ToString();
      }
    }

    /// <summary>
    /// Creates the main view by its registered name. RegisterAvailableViewsCore adds
    /// EnhancedGridViewInfoRegistrator to the base registrations.
    /// </summary>
    protected override BaseView CreateDefaultView()
    {
      return this.CreateView("EnhancedGridView");
    }

    protected override void RegisterAvailableViewsCore(DevExpress.XtraGrid.Registrator.InfoCollection collection)
    {
      base.RegisterAvailableViewsCore(collection);
      collection.Add(new EnhancedGridViewInfoRegistrator());
    }

    #endregion

    #region Menus

    /// <summary>
    /// Builds the context menu in code and makes it the grid's ContextMenuStrip. The Load and
    /// Delete items start with no children, and CreateSubMenus fills them later.
    /// </summary>
    private void CreateMenus()
    {
      this.ContextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip();
      this.SaveNewLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.SaveLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.SaveLayoutAsDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.LoadLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.DeleteLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.AdvancedConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.EditColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.ExportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.PrintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      ResetLayoutToolStripMenuItem = new ToolStripMenuItem();
      // The array order is the menu order: save items, load, separator, delete, separator,
      // advanced configuration, edit columns, separator, export, print, separator, reset.
      this.ContextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SaveNewLayoutToolStripMenuItem,
            this.SaveLayoutToolStripMenuItem,
            this.SaveLayoutAsDefaultToolStripMenuItem,
            this.LoadLayoutToolStripMenuItem,
            this.ToolStripSeparator1,
            this.DeleteLayoutToolStripMenuItem,
            this.ToolStripSeparator2,
            this.AdvancedConfigurationToolStripMenuItem,
            this.EditColumnsToolStripMenuItem,
            this.ToolStripSeparator3,
            this.ExportToolStripMenuItem,
            this.PrintToolStripMenuItem,
            this.ToolStripSeparator4,
            this.ResetLayoutToolStripMenuItem
      });
      this.ContextMenuStrip1.Name = "ContextMenuStrip1";
      this.ContextMenuStrip1.Size = new System.Drawing.Size(198, 114);
      // 
      // SaveNewLayoutToolStripMenuItem
      // 
      this.SaveNewLayoutToolStripMenuItem.Name = "SaveNewLayoutToolStripMenuItem";
      this.SaveNewLayoutToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.SaveNewLayoutToolStripMenuItem.Text = "Save New Layout...";
      // 
      // SaveLayoutToolStripMenuItem
      // 
      this.SaveLayoutToolStripMenuItem.Name = "SaveLayoutToolStripMenuItem";
      this.SaveLayoutToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.SaveLayoutToolStripMenuItem.Text = "Save Layout";
      // 
      // SaveLayoutAsDefaultToolStripMenuItem
      // 
      this.SaveLayoutAsDefaultToolStripMenuItem.Name = "SaveLayoutAsDefaultToolStripMenuItem";
      this.SaveLayoutAsDefaultToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.SaveLayoutAsDefaultToolStripMenuItem.Text = "Save Layout as Default";
      // 
      // LoadLayoutToolStripMenuItem
      // 
      this.LoadLayoutToolStripMenuItem.Name = "LoadLayoutToolStripMenuItem";
      this.LoadLayoutToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.LoadLayoutToolStripMenuItem.Text = "Load Layout";
      // 
      // DeleteLayoutToolStripMenuItem
      // 
      this.DeleteLayoutToolStripMenuItem.Name = "DeleteLayoutToolStripMenuItem";
      this.DeleteLayoutToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
      this.DeleteLayoutToolStripMenuItem.Text = "Delete Layout";
      // 
      // ToolStripSeparator1
      // 
      this.ToolStripSeparator1.Name = "ToolStripSeparator1";
      this.ToolStripSeparator1.Size = new System.Drawing.Size(194, 6);
      // 
      // AdvancedConfigurationToolStripMenuItem
      // 
      this.AdvancedConfigurationToolStripMenuItem.Name = "AdvancedConfigurationToolStripMenuItem";
      this.AdvancedConfigurationToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
      this.AdvancedConfigurationToolStripMenuItem.Text = "Advanced Configuration...";
      // 
      // ToolStripSeparator2
      // 
      this.ToolStripSeparator2.Name = "ToolStripSeparator2";
      this.ToolStripSeparator2.Size = new System.Drawing.Size(198, 6);
      // 
      // EditColumnsToolStripMenuItem
      // 
      this.EditColumnsToolStripMenuItem.Name = "EditColumnsToolStripMenuItem";
      this.EditColumnsToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
      this.EditColumnsToolStripMenuItem.Text = "Edit Columns...";
      // 
      // ToolStripSeparator3
      // 
      this.ToolStripSeparator3.Name = "ToolStripSeparator3";
      this.ToolStripSeparator3.Size = new System.Drawing.Size(198, 6);
      // 
      // ExportToolStripMenuItem
      // 
      this.ExportToolStripMenuItem.Name = "ExportToolStripMenuItem";
      this.ExportToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
      this.ExportToolStripMenuItem.Text = "Export...";
      // 
      // PrintToolStripMenuItem
      // 
      this.PrintToolStripMenuItem.Name = "PrintToolStripMenuItem";
      this.PrintToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
      this.PrintToolStripMenuItem.Text = "Print...";
      // 
      // ToolStripSeparator4
      // 
      this.ToolStripSeparator4.Name = "ToolStripSeparator4";
      this.ToolStripSeparator4.Size = new System.Drawing.Size(198, 6);
      // 
      // ResetLayoutToolStripMenuItem
      // 
      this.ResetLayoutToolStripMenuItem.Name = "ResetLayoutToolStripMenuItem";
      this.ResetLayoutToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
      this.ResetLayoutToolStripMenuItem.Text = "Reset Layout";
      // 
      // ContextMenuStrip
      // 
      this.ContextMenuStrip = this.ContextMenuStrip1;

    }

    /// <summary>
    /// Menu items created by CreateMenus. They are internal, so other code in the assembly can
    /// reach them.
    /// </summary>
    internal ToolStripMenuItem LoadLayoutToolStripMenuItem;
    internal ToolStripMenuItem SaveLayoutAsDefaultToolStripMenuItem;
    internal ToolStripMenuItem SaveLayoutToolStripMenuItem;
    internal ToolStripMenuItem SaveNewLayoutToolStripMenuItem;
    internal ToolStripSeparator ToolStripSeparator1;
    internal ToolStripMenuItem DeleteLayoutToolStripMenuItem;
    internal ToolStripSeparator ToolStripSeparator2;
    internal ToolStripMenuItem AdvancedConfigurationToolStripMenuItem;
    internal ToolStripMenuItem EditColumnsToolStripMenuItem;
    internal ToolStripSeparator ToolStripSeparator3;
    internal ToolStripMenuItem ExportToolStripMenuItem;
    internal ToolStripMenuItem PrintToolStripMenuItem;
    internal ToolStripSeparator ToolStripSeparator4;
    internal ToolStripMenuItem ResetLayoutToolStripMenuItem;
    /// <summary>
    /// The printing components are created only by CreatePrintingComponents, on the first print or
    /// export, and stay null until then.
    /// </summary>
    internal PrintingSystem PrintingSystem1;
    internal PrintableComponentLink PrintableComponentLink1;
    internal ContextMenuStrip ContextMenuStrip1;

    #endregion

    #region Layout

    /// <summary>
    /// This loads the layouts from the database if they are not populated already.
    /// </summary>
    /// <remarks></remarks>
    public void LoadLayouts()
    {
      // Every early return here also skips the reset snapshot, the edit-flag capture and the
      // submenu build, so Reset Layout and the Load and Delete submenus stay empty.
      if (Options.AutomaticLayoutLoading == false || Options.AllowLayoutLoading == false)
      {
        return;
      }

      if(m_layouts == null)
      {
        return;
      }

      if(this.MainView == null)
      {
        return;
      }

      MemoryStream ms = new MemoryStream();

      // Captures the main view before any saved layout is applied, and ResetLayout restores this
      // capture. A later call, for example through the Layouts setter, replaces the snapshot with
      // whatever layout is showing at that time.
      this.MainView.SaveLayoutToStream(ms, OptionsLayoutBase.FullLayout);
      ms.Seek(0, SeekOrigin.Begin);

      m_defaultLayout = ms.ToArray();

      // Requires MainView to be a GridView. Any other view type makes this cast throw.
      DevExpress.XtraGrid.Views.Grid.GridView view = (DevExpress.XtraGrid.Views.Grid.GridView)this.MainView;

      foreach (DevExpress.XtraGrid.Columns.GridColumn col in view.Columns)
      {
        // Records only columns with a non-empty ColumnEditName. The ContainsKey check keeps the
        // first value for each field name, so repeated calls do not replace the original flags
        // with ones changed by a restored layout.
        if(col.ColumnEditName != "")
        {
          if(m_columnEditingList.ContainsKey(col.FieldName) == false)
          {
            m_columnEditingList.Add(col.FieldName, col.OptionsColumn.AllowEdit);
          }
        }
      }

      // The order matters: the default can be applied only after the list is fetched, and the
      // submenus are built last so they show the final titles and default marks.
      LoadCustomizations();
      LoadDefaultCustomization();
      CreateSubMenus();
    }

    /// <summary>
    /// This loads the layouts for the grid.
    /// </summary>
    /// <remarks></remarks>
    protected virtual void LoadCustomizations()
    {
      // Looks up the saved layouts from the database. An empty user or machine key falls back to
      // the global key, and each of the two is used as a filter only when the result is non-empty.
      // The layout key is always used as a filter. Exceptions are shown in a message box and not
      // rethrown.
      try
      {

        BaseResult retVal = null;
        Layouts da = null;

        string userKey = Options.UserKey;
        string machineKey = Options.MachineKey;

        // With no valid connection, the method returns without a message and m_layouts keeps its
        // current contents.
        if(GlobalOptions.CurrentConnection.IsValid() == false)
        {
          return;
        }

        da = new Layouts(GlobalOptions.CurrentConnection);

        //if these are blank, then we will set them to the global values
        if (userKey == "")
        {
          userKey = GlobalOptions.LayoutUserKey;
        }

        if (machineKey == "")
        {
          machineKey = GlobalOptions.LayoutMachineKey;
        }

        if(userKey != "")
        {
          da.SearchParameters.Set("UserKey", userKey);
        }

        if(machineKey != "")
        {
          da.SearchParameters.Set("MachineKey", machineKey);
        }


        da.SearchParameters.Set("LayoutKey", GetLayoutKey());
        retVal = da.Lookup();

        // Only ResultsAreInvalid is reported. Any other result type goes on to cast Data to a
        // LayoutCollection and assign it.
        if(retVal.ResultType == BaseResult.ResultTypes.ResultsAreInvalid)
        {
          MessageBox.Show(retVal);
          return;
        }

        m_layouts.Assign((LayoutCollection)retVal.Data);
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex);
      }
    }

    /// <summary>
    /// Shares the GridView precondition of LoadLayouts. Only columns recorded in
    /// m_columnEditingList are touched, and other columns keep whatever AllowEdit the restored
    /// layout gave them.
    /// </summary>
    private void ValidateEditors()
    {
      DevExpress.XtraGrid.Views.Grid.GridView view = (DevExpress.XtraGrid.Views.Grid.GridView)this.MainView;
      bool columnEditable = false;

      foreach (DevExpress.XtraGrid.Columns.GridColumn col in view.Columns)
      {
        if(m_columnEditingList.ContainsKey(col.FieldName) == true)
        {
          columnEditable = m_columnEditingList[col.FieldName];

          if(col.OptionsColumn.AllowEdit != columnEditable)
          {
            col.OptionsColumn.AllowEdit = columnEditable;
          }
        }
      }
    }
    
    /// <summary>
    /// This finds the default layout and loads it.  If no default layout,
    /// then it does nothing.
    /// </summary>
    /// <remarks></remarks>
    private void LoadDefaultCustomization()
    {
      // Applies the first layout in m_layouts whose DefaultLayout is true and stops there. If none
      // is marked default, the view keeps its current layout and m_currentCustomization is
      // unchanged.
      Layout loadedCustomization;
      MemoryStream ms = new MemoryStream();

      if( m_layouts == null || m_layouts.Count == 0)
      {
        return;
      }

      foreach (Layout customization in m_layouts)
      {
        if(customization.DefaultLayout == true)
        {
          // A layout not yet in the Loaded state is fetched by LayoutID and copied into the same
          // object. If that fetch fails, the layout's existing LayoutData is restored anyway.
          if(customization.LoadedState != BaseClass.LoadedStates.Loaded)
          {
            loadedCustomization = LoadCustomization(customization);

            if(loadedCustomization != null)
            {
              customization.Assign(loadedCustomization);
            }
          }

          ms.Write(customization.LayoutData, 0, customization.LayoutData.Length);
          ms.Seek(0, SeekOrigin.Begin);

          this.DefaultView.RestoreLayoutFromStream(ms, OptionsLayoutBase.FullLayout);
          ValidateEditors();
          m_currentCustomization = customization;
          break;
        }
      }
    }

    /// <summary>
    /// This loads the passed in layout
    /// </summary>
    /// <param name="p_customization"></param>
    /// <returns></returns>
    /// <remarks></remarks>
    private Layout LoadCustomization(Layout p_customization)
    {
      // Fetches one layout by LayoutID on the current connection. On ResultsAreInvalid it shows
      // the result and returns null, and every caller checks for null before using the value.
      BaseResult retVal = null;
      Layouts da = new Layouts(GlobalOptions.CurrentConnection);
      Layout lay = null;

      retVal = da.Load(p_customization.LayoutID);
      if (retVal.ResultType == BaseResult.ResultTypes.ResultsAreInvalid)
      {
        MessageBox.Show(retVal);
        return null;
      }
      else
      {
        lay = (Layout)retVal.Data;
        return lay;
      }
    }

    /// <summary>
    /// This creates the submenus for the various customizations.
    /// </summary>
    /// <remarks></remarks>
    private void CreateSubMenus()
    {
      // Rebuilds both submenus from scratch. Each layout gets one Load entry and one Delete entry,
      // and both Tags point to the same Layout object.
      ToolStripMenuItem current = null;

      LoadLayoutToolStripMenuItem.DropDownItems.Clear();
      DeleteLayoutToolStripMenuItem.DropDownItems.Clear();

      // Sorts m_layouts itself, not just the menu, so collection order is by title ascending after
      // the first build.
      m_layouts.Sort("LayoutTitle", SortOrder.Ascending);

      foreach (Layout customization in m_layouts)
      {
        current = new ToolStripMenuItem(customization.LayoutTitle, null, LoadCustomizationMenuClick);

        if (customization.DefaultLayout == true)
        {
          // The label gets a suffix, for example "Wide (Default)"; the layout's title is not
          // changed.
          current.Text += " (Default)";
        }

        current.Tag = customization;
        this.LoadLayoutToolStripMenuItem.DropDownItems.Add(current);

        current = new ToolStripMenuItem(customization.LayoutTitle, null, DeleteCustomizationMenuClick);

        if (customization.DefaultLayout == true)
        {
          current.Text += " (Default)";
        }

        current.Tag = customization;
        this.DeleteLayoutToolStripMenuItem.DropDownItems.Add(current);
      }
    }

    /// <summary>
    /// This loads the selected customization.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <remarks></remarks>
    private void LoadCustomizationMenuClick(object sender, EventArgs e)
    {
      // Applies the Layout stored in the clicked item's Tag. The Tag refers to the element in
      // m_layouts, so loading it in place means later clicks skip the database.
      Layout current, loadedCustomization;
      MemoryStream ms = new MemoryStream();

      if (!(sender is ToolStripMenuItem))
      {
        return;
      }

      if (((ToolStripMenuItem)sender).Tag == null)
      {
        return;
      }

      current = (Layout)((ToolStripMenuItem)sender).Tag;

      try
      {
        if (current.LoadedState != BaseClass.LoadedStates.Loaded)
        {
          loadedCustomization = LoadCustomization(current);
          // If the fetch failed (the message was already shown), the view keeps its current layout
          // and the current customization is unchanged.
          if (loadedCustomization == null)
          {
            return;
          }

          current.Assign(loadedCustomization);
        }

        ms.Write(current.LayoutData, 0, current.LayoutData.Length);
        ms.Seek(0, SeekOrigin.Begin);

        this.DefaultView.RestoreLayoutFromStream(ms, OptionsLayoutBase.FullLayout);
        ValidateEditors();
        m_currentCustomization = current;
      }
      catch (Exception ex)
      {
        // A failure while reading LayoutData or restoring it is reported with the layout's title.
        // m_currentCustomization then still points at the previous layout.
        MessageBox.Show(string.Format("Could not load the layout {0}.  The error was {1}", current.LayoutTitle, ex.Message));
      }
    }

    /// <summary>
    /// This deletes the selected customization.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <remarks></remarks>
    private void DeleteCustomizationMenuClick(object sender, EventArgs e)
    {
      // Deletes the layout in the clicked item's Tag after a Yes/No confirmation. The view's
      // displayed layout is not changed by a delete.
      Layout current;

      if (!(sender is ToolStripMenuItem))
      {
        return;
      }

      if (((ToolStripMenuItem)sender).Tag == null)
      {
        return;
      }

      current = (Layout)((ToolStripMenuItem)sender).Tag;

      if (MessageBox.Show(
        string.Format("Are you sure you want to delete the layout \"{0}\"?", current.LayoutTitle), 
        "Confirm Delete", 
        MessageBoxButtons.YesNo, 
        MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
      {
        return;
      }

      // The in-memory list and menus change only after the database delete reports Success, so a
      // failed delete leaves the menu entry in place.
      if (DeleteCustomization(current) == true)
      {
        if (m_currentCustomization != null)
        {
          // Clears the current layout when it is the one just deleted, so Save Layout cannot later
          // try to save a deleted record.
          if (m_currentCustomization.Equals(current))
          {
            m_currentCustomization = null;
          }
        }

        m_layouts.Remove(current);
        CreateSubMenus();
      }
    }

    /// <summary>
    /// This deletes the customization from the database.
    /// </summary>
    /// <param name="p_customization"></param>
    /// <returns></returns>
    /// <remarks></remarks>
    private bool DeleteCustomization(Layout p_customization)
    {
      // Only a Success result counts as deleted. Any other result type shows its message and
      // returns false.
      BaseResult retVal = null;

      Layouts da = new Layouts(GlobalOptions.CurrentConnection);
      retVal = da.Delete(p_customization.LayoutID);

      if (retVal.ResultType == BaseResult.ResultTypes.Success)
      {
        return true;
      }
      else
      {
        MessageBox.Show(
          string.Format("Could not delete the layout {0}.  The error was {1}",
          p_customization.LayoutTitle, retVal.Message));

        return false;
      }
    }

    /// <summary>
    /// This saves the passed in layout to the 
    /// customization list.
    /// </summary>
    /// <param name="p_item"></param>
    /// <remarks></remarks>
    protected virtual void SaveCurrentLayout(Layout p_item)
    {
      // Writes the view's current layout into p_item and saves it. For a new item, or when there
      // is no current layout, the user is first asked for a title and the item is keyed, added to
      // m_layouts and, on success, added to the menus.
      BaseResult saveResult = null;

      string title = "";
      MemoryStream ms = new MemoryStream();
      bool newItem = false;

      string userKey = Options.UserKey;
      string machineKey = Options.MachineKey;

      // Uses the same empty-to-global fallback as LoadCustomizations, so a saved layout is stored
      // under the keys it will later be looked up by.
      if(userKey == "")
      {
        userKey = GlobalOptions.LayoutUserKey;
      }

      if(machineKey == "")
      {
        machineKey = GlobalOptions.LayoutMachineKey;
      }


      if (p_item.IsNew() || m_currentCustomization == null)
      {
        // The suggested title counts the existing layouts; with two saved layouts it offers
        // "GridLayout3".
        title = InputBox.Show("Enter Title", "Grid Layout Name", string.Format("GridLayout{0}", this.m_layouts.Count + 1));
        // An empty title stops the save before p_item or m_layouts is changed.
        if (title == "")
        {
          MessageBox.Show("You must supply a title to save the layout.");
          return;
        }

        p_item.LayoutTitle = title;
        p_item.LayoutKey = GetLayoutKey();
        p_item.UserKey = userKey;
        p_item.MachineKey = machineKey;


        // The first layout saved for a grid becomes its default without asking.
        if (this.m_layouts.Count == 0)
        {
          p_item.DefaultLayout = true;
        }

        newItem = true;
      }

      this.DefaultView.SaveLayoutToStream(ms, OptionsLayoutBase.FullLayout);
      ms.Seek(0, SeekOrigin.Begin);
      p_item.LayoutData = ms.ToArray();

      // The default prompt appears only for a new, non-default item when more than one layout
      // already exists. With zero layouts the item became default above; with exactly one, nobody
      // is asked.
      if (p_item.DefaultLayout == false)
      {
        if (this.m_layouts.Count > 1)
        {
          if (p_item.IsNew())
          {
            if(MessageBox.Show(
              "Would you like to make this the default layout?", 
              "Set as Default", 
              MessageBoxButtons.YesNo, 
              MessageBoxIcon.Question) == DialogResult.Yes) {
              
              SetDefault(p_item);
            }
          }
        }
      }

      // The item is added before the save and removed again if the save reports ResultsAreInvalid,
      // so m_layouts matches what was stored.
      if (newItem == true)
      {
        this.m_layouts.Add(p_item);
      }

      saveResult = SaveCustomization(p_item);

      if (saveResult.ResultType == BaseResult.ResultTypes.ResultsAreInvalid)
      {
        MessageBox.Show(string.Format("{0} encountered a problem saving.  Error was: {1}", p_item.LayoutTitle, saveResult.Message));

        if (newItem == true)
        {
          this.m_layouts.Remove(p_item);
        }
      }
      else
      {
        // Any result other than ResultsAreInvalid makes the item current. Menus are rebuilt only
        // for new items, since an existing item's entries already exist.
        m_currentCustomization = p_item;
        if (newItem == true)
        {
          CreateSubMenus();
        }
      }
    }

    /// <summary>
    /// Returns CustomLayoutKey when it is non-empty. Otherwise it returns "Grid." followed by the
    /// dotted chain of control names, which depends on the parent chain at the time of the call.
    /// </summary>
    private string GetLayoutKey()
    {
      if(Options.CustomLayoutKey == "" || Options.CustomLayoutKey == null)
      {
        return string.Format("Grid.{0}", GetFullControlName());
      }
      else
      {
        return Options.CustomLayoutKey;
      }
    }

    /// <summary>
    /// Walks up the Parent chain, putting each parent's name in front of the result. For example,
    /// "grid1" inside "panel1" on "OrderForm" gives "OrderForm.panel1.grid1".
    /// </summary>
    private string GetFullControlName()
    {
      string retVal = this.Name;
      object currentParent = this.Parent;

      while (currentParent != null)
      {
        if (currentParent is Control)
        {
          retVal = string.Format("{0}.{1}", ((Control)(currentParent)).Name, retVal);
          currentParent = ((Control)(currentParent)).Parent;
        }
        else
        {
          break;
        }
      }

      return retVal;
    }

    /// <summary>
    /// This saves the passed in customization to the database.
    /// </summary>
    /// <param name="p_item"></param>
    /// <returns></returns>
    /// <remarks></remarks>
    private BaseResult SaveCustomization(Layout p_item)
    {
      // Sets the creation date and creator on new items, or only the updater on existing ones,
      // then returns the save result unchanged for the caller to check.
      BaseResult retVal = null;
      Layouts da = new Layouts(GlobalOptions.CurrentConnection);

      if (p_item.IsNew())
      {
        p_item.DateCreated = DateTime.Now;
        p_item.CreatedBy = GlobalOptions.CurrentUserIdentifier;
      }
      else
      {
        p_item.UpdatedBy = GlobalOptions.CurrentUserIdentifier;
      }

      retVal = da.Save(p_item);
      return retVal;
    }

    /// <summary>
    /// This sets the passed in customization to the default.
    /// </summary>
    /// <param name="p_item"></param>
    /// <remarks></remarks>
    private void SetDefault(Layout p_item)
    {
      // Clears DefaultLayout on every layout and sets it on p_item. Nothing is written to the
      // database here; callers save p_item afterwards.
      Layout loaded;

      foreach (Layout lay in m_layouts)
      {
        // Each layout not yet in the Loaded state is fetched and filled in before its flag is
        // changed.
        if (lay.LoadedState != BaseClass.LoadedStates.Loaded)
        {
          loaded = LoadCustomization(lay);
          if (loaded != null)
          {
            lay.Assign(loaded);
          }
        }

        lay.DefaultLayout = false;
      }

      p_item.DefaultLayout = true;
    }

    #endregion

    #region Menu Events

    private void ExportToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ExportData();
    }

    private void PrintToolStripMenuItem_Click(object sender, EventArgs e)
    {
      PrintData();
    }

    /// <summary>
    /// The column editor is shown only when the main view is a GridView; otherwise the click does
    /// nothing.
    /// </summary>
    private void EditColumnsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      AdvancedGridColumnEditorDialog dlg = new AdvancedGridColumnEditorDialog();

      if (this.MainView is DevExpress.XtraGrid.Views.Grid.GridView)
      {
        dlg.GridView = (DevExpress.XtraGrid.Views.Grid.GridView)this.MainView;
        dlg.ShowDialog();
      }
    }

    /// <summary>
    /// Same as Edit Columns: nothing happens unless the main view is a GridView.
    /// </summary>
    private void AdvancedConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
    {
      AdvancedGridPropertiesEditor dlg = new AdvancedGridPropertiesEditor();
      
      if (this.MainView is DevExpress.XtraGrid.Views.Grid.GridView)
      {
        dlg.GridView = (DevExpress.XtraGrid.Views.Grid.GridView)this.MainView;
        dlg.ShowDialog();
      }
    }

    /// <summary>
    /// Saves into a freshly constructed Layout. SaveCurrentLayout uses IsNew and
    /// m_currentCustomization to decide whether to ask for a title and add the layout to the list.
    /// </summary>
    private void SaveNewLayoutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Layout current = new Layout();
      SaveCurrentLayout(current);
    }

    /// <summary>
    /// Overwrites the current layout's stored data with the view as it is now, without a prompt.
    /// </summary>
    private void SaveLayoutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (m_currentCustomization == null)
      {
        return;
      }

      SaveCurrentLayout(m_currentCustomization);
    }

    /// <summary>
    /// Marks the current layout as default, saves it, and rebuilds the menus so the "(Default)"
    /// suffix moves to it.
    /// </summary>
    private void SaveLayoutAsDefaultToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (m_currentCustomization == null)
      {
        return;
      }

      SetDefault(m_currentCustomization);
      SaveCurrentLayout(m_currentCustomization);
      CreateSubMenus();
    }

    #endregion

    #region ContextMenus

    /// <summary>
    /// This event is created so the containing form or control can add
    /// custom functionality to the menu.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <remarks></remarks>
    public delegate void ClosedContextMenuDelegate(object sender, ToolStripDropDownClosedEventArgs e);
    /// <summary>
    /// Raised from MenuClosed with the grid as sender. Exceptions thrown by handlers are shown in a
    /// message box.
    /// </summary>
    public event ClosedContextMenuDelegate ClosedContextMenuEvent;
    
    private void MenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      try
      {
        if (ClosedContextMenuEvent != null)
        {
          ClosedContextMenuEvent(this, e);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex);
      }
    }

    /// <summary>
    /// This event is created so the containing form or control can add
    /// custom functionality to the menu.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <remarks></remarks>
    public delegate void ShowingContextMenuDelegate(object sender, CancelEventArgs e);
    /// <summary>
    /// Raised at the end of MenuOpening, after the built-in visibility has been set, so handlers
    /// can change items further or set e.Cancel to stop the menu from opening.
    /// </summary>
    public event ShowingContextMenuDelegate ShowingContextMenuEvent;

    /// <summary>
    /// Sets which items show each time the menu opens. For example, with no saved layouts and
    /// saving allowed, only Save New Layout and the first separator of the layout group are
    /// visible; Load, Delete, Save and Save as Default stay hidden.
    /// </summary>
    private void MenuOpening(object sender, CancelEventArgs e)
    {
      bool customizationExist = false;
      bool currentCustomization = false;
      bool currentCustomizationIsDefault = false;

      try
      {
        customizationExist = (m_layouts.Count > 0);
        currentCustomization = (m_currentCustomization != null);

        if (m_currentCustomization != null)
        {
          currentCustomizationIsDefault = m_currentCustomization.DefaultLayout;
        }

        LoadLayoutToolStripMenuItem.Visible = (customizationExist == true && Options.AllowLayoutLoading);
        DeleteLayoutToolStripMenuItem.Visible = (customizationExist == true && Options.AllowLayoutDeleting);
        SaveNewLayoutToolStripMenuItem.Visible = (Options.AllowLayoutSaving);
        SaveLayoutToolStripMenuItem.Visible = (currentCustomization == true && customizationExist == true && Options.AllowLayoutSaving);
        // Save as Default shows only when a current layout exists, at least one layout is saved,
        // the current layout is not already the default, and saving is allowed.
        SaveLayoutAsDefaultToolStripMenuItem.Visible = (currentCustomization == true && customizationExist == true && currentCustomizationIsDefault == false && Options.AllowLayoutSaving);
        EditColumnsToolStripMenuItem.Visible = Options.AllowColumnEditing;
        AdvancedConfigurationToolStripMenuItem.Visible = Options.AllowAdvancedGridSettings;
        ExportToolStripMenuItem.Visible = Options.AllowExporting;
        PrintToolStripMenuItem.Visible = Options.AllowPrinting;

        // Edit Columns can be visible but still disabled, when the view is not a GridView or has
        // no columns.
        if (this.MainView is DevExpress.XtraGrid.Views.Grid.GridView)
        {
          EditColumnsToolStripMenuItem.Enabled = (((DevExpress.XtraGrid.Views.Grid.GridView)this.MainView).Columns.Count > 0) && Options.AllowColumnEditing;
        }
        else
        {
          EditColumnsToolStripMenuItem.Enabled = false;
        }

        if (m_currentCustomization != null)
        {
          // The labels carry the current title, for example "Save Layout (Wide)". With no current
          // layout they keep their last text, but both items are hidden then.
          SaveLayoutToolStripMenuItem.Text = string.Format("Save Layout ({0})", m_currentCustomization.LayoutTitle);
          SaveLayoutAsDefaultToolStripMenuItem.Text = string.Format("Save Layout ({0}) as the Default", m_currentCustomization.LayoutTitle);
        }

        ToolStripSeparator1.Visible = Options.AllowLayoutSaving;
        ToolStripSeparator2.Visible = (customizationExist == true && Options.AllowLayoutSaving);
        ToolStripSeparator3.Visible = (Options.AllowColumnEditing == true || Options.AllowAdvancedGridSettings == true);
        ToolStripSeparator4.Visible = (Options.AllowExporting == true || Options.AllowPrinting == true);

        // Passes the same CancelEventArgs, so a handler's Cancel affects this opening.
        OnShowingContextMenu(e);
      }
      catch(Exception ex)
      {
        MessageBox.Show(ex);
      }
    }

    private void MenuClosing(object sender, CancelEventArgs e)
    {

    }

    /// <summary>
    /// This event is used to fire the showing context menu event.
    /// </summary>
    /// <param name="e"></param>
    /// <remarks></remarks>
    private void OnShowingContextMenu(CancelEventArgs e)
    {
      // Uses the grid as sender rather than the menu strip.
      if (ShowingContextMenuEvent != null)
      {
        ShowingContextMenuEvent(this, e);
      }
    }

    /// <summary>
    /// This allows a user to add additional menus to the context menu.
    /// </summary>
    /// <value></value>
    /// <returns></returns>
    /// <remarks></remarks>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ContextMenuStrip AdditionalMenu
    {
      // A set-only property that moves the given strip's items to the top of this menu, followed
      // by a new separator. A null or empty strip is ignored, and each assignment adds another
      // separator.
      set
      {
        if(value == null)
        {
          return;
        }

        if(value.Items.Count == 0)
        {
          return;
        }

        this.ContextMenuStrip1.Items.Insert(0, new ToolStripSeparator());

        ToolStripItem current;

        // The loop goes from the end, and each item is inserted at index 0, so the items keep
        // their original order: A, B, C end up as A, B, C and then the separator. An item inserted
        // here leaves value.Items, and going downward keeps the lower indices valid.
        for(int i = value.Items.Count-1; i >= 0; i--)
        {
          current = value.Items[i];
          this.ContextMenuStrip1.Items.Insert(0, current);
        }
      }
    }

    #endregion

    #region Print and Export

    /// <summary>
    /// Creates a PrintingSystem and a PrintableComponentLink and links them to each other. The link
    /// is added inside BeginInit/EndInit on the printing system.
    /// </summary>
    private void CreatePrintingComponents()
    {
      this.PrintingSystem1 = new DevExpress.XtraPrinting.PrintingSystem();
      this.PrintableComponentLink1 = new DevExpress.XtraPrinting.PrintableComponentLink();
      ((System.ComponentModel.ISupportInitialize)(this.PrintingSystem1)).BeginInit();
      // 
      // PrintingSystem1
      // 
      this.PrintingSystem1.Links.AddRange(new object[] {
            this.PrintableComponentLink1});
      // 
      // PrintableComponentLink1
      // 
      this.PrintableComponentLink1.PrintingSystem = this.PrintingSystem1;
      ((System.ComponentModel.ISupportInitialize)(this.PrintingSystem1)).EndInit();
    }

    /// <summary>
    /// This is used to determine how/if to hide parts of the grid.
    /// This routine controls what prints.
    /// </summary>
    /// <remarks></remarks>
    public delegate void CreateHeaderAndFooterDelegate(object sender, CreateHeaderAndFooterEventArgs e);
    /// <summary>
    /// Raised on each print before the document is created, with the link, so handlers can set
    /// headers, footers or what is printed.
    /// </summary>
    public event CreateHeaderAndFooterDelegate CreateHeaderAndFooterEvent;

    protected virtual void OnCreateHeaderAndFooter()
    {
      CreateHeaderAndFooterEventArgs e = new CreateHeaderAndFooterEventArgs(this.PrintableComponentLink1);

      if(CreateHeaderAndFooterEvent != null)
      {
        CreateHeaderAndFooterEvent(this, e);
      }
    }

    /// <summary>
    /// Binds the link to this grid and raises CreateHeaderAndFooterEvent before CreateDocument, so
    /// handler changes are in the document shown in the preview.
    /// </summary>
    protected virtual void PrintData()
    {
      if (this.PrintableComponentLink1 == null)
      {
        CreatePrintingComponents();
      }

      this.PrintableComponentLink1.Component = this;
      OnCreateHeaderAndFooter();

      this.PrintableComponentLink1.CreateDocument();
      this.PrintableComponentLink1.ShowPreviewDialog();
    }

    /// <summary>
    /// This even is used to get export information back.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <remarks></remarks>
    public delegate void GetExportInformationDelegate(object sender, ExportInformationEventArgs e);
    /// <summary>
    /// Lets the host supply the file name and type, cancel, or ask for the export dialog.
    /// </summary>
    public event GetExportInformationDelegate GetExportInformationEvent;

    /// <summary>
    /// This even is fired when the export information is needed.
    /// </summary>
    /// <remarks></remarks>
    protected virtual ExportInformationEventArgs OnGetExportInformation()
    {
      // Returns the arguments even when there are no handlers, so ExportData goes on with their
      // default values.
      ExportInformationEventArgs e = new ExportInformationEventArgs();

      if (GetExportInformationEvent != null)
      {
        GetExportInformationEvent(this, e);
      }

      return e;
    }

    /// <summary>
    /// This handles the export information.
    /// </summary>
    /// <remarks></remarks>
    protected void ExportData()
    {
      // The export can be cancelled in two places: by a handler setting CancelExport, or by the
      // user cancelling the dialog shown when AskUserForInformation is set. Otherwise the file
      // name and type from the arguments are passed on.
      ExportInformationEventArgs exportInformation = OnGetExportInformation();

      if (exportInformation == null)
      {
        return;
      }

      if (exportInformation.CancelExport == true)
      {
        return;
      }

      if (exportInformation.AskUserForInformation == true)
      {
        GetExportInformation(exportInformation);

        if (exportInformation.CancelExport == true)
        {
          return;
        }
      }

      ExportData(exportInformation.FullFileName, exportInformation.ExportType);
    }

    /// <summary>
    /// This method retrieves the information to export is not supplied.
    /// </summary>
    /// <param name="p_exportInformation"></param>
    /// <remarks></remarks>
    private void GetExportInformation(ExportInformationEventArgs p_exportInformation)
    {
      // Shows the export options dialog with a suggested file name made of the grid's Name, an
      // underscore and a timestamp in year, month, day, hour, minute and second order, where hh is
      // the 12-hour hour.
      ExportOptionsDialog dlg = new ExportOptionsDialog();

      dlg.DefaultFilename = String.Format("{0}_{1:yyyyMMddhhmmss}", this.Name, DateTime.Now);

      // Cancel sets CancelExport; any other dialog result copies the chosen type and file name
      // into the arguments.
      if (dlg.ShowDialog() == DialogResult.Cancel)
      {
        p_exportInformation.CancelExport = true;
      }
      else
      {
        p_exportInformation.CancelExport = false;
        p_exportInformation.ExportType = dlg.ExportType;
        p_exportInformation.FullFileName = dlg.ExportFilename;
      }
    }

    /// <summary>
    /// This handles the exporting of the data.
    /// </summary>
    /// <param name="p_fileName"></param>
    /// <param name="p_type"></param>
    /// <remarks></remarks>
    private void ExportData(string p_fileName, string p_type)
    {
      // Creates the printing components if needed and builds the document before exporting. The
      // type is upper-cased, so "csv" and "CSV" both match. A type that matches no case writes no
      // file and shows no message.
      if (this.PrintableComponentLink1 == null)
      {
        CreatePrintingComponents();
      }

      this.PrintableComponentLink1.Component = this;
      this.PrintableComponentLink1.CreateDocument();

      switch (p_type.ToUpper())
      {
        case "XLS":
          this.ExportToXls(p_fileName);
          break;
        case "XLSX":
          this.ExportToXlsx(p_fileName);
          break;
        case "HTML":
          this.ExportToHtml(p_fileName);
          break;
        case "TXT":
          this.ExportToText(p_fileName);
          break;
        case "CSV":
          // CSV goes through the text exporter with a comma separator, and values containing a
          // comma are quoted.
          DevExpress.XtraPrinting.TextExportOptions options = new DevExpress.XtraPrinting.TextExportOptions();
          options.QuoteStringsWithSeparators = true;
          options.Separator = ",";
          this.ExportToText(p_fileName, options);
          break;
      }
    }

    #endregion

    #region Check Boxes

    /// <summary>
    /// When multi-select check editing is on, a click on a data cell of a column listed in
    /// CheckEditFields sets that boolean property on every selected row. The new value is the
    /// negation of the clicked row's value, so mixed rows become uniform; for example, clicking a
    /// false cell with selected rows true, false, true sets all three to true.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);

      BaseClass businessObject;
      bool val = false;

      if(this.Options.AllowMultiSelectCheckEditing == false)
      {
        return;
      }

      if(this.FocusedView == null || (this.FocusedView is GridView) == false)
      {
        return;
      }

      GridView view = (GridView)this.FocusedView;

      var viewInfo = view.CalcHitInfo(e.Location);

      if (viewInfo != null && viewInfo.Column != null && viewInfo.InDataRow) 
      { 
        if(this.Options.CheckEditFields.Contains(viewInfo.Column.FieldName) == false)
        {
          return;
        }


        // Each row object must be a BaseClass with a boolean property named by the column's
        // FieldName; the casts throw otherwise.
        int[] rows = view.GetSelectedRows(); 
        businessObject = (BaseClass)view.GetRow(viewInfo.RowHandle); 
        
        val = !(bool)businessObject.GetPropertyValue(viewInfo.Column.FieldName);

          foreach (int rowHandle in rows) 
         { 
          businessObject = (BaseClass)view.GetRow(rowHandle); 
          businessObject.SetProperty(viewInfo.Column.FieldName, val); 
          // Each changed row is selected again, so the multi-row selection is kept after the
          // click.
          view.SelectRow(rowHandle); 
        }
          // Refreshes the view so the changed values are redrawn.
          view.RefreshData(); 
      }
    }

    #endregion
  }

  #endregion

}
