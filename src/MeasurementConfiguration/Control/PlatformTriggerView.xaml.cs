namespace torneTec.MeasurementConfiguration.Control
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DragDropEffects = System.Windows.DragDropEffects;
    using Common;
    using Common.Automation;
    using Common.MeasurementConfiguration;
    using Helpers;
    using Manager;

    /// <summary>
    /// View class for a platform trigger.
    /// </summary>
    public partial class PlatformTriggerView : UserControl, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Registers the PlatformTrigger property.
        /// </summary>
        public static readonly DependencyProperty PlatformTriggerProperty = DependencyProperty.
            Register("PlatformTrigger", typeof(IPlatformTrigger), typeof(PlatformTriggerView), new PropertyMetadata(null, OnPlatformTriggerPropertyChanged));

        /// <summary>
        /// Registers the IsSelected property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.
            Register("IsSelected", typeof(bool), typeof(PlatformTriggerView), new PropertyMetadata(false));

        /// <summary>
        /// Command for toggling the trigger edge.
        /// </summary>
        private readonly DelegateCommand toggleEdgeCommand;

        /// <summary>
        /// Variable to simple trigger on.
        /// </summary>
        private IPlatformTriggerVariableMapping triggerAlias;

        /// <summary>
        /// The reference value.
        /// </summary>
        private double referenceValue;

        /// <summary>
        /// Steers the type of edge.
        /// </summary>
        private bool isTriggerEdgePositive;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformTriggerView" /> class.
        /// </summary>
        public PlatformTriggerView()
        {
            // The command must exist before InitializeComponent, because the XAML binds to
            // ToggleEdgeCommand while the component is being built.
            this.toggleEdgeCommand = new DelegateCommand(this.ToggleEdgeExecute, this.ToggleEdgeCanExecute);
            // The backing field starts as false, so this assignment does change it.
            // PlatformTrigger is still null at this point, which means BuildSimpleCondition writes
            // nothing.
            this.IsTriggerEdgePositive = true;
            // The view is its own binding source. Bindings in XAML resolve against this view's
            // properties, not against an inherited DataContext.
            this.DataContext = this;
            InitializeComponent();
        }

        #endregion

        #region Events

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the platform trigger.
        /// </summary>
        /// <value>The platform trigger.</value>
        public IPlatformTrigger PlatformTrigger
        {
            get
            {
                return (IPlatformTrigger)GetValue(PlatformTriggerProperty);
            }

            set
            {
                SetValue(PlatformTriggerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }

            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        /// <summary>
        /// Gets the toggle edge command.
        /// </summary>
        /// <value>The toggle edge command.</value>
        public ICommand ToggleEdgeCommand
        {
            get { return this.toggleEdgeCommand; }
        }

        /// <summary>
        /// Gets or sets the trigger alias.
        /// </summary>
        /// <value>The trigger alias.</value>
        public IPlatformTriggerVariableMapping TriggerAlias
        {
            get
            {
                return this.triggerAlias;
            }

            set
            {
                // No equality check is made here. Assigning the same alias again still rewrites
                // the trigger's Condition.
                this.triggerAlias = value;
                this.RaisePropertyChanged("TriggerAlias");
                this.BuildSimpleCondition();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is trigger edge positive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is trigger edge positive; otherwise, <c>false</c>.
        /// </value>
        public bool IsTriggerEdgePositive
        {
            get
            {
                // && binds tighter than ||. A trigger whose Condition is empty therefore always
                // reports a positive edge, whatever the field holds.
                return this.PlatformTrigger != null && string.IsNullOrEmpty(this.PlatformTrigger.Condition) ||
                    this.isTriggerEdgePositive;
            }

            set
            {
                // The condition is rebuilt only when the edge actually changes.
                if (this.isTriggerEdgePositive != value)
                {
                    this.isTriggerEdgePositive = value;
                    this.RaisePropertyChanged("IsTriggerEdgePositive");
                    this.BuildSimpleCondition();
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference value.
        /// </summary>
        /// <value>The reference value.</value>
        public double ReferenceValue
        {
            get
            {
                return this.referenceValue;
            }

            set
            {
                // This uses plain double comparison. Because NaN never equals itself, assigning
                // NaN always rebuilds the condition.
                if (this.referenceValue != value)
                {
                    this.referenceValue = value;
                    this.RaisePropertyChanged("ReferenceValue");
                    this.BuildSimpleCondition();
                }
            }
        }

        /// <summary>
        /// Gets the formula error.
        /// </summary>
        /// <value>The formula.</value>
        public string FormulaError
        {
            get
            {
                // The error text comes from the trigger's IDataErrorInfo entry for "Condition". It
                // is empty when there is no trigger or the trigger does not implement the
                // interface.
                var data = this.PlatformTrigger as IDataErrorInfo;
                if (data == null)
                {
                    return string.Empty;
                }
                else
                {
                    return data["Condition"];
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is simple formula.
        /// </summary>
        /// <value><c>true</c> if this instance is simple formula; otherwise, <c>false</c>.</value>
        public bool IsSimpleCondition
        {
            get
            {
                return this.PlatformTrigger != null &&
                    this.PlatformTrigger.UsesSimpleCondition;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is advanced triggered.
        /// </summary>
        /// <value><c>true</c> if this instance is advanced triggered; otherwise, <c>false</c>.</value>
        public bool IsAdvancedTriggered
        {
            get
            {
                var isCalculatedVariablesPlatform = false;
                if (this.Platform != null)
                {
                    // Only an exact match with CalculatedVariables counts as advanced.
                    isCalculatedVariablesPlatform = this.Platform.RasterCapabilities == RasterCapabilities.CalculatedVariables;
                }

                return isCalculatedVariablesPlatform;
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the platform column in the variable mapping list view.
        /// </summary>
        /// <value><c>true</c> if display the platform column; otherwise, <c>false</c>.</value>
        public bool DisplayPlatformColumn
        {
            get
            {
                // The column is shown only when at least one raster of the platform is an
                // IRasterGroup.
                return this.Platform != null && this.Platform.Rasters.OfType<IRasterGroup>().Any();
            }
        }

        /// <summary>
        /// Gets the variable mappings.
        /// </summary>
        /// <value>The variable mappings.</value>
        public IPlatformTriggerVariableMappings VariableMappings
        {
            get
            {
                if (this.PlatformTrigger == null)
                {
                    return null;
                }

                return this.PlatformTrigger.VariableMappings;
            }
        }

        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <value>The platform.</value>
        public IPlatform Platform
        {
            get
            {
                return this.PlatformTrigger?.Platform;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Is triggered, if the PlatformTrigger DependencyProperty had changed.
        /// </summary>
        /// <param name="source">The PlatformTriggerView.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new platform trigger.</param>
        private static void OnPlatformTriggerPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var platformTriggerView = source as PlatformTriggerView;
            if (platformTriggerView != null)
            {
                var oldTrigger = e.OldValue as IPlatformTrigger;
                if (oldTrigger != null)
                {
                    // Handlers are detached from the old trigger before they are attached to the
                    // new one. Otherwise a view that switches triggers would keep reacting to, and
                    // stay referenced by, the previous trigger. Both Platform and VariableMappings
                    // are dereferenced without a null check.
                    oldTrigger.UnregisterPropertyChanged(platformTriggerView.OnTriggerPropertyChanged);
                    oldTrigger.Platform.UnregisterPropertyChanged(platformTriggerView.OnPlatformPropertyChanged);
                    oldTrigger.VariableMappings.UnregisterCollectionChanged(platformTriggerView.OnVariableMappingsChanged);
                }

                var newTrigger = e.NewValue as IPlatformTrigger;
                if (newTrigger != null)
                {
                    newTrigger.RegisterPropertyChanged(platformTriggerView.OnTriggerPropertyChanged);
                    newTrigger.Platform.RegisterPropertyChanged(platformTriggerView.OnPlatformPropertyChanged);
                    newTrigger.VariableMappings.RegisterCollectionChanged(platformTriggerView.OnVariableMappingsChanged);
                }

                // The new condition is parsed into the edge, alias and reference fields first, so
                // the broad notification that follows reads the parsed values.
                platformTriggerView.UpdateSimpleConditionControls();
                // A null property name tells bindings that every property changed.
                platformTriggerView.RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Determines whether this instance [can toggle edge execute].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can toggle edge execute]; otherwise, <c>false</c>.
        /// </returns>
        private bool ToggleEdgeCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Toggles the edge to rising or falling edge.
        /// </summary>
        private void ToggleEdgeExecute()
        {
            // The toggle goes through the property, not the field, so the condition is rebuilt.
            // The current value is read through the getter's empty-condition rule.
            this.IsTriggerEdgePositive = !this.IsTriggerEdgePositive;
        }

        /// <summary>
        /// Checks whether the mouse pointer enters a variable mapping list view while a drag action
        /// is in progress.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event data.</param>
        private void OnMappingsDragEnter(object sender, DragEventArgs args)
        {
            // The default is None, so the drop is refused when there is no trigger or the mappings
            // cannot accept drops.
            args.Effects = DragDropEffects.None;
            IDropSupport variableMappings = this.VariableMappings as IDropSupport;
            if (variableMappings != null)
            {
                // The cast relies on the returned effect values matching those of
                // System.Windows.DragDropEffects.
                args.Effects = (DragDropEffects)variableMappings.OnDragEnter(sender, args);
            }
        }

        /// <summary>
        /// Checks allowed drag drop effects while the mouse pointer moves over a variable mapping list view
        /// while a drag action is in progress.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event data.</param>
        private void OnMappingsDragOver(object sender, DragEventArgs args)
        {
            args.Effects = DragDropEffects.None;
            IDropSupport mappings = this.VariableMappings as IDropSupport;
            if (mappings != null)
            {
                args.Effects = (DragDropEffects)mappings.OnDragOver(sender, args);
            }
        }

        /// <summary>
        /// Handles Drop event for variable mappings list.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event data.</param>
        private void OnMappingsDrop(object sender, DragEventArgs args)
        {
            IDropSupport mappings = this.VariableMappings as IDropSupport;
            if (mappings != null)
            {
                mappings.OnDrop(sender, args);
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the variable mappings.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnKeyDownVariableMappings(object sender, KeyEventArgs e)
        {
            var listView = sender as ListView;
            if ((e.Key == Key.Delete) && (listView != null))
            {
                // The selection is copied first, because removing a mapping changes SelectedItems
                // while the loop runs.
                foreach (var item in listView.SelectedItems.OfType<IPlatformTriggerVariableMapping>().ToArray())
                {
                    item.Remove();
                }
            }
        }

        /// <summary>
        /// Handles the ContextMenuOpening event of the variable mappings.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.ContextMenuEventArgs"/> instance
        /// containing the event data.</param>
        private void OnContextMenuOpeningVariableMappings(object sender, ContextMenuEventArgs e)
        {
            var listView = sender as ListView;
            if (listView != null)
            {
                // Only the single SelectedItem is considered, and it gets a menu only if it also
                // implements IContextMenuCreator.
                var model = listView.SelectedItem as IPlatformTriggerVariableMapping as IContextMenuCreator;
                if (model != null)
                {
                    ContextMenuHelper.Show(listView, model);
                }
            }
        }

        /// <summary>
        /// Is triggered if trigger configuration changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/>.</param>
        private void OnTriggerPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var trigger = sender as IPlatformTrigger;
            if (trigger == null)
            {
                return;
            }

            // Only Condition changes refresh the controls. This includes the changes written by
            // BuildSimpleCondition itself.
            if (args.PropertyName == "Condition")
            {
                this.RaisePropertyChanged("FormulaError");
                this.RaisePropertyChanged("IsSimpleCondition");
                this.UpdateSimpleConditionControls();
            }
        }

        /// <summary>
        /// Is triggered if platform properties are changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/>.</param>
        private void OnPlatformPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "RasterCapabilities")
            {
                this.RaisePropertyChanged("IsAdvancedTriggered");
            }
        }

        /// <summary>
        /// Variable mappings changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnVariableMappingsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var collection = sender as IPlatformTriggerVariableMappings;
            if (collection != null && (collection.Count == 0) && (this.PlatformTrigger != null))
            {
                // remove stupid condition of 'EmptyExpression' that is better shown with an empty condition
                this.PlatformTrigger.Condition = string.Empty;
            }

            // Under automation, adding mappings leaves the alias and the condition untouched.
            // Otherwise the first added item becomes the alias, and its setter rebuilds the
            // condition.
            if (!AutomationFlag.IsAutomated && e.NewItems != null)
            {
                var mappingModel = e.NewItems[0] as IPlatformTriggerVariableMapping;
                if (mappingModel != null)
                {
                    this.TriggerAlias = mappingModel;
                }
            }

            this.RaisePropertyChanged(null);
        }

        /// <summary>
        /// Updates the simple condition controls.
        /// </summary>
        private void UpdateSimpleConditionControls()
        {
            this.RaisePropertyChanged("IsSimpleCondition");
            this.RaisePropertyChanged("FormulaError");

            // The condition is parsed only when it is simple and the error text is exactly empty.
            // A null error text skips parsing.
            if (this.IsSimpleCondition && (this.FormulaError == string.Empty) && (this.PlatformTrigger != null))
            {
                // Example: "posedge ( v1, 2.5 )" splits and trims into "posedge", "v1", "2.5" and
                // "".
                var tokens = this.PlatformTrigger.Condition.Split('(', ',', ')').Select<string, string>(s => s.Trim()).ToArray();
                // With fewer than three tokens there is no reference value, so the fields keep
                // their previous contents.
                if (tokens.Length > 2)
                {
                    // The fields are written directly, not through the setters. This way parsing
                    // never triggers BuildSimpleCondition and cannot rewrite the condition being
                    // read. Any token other than "posedge" means a negative edge.
                    this.isTriggerEdgePositive = tokens[0] == "posedge";
                    this.triggerAlias = this.PlatformTrigger.VariableMappings.FindBySymbol(tokens[1]);
                    try
                    {
                        this.referenceValue = Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture); // system might scale down to float value
                    }
                    catch (OverflowException)
                    {
                        // The sign is judged only by a leading '-'. For example, "-1e400" becomes
                        // double.MinValue and "1e400" becomes double.MaxValue.
                        bool positiveValueOverflow = !tokens[2].StartsWith("-");
                        this.referenceValue = positiveValueOverflow ? double.MaxValue : double.MinValue;
                    }

                    // All three fields are set before any notification, so bindings never see a
                    // half-parsed state.
                    this.RaisePropertyChanged("IsTriggerEdgePositive");
                    this.RaisePropertyChanged("TriggerAlias");
                    this.RaisePropertyChanged("ReferenceValue");
                }
            }
            else
            {
                // Only the reference value is reset; the edge and alias keep their last values.
                this.referenceValue = 0;
            }
        }

        /// <summary>
        /// Builds the simple condition.
        /// </summary>
        private void BuildSimpleCondition()
        {
            // Both a trigger and an alias are required; otherwise the Condition is left untouched.
            if (this.PlatformTrigger != null && this.TriggerAlias != null)
            {
                string symbol = this.triggerAlias.SymbolName;
                // This reads through the getter, so a trigger with an empty condition produces
                // "posedge".
                string edge = this.IsTriggerEdgePositive ? "posedge" : "negedge";
                double compareValue = this.ReferenceValue;

                // Example: positive edge, symbol "v1" and value 2.5 give "posedge ( v1, 2.5 )".
                // The invariant culture keeps '.' as the decimal mark, so the ',' split in
                // UpdateSimpleConditionControls still yields exactly three values.
                string condition = string.Format(CultureInfo.InvariantCulture, "{0} ( {1}, {2} )", edge, symbol, compareValue);
                this.PlatformTrigger.Condition = condition;
            }
        }

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        protected void RaisePropertyChanged(string paramName)
        {
            // PropertyChanged is null while nothing is subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(paramName));
            }
        }

        /// <summary>
        /// Handles drop on trigger condition text editor.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Drag and Drop event data.</param>
        private void OnTextBoxConditionPreviewDrop(object sender, DragEventArgs e)
        {
            // Only drags that carry measurement variables are taken over. Any other drop continues
            // to the text box's own handling.
            bool dragFromVariablesManagement = MeasurementSignalList.GetDraggedVariables(e).Any();
            if (dragFromVariablesManagement)
            {
                IDropSupport variableMappings = this.VariableMappings as IDropSupport;
                if (variableMappings != null)
                {
                    variableMappings.OnDrop(sender, e);
                    // Marking the preview event handled stops the text box from also inserting the
                    // dropped data as text.
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
