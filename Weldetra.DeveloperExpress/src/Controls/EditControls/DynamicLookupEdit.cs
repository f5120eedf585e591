/*
 * Turns a text box into a search-as-you-type lookup with a popup grid. While the box has focus,
 * typing restarts a 200 ms timer whenever TextValueChanged has subscribers; each tick raises that
 * event with the current text so the host can supply a new DataSource. The first such change opens
 * the hidden popup panel under the control. Arrow and page keys move the grid's focused row, and
 * closing the popup copies the chosen row's display field into the box or restores the text saved
 * on entry. Two shared flags gate the handlers: m_hasFocus separates real typing from programmatic
 * updates, and m_loadingData marks text or source changes made by the control itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Weldetra.Framework.BaseObjects;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Weldetra.DeveloperExpress.Controls.EditControls
{
    [ToolboxItem(true)]
    public partial class DynamicLookupEdit : XtraUserControl, INotifyPropertyChanged
    {
        #region Delegate
        /// <summary>
        /// Carries the text typed so far, so a subscriber can run a search and assign the results
        /// to DataSource.
        /// </summary>
        public delegate void TextChangedDelegate(object sender, string p_textValue);
        public delegate void AddNewButtonClickedDelegate(object sender, EventArgs e);
        public delegate void ClearButtonClickedDelegate(object sender, EventArgs e);
        #endregion

        #region Declarations
        public event PropertyChangedEventHandler PropertyChanged = null;
        public event TextChangedDelegate TextValueChanged = null;
        public event AddNewButtonClickedDelegate AddNewButtonClicked = null;
        public event ClearButtonClickedDelegate ClearButtonClicked = null;
        /// <summary>
        /// Read by ClosePopup when the popup closes with no focused row, to decide whether the
        /// typed text stays or reverts.
        /// </summary>
        private bool m_keepTextOnInvalidLookup = false;
        /// <summary>
        /// Last item chosen; refreshed by the EditValue getter from the focused row and by the
        /// EditValue setter when a value matches.
        /// </summary>
        private BaseClass m_selectedItem = null;
        private bool m_showClearButton = true;
        private bool m_showAddNewButton = false;
        private bool m_showOptionsPanel = false;
        /// <summary>
        /// Set while the control itself changes the data source or the text, so
        /// customEdit_TextChanged does not treat that change as typing.
        /// </summary>
        private bool m_loadingData = false;
        /// <summary>
        /// True from the end of customEdit_Enter until ClosePopup or Leave; TextChanged and
        /// SearchTimer_Tick do nothing while it is false.
        /// </summary>
        private bool m_hasFocus = false;
        /// <summary>
        /// Text present when the box gained focus; Escape, and closing with no focused row, put it
        /// back.
        /// </summary>
        private string m_originalText = "";
        /// <summary>
        /// Property names passed to BaseClass.GetPropertyValue: one supplies the shown text, the
        /// other the value exposed by EditValue.
        /// </summary>
        private string m_displayField = "";
        private string m_valueField = "";
        /// <summary>
        /// Field names turned into grid columns by SetGridColumns; edits here only reach the grid
        /// when the popup next opens.
        /// </summary>
        private BindingList<string> m_columns = new BindingList<string>();
        public GridView gridView1;
        private Warp10ControlOptions m_options = new Warp10ControlOptions();
        #endregion

        #region Constructor/Destructor
        public DynamicLookupEdit()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        [Category("Weldetra")]
        [Description("Options")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Warp10ControlOptions Options
        {
            get
            {
                return m_options;
            }
            set
            {
                // Replaces the options object without raising PropertyChanged, unlike most setters
                // here.
                m_options = value;
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseClass SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
            // Only stores the item; neither the text box nor the grid's focused row is updated.
            set
            {
                m_selectedItem = value;
            }
        }

        [Browsable(true)]
        [Category("Weldetra")]
        [Description("This keeps the text of what was entered by the user even if it doesn't match an item in the datasource.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool KeepTextOnInvalidLookup
        {
            get
            {
                return m_keepTextOnInvalidLookup;
            }
            set
            {
                // Assigning the current value is ignored, so PropertyChanged fires only on a real
                // change.
                if (m_keepTextOnInvalidLookup == value)
                    return;

                m_keepTextOnInvalidLookup = value;
                OnPropertyChanged("KeepTextOnInvalidLookup");
            }
        }

        [Browsable(true)]
        [Category("Data")]
        [Description("This is the source of data to display in the grid.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [AttributeProvider("System.ComponentModel.IListSource")]
        public object DataSource
        {
            get
            {
                return this.gridControl1.DataSource;
            }
            set
            {
                // Any text change caused by rebinding, such as from
                // gridView1_FocusedRowObjectChanged while the popup is hidden, is skipped by
                // customEdit_TextChanged, so no popup or search starts.
                m_loadingData = true;
                this.gridControl1.DataSource = value;
                OnPropertyChanged("DataSource");
                m_loadingData = false;
            }
        }


        [Browsable(true)]
        [Category("Data")]
        [Description("This is the data member within the data source to display in the grid.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DataMemeber
        {
            get
            {
                // Passes straight through to the grid; the PropertyChanged name uses the
                // property's own spelling.
                return gridControl1.DataMember;
            }
            set
            {
                gridControl1.DataMember = value;
                OnPropertyChanged("DataMemeber");
            }
        }
        [Browsable(true)]
        [Category("Weldetra")]
        [Description("This is the list of columns to display in the grid.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BindingList<string> Columns
        {
            get
            {
                return m_columns;
            }
            set
            {
                m_columns = value;
                OnPropertyChanged("Columns");
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Bindable(true)]

        public object EditValue
        {
            get
            {
                // The getter has a side effect: a focused data row replaces m_selectedItem, so the
                // last focused row is kept after the grid loses its rows. Rows must be BaseClass
                // or the cast throws.
                if (gridView1.IsDataRow(gridView1.FocusedRowHandle))
                {
                    m_selectedItem = (BaseClass)gridView1.GetRow(gridView1.FocusedRowHandle);
                }

                // With nothing ever selected the result is a boxed 0, not null.
                if (m_selectedItem is null)
                    return 0;
                else
                    return m_selectedItem.GetPropertyValue(m_valueField);
            }
            set
            {
                // A null source or a null value leaves the current selection and text untouched.
                if (gridControl1.DataSource is null || value is null)
                {
                    return;
                }
                else
                {
                    if (!(gridControl1.DataSource is System.Collections.IEnumerable))
                    {
                        return;
                    }

                    int l_row = 0;
                    bool l_compared = false;
                    if (value is null)
                        return ;
                    // Every element is cast to BaseClass, and l_row tracks its position in the
                    // list.
                    foreach (BaseClass i in (System.Collections.IEnumerable)gridControl1.DataSource)
                    {
                        object l_valueFieldPropertyValue = i.GetPropertyValue(m_valueField);
                        l_compared = false;

                        // The comparison follows the runtime type of the item's value field. The
                        // incoming value must be of that same type: an int field compared with a
                        // boxed long throws InvalidCastException. Fields of any other type never
                        // match.
                        if (l_valueFieldPropertyValue is int)
                        {
                            l_compared = (int)l_valueFieldPropertyValue == (int)value;
                        }
                        else if (l_valueFieldPropertyValue is string)
                        {
                            l_compared = (string)l_valueFieldPropertyValue == (string)value;

                        }
                        else if (l_valueFieldPropertyValue is Guid)
                        {
                            l_compared = (Guid)l_valueFieldPropertyValue == (Guid)value;
                        }

                        // The first match wins; later items with the same value are not examined.
                        if (l_compared)
                        {
                            m_selectedItem = i;
                            // See if the panel is visible. If not we don't want to mess with the grids index because both the text box and the grid show the same value.
                            if (panelControl1.Visible)
                            {
                                // l_row is a list index, so GetRowHandle converts it to the grid's
                                // row handle. The text box is left alone because the popup is open
                                // and gridView1_FocusedRowObjectChanged ignores focus changes
                                // while it is visible.
                                this.gridView1.FocusedRowHandle = gridView1.GetRowHandle(l_row);
                            }
                            else
                            {
                                // The popup is closed, so the text is written directly.
                                // m_loadingData stops customEdit_TextChanged from reopening the
                                // popup.
                                m_loadingData = true;
                                customEdit.Text = i.GetPropertyValue(m_displayField).ToString();
                                customEdit.SelectAll();
                                m_loadingData = false;
                            }
                            break;
                        }
                        // Only reached for non-matching items, so at a match l_row equals that
                        // item's position. Example: a match on the third item gives l_row 2.
                        l_row++;
                    }
                }
            }
        }


        [Browsable(true)]
        [Category("Weldetra")]
        [Description("This is the height of the popup in pixels.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PopupHeight
        {
            get
            {
                return panelControl1.Height;
            }
            set
            {
                // Leaves 25 pixels above the popup for the text box. Example: a value of 200 makes
                // the control 225 pixels tall and the panel 200.
                this.Height = value + 25;
                this.panelControl1.Height = value; OnPropertyChanged("PopupHeight");
            }
        }

        [Browsable(true)]
        [Category("Weldetra")]
        [Description("This turns on and off the add new button on the options panel that allows the user to add a new item.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool ShowAddNewButton
        {
            get
            {
                return m_showAddNewButton;
            }
            set
            {
                if (m_showAddNewButton == value)
                    return;

                // Read only when the popup opens in customEdit_TextChanged; the button also needs
                // ShowOptionsPanel to be true.
                m_showAddNewButton = value;
                OnPropertyChanged("ShowAddNewButton");
            }
        }

        [Browsable(true)]
        [Category("Weldetra")]
        [Description("This turns on and off the clear button on the options panel that allows the user to clear the currently selected item.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        public bool ShowClearButton
        {
            get
            {
                return m_showClearButton;
            }
            set
            {
                if (m_showClearButton == value)
                    return;

                // Read only when the popup opens; like the add button, it is hidden unless
                // ShowOptionsPanel is also true.
                m_showClearButton = value;
                OnPropertyChanged("ShowClearButton");
            }
        }

        [Browsable(true)]
        [Category("Weldetra")]
        [Description("This turns on and off the options panel that allows the user to add a new item, or clear the current selection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool ShowOptionsPanel
        {
            get
            {
                return m_showOptionsPanel;
            }
            set
            {
                if (m_showOptionsPanel == value)
                    return;

                // Master switch for the bottom panel, applied each time the popup opens.
                m_showOptionsPanel = value;
                OnPropertyChanged("ShowOptionsPanel");
            }
        }



        [Browsable(true)]
        [Category("Data")]
        [Description("This is the field to get the value used to display in the text box.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design",
            "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string DisplayField
        {
            get
            {
                return m_displayField;
            }
            set
            {
                // The value of this property on the chosen item is converted with ToString and
                // written into the text box.
                m_displayField = value;
                OnPropertyChanged("DisplayField");
            }
        }

        [Localizable(true)]
        [Editor("DevExpress.XtraEditors.Design.ToolTipContainerUITypeEditor, DevExpress.XtraEditors.v20.1.Design", typeof(System.Drawing.Design.UITypeEditor))]
        public SuperToolTip SuperTip
        {
            get
            {
                return customEdit.SuperTip;
            }
            set
            {
                // The tooltip belongs to the inner text box; customEdit_Enter shows it on first
                // entry.
                customEdit.SuperTip = value; OnPropertyChanged("SuperTip");
            }
        }


        [Browsable(true)]
        [Category("Data")]
        [Description("This is the field to get the value used to identify the selected choice.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter")]
        [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design",
            "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public string ValueField
        {
            get
            {
                return m_valueField;
            }
            set
            {
                m_valueField = value;
                OnPropertyChanged("ValueField");
            }
        }
        [Browsable(false)]
        [Category("Weldetra")]
        [Description("This will look to see if the control is in a Layout Item, and if it is, will show/hide it.  If it's not a layout item it will set the current controls visibility to that.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true)]
        public bool ControlVisible
        {

            get
            {
                DevExpress.XtraLayout.LayoutControlItem l_layoutItem = null;

                // Inside a LayoutControl, the layout item's visibility is reported; if no item
                // wraps this control, the control's own Visible is used.
                if (this.Parent is DevExpress.XtraLayout.LayoutControl)
                {
                    l_layoutItem = ((DevExpress.XtraLayout.LayoutControl)this.Parent).GetItemByControl(this);
                    if(l_layoutItem != null)
                        return l_layoutItem.Visible;
                    else
                    { return Visible; }
                }
                else
                {
                    return Visible;
                }
            }

            set
            {
                DevExpress.XtraLayout.LayoutControlItem l_layoutItem = null;

                // Inside a LayoutControl with no item for this control, setting has no effect.
                if (this.Parent is DevExpress.XtraLayout.LayoutControl)
                {
                    l_layoutItem = ((DevExpress.XtraLayout.LayoutControl)this.Parent).GetItemByControl(this);
                    if (l_layoutItem != null)
                        l_layoutItem.Visibility = DevExpressHelper.BoolToVisibility(value);
                }
                else
                {
                    Visible = value;
                }

            }

        }
        #endregion

        #region Events
        protected override void OnFirstLoad()
        {
            // Colours the text box in its unfocused state before any focus arrives.
            base.OnFirstLoad();

            Warp10ControlHelper.SetControlColors(this.customEdit, Options, false);

            // Only the first data binding is watched, and only while Options.BindingsChecked is
            // false.
            if (this.DataBindings.Count > 0 && !Options.BindingsChecked)
            {
                this.DataBindings[0].BindingComplete += new BindingCompleteEventHandler(TextEdit_BindingComplete);
            }
        }

        private void TextEdit_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            // Runs after every completed transfer on that binding, not just the first.
            Warp10ControlHelper.CheckBinding(this.customEdit, Options);
        }

        /// <summary>
        /// Hides the popup and settles the text. Escape passes p_reset true to always restore the
        /// saved text; Leave, RowClick and the Tab/Enter/+ keys pass false to keep the focused row.
        /// Example: typing "abc" with no focused row reverts to the saved text unless
        /// KeepTextOnInvalidLookup is true, in which case "abc" stays.
        /// </summary>
        private void ClosePopup(bool p_reset)
        {
            // Cleared before any Text assignment below, so those assignments neither reopen the
            // popup nor restart the search timer. It is cleared even when the popup is already
            // closed.
            m_hasFocus = false;
            if (!this.panelControl1.Visible)
            {
                return;
            }
            BaseClass l_currentItem = (BaseClass)this.gridView1.GetRow(this.gridView1.FocusedRowHandle);

            if (l_currentItem is null || p_reset)
            {
                if (!KeepTextOnInvalidLookup || p_reset)
                {
                    this.customEdit.Text = m_originalText;
                }
            }
            else
            {
                this.customEdit.Text = l_currentItem.GetPropertyValue(m_displayField).ToString();
            }

            panelControl1.Visible = false;
            // Bound consumers re-read EditValue, whose getter then caches the focused row as the
            // selection.
            OnPropertyChanged("EditValue");

        }

        /// <summary>
        /// Rebuilds the grid's columns from Columns, discarding existing ones. With an empty list,
        /// headers are hidden and the grid shows no columns.
        /// </summary>
        public void SetGridColumns()
        {
            this.gridView1.Columns.Clear();
            GridColumn l_column;
            int l_index = 0;

            // An empty column list hides the headers; a list with columns shows them again.
            if (m_columns.Count == 0)
            {
                gridView1.OptionsView.ShowColumnHeaders = false;
            }
            else
            {
                gridView1.OptionsView.ShowColumnHeaders = true;
            }
            foreach (string i in m_columns)
            {
                // Incremented before use, so VisibleIndex starts at 1 and follows list order.
                // Example: ["Code","Name"] gives colCode at 1 and colName at 2.
                l_index += 1;
                l_column = new GridColumn();
                l_column.FieldName = i;
                l_column.VisibleIndex = l_index;
                l_column.Visible = true;
                l_column.Name = string.Format("col{0}", i);
                this.gridView1.Columns.Add(l_column);
            }
            return;
        }

        private void customEdit_Enter(object sender, EventArgs e)
        {
            bool l_show = Options.ShowToolTipOnFirstEnter;

            // Saved so that Escape or a failed lookup can restore the text the user started with.
            m_originalText = customEdit.Text;
            // Empties the grid on each entry so earlier results are not offered; the setter's
            // m_loadingData guard keeps this from opening the popup.
            DataSource = null;
            Warp10ControlHelper.SetControlColors(this.customEdit, Options, true);

            // With global appearance on, the global setting replaces the per-control one for
            // showing the tooltip.
            if (Options.UseGlobalAppearance)
            {
                l_show = GlobalOptions.ShowToolTipsOnFirstEnter;
            }
            // Options.ToolTipDisplayed limits the tooltip to one showing per options object.
            if (this.customEdit.SuperTip != null && l_show && !Options.ToolTipDisplayed)
            {
                Warp10ControlHelper.ShowToolTip(customEdit);
                Options.ToolTipDisplayed = true;
            }
            // Set last, so text changes during entry do not count as typing.
            m_hasFocus = true;
        }

        private void customEdit_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Up, Down and the page keys move the grid even while the popup is hidden;
                // gridView1_FocusedRowObjectChanged then writes the newly focused row into the
                // text box.
                case System.Windows.Forms.Keys.Down:
                    gridView1.MoveNext();
                    break;
                case System.Windows.Forms.Keys.Up:
                    gridView1.MovePrev();
                    break;
                case System.Windows.Forms.Keys.Next:
                    gridView1.MoveNextPage();
                    break;
                case System.Windows.Forms.Keys.Prior:
                    gridView1.MovePrevPage();
                    break;
                case System.Windows.Forms.Keys.Home:
                    // Home and End act on the grid only while the popup is open; otherwise they
                    // fall through to move the caret in the text box.
                    if (panelControl1.Visible)
                    {
                        gridView1.MoveFirst();
                    }
                    else
                    {
                        return;
                    }
                    break;
                case System.Windows.Forms.Keys.End:
                    if (panelControl1.Visible)
                    {
                        gridView1.MoveLast();
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }
            // Handled keys are suppressed so the caret does not also move in the text box.
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void customEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            bool l_plusTab = false;
            switch (e.KeyChar)
            {
                case (char)Keys.Escape:
                    // Reset closes with the saved text, and selecting all lets the next keystroke
                    // replace it.
                    ClosePopup(true);
                    this.customEdit.SelectAll();
                    e.Handled = true;
                    break;
                case (char)Keys.Tab:
                case (char)Keys.Enter:
                case '+':
                    // The global-options flag picks whether the global or the per-control setting
                    // decides if Tab, Enter and '+' move to the next control.
                    if (Options.UseGlobalOptions)
                    {
                        l_plusTab = GlobalOptions.UsePlusForTab;
                    }
                    else
                    {
                        l_plusTab = Options.PlusMoveNextControl;
                    }

                    // With the setting off, the key is left unhandled and reaches the text box, so
                    // '+' is typed normally.
                    if (!l_plusTab)
                        break;

                    // Closing first accepts the focused row before focus moves on.
                    ClosePopup(false);

                    if (this.Parent is DevExpress.XtraLayout.LayoutControl)
                    {
                        ((DevExpress.XtraLayout.LayoutControl)this.Parent).FocusHelper.ProcessDialogKey(System.Windows.Forms.Keys.Tab);
                    }
                    else
                    {
                        // Outside a LayoutControl, focus moves forward through the parent's tab
                        // order, wrapping at the end.
                        this.Parent.SelectNextControl(this, true, true, true, true);
                    }
                    e.Handled = true;
                    break;

            }
        }

        private void customEdit_Leave(object sender, EventArgs e)
        {
            Warp10ControlHelper.SetControlColors(this.customEdit, Options, false);

            // Leaving keeps the focused row rather than resetting, so a highlighted choice is
            // accepted.
            ClosePopup(false);

            if (customEdit.SuperTip != null) { Warp10ControlHelper.HideToolTip(); }
            m_hasFocus = false;
            // Cleared so a later entry saves fresh text in customEdit_Enter.
            m_originalText = "";

        }

        private void customEdit_TextChanged(object sender, EventArgs e)
        {
            // Only typing counts: programmatic changes made while unfocused or under m_loadingData
            // are ignored.
            if (m_hasFocus && !m_loadingData)
            {
                if (TextValueChanged != null )
                {
                    // Stop then Start restarts the 200 ms countdown, so the search runs once after
                    // the user pauses. Example: typing "abc" quickly raises TextValueChanged once,
                    // with "abc".
                    SearchTimer.Stop();
                    SearchTimer.Start();
                }
                if (!this.panelControl1.Visible)
                {
                    SetGridColumns();
                    // The panel is moved into this control's parent so it can be drawn outside the
                    // control's bounds, 2 pixels below it and aligned with its left edge.
                    this.panelControl1.Parent = this.Parent;
                    panelControl1.Visible = true;
                    this.panelControl1.Left = this.Left;
                    panelControl1.Top = Top + Height + 2;
                    panelControl1.BringToFront();
                    OptionsPanel.Visible = ShowOptionsPanel;
                    NewButton.Visible = ShowAddNewButton && ShowOptionsPanel;
                    ClearButton.Visible = ShowClearButton && ShowOptionsPanel;
                }
            }
        }

        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Only the focused row is repainted, using the global grid selection colours.
            if (!(gridView1.FocusedRowHandle == e.RowHandle))
            {
                return;
            }
            e.Appearance.BackColor = GlobalAppearance.GridSelection.BackColor;
            e.Appearance.ForeColor = GlobalAppearance.GridSelection.ForeColor;
        }

        private void gridView1_FocusedRowObjectChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowObjectChangedEventArgs e)
        {
            // While the popup is open the text box holds what the user typed, so only a hidden
            // popup mirrors the focused row; with no row, the box is cleared.
            if (!this.panelControl1.Visible)
            {
                BaseClass l_item = (BaseClass)this.gridView1.GetRow(this.gridView1.FocusedRowHandle);


                if (l_item is null)
                {
                    customEdit.Text = "";
                    return;
                }

                customEdit.Text = l_item.GetPropertyValue(m_displayField).ToString();
            }

        }

        private void gridView1_RowClick(object sender, DevExpress.XtraGrid.Views.Grid.RowClickEventArgs e)
        {
            // Clicks on group or other non-data rows are ignored; a data row is accepted and focus
            // moves to the next control.
            if (gridView1.IsDataRow(e.RowHandle))
            {
                ClosePopup(false);
                e.Handled = true;
                this.Parent.SelectNextControl(this, true, true, true, true);
            }
        }

        private void DynamicLookupEdit_Load(object sender, EventArgs e)
        {
            // Keeps the text box and the popup as wide as the control, with the popup aligned to
            // the control's left edge.
            this.customEdit.Width = Width;
            this.panelControl1.Width = Width;
            this.panelControl1.Left = Left;
        }

        private void DynamicLookupEdit_Resize(object sender, EventArgs e)
        {
            this.customEdit.Width = Width;
            this.panelControl1.Width = Width;
            this.panelControl1.Left = Left;

        }

        protected void OnPropertyChanged(string p_name)
        {
            // Copied to a local so a subscriber removed between the check and the call does not
            // cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(p_name));
            }
        }

        private void SearchTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each tick acts once per pause in typing.
            SearchTimer.Stop();
            // A search still pending after focus left is dropped.
            if (m_hasFocus)
            {
                if (TextValueChanged != null)
                {
                    // The sender passed on is the timer, not this control.
                    TextValueChanged(sender, this.customEdit.Text);
                }
            }
        }

        protected virtual void OnAddNewButtonClicked()
        {
            // The button only raises the event; adding an item is left to subscribers.
            if (AddNewButtonClicked != null)
            {
                AddNewButtonClicked(this, new EventArgs());
            }
        }

        protected virtual void OnClearButtonClicked()
        {
            // Clearing the selection is left to subscribers; the control changes nothing itself.
            if (ClearButtonClicked != null)
            {
                ClearButtonClicked(this, new EventArgs());
            }
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            OnClearButtonClicked();
        }

        private void NewButton_Click(object sender, EventArgs e)
        {
            OnAddNewButtonClicked();
        }
        #endregion
    }


}
