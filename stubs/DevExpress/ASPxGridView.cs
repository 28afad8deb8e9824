// Stand-in for the commercial DevExpress ASP.NET controls, written from this application's callers:
// the grid (columns, templates, edit form, detail rows, its events) and the data event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;

namespace DevExpress.Web.Data
{
    public delegate void ASPxDataInsertingEventHandler(object sender, ASPxDataInsertingEventArgs e);
    public delegate void ASPxDataUpdatingEventHandler(object sender, ASPxDataUpdatingEventArgs e);
    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
    public delegate void ASPxDataValidationEventHandler(object sender, ASPxDataValidationEventArgs e);

    public class ASPxDataInsertingEventArgs : CancelEventArgs
    {
        public ASPxDataInsertingEventArgs(OrderedDictionary newValues)
        {
            NewValues = newValues;
        }

        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataUpdatingEventArgs : CancelEventArgs
    {
        public ASPxDataUpdatingEventArgs(OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values)
        {
            Keys = keys;
            Values = values;
        }

        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }

    /// <summary>Errors by column, or a RowError, keep the edit form open and are shown under the grid.</summary>
    public class ASPxDataValidationEventArgs : EventArgs
    {
        public ASPxDataValidationEventArgs(bool isNewRow, OrderedDictionary keys, OrderedDictionary oldValues, OrderedDictionary newValues)
        {
            IsNewRow = isNewRow;
            Keys = keys;
            OldValues = oldValues;
            NewValues = newValues;
            Errors = new Dictionary<GridViewColumn, string>();
            RowError = string.Empty;
        }

        public bool IsNewRow { get; private set; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary OldValues { get; private set; }
        public OrderedDictionary NewValues { get; private set; }
        public Dictionary<GridViewColumn, string> Errors { get; private set; }
        public string RowError { get; set; }

        public bool HasErrors
        {
            get { return Errors.Count > 0 || !string.IsNullOrEmpty(RowError); }
        }
    }
}

namespace DevExpress.Web.ASPxGridView
{
    using DevExpress.Web.Data;

    #region Columns

    [ParseChildren(true), PersistChildren(false)]
    public abstract class GridViewColumn
    {
        private readonly TableItemStyle _headerStyle = new TableItemStyle();
        private readonly TableItemStyle _cellStyle = new TableItemStyle();

        protected GridViewColumn()
        {
            Caption = string.Empty;
            Name = string.Empty;
            Visible = true;
        }

        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public Unit Width { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TableItemStyle HeaderStyle { get { return _headerStyle; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TableItemStyle CellStyle { get { return _cellStyle; } }

        internal virtual string HeaderText
        {
            get { return Caption; }
        }
    }

    public class GridColumnEditFormSettings
    {
        public GridColumnEditFormSettings()
        {
            Visible = true;
        }

        /// <summary>False leaves the column out of the generated edit form.</summary>
        [NotifyParentProperty(true)] public bool Visible { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        private readonly GridColumnEditFormSettings _editFormSettings = new GridColumnEditFormSettings();

        public GridViewDataColumn()
        {
            FieldName = string.Empty;
        }

        public string FieldName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDataItemTemplateContainer)), Browsable(false)]
        public ITemplate DataItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridColumnEditFormSettings EditFormSettings { get { return _editFormSettings; } }

        internal override string HeaderText
        {
            get { return Caption.Length > 0 ? Caption : FieldName; }
        }

        internal virtual string DisplayFormatString
        {
            get { return string.Empty; }
        }

        /// <summary>The cell text: empty for null, else formatted by DisplayFormatString ("{0:N1}" or "N1").</summary>
        internal virtual string FormatValue(Control owner, object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            string format = DisplayFormatString;
            if (string.IsNullOrEmpty(format))
                return Convert.ToString(value);
            if (format.Contains("{"))
                return string.Format(format, value);
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(format, null) : Convert.ToString(value);
        }

        internal virtual ASPxEdit CreateEditor()
        {
            return new ASPxTextBox();
        }
    }

    public class TextBoxProperties
    {
        public TextBoxProperties()
        {
            DisplayFormatString = string.Empty;
        }

        [NotifyParentProperty(true)] public string DisplayFormatString { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
        private readonly TextBoxProperties _properties = new TextBoxProperties();

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TextBoxProperties PropertiesTextEdit { get { return _properties; } }

        internal override string DisplayFormatString
        {
            get { return _properties.DisplayFormatString; }
        }
    }

