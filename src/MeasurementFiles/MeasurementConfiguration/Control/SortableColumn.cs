/*
 * Grid view column whose header content is a change-notifying data object holding the sort
 * direction, column name and vertical-text flag. The column's matching properties forward to this
 * object, so header bindings update when the properties change. The header's automation id is
 * bound to the column name.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using dCommon = torneTec.Common.MeasurementConfiguration;


namespace torneTec.MeasurementConfiguration.Control
{
    internal class SortableColumn : GridViewColumn
    {
        class HeaderData : PropertyChangedBase
        {
            private SortDirection direction;
            public SortDirection Direction
            {
                get { return direction; }
                set { ChangeProperty(ref direction, value, "Direction"); }
            }

            private string columnName;
            public string ColumnName
            {
                get { return columnName; }
                set { ChangeProperty(ref columnName, value, "ColumnName"); }
            }

            /// <summary>
            /// Header text is vertical unless a caller turns it off.
            /// </summary>
            private bool verticalText = true;
            public bool VerticalText
            {
                get { return verticalText; }
                set { ChangeProperty(ref verticalText, value, "VerticalText"); }
            }
        }

        private readonly HeaderData data = new HeaderData();
        #region ColumnHeader Content

        /// <summary>
        /// ColumnType and SortRaster are stored on the column only, so changing them raises no
        /// header notification.
        /// </summary>
        public ColumnTypes ColumnType { get; set; }
        public dCommon.IRaster SortRaster { get; set; }
        virtual public SortDirection Direction { get => data.Direction; set => data.Direction = value; }
        public string ColumnName { get => data.ColumnName; set => data.ColumnName = value; }
        public bool VerticalText { get => data.VerticalText; set => data.VerticalText = value; }

        #endregion

        public SortableColumn()
        {
            var header = new GridViewColumnHeader() { Content = data, DataContext = data };
            // With ColumnName "Time" the automation id becomes "HeaderItem_Time", and it follows
            // later name changes.
            header.SetBinding(AutomationProperties.AutomationIdProperty,
                new Binding("ColumnName") { StringFormat = "HeaderItem_{0}" });
            Header = header;
        }
    }
}
