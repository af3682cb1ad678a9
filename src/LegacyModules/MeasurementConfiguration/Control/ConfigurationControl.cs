using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using torneTec.Common.FrameComponent;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.MeasurementConfigurationInterfaces;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization.PropertyGrid;
using DragDropEffects = System.Windows.DragDropEffects;

namespace torneTec.MeasurementConfiguration.Control
{
  /// <summary>
  /// Implementation of the control for Measurement Configuration in ControlDesk.
  /// </summary>
  public partial class ConfigurationControl : UserControl, IMeasurementConfigurationControlServices, IToolWindow, IDisposable
  {
    /// <summary>
    /// Gets the instance of the ConfigurationControl class.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static ConfigurationControl Instance { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationControl"/> class.
    /// </summary>
    public ConfigurationControl()
    {
      // Instance is set before InitializeComponent, so code reached while the XAML loads can
      // already see this control. Dispose clears it again.
      Instance = this;
      this.InitializeComponent();
      this.listView.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.listView.OnHeaderClicked));
      this.listView.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(this.listView.OnLoaded));
      this.listView.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(this.listView.OnUnloaded));
      // The timer drives expand-on-hover during a drag. A new DispatcherTimer stays idle until
      // IsEnabled is set.
      this.expandTimer = new DispatcherTimer();
      this.expandTimer.Interval = new TimeSpan(0, 0, 1);
      this.expandTimer.Tick += this.OnExpandTimerTick;
      // The grid is fetched once. If the service is not registered yet, the field stays null and
      // UpdatePropertyGrid does nothing for the life of this control.
      this.propertyGrid = ServiceAccess.GetService<IXGrid>();

      ServiceAccess.RegisterService<IMeasurementConfigurationControlServices>(this);
    }

    /// <summary>
    /// Gets or sets the acquisition interface.
    /// </summary>
    /// <value>
    /// The acquisition interface.
    /// </value>
    public IAcquisition Acquisition { get; set; }

    /// <summary>
    /// Gets or sets the host triggers interface.
    /// </summary>
    /// <value>
    /// The host triggers interface.
    /// </value>
    public IHostTriggers HostTriggers { get; set; }

    /// <summary>
    /// Gets or sets the domain platform triggers interface.
    /// </summary>
    /// <value>
    /// The domain specific trigger interface.
    /// </value>
    internal IDomainPlatformTriggers DomainPlatformTriggers { get; set; }

    /// <summary>
    /// Gets or sets the time triggers interface.
    /// </summary>
    /// <value>
    /// The time triggers interface.
    /// </value>
    public IDurationTriggers DurationTriggers { get; set; }

    /// <summary>
    /// Gets or sets the sample count triggers interface.
    /// </summary>
    /// <value>
    /// The sample count triggers interface.
    /// </value>
    public ISampleCountTriggers SampleCountTriggers { get; set; }

    /// <summary>
    /// Gets or sets the recorders interface.
    /// </summary>
    /// <value>
    /// The recorder interface.
    /// </value>
    public IRecorders Recorders { get; set; }

    /// <summary>
    /// Gets the value that indicates whether an experiment is loaded or not.
    /// </summary>
    /// <value>
    /// <c>true</c> if an experiment is loaded; otherwise, <c>false</c>.
    /// </value>
    private bool IsExperimentLoaded
    {
      get
      {
        // The cast yields null when the service does not implement IDSProjectManager6. The
        // null-conditional chain then reports that no experiment is loaded.
        var manager = ServiceAccess.GetService<torneTec.ProjectExperimentInternalLib5.IDSProjectManager>() as torneTec.ProjectExperimentInternalLib5.IDSProjectManager6;
        return manager?.GetActiveProject()?.GetActiveExperiment() != null;
      }
    }

    /// <summary>
    /// Gets the control content.
    /// </summary>
    /// <value>
    /// The control content.
    /// </value>
    public object WindowContent
    {
      get { return this; }
    }

    /// <summary>
    /// Gets the component's command bindings.
    /// </summary>
    /// <remarks>Returns <c>null</c> since this tool window does not have any commands.</remarks>
    /// <value>
    /// The command bindings.
    /// </value>
    public FrameCommandBindings Commands
    {
      get { return null; }
    }

    /// <summary>
    /// Gets the keyboard context.
    /// </summary>
    /// <remarks>This tool window does not have any keyboard context shortcuts, so it returns <c>null</c>.</remarks>
    /// <value>
    /// The keyboard context.
    /// </value>
    public IKeyboardContext KeyboardContext
    {
      get { return null; }
    }

    /// <summary>
    /// Sets the host window that displays the control.
    /// </summary>
    /// <param name="site">The host window.</param>
    public void SetSite(IToolWindowSite site)
    {
      this.windowSite = site;
      this.windowSite.Caption = torneTec.MeasurementConfiguration.Properties.Resources.stringDisplayModuleName;
      ((IIconHolder)this.windowSite).AddIcon(torneTec.MeasurementConfiguration.Properties.Resources.PNGAcquisition);
      this.windowSite.HelpID = "12369";
    }

    /// <summary>
    /// Initializes this instance, sets the root items inside the treeview.
    /// </summary>
    public void Init()
    {
      // Acquisition, Recorders and the trigger interfaces must be assigned before Init.
      // Acquisition.Platforms is read directly here.
      this.treeViewMeasurementConfiguration.Items.Clear();

      AcquisitionWrapper acquisitionWrapper = new AcquisitionWrapper();
      acquisitionWrapper.InternalInterface = this.Acquisition;
      this.treeViewMeasurementConfiguration.Items.Add(acquisitionWrapper);

      TriggersWrapper triggersWrapper = new TriggersWrapper();
      triggersWrapper.Platforms = this.Acquisition.Platforms;
      triggersWrapper.HostTriggers = this.HostTriggers;
      triggersWrapper.PlatformTriggers = this.DomainPlatformTriggers;
      triggersWrapper.DurationTriggers = this.DurationTriggers;
      triggersWrapper.SampleCountTriggers = this.SampleCountTriggers;
      this.treeViewMeasurementConfiguration.Items.Add(triggersWrapper);

      // The recorders node is kept in a field because SelectRecorder and the Locate search need it
      // later.
      this.recordersWrapper = new RecordersWrapper();
      this.recordersWrapper.InternalInterface = this.Recorders;
      this.treeViewMeasurementConfiguration.Items.Add(this.recordersWrapper);

      DataLoggersWrapper loggersWrapper = new DataLoggersWrapper(this.Acquisition.Platforms);
      this.treeViewMeasurementConfiguration.Items.Add(loggersWrapper);

      this.listView.Init(this.Acquisition, this.Recorders);
      this.triggerEditor.Init(this.Acquisition);
      this.recordersView.Init(this);

      this.GotKeyboardFocus += (s, e) => this.UpdatePropertyGrid();

      // The first root node is selected only after all views are initialized, so whatever reacts
      // to the selection finds them ready.
      acquisitionWrapper.IsSelected = true;
    }

    /// <summary>
    /// Locates a variable.
    /// </summary>
    /// <param name="item">The variable.</param>
    /// <param name="showGrid">Shows the property grid.</param>
    public void Locate(object item, bool showGrid)
    {
      // Nodes are matched by reference, depth first, and only the first match is selected. Without
      // a match the selection stays as it is, but the grid and window are still brought forward.
      var search = this.TreeItems.FirstOrDefault(searchItem => searchItem.InternalInterfaceObject == item);
      if (search != null)
      {
        search.IsSelected = true;
        this.UpdatePropertyGrid();
      }

      if (showGrid)
      {
        var context = new torneTec.Common.ServiceProvider.ServiceProvider();
        var grid = context.GetService(typeof(IXGrid).GUID) as IXGrid;
        if (grid != null)
        {
          grid.BringToFront();
        }
      }

      // windowSite comes from SetSite, so Locate must not be called before SetSite.
      this.windowSite.Activate();
    }

    /// <summary>
    /// Selects a recorder
    /// </summary>
    /// <param name="recorder">The recorder that should be selected.</param>
    public void SelectRecorder(IRecorder recorder)
    {
      this.recordersWrapper.IsExpanded = true;
      // Every child must be a RecorderWrapper, or the foreach cast throws. A recorder with no
      // matching node leaves the selection unchanged.
      foreach (RecorderWrapper item in this.recordersWrapper.Children)
      {
        if (item.InternalInterface == recorder)
        {
          item.IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Expands all items in the tree view.
    /// </summary>
    /// <param name="visual">The visual.</param>
    private void ExpandAllTreeItems(Visual visual)
    {
      // This reaches only the TreeViewItem containers that exist in the visual tree at the time of
      // the call.
      if (visual is TreeViewItem)
      {
        (visual as TreeViewItem).IsExpanded = true;
      }

      int countVisual = VisualTreeHelper.GetChildrenCount(visual);
      for (int i = 0; i < countVisual; i++)
      {
        var child = (Visual)VisualTreeHelper.GetChild(visual, i);
        this.ExpandAllTreeItems(child);
      }
    }

    /// <summary>
    /// Updates the property grid.
    /// </summary>
    private void UpdatePropertyGrid()
    {
      // Without a loaded experiment the grid is left unchanged. A selected node that is not an
      // IPropertyProvider clears the grid by passing null.
      if (this.propertyGrid != null && this.IsExperimentLoaded)
      {
        var treeItem = this.treeViewMeasurementConfiguration.SelectedItem as IPropertyProvider;
        var measurementItem = treeItem?.PropertyObject;
        this.propertyGrid.SetSelectedObject(measurementItem, null);
      }
    }

    /// <summary>
    /// Gets the interface for item.
    /// </summary>
    /// <typeparam name="TItf">The type of the interface.</typeparam>
    /// <param name="sender">The sender.</param>
    /// <returns>An interface object that contains the searched interface or null.</returns>
    private TItf GetInterfaceForItem<TItf>(object sender) where TItf : class
    {
      TItf result = null;
      // Only senders that are a StackPanel yield an interface. Any other sender gives null, and
      // the drag, drop and context-menu handlers then do nothing.
      if (sender is StackPanel stackPanel)
      {
        result = stackPanel.DataContext as TItf;
      }

      return result;
    }

    /// <summary>
    /// Gets a recursive enumeration of TreeItemBase elements.
    /// </summary>
    /// <param name="item">Base item of the enumeration.</param>
    /// <returns>Recursive enumeration.</returns>
    internal IEnumerable<TreeItemBase> GetTreeItems(TreeItemBase item)
    {
      // Yields pre-order: the item first, then its descendants depth first. Every child must be a
      // TreeItemBase, or Cast throws during enumeration.
      yield return item;

      if (item.Children != null)
      {
        var subItems = item.Children.Cast<TreeItemBase>().SelectMany(it => this.GetTreeItems(it));
        foreach (var subItem in subItems)
        {
          yield return subItem;
        }
      }
    }

    /// <summary>
    /// Gets the tree items recursively.
    /// </summary>
    /// <value>
    /// The tree items recursively.
    /// </value>
    internal IEnumerable<TreeItemBase> TreeItems
    {
      // This is rebuilt lazily on each enumeration, so it always reflects the current tree.
      get { return this.treeViewMeasurementConfiguration.Items.Cast<TreeItemBase>().SelectMany(item => this.GetTreeItems(item)); }
    }

    #region TreeView control event handler

    /// <summary>
    /// Called when [tree view drag over].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DragEventArgs"/> instance containing the event data.</param>
    protected void OnTreeViewDragOver(object sender, DragEventArgs args)
    {
      // The ScrollViewer is expected as the first child of the first child of the tree view's
      // template, so the template must already be applied. With another template sv is null and
      // auto-scroll is skipped.
      var sv = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(this.treeViewMeasurementConfiguration, 0), 0) as ScrollViewer;
      if (sv != null)
      {
        Point point = MouseUtilities.GetCorrectPosition(sv);
        double actualHeight = sv.ActualHeight;
        // Each DragOver within 20 px of an edge scrolls 3 offset units. With a height of 300, a
        // point below Y 280 scrolls down and a point above Y 20 scrolls up.
        if (point.Y > actualHeight - 20)
        {
          sv.ScrollToVerticalOffset(sv.VerticalOffset + 3);
        }
        else if (point.Y < 20)
        {
          sv.ScrollToVerticalOffset(sv.VerticalOffset - 3);
        }
      }

      // The drop target here is the selected node, not the node under the mouse. Per-item drops go
      // through OnTreeItemDragOver and OnTreeItemDrop.
      var dropSupport = this.treeViewMeasurementConfiguration.SelectedItem as IDropSupport;
      if (dropSupport != null)
      {
        args.Effects = (DragDropEffects)dropSupport.OnDragOver(sender, args);
        args.Handled = true;
      }
    }

    /// <summary>
    /// Called when [tree view drop].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DragEventArgs"/> instance containing the event data.</param>
    public void OnTreeViewDrop(object sender, DragEventArgs args)
    {
      var dropSupport = this.treeViewMeasurementConfiguration.SelectedItem as IDropSupport;
      if (dropSupport != null)
      {
        dropSupport.OnDrop(sender, args);
        args.Handled = true;
      }
    }

    /// <summary>
    /// Called when a key is released.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
    protected void OnKeyUp(object sender, KeyEventArgs e)
    {
      // Shift+F10 arrives as Key.System with the real key in SystemKey. Because && binds tighter
      // than ||, the Shift check applies to F10 only, and the Apps key opens the menu with any
      // modifiers.
      if (e.Key == Key.Apps || e.SystemKey == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift)
      {
        var contextMenuCreator = this.treeViewMeasurementConfiguration.SelectedItem as IContextMenuCreator;
        if (contextMenuCreator != null && this.selectedItem != null)
        {
          // A keyboard opening has no mouse position, so the menu is placed 30,20 px inside the
          // selected item's container.
          var treeViewItemPosition = this.selectedItem.PointToScreen(new Point(30, 20));
          ContextMenuHelper.Show(treeViewItemPosition, contextMenuCreator);
          e.Handled = true;
        }
      }

      // The numeric keypad '*' expands the whole subtree below the selected container.
      if (e.Key == Key.Multiply && this.selectedItem != null)
      {
        this.ExpandAllTreeItems(this.selectedItem);
      }
    }

    /// <summary>
    /// Called when an item is selected.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    protected void OnItemSelected(object sender, RoutedEventArgs e)
    {
      // used by key event to expand all items
      this.selectedItem = e.OriginalSource as TreeViewItem;

      // The field above holds the TreeViewItem container, which keyboard actions use. This local
      // holds the bound data node.
      var selectedItem = this.treeViewMeasurementConfiguration.SelectedItem as TreeItemBase;
      var selectedObject = selectedItem?.InternalInterfaceObject;
      this.listView.WorkingContext = selectedObject;

      // Hidden keeps the layout space of a view while Collapsed gives it up, so only the recorder
      // view frees its space when not shown.
      var listVisibility = Visibility.Hidden;
      var recorderVisibility = Visibility.Collapsed;
      var recordersVisibility = Visibility.Hidden;
      var triggerVisibility = Visibility.Hidden;

      // Both are reset on every selection so that neither keeps showing the previous node.
      this.triggerEditor.MainTrigger = null;
      this.recorderView.DataContext = null;
      // A recorder node gets the signal list only while its recorder is active, and its
      // InternalInterface must be non-null.
      if (selectedItem is DataLoggerWrapper || selectedItem is AcquisitionWrapper || selectedItem is PlatformWrapper || selectedItem is RasterWrapper || (selectedItem is RecorderWrapper && ((RecorderWrapper)selectedItem).InternalInterface.IsActive))
      {
        listVisibility = Visibility.Visible;
      }

      if (selectedItem is TriggerLinkWrapper || selectedItem is TriggerWrapper)
      {
        this.triggerEditor.MainTrigger = selectedObject as ITrigger;
        triggerVisibility = Visibility.Visible;
      }

      if (selectedItem is RecordersWrapper)
      {
        recordersVisibility = Visibility.Visible;
      }

      if (selectedItem is RecorderWrapper)
      {
        recorderVisibility = Visibility.Visible;
        this.recorderView.DataContext = selectedObject;
      }

      this.listView.Visibility = listVisibility;
      this.recordersView.Visibility = recordersVisibility;
      this.recorderView.Visibility = recorderVisibility;
      this.triggerEditor.Visibility = triggerVisibility;
      this.listView.DisplaySignals();
      this.UpdatePropertyGrid();
    }

    /// <summary>
    /// Called when [tree item preview mouse left button down].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void OnTreeItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var dragSupport = this.GetInterfaceForItem<IDragSupport>(sender);
      if (dragSupport != null)
      {
        // The position is taken relative to the window (null), the same reference that OnMouseMove
        // compares against.
        this.startPoint = e.GetPosition(null);
        this.dragDropSender = sender;
      }
    }

    /// <summary>
    /// Called when [tree item preview mouse left button up].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void OnTreeItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Releasing the button before the drag threshold is reached cancels the pending drag.
      this.dragDropSender = null;
    }

    /// <summary>
    /// Called when [mouse move].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      if (this.dragDropSender != null && e.LeftButton == MouseButtonState.Pressed)
      {
        var mousePos = e.GetPosition(null);
        var diff = this.startPoint - mousePos;

        // A drag starts only after the move exceeds the system minimum drag distance on either
        // axis, so a plain click does not become a drag.
        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
        {
          // dragDropSender is set only when GetInterfaceForItem succeeded, which requires a
          // StackPanel sender, so this cast holds.
          var item = (StackPanel)this.dragDropSender;
          var dragSupport = item.DataContext as IDragSupport;
          if (dragSupport != null)
          {
            var data = (DataObject)dragSupport.DataObject;
            if (data != null)
            {
              // DoDragDrop runs a modal loop until the drop ends. The field is cleared first so
              // that mouse moves during that loop cannot start a second drag.
              this.dragDropSender = null;
              DragDrop.DoDragDrop(item, data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
            }
          }
        }
      }
    }

    /// <summary>
    /// Called when [tree item drag enter].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DragEventArgs"/> instance containing the event data.</param>
    protected void OnTreeItemDragEnter(object sender, DragEventArgs args)
    {
      var dropSupport = this.GetInterfaceForItem<IDropSupport>(sender);
      // A collapsed node that accepts drops is armed to expand after the timer's one second.
      // OnTreeItemDragLeave disarms it.
      if (dropSupport is TreeItemBase item && !item.IsExpanded)
      {
        this.expandItem = item;
        this.expandTimer.IsEnabled = true;
      }

      if (dropSupport != null)
      {
        args.Effects = (DragDropEffects)dropSupport.OnDragEnter(sender, args);
        args.Handled = true;
      }
    }

    /// <summary>
    /// Called when [tree item drag over].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DragEventArgs"/> instance containing the event data.</param>
    protected void OnTreeItemDragOver(object sender, DragEventArgs args)
    {
      var dropSupport = this.GetInterfaceForItem<IDropSupport>(sender);
      if (dropSupport != null)
      {
        args.Effects = (DragDropEffects)dropSupport.OnDragOver(sender, args);
        args.Handled = true;
      }
    }

    /// <summary>
    /// Called when [tree item drag leave].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DragEventArgs"/> instance containing the event data.</param>
    protected void OnTreeItemDragLeave(object sender, DragEventArgs args)
    {
      // The pending expansion is disarmed first, so leaving any node cancels it, even a node
      // without drop support.
      this.expandItem = null;
      this.expandTimer.IsEnabled = false;

      var dropSupport = this.GetInterfaceForItem<IDropSupport>(sender);
      if (dropSupport != null)
      {
        args.Effects = (DragDropEffects)dropSupport.OnDragLeave(sender, args);
        args.Handled = true;
      }
    }

    /// <summary>
    /// Called when [tree item drop].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="DragEventArgs"/> instance containing the event data.</param>
    public void OnTreeItemDrop(object sender, DragEventArgs args)
    {
      var dropSupport = this.GetInterfaceForItem<IDropSupport>(sender);
      if (dropSupport != null)
      {
        dropSupport.OnDrop(sender, args);
        args.Handled = true;
      }
    }

    /// <summary>
    /// Called when the context menu is opening.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="ContextMenuEventArgs"/> instance containing the event data.</param>
    private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
      var contextMenuCreator = this.GetInterfaceForItem<IContextMenuCreator>(sender);
      if (contextMenuCreator != null)
      {
        ContextMenuHelper.Show(this, contextMenuCreator);
        // Handled suppresses the element's own WPF context menu, so only the helper's menu shows.
        e.Handled = true;
      }
    }

    /// <summary>
    /// Called when [expand timer tick].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnExpandTimerTick(object sender, EventArgs e)
    {
      if (this.expandItem != null)
      {
        // The timer fires once per armed item: it is disabled on the tick that expands the item.
        this.expandTimer.IsEnabled = false;
        this.expandItem.IsExpanded = true;
        this.expandItem = null;
      }
    }

    #endregion

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    public void Dispose()
    {
      // This undoes the service registration made in the constructor, and Instance is cleared
      // last.
      ServiceAccess.UnregisterService<IMeasurementConfigurationControlServices>();

      MeasurementDragDropServices.UnadviseAtServiceProvider();
      MessageHandlerAccess.Destroy();

      Instance = null;
    }

    public void SelectRecorders()
    {
      // This relies on the recorders node wrapping this.Recorders, which Init sets up.
      this.Locate(this.Recorders, false);
    }

    #region Private member fields

    private readonly DispatcherTimer expandTimer;

    private IToolWindowSite windowSite;
    private TreeItemBase expandItem;
    private TreeViewItem selectedItem;
    private Point startPoint;
    private object dragDropSender;
    private IXGrid propertyGrid;

    #endregion

    private RecordersWrapper recordersWrapper;
  }
}