    public class ComboBoxProperties
    {
        private readonly ListEditItemCollection _items = new ListEditItemCollection(null);

        public ComboBoxProperties()
        {
            DataSourceID = TextField = ValueField = string.Empty;
            ValueType = typeof(string);
        }

        [NotifyParentProperty(true)] public string DataSourceID { get; set; }
        [NotifyParentProperty(true)] public string TextField { get; set; }
        [NotifyParentProperty(true)] public string ValueField { get; set; }

        [NotifyParentProperty(true), TypeConverter(typeof(ValueTypeConverter))]
        public Type ValueType { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListEditItemCollection Items { get { return _items; } }
    }

    /// <summary>A column whose cells show the text of the item matching the value; edited with a combo box.</summary>
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        private readonly ComboBoxProperties _properties = new ComboBoxProperties();
        private ASPxComboBox _lookup;

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ComboBoxProperties PropertiesComboBox { get { return _properties; } }

        internal override string FormatValue(Control owner, object value)
        {
            if (_lookup == null)
            {
                _lookup = (ASPxComboBox)CreateEditor();
                _lookup.ID = "lookup";
                if (_properties.DataSourceID.Length > 0)
                {
                    // Bound beside the grid, so the data source is found from the grid's naming container.
                    var holder = new PlaceHolder();
                    holder.Controls.Add(_lookup);
                    owner.Controls.Add(holder);
                    _lookup.DataBind();
                    owner.Controls.Remove(holder);
                }
            }
            ListEditItem item = _lookup.Items.FindByValue(value);
            return item != null ? item.Text : base.FormatValue(owner, value);
        }

        internal override ASPxEdit CreateEditor()
        {
            var combo = new ASPxComboBox
            {
                DataSourceID = _properties.DataSourceID,
                TextField = _properties.TextField,
                ValueField = _properties.ValueField,
                ValueType = _properties.ValueType
            };
            foreach (ListEditItem item in _properties.Items)
                combo.Items.Add(new ListEditItem(item.Text, item.Value));
            return combo;
        }
    }

    public class GridViewCommandColumnButton
    {
        public GridViewCommandColumnButton(string text)
        {
            Text = text;
        }

        [NotifyParentProperty(true)] public bool Visible { get; set; }
        [NotifyParentProperty(true)] public string Text { get; set; }
    }

    /// <summary>Links to add (in the header), edit and delete rows.</summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        private readonly GridViewCommandColumnButton _newButton = new GridViewCommandColumnButton("New");
        private readonly GridViewCommandColumnButton _editButton = new GridViewCommandColumnButton("Edit");
        private readonly GridViewCommandColumnButton _deleteButton = new GridViewCommandColumnButton("Delete");

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewCommandColumnButton NewButton { get { return _newButton; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewCommandColumnButton EditButton { get { return _editButton; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewCommandColumnButton DeleteButton { get { return _deleteButton; } }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        /// <summary>The column with this Name, else FieldName, else Caption.</summary>
        public GridViewColumn this[string name]
        {
            get
            {
                return this.FirstOrDefault(column => column.Name == name)
                    ?? this.OfType<GridViewDataColumn>().FirstOrDefault(column => column.FieldName == name)
                    ?? this.FirstOrDefault(column => column.Caption == name);
            }
        }
    }

    #endregion

    #region Templates and settings

    public abstract class GridViewBaseTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        internal GridViewBaseTemplateContainer(ASPxGridView grid, int visibleIndex, object dataItem, object keyValue)
        {
            Grid = grid;
            VisibleIndex = visibleIndex;
            DataItem = dataItem;
            KeyValue = keyValue;
        }

        public ASPxGridView Grid { get; private set; }
        public object DataItem { get; private set; }
        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }

        int IDataItemContainer.DataItemIndex
        {
            get { return VisibleIndex; }
        }

        int IDataItemContainer.DisplayIndex
        {
            get { return VisibleIndex; }
        }
    }

    public class GridViewDataItemTemplateContainer : GridViewBaseTemplateContainer
    {
        internal GridViewDataItemTemplateContainer(ASPxGridView grid, int visibleIndex, object dataItem, object keyValue, GridViewDataColumn column, string text)
            : base(grid, visibleIndex, dataItem, keyValue)
        {
            Column = column;
            Text = text;
        }

        public GridViewDataColumn Column { get; private set; }

        /// <summary>The cell's display text.</summary>
        public string Text { get; private set; }
    }

    /// <summary>The edit form; for a new row DataItem is a row of empty (DBNull) fields.</summary>
    public class GridViewEditFormTemplateContainer : GridViewBaseTemplateContainer
    {
        internal GridViewEditFormTemplateContainer(ASPxGridView grid, int visibleIndex, object dataItem, object keyValue)
            : base(grid, visibleIndex, dataItem, keyValue)
        {
        }
    }

    public class GridViewDetailRowTemplateContainer : GridViewBaseTemplateContainer
    {
        internal GridViewDetailRowTemplateContainer(ASPxGridView grid, int visibleIndex, object dataItem, object keyValue)
            : base(grid, visibleIndex, dataItem, keyValue)
        {
        }
    }

    public class GridViewTemplates
    {
        /// <summary>Two-way: the values of its Bind("Field") expressions become the events' NewValues.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewEditFormTemplateContainer), BindingDirection.TwoWay), Browsable(false)]
        public ITemplate EditForm { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDetailRowTemplateContainer)), Browsable(false)]
        public ITemplate DetailRow { get; set; }
    }

    public class ASPxGridViewDetailSettings
    {
        public ASPxGridViewDetailSettings()
        {
            ShowDetailButtons = true;
        }

        [NotifyParentProperty(true)] public bool ShowDetailRow { get; set; }
        [NotifyParentProperty(true)] public bool ShowDetailButtons { get; set; }
        [NotifyParentProperty(true)] public bool AllowOnlyOneMasterRowExpanded { get; set; }
    }

    public class ASPxGridViewTextSettings
    {
        public ASPxGridViewTextSettings()
        {
            EmptyDataRow = "No data to display";
            CommandUpdate = "Update";
            CommandCancel = "Cancel";
        }

        [NotifyParentProperty(true)] public string EmptyDataRow { get; set; }
        [NotifyParentProperty(true)] public string CommandUpdate { get; set; }
        [NotifyParentProperty(true)] public string CommandCancel { get; set; }
    }

    public class ASPxGridViewSettings
    {
        public ASPxGridViewSettings()
        {
            ShowColumnHeaders = true;
        }

        [NotifyParentProperty(true)] public bool ShowColumnHeaders { get; set; }
    }

    public enum GridViewTemplateReplacementType
    {
        EditFormUpdateButton,
        EditFormCancelButton
    }

    /// <summary>In an EditForm template: the Update or Cancel link of the grid around it.</summary>
    public class ASPxGridViewTemplateReplacement : Control
    {
        public GridViewTemplateReplacementType ReplacementType { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            Control grid = Parent;
            while (grid != null && !(grid is ASPxGridView))
                grid = grid.Parent;
            var owner = (ASPxGridView)grid;
            if (ReplacementType == GridViewTemplateReplacementType.EditFormUpdateButton)
                writer.Write(owner.ActionLink(owner.SettingsText.CommandUpdate, "UPDATEEDIT"));
            else
                writer.Write(owner.ActionLink(owner.SettingsText.CommandCancel, "CANCELEDIT"));
        }
    }

    #endregion

    #region Event arguments

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
    public delegate void ASPxGridViewTableDataCellEventHandler(object sender, ASPxGridViewTableDataCellEventArgs e);
    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters)
        {
            Parameters = parameters;
        }

        public string Parameters { get; private set; }
    }

    public class ASPxGridViewTableDataCellEventArgs : EventArgs
    {
        private readonly ASPxGridView _grid;

        internal ASPxGridViewTableDataCellEventArgs(ASPxGridView grid, GridViewDataColumn column, int visibleIndex, TableCell cell, object value)
        {
            _grid = grid;
            DataColumn = column;
            VisibleIndex = visibleIndex;
            Cell = cell;
            CellValue = value;
        }

        public GridViewDataColumn DataColumn { get; private set; }
        public int VisibleIndex { get; private set; }
        public TableCell Cell { get; private set; }
        public object CellValue { get; private set; }

        public object KeyValue
        {
            get { return _grid.GetRowKey(VisibleIndex); }
        }

        public object GetValue(string fieldName)
        {
            return _grid.GetRowValues(VisibleIndex, fieldName);
        }
    }

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        private readonly ASPxGridView _grid;

        internal ASPxGridViewColumnDisplayTextEventArgs(ASPxGridView grid, GridViewDataColumn column, int visibleIndex, object value, string displayText)
        {
            _grid = grid;
            Column = column;
            VisibleIndex = visibleIndex;
            Value = value;
            DisplayText = displayText;
        }

        public GridViewDataColumn Column { get; private set; }
        public int VisibleIndex { get; private set; }
        public object Value { get; private set; }
        public string DisplayText { get; set; }

        public object GetFieldValue(string fieldName)
        {
            return _grid.GetRowValues(VisibleIndex, fieldName);
        }
    }

    #endregion

    public class GridViewDetailRows
    {
        private readonly ASPxGridView _grid;

        internal GridViewDetailRows(ASPxGridView grid)
        {
            _grid = grid;
        }

        /// <summary>How many rows are expanded.</summary>
        public int VisibleCount
        {
            get { return _grid.Expanded.Count(index => index < _grid.VisibleRowCount); }
        }

        public void ExpandRow(int visibleIndex)
        {
            if (_grid.Expanded.Contains(visibleIndex))
                return;
            if (_grid.SettingsDetail.AllowOnlyOneMasterRowExpanded)
                _grid.Expanded.Clear();
            _grid.Expanded.Add(visibleIndex);
            _grid.Changed();
        }

        public void CollapseRow(int visibleIndex)
        {
            if (_grid.Expanded.Remove(visibleIndex))
                _grid.Changed();
        }
    }

    /// <summary>
    /// A grid of rows from DataSource (DataTable, reader, list) or DataSourceID, with columns, cell and
    /// detail-row templates and an edit form (the EditForm template, else an editor per data column).
    /// The bound rows are kept in view state, so a postback that does not rebind still has them; the
    /// editing row and expanded rows go with the page in a hidden field. Client actions (AddNewRow,
    /// StartEditRow, UpdateEdit, CancelEdit, DeleteRow, ExpandDetailRow, CollapseDetailRow,
    /// PerformCallback) post back; after an action the grid rebinds from its data source (raising
    /// BeforePerformDataSelect) and the client raises EndCallback. RowInserting / RowUpdating /
    /// RowDeleting hand the values to the page, which stores them: the grid writes no data itself.
    /// </summary>
    public class ASPxGridView : ASPxWebControl, INamingContainer, IPostBackEventHandler
    {
        private const string EditFormID = "ef";
        private readonly GridViewColumnCollection _columns = new GridViewColumnCollection();
        private readonly GridViewTemplates _templates = new GridViewTemplates();
        private readonly ASPxGridViewDetailSettings _settingsDetail = new ASPxGridViewDetailSettings();
        private readonly ASPxGridViewTextSettings _settingsText = new ASPxGridViewTextSettings();
        private readonly ASPxGridViewSettings _settings = new ASPxGridViewSettings();
        private readonly GridViewDetailRows _detailRows;
        private readonly List<int> _expanded = new List<int>();
        private int _editIndex = -1;
        private bool _isNew;
        private bool _stateRead;
        private DataTable _data;
        private bool _bound;
        private bool _changed;
        private List<string> _errors = new List<string>();

        public ASPxGridView() : base(HtmlTextWriterTag.Div)
        {
            _detailRows = new GridViewDetailRows(this);
        }

        [Browsable(false)]
        public object DataSource { get; set; }

        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? string.Empty; }
            set { ViewState["DataSourceID"] = value; }
        }

        /// <summary>The key field(s), separated by ";", that fill the events' Keys.</summary>
        public string KeyFieldName
        {
            get { return (string)ViewState["KeyFieldName"] ?? string.Empty; }
            set { ViewState["KeyFieldName"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewColumnCollection Columns { get { return _columns; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewTemplates Templates { get { return _templates; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewDetailSettings SettingsDetail { get { return _settingsDetail; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewTextSettings SettingsText { get { return _settingsText; } }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewSettings Settings { get { return _settings; } }

        [Browsable(false)]
        public GridViewDetailRows DetailRows { get { return _detailRows; } }

        public event ASPxDataInsertingEventHandler RowInserting;
        public event ASPxDataUpdatingEventHandler RowUpdating;
        public event ASPxDataDeletingEventHandler RowDeleting;
        public event ASPxDataValidationEventHandler RowValidating;
        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        public event ASPxGridViewTableDataCellEventHandler HtmlDataCellPrepared;
        public event ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event EventHandler BeforePerformDataSelect;

        protected override string ClientKind
        {
            get { return "grid"; }
        }

        #region State

        private void ReadState()
        {
            if (_stateRead || Page == null)
                return;
            _stateRead = true;
            string state = Page.IsPostBack ? Page.Request.Form[UniqueID + "$S"] : null;
            if (string.IsNullOrEmpty(state))
                return;
            string[] parts = state.Split(';');
            _editIndex = int.Parse(parts[0], CultureInfo.InvariantCulture);
            _isNew = parts[1] == "1";
            _expanded.AddRange(parts[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(index => int.Parse(index, CultureInfo.InvariantCulture)));
        }

        internal List<int> Expanded
        {
            get
            {
                ReadState();
                return _expanded;
            }
        }

        internal void Changed()
        {
            _changed = true;
        }

        public bool IsEditing
        {
            get
            {
                ReadState();
                return _isNew || _editIndex >= 0;
            }
        }

        public bool IsNewRowEditing
        {
            get
            {
                ReadState();
                return _isNew;
            }
        }

        #endregion

        #region Rows

        public int VisibleRowCount
        {
            get { return _data == null ? 0 : _data.Rows.Count; }
        }

        /// <summary>One field's value, or an object[] for several fields.</summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            DataRow row = _data.Rows[visibleIndex];
            object[] values = fieldNames.Select(field => row.Table.Columns.Contains(field) ? row[field] : null).ToArray();
            return values.Length == 1 ? values[0] : values;
        }

        public object GetRowKey(int visibleIndex)
        {
            if (KeyFieldName.Length == 0 || visibleIndex < 0 || visibleIndex >= VisibleRowCount)
                return null;
            return GetRowValues(visibleIndex, KeyFieldName.Split(';'));
        }

        /// <summary>In a detail-row template: the key of the master row.</summary>
        public object GetMasterRowKeyValue()
        {
            for (Control parent = Parent; parent != null; parent = parent.Parent)
            {
                var container = parent as GridViewDetailRowTemplateContainer;
                if (container != null)
                    return container.KeyValue;
            }
            return null;
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            Select();
            Build(true);
            OnDataBound(EventArgs.Empty);
        }

        private void Select()
        {
            ReadState();
            if (BeforePerformDataSelect != null)
                BeforePerformDataSelect(this, EventArgs.Empty);
            List<string> fields;
            var records = DataHelper.Records(DataHelper.Resolve(this, DataSource, DataSourceID), out fields);
            var table = new DataTable();
            foreach (string field in fields)
                if (!table.Columns.Contains(field))
                    table.Columns.Add(field, typeof(object));
            foreach (var record in records)
                table.Rows.Add(table.Columns.Cast<DataColumn>().Select(column => DataHelper.Field(record, column.ColumnName) ?? DBNull.Value).ToArray());
            _data = table;
            _bound = true;
        }

        protected override object SaveState()
        {
            if (_data == null)
                return null;
            return new object[]
            {
                _data.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray(),
                _data.Rows.Cast<DataRow>().Select(row => row.ItemArray.Select(value => value == DBNull.Value ? null : value).ToArray()).ToArray()
            };
        }

        protected override void LoadState(object state)
        {
            var values = state as object[];
            if (values == null || _bound)
                return;
            var table = new DataTable();
            foreach (string column in (string[])values[0])
                table.Columns.Add(column, typeof(object));
            foreach (object[] row in (object[])values[1])
                table.Rows.Add(row.Select(value => value ?? DBNull.Value).ToArray());
            _data = table;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        #endregion

        #region Actions

        public void AddNewRow()
        {
            ReadState();
            _editIndex = -1;
            _isNew = true;
            Changed();
        }

        public void StartEdit(int visibleIndex)
        {
            ReadState();
            _isNew = false;
            _editIndex = visibleIndex;
            Changed();
        }

        public void CancelEdit()
        {
            ReadState();
            _isNew = false;
            _editIndex = -1;
            _errors.Clear();
            Changed();
        }

        /// <summary>Validates (RowValidating), then raises RowInserting or RowUpdating with the edit form's values.</summary>
        public void UpdateEdit()
        {
            if (!IsEditing)
                return;
            EnsureChildControls();
            Control form = FindControl(EditFormID);
            if (form == null)
                return;
            var newValues = new OrderedDictionary();
            var bindable = Templates.EditForm as IBindableTemplate;
            if (Templates.EditForm == null)
            {
                foreach (ASPxEdit editor in ASPxEdit.Editors(form).Where(editor => editor.ID != null && editor.ID.StartsWith("e_")))
                    newValues[editor.ID.Substring(2)] = editor.Value;
            }
            else if (bindable != null)
            {
                foreach (DictionaryEntry entry in bindable.ExtractValues(form))
                    newValues[entry.Key] = entry.Value;
            }
            var keys = new OrderedDictionary();
            var oldValues = new OrderedDictionary();
            if (!_isNew)
            {
                foreach (DataColumn column in _data.Columns)
                    oldValues[column.ColumnName] = _data.Rows[_editIndex][column];
                foreach (string key in KeyFieldName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    keys[key] = GetRowValues(_editIndex, key);
            }
            var validation = new ASPxDataValidationEventArgs(_isNew, keys, oldValues, newValues);
            if (RowValidating != null)
                RowValidating(this, validation);
            _errors = validation.Errors.Values.ToList();
            if (!string.IsNullOrEmpty(validation.RowError))
                _errors.Insert(0, validation.RowError);
            if (validation.HasErrors)
                return;
            // In this stub the grid only raises RowInserting or RowUpdating, so the values are
            // stored only if a handler stores them. In the real grid, when it is bound through
            // DataSourceID and the handler leaves Cancel false, the grid then inserts or updates
            // through that data source control.
            CancelEventArgs change;
            if (_isNew)
            {
                var inserting = new ASPxDataInsertingEventArgs(newValues);
                if (RowInserting != null)
                    RowInserting(this, inserting);
                change = inserting;
            }
            else
            {
                var updating = new ASPxDataUpdatingEventArgs(keys, oldValues, newValues);
                if (RowUpdating != null)
                    RowUpdating(this, updating);
                change = updating;
            }
            if (!change.Cancel)
                CancelEdit();
        }

        public void DeleteRow(int visibleIndex)
        {
            var keys = new OrderedDictionary();
            var values = new OrderedDictionary();
            foreach (string key in KeyFieldName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                keys[key] = GetRowValues(visibleIndex, key);
            foreach (DataColumn column in _data.Columns)
                values[column.ColumnName] = _data.Rows[visibleIndex][column];
            // This stub ignores Cancel on the deleting arguments and deletes nothing through a
            // data source; it just rebuilds afterwards. The real grid skips the delete when Cancel
            // is set, and otherwise deletes through the data source control bound by DataSourceID.
            var deleting = new ASPxDataDeletingEventArgs(keys, values);
            if (RowDeleting != null)
                RowDeleting(this, deleting);
            Changed();
        }

        /// <summary>
        /// Each action arrives here as a full page postback, and the whole page then renders again.
        /// The real ASPxGridView runs these actions as client callbacks (ICallbackEventHandler),
        /// which refresh only the grid without posting the page back.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            string[] parts = (eventArgument ?? string.Empty).Split(new[] { '|' }, 2);
            string argument = parts.Length > 1 ? parts[1] : string.Empty;
            int index;
            int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
            switch (parts[0])
            {
                case "ADDNEW": AddNewRow(); break;
                case "STARTEDIT": StartEdit(index); break;
                case "UPDATEEDIT": UpdateEdit(); break;
                case "CANCELEDIT": CancelEdit(); break;
                case "DELETE": DeleteRow(index); break;
                case "EXPAND": DetailRows.ExpandRow(index); break;
                case "COLLAPSE": DetailRows.CollapseRow(index); break;
                case "CB":
                    if (CustomCallback != null)
                        CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(argument));
                    break;
            }
            EndCallback();
        }

        #endregion

        #region Template controls

        public Control FindEditFormTemplateControl(string id)
        {
            EnsureCurrent();
            Control form = FindControl(EditFormID);
            return form == null ? null : form.FindControl(id);
        }

        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            EnsureCurrent();
            List<GridViewColumn> visible = Columns.Where(c => c.Visible).ToList();
            for (int i = 0; i < visible.Count; i++)
            {
                if (column != null && visible[i] != column)
                    continue;
                Control cell = FindControl(CellID(visibleIndex, i));
                Control found = cell == null ? null : cell.FindControl(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public Control FindDetailRowTemplateControl(int visibleIndex, string id)
        {
            EnsureCurrent();
            Control detail = FindControl(DetailID(visibleIndex));
            return detail == null ? null : detail.FindControl(id);
        }

        private static string CellID(int visibleIndex, int column)
        {
            return string.Format(CultureInfo.InvariantCulture, "c{0}_{1}", visibleIndex, column);
        }

        private static string DetailID(int visibleIndex)
        {
            return "dr" + visibleIndex.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Building

        /// <summary>After an action the rows are selected again and the controls rebuilt.</summary>
        private void EnsureCurrent()
        {
            if (!_changed)
            {
                EnsureChildControls();
                return;
            }
            if (_bound || DataSource != null || DataSourceID.Length > 0 || BeforePerformDataSelect != null)
                Select();
            Build(true);
        }

        protected override void CreateChildControls()
        {
            if (_data != null)
                Build(false);
        }

        internal string ActionLink(string text, string action)
        {
            return string.Format("<a href=\"#\" onclick=\"{0};return false;\">{1}</a>",
                HttpUtility.HtmlAttributeEncode(ClientCall("act", action)), HttpUtility.HtmlEncode(text));
        }

        private void Build(bool bind)
        {
            ReadState();
            _changed = false;
            Controls.Clear();
            ChildControlsCreated = true;
            var containers = new List<Control>();
            var table = new Table { CellSpacing = 0, CellPadding = 4, GridLines = GridLines.Both, CssClass = "dxgvTable" };
            Controls.Add(table);
            List<GridViewColumn> columns = Columns.Where(column => column.Visible).ToList();
            bool detailButtons = Templates.DetailRow != null && SettingsDetail.ShowDetailRow && SettingsDetail.ShowDetailButtons;
            int span = Math.Max(1, columns.Count + (detailButtons ? 1 : 0));

            if (Settings.ShowColumnHeaders)
            {
                var header = new TableRow { CssClass = "dxgvHeader" };
                table.Rows.Add(header);
                if (detailButtons)
                    header.Cells.Add(new TableHeaderCell());
                foreach (GridViewColumn column in columns)
                {
                    var cell = new TableHeaderCell { Width = column.Width };
                    cell.ApplyStyle(column.HeaderStyle);
                    var command = column as GridViewCommandColumn;
                    // Headers here are plain text or the New link, with no sorting. In the real
                    // grid, clicking a header sorts by that column by default.
                    cell.Text = command != null && command.NewButton.Visible
                        ? ActionLink(command.NewButton.Text, "ADDNEW")
                        : HttpUtility.HtmlEncode(column.HeaderText);
                    header.Cells.Add(cell);
                }
            }
            if (_isNew)
                AddEditRow(table, -1, span, containers);
            // This stub renders every bound row in one table, with no pager. The real grid pages
            // its rows by default, ten per page, and its visible indexes run across all pages, not
            // just the current one.
            for (int i = 0; i < VisibleRowCount; i++)
            {
                DataRowView item = _data.DefaultView[i];
                object key = GetRowKey(i);
                if (i == _editIndex && !_isNew)
                    AddEditRow(table, i, span, containers);
                else
                    AddDataRow(table, i, item, key, columns, detailButtons, containers);
                if (Templates.DetailRow != null && SettingsDetail.ShowDetailRow && _expanded.Contains(i))
                {
                    var row = new TableRow { CssClass = "dxgvDetailRow" };
                    table.Rows.Add(row);
                    var cell = new TableCell { ColumnSpan = span };
                    row.Cells.Add(cell);
                    var container = new GridViewDetailRowTemplateContainer(this, i, item, key) { ID = DetailID(i) };
                    Templates.DetailRow.InstantiateIn(container);
                    cell.Controls.Add(container);
                    containers.Add(container);
                }
            }
            if (VisibleRowCount == 0 && !_isNew)
            {
                var row = new TableRow { CssClass = "dxgvEmptyDataRow" };
                table.Rows.Add(row);
                row.Cells.Add(new TableCell { ColumnSpan = span, Text = HttpUtility.HtmlEncode(SettingsText.EmptyDataRow) });
            }
            if (bind)
                foreach (Control container in containers)
                    container.DataBind();
        }

        private void AddDataRow(Table table, int index, DataRowView item, object key, List<GridViewColumn> columns, bool detailButtons, List<Control> containers)
        {
            var row = new TableRow { CssClass = "dxgvDataRow" };
            table.Rows.Add(row);
            if (detailButtons)
            {
                bool expanded = _expanded.Contains(index);
                row.Cells.Add(new TableCell { Text = ActionLink(expanded ? "-" : "+", (expanded ? "COLLAPSE|" : "EXPAND|") + index.ToString(CultureInfo.InvariantCulture)) });
            }
            for (int c = 0; c < columns.Count; c++)
            {
                // Filled before it joins the page, so its text and style stay out of view state.
                var cell = new TableCell { Width = columns[c].Width };
                cell.ApplyStyle(columns[c].CellStyle);
                var command = columns[c] as GridViewCommandColumn;
                var column = columns[c] as GridViewDataColumn;
                if (command != null)
                {
                    string argument = "|" + index.ToString(CultureInfo.InvariantCulture);
                    cell.Text = (command.EditButton.Visible ? ActionLink(command.EditButton.Text, "STARTEDIT" + argument) + " " : string.Empty)
                        + (command.DeleteButton.Visible ? ActionLink(command.DeleteButton.Text, "DELETE" + argument) : string.Empty);
                }
                if (column == null)
                {
                    row.Cells.Add(cell);
                    continue;
                }
                object value = column.FieldName.Length > 0 ? GetRowValues(index, column.FieldName) : null;
                var display = new ASPxGridViewColumnDisplayTextEventArgs(this, column, index, value, column.FormatValue(this, value));
                if (CustomColumnDisplayText != null)
                    CustomColumnDisplayText(this, display);
                if (column.DataItemTemplate != null)
                {
                    var container = new GridViewDataItemTemplateContainer(this, index, item, key, column, display.DisplayText) { ID = CellID(index, c) };
                    column.DataItemTemplate.InstantiateIn(container);
                    cell.Controls.Add(container);
                    containers.Add(container);
                }
                else
                    cell.Text = string.IsNullOrEmpty(display.DisplayText) ? "&nbsp;" : HttpUtility.HtmlEncode(display.DisplayText);
                if (HtmlDataCellPrepared != null)
                    HtmlDataCellPrepared(this, new ASPxGridViewTableDataCellEventArgs(this, column, index, cell, value));
                row.Cells.Add(cell);
            }
        }

        private void AddEditRow(Table table, int index, int span, List<Control> containers)
        {
            var row = new TableRow { CssClass = "dxgvEditForm" };
            table.Rows.Add(row);
            var cell = new TableCell { ColumnSpan = span };
            row.Cells.Add(cell);
            DataRowView item;
            if (index >= 0)
                item = _data.DefaultView[index];
            else
            {
                DataTable empty = _data == null ? new DataTable() : _data.Clone();
                empty.Rows.Add(empty.NewRow());
                item = empty.DefaultView[0];
            }
            var container = new GridViewEditFormTemplateContainer(this, index, item, GetRowKey(index)) { ID = EditFormID };
            if (Templates.EditForm != null)
                Templates.EditForm.InstantiateIn(container);
            cell.Controls.Add(container);
            if (Templates.EditForm == null)
                AddEditors(container, item);
            containers.Add(container);
        }

        /// <summary>The edit form without a template: a caption and an editor (ID "e_" + field) per data column.</summary>
        private void AddEditors(Control container, DataRowView item)
        {
            var table = new Table();
            container.Controls.Add(table);
            var fields = new HashSet<string>();
            foreach (GridViewDataColumn column in Columns.OfType<GridViewDataColumn>().Where(c => c.Visible && c.EditFormSettings.Visible && c.FieldName.Length > 0))
            {
                if (!fields.Add(column.FieldName))
                    continue;
                var row = new TableRow();
                table.Rows.Add(row);
                row.Cells.Add(new TableCell { Text = HttpUtility.HtmlEncode(column.HeaderText) + ":" });
                var cell = new TableCell();
                row.Cells.Add(cell);
                ASPxEdit editor = column.CreateEditor();
                editor.ID = "e_" + column.FieldName;
                cell.Controls.Add(editor);
                if (item.DataView.Table.Columns.Contains(column.FieldName))
                    editor.Value = item[column.FieldName];
            }
            var buttons = new TableRow();
            table.Rows.Add(buttons);
            buttons.Cells.Add(new TableCell
            {
                ColumnSpan = 2,
                Text = ActionLink(SettingsText.CommandUpdate, "UPDATEEDIT") + " " + ActionLink(SettingsText.CommandCancel, "CANCELEDIT")
            });
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureCurrent();
            base.OnPreRender(e);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$S");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", _editIndex, _isNew ? 1 : 0, string.Join(",", _expanded)));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (_errors.Count > 0 && IsEditing)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditingErrorRow");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.Write(string.Join("<br />", _errors.Select(HttpUtility.HtmlEncode)));
                writer.RenderEndTag();
            }
        }

        #endregion
    }
}
