/*
 * Backs a WPF editor for one of three trigger kinds found in the DataContext: a platform trigger
 * with a condition formula, a duration trigger or a sample-count trigger. On a DataContext change
 * it re-subscribes to change events of the trigger and its raster and shows only the controls that
 * fit the trigger kind. For a platform trigger it parses a simple "posedge/negedge ( symbol, value
 * )" condition into the signal combo box, the edge button and the reference value. Edits to those
 * three controls go back the other way: the formula is rebuilt and written to the trigger's
 * Condition, and the error text from IDataErrorInfo is animated in or out. Init must supply the
 * ConfigurationControl before the platform column check runs.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.ExtensionMethods.ImagingExtension;
using torneTec.MeasurementConfiguration.Properties;
using System.ComponentModel;
using torneTec.Common.Visualization;
using System.Text.RegularExpressions;

using WinInputMouse = System.Windows.Input.Mouse;
using WinPoint = System.Windows.Point;
using WinDragEventArgs = System.Windows.DragEventArgs;
using WinFormsContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using DragDropEffects = System.Windows.DragDropEffects;


namespace torneTec.MeasurementConfiguration.Control
{
	/// <summary>
	/// Interaction logic for TriggerEditor.xaml
	/// </summary>
	public partial class TriggerEditor : UserControl
	{
		#region Members
		/// <summary>
		/// Set only by Init and read when the width of the platform column is worked out, so Init
		/// has to run before a platform trigger that has mappings is shown.
		/// </summary>
		private ConfigurationControl control;
		/// <summary>
		/// Last drag effect. DragEnter resets it to None, while DragOver keeps the previous value
		/// when the list cannot take drops.
		/// </summary>
		private DragDropEffects effect;
		/// <summary>
		/// Subscribed objects are kept so that UnAdviseNotifyPropertyChanged can detach the same
		/// handlers later.
		/// </summary>
		private INotifyPropertyChanged notifyPropertyChangedRaster;
		private INotifyPropertyChanged notifyPropertyChangedPlatformTrigger;
		/// <summary>
		/// Backing field for the reference value text box, whose DataContext is this control
		/// itself.
		/// </summary>
		double referenceValue;
		#endregion

		#region Properties

		/// <summary>
		/// The setter raises no change notification, so it pushes the value to the text box by
		/// hand. It then rebuilds the formula only when the current condition already has the
		/// simple form; an empty condition does not count as simple here.
		/// </summary>
		public double ReferenceValue
		{
			get
			{
				return this.referenceValue;
			}
			set
			{
				this.referenceValue = value;
				
				BindingExpression bindingExp = this.textBoxReferenceValue.GetBindingExpression(TextBox.TextProperty);
				bindingExp.UpdateTarget();
				
				if (IsSimpleCondition())
				{
					CalculateSimpleFormula();
				}
			}
		}

		/// <summary>
		/// The edge is stored in TriggerEdgeGroup.Tag rather than in a field. Convert.ToBoolean
		/// returns false for a null Tag, so the constructor's first assignment of true counts as a
		/// flip and plays the positive storyboard.
		/// </summary>
		public bool TriggerEdgeIsPositive
		{
			get
			{
				return Convert.ToBoolean(this.TriggerEdgeGroup.Tag);
			}

			set
			{
				// The storyboard plays only when the edge really changes, but the image is set on
				// every assignment.
				if (value == true)
				{
					if (TriggerEdgeIsPositive != true)
					{
						Storyboard sb = (Storyboard)this.FindResource("StoryboardTriggerEdgePositive");
						sb.Begin(this);
					}
					this.imageTriggerEdge.Source = Properties.Resources.PNGTriggerEdgePositive.CreateBitmapSource();
				}
				else
				{
					if (TriggerEdgeIsPositive == true)
					{
						Storyboard sb = (Storyboard)this.FindResource("StoryboardTriggerEdgeNegative");
						sb.Begin(this);
					}
					this.imageTriggerEdge.Source = Properties.Resources.PNGTriggerEdgeNegative.CreateBitmapSource();
				}

				// Tag is written last so that the getter calls above still see the previous edge.
				this.TriggerEdgeGroup.Tag = value;
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// The three simple-condition groups start disabled; IsSimpleCondition enables them later
		/// once a platform trigger with an empty or simple condition is present.
		/// </summary>
		public TriggerEditor()
		{
			InitializeComponent();
			this.textBoxReferenceValue.DataContext = this;
			this.TriggerEdgeIsPositive = true;
			TriggerSignalGroup.IsEnabled = false;
			TriggerEdgeGroup.IsEnabled = false;
			ReferenceValueGroup.IsEnabled = false;
			TriggerFormulaGroup.IsEnabled = true;
			this.buttonCaptureState.Tag = true;
		}

		#endregion

		#region Dialog behavior
		/// <summary>
		/// With a Timeout raster the timeout controls appear and the condition box can be edited.
		/// With a NoTimeout raster they are hidden and the box is read-only, so only the simple
		/// controls can change the condition. Any other capability value leaves these controls as
		/// they were.
		/// </summary>
		private void ShowPlatformTriggerDialog()
		{
			this.groupboxTriggerCondition.Visibility = System.Windows.Visibility.Visible;
			this.groupboxTriggerDefinitions.Visibility = System.Windows.Visibility.Visible;
			this.checkBoxAutorepeat.Visibility = System.Windows.Visibility.Visible;
			this.PreTrigger.Visibility = System.Windows.Visibility.Visible;
						
			IRaster raster = GetMPorSPRaster();

			if (raster != null)
			{
				if (raster.Platform.RasterCapabilities == RasterCapabilities.Timeout)
				{
					this.checkBoxUseTimeout.Visibility = System.Windows.Visibility.Visible;
					this.Timeout.Visibility = System.Windows.Visibility.Visible;
					this.textBoxTriggerCondition.IsReadOnly = false;
				}
				if (raster.Platform.RasterCapabilities == RasterCapabilities.NoTimeout)
				{
					this.checkBoxUseTimeout.Visibility = System.Windows.Visibility.Hidden;
					this.Timeout.Visibility = System.Windows.Visibility.Hidden;
					this.textBoxTriggerCondition.IsReadOnly = true;
				}
			}

			this.Duration.Visibility = System.Windows.Visibility.Hidden;
			this.SampleCount.Visibility = System.Windows.Visibility.Hidden;
			
			UpdateVariableMappingsPlatformColumn();
		}

		/// <summary>
		/// Duration and sample-count triggers show only autorepeat and their own value field; the
		/// condition and definition groups stay hidden.
		/// </summary>
		private void ShowDurationTriggerDialog()
		{
			this.groupboxTriggerCondition.Visibility = System.Windows.Visibility.Hidden;
			this.groupboxTriggerDefinitions.Visibility = System.Windows.Visibility.Hidden;
			this.checkBoxAutorepeat.Visibility = System.Windows.Visibility.Visible;
			this.PreTrigger.Visibility = System.Windows.Visibility.Hidden;
			this.checkBoxUseTimeout.Visibility = System.Windows.Visibility.Hidden;
			this.Timeout.Visibility = System.Windows.Visibility.Hidden;
			this.SampleCount.Visibility = System.Windows.Visibility.Hidden;
			this.Duration.Visibility = System.Windows.Visibility.Visible;
		}

		private void ShowSampleCountTriggerDialog()
		{
			this.groupboxTriggerCondition.Visibility = System.Windows.Visibility.Hidden;
			this.groupboxTriggerDefinitions.Visibility = System.Windows.Visibility.Hidden;
			this.checkBoxAutorepeat.Visibility = System.Windows.Visibility.Visible;
			this.PreTrigger.Visibility = System.Windows.Visibility.Hidden;
			this.checkBoxUseTimeout.Visibility = System.Windows.Visibility.Hidden;
			this.Timeout.Visibility = System.Windows.Visibility.Hidden;
			this.Duration.Visibility = System.Windows.Visibility.Hidden;
			this.SampleCount.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Mirrors the raster's capture state: disabled "Start" when not capturing, enabled "Stop"
		/// while a capture runs and enabled "Start" when it is complete. This pairs with
		/// OnClickButtonCaptureState, which starts only from Complete. Without a triggered raster
		/// the button is disabled and its label is left as it was.
		/// </summary>
		private void SynchronizeButtonCaptureState()
		{
			ITriggeredRaster triggeredRaster = GetMPorSPRaster() as ITriggeredRaster;

			if (triggeredRaster != null)
			{
				switch (triggeredRaster.CaptureState)
				{
					case CaptureState.NotCapturing:
						this.buttonCaptureState.IsEnabled = false;
						this.buttonCaptureState.Content = "Start";
						break;
					case CaptureState.CaptureStarted:
					case CaptureState.TriggerFired:
						this.buttonCaptureState.IsEnabled = true;
						this.buttonCaptureState.Content = "Stop";
						break;
					case CaptureState.Complete:
						this.buttonCaptureState.IsEnabled = true;
						this.buttonCaptureState.Content = "Start";
						break;
				}
			}
			else
			{
				this.buttonCaptureState.IsEnabled = false;
			}
		}

		/// <summary>
		/// Detaches earlier subscriptions first, so a new DataContext does not leave handlers
		/// attached twice. The raster comes from GetMPorSPRaster, so for a raster group it is the
		/// first member that is not remote-triggered.
		/// </summary>
		private void AdviseNotifyPropertyChanged()
		{
			if (this.notifyPropertyChangedRaster != null)
			{
				UnAdviseNotifyPropertyChanged();
			}

			IRaster raster = GetMPorSPRaster();

			if (raster != null)
			{
				this.notifyPropertyChangedRaster = raster as INotifyPropertyChanged;

				if (this.notifyPropertyChangedRaster != null)
				{
					this.notifyPropertyChangedRaster.PropertyChanged += notifyPropertyChangedRaster_PropertyChanged;
				}
			}

			if (this.PlatformTrigger != null)
			{
				this.notifyPropertyChangedPlatformTrigger = this.PlatformTrigger as INotifyPropertyChanged;

				if (this.notifyPropertyChangedPlatformTrigger != null)
				{
					this.notifyPropertyChangedPlatformTrigger.PropertyChanged += notifyPropertyChangedPlatformTrigger_PropertyChanged;
				}
			}
		}

		private void UnAdviseNotifyPropertyChanged()
		{
			if (this.notifyPropertyChangedRaster != null)
			{
				this.notifyPropertyChangedRaster.PropertyChanged -= notifyPropertyChangedRaster_PropertyChanged;
				this.notifyPropertyChangedRaster = null;
			}

			if (this.notifyPropertyChangedPlatformTrigger != null)
			{
				this.notifyPropertyChangedPlatformTrigger.PropertyChanged -= notifyPropertyChangedPlatformTrigger_PropertyChanged;
				this.notifyPropertyChangedPlatformTrigger = null;
			}
		}

		void notifyPropertyChangedRaster_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CaptureState")
			{
				SynchronizeButtonCaptureState();
			}
		}

		/// <summary>
		/// A Condition change re-parses a simple condition into the controls. Emptying
		/// VariableMappings clears the condition and disables the trigger. After either, and for
		/// any other property, a non-empty symbol list selects the first signal if none is
		/// selected, rebuilds the formula and refreshes the error status.
		/// </summary>
		void notifyPropertyChangedPlatformTrigger_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Condition")
			{				
				if (IsSimpleCondition())
				{
					FillSimpleConditionElementsFromCondition();
				}
			}

			if (e.PropertyName == "VariableMappings")
			{
				if (this.PlatformTrigger.VariableMappings.Count == 0)
				{
					this.PlatformTrigger.Condition = string.Empty;
					this.PlatformTrigger.Enabled = false;

					SynchronizeFormulaStatus();
				}
			}

			IPlatformTriggerVariableMappings pltvms = (IPlatformTriggerVariableMappings)this.listViewSymbols.ItemsSource;

			if (pltvms != null)
			{
				if (pltvms.Count > 0)
				{
					if (this.comboBoxTriggerSignal.SelectedIndex == -1)
					{
						this.comboBoxTriggerSignal.SelectedIndex = 0;
					}

					this.TriggerFormulaGroup.IsEnabled = true;

					if (IsSimpleCondition())
					{
						CalculateSimpleFormula();
					}
					
					SynchronizeFormulaStatus();
				}
			}
		}

		// IPlatformTrigger
		public IPlatformTrigger PlatformTrigger
		{
			get
			{
				return this.DataContext as IPlatformTrigger;
			}
		}

		public IDurationTrigger DurationTrigger
		{
			get
			{
				return this.DataContext as IDurationTrigger;
			}
		}

		public ISampleCountTrigger SampleCountTrigger
		{
			get
			{
				return this.DataContext as ISampleCountTrigger;
			}
		}

		#endregion

		#region Methods

		public void Init(ConfigurationControl control)
		{
			this.control = control;
		}

		/// <summary>
		/// Drops are refused (None) unless the list's ItemsSource supports them. The result is
		/// stored so that DragOver can reuse it.
		/// </summary>
		protected void OnSymbolsDragEnter(object sender, WinDragEventArgs args)
		{
			this.effect = DragDropEffects.None;

			IDropSupport dropSupport = listViewSymbols.ItemsSource as IDropSupport;
			
			if (dropSupport != null)
			{
				this.effect = (DragDropEffects)dropSupport.OnDragEnter(sender, args);
			}

			args.Effects = this.effect;
		}

		protected void OnSymbolsDragOver(object sender, WinDragEventArgs args)
		{
			IDropSupport dropSupport = listViewSymbols.ItemsSource as IDropSupport;

			if (dropSupport != null)
			{
				this.effect = (DragDropEffects)dropSupport.OnDragOver(sender, args);
			}

			args.Effects = this.effect;
		}

		/// <summary>
		/// The drop itself is handed to the mapping collection through IDropSupport.
		/// </summary>
		protected void OnSymbolsDrop(object sender, WinDragEventArgs args)
		{
			IPlatformTriggerVariableMappings pltvms = (IPlatformTriggerVariableMappings)this.listViewSymbols.ItemsSource;

			if (pltvms != null)
			{
				IDropSupport dropSupport = pltvms as IDropSupport;

				if (dropSupport != null)
				{
					dropSupport.OnDrop(sender, args);
				}
			}
		}

		/// <summary>
		/// Unlike the ReferenceValue setter, the toggle always rebuilds the formula, whatever form
		/// the current condition has.
		/// </summary>
		void OnButtonClickTriggerEdge(object sender, RoutedEventArgs e)
		{
			if (this.TriggerEdgeIsPositive == true)
			{
				this.TriggerEdgeIsPositive = false;
			}
			else
			{
				this.TriggerEdgeIsPositive = true;
			}

			CalculateSimpleFormula();
		}

		/// <summary>
		/// Builds a formula from the edge, the selected symbol and the reference value, for example
		/// positive, "Speed" and 2.5 give "posedge ( Speed, 2.5 )". Invariant culture keeps the
		/// decimal point that the simple-condition pattern expects. On Timeout rasters nothing is
		/// written if the formula equals the condition or is not itself simple. An empty condition
		/// is then filled in. A simple condition is replaced only while the condition box lacks
		/// focus, and free text is kept. On other rasters the formula always overwrites Condition.
		/// </summary>
		public void CalculateSimpleFormula()
		{
			bool isPlatformRaster = false;
			IRaster raster = GetMPorSPRaster();

			if (raster != null)
			{
				// Socket based platforms doens't support free formulas
				// Platforms with stateuation allows simple condtions only
				if (raster.Platform.RasterCapabilities == RasterCapabilities.Timeout)
				{
					isPlatformRaster = true;
				}
			}

			// When no signal is selected the condition is left untouched.
			IPlatformTriggerVariableMapping pltvm = this.comboBoxTriggerSignal.SelectedValue as IPlatformTriggerVariableMapping;

			if (pltvm != null)
			{
				string edgesim;
				if (this.TriggerEdgeIsPositive == true)
				{
					edgesim = "posedge";
				}
				else
				{
					edgesim = "negedge";
				}

				string formula = edgesim + " ( " + pltvm.SymbolName + ", " + this.ReferenceValue.ToString(CultureInfo.InvariantCulture) + " )";

				// This call also enables or disables the simple-condition groups as a side effect.
				bool actualConditionSimpleCondition = IsSimpleCondition();
				bool formulaIsSimpleCondition = IsSimpleCondition(formula);
				
				if (isPlatformRaster == true)
				{
					if (this.PlatformTrigger.Condition == formula)
					{
						return;
					}

					if (formulaIsSimpleCondition == false || actualConditionSimpleCondition == false)
					{
						if (actualConditionSimpleCondition == true)
						{
							return;
						}
						if (formulaIsSimpleCondition == false)
						{
							return;
						}
					}
				}
				
				if (isPlatformRaster == true)
				{
					if (this.PlatformTrigger.Condition == null || this.PlatformTrigger.Condition == string.Empty)
					{
						this.PlatformTrigger.Condition = formula;
					}
					if (actualConditionSimpleCondition == true)
					{
						// The focus check keeps the formula from overwriting text the user is
						// typing in the condition box.
						if ((formulaIsSimpleCondition == true) && (this.PlatformTrigger.Condition != formula) && (this.textBoxTriggerCondition.IsFocused == false))
						{
							this.PlatformTrigger.Condition = formula;
							return;
						}
					}
				}
				else
				{
					this.PlatformTrigger.Condition = formula;
				}
			}
		}

		/// <summary>
		/// Tests the current condition against the pattern edge keyword, "(", a word-character
		/// name, ",", a number and ")". For example "negedge(Temp,-1.5e3)" matches, while "posedge
		/// ( a+b, 1 )" does not. An empty condition returns false but enables the groups, so a
		/// formula can be built from scratch. A null condition or a missing platform trigger
		/// disables them.
		/// </summary>
		public bool IsSimpleCondition()
		{
			bool retVal = false;
			bool enable = false;

			if (this.PlatformTrigger != null)
			{
				string condition = this.PlatformTrigger.Condition;

				string sOptSp = @"\s*";
				string sName = @"\w*";
				string sEdge = @"((posedge)|(negedge))";
				// Accepts forms such as "5", "5.", ".5" and "2e-3" with an optional sign. Only
				// plain spaces, not other whitespace, may follow the opening parenthesis.
				string sFloating = @"([+-]?(\d*\.\d+|\d+(\.\d*)?)([eE][+-]?\d+)?)";

				string exp = @"^" + sEdge + sOptSp + @"[(][ ]*" + sName + sOptSp + @"[,]" + sOptSp + sFloating + sOptSp + @"[)]" + sOptSp + @"$";

				if (condition != null)
				{
					if (condition.Length == 0)
					{
						enable = true;
					}
					else
					{
						retVal = Regex.IsMatch(condition, exp);
						enable = retVal;
					}
				}
			}

			this.TriggerSignalGroup.IsEnabled = enable;
			this.TriggerEdgeGroup.IsEnabled = enable;
			this.ReferenceValueGroup.IsEnabled = enable;

			return retVal;
		}

		/// <summary>
		/// Same pattern as above with no effect on the UI; it is used to test a formula before it
		/// is written.
		/// </summary>
		public bool IsSimpleCondition(string condition)
		{
			bool retVal = false;

			if (this.PlatformTrigger != null)
			{
				string sOptSp = @"\s*";
				string sName = @"\w*";
				string sEdge = @"((posedge)|(negedge))";
				string sFloating = @"([+-]?(\d*\.\d+|\d+(\.\d*)?)([eE][+-]?\d+)?)";

				string exp = @"^" + sEdge + sOptSp + @"[(][ ]*" + sName + sOptSp + @"[,]" + sOptSp + sFloating + sOptSp + @"[)]" + sOptSp + @"$";

				if (condition != null)
				{
					if (condition.Length > 0)
					{
						retVal = Regex.IsMatch(condition, exp);
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Splits the condition on '(', ',' and ')'. For example "posedge ( Speed, 2.5 )" becomes
		/// "posedge", "Speed", "2.5" and a trailing empty part after trimming. Callers read only
		/// the first three parts. If the condition is not simple, three null entries come back.
		/// </summary>
		private string[] SimpleConditionSymbol()
		{
			string sCondition = string.Empty;
			string[] sArray = new string[3];

			if (IsSimpleCondition() == true)
			{
				sCondition = this.PlatformTrigger.Condition;
				sArray = sCondition.Split('(', ',', ')');

				for (int i = 0; i < sArray.Length; i++)
				{
					sArray[i] = sArray[i].Trim();
				}
			}
			return sArray;
		}

		void OnTextChangedTriggerSymbol(object sender, TextChangedEventArgs e)
		{
			SynchronizeFormulaStatus();
		}

		void OnSelectionChangedSingleTriggerSignal(object sender, SelectionChangedEventArgs e)
		{
			CalculateSimpleFormula();
			SynchronizeFormulaStatus();
		}

		/// <summary>
		/// Reads the trigger's error text for "Condition". Only the changes from no message to a
		/// message, and back, animate the status box. Its height is (5 + FontSize) × LineCount, for
		/// example 34 for a 12-point font on two lines. When the message clears, the text is
		/// cleared after the shrink starts, so the start height still measures the old lines.
		/// </summary>
		private void SynchronizeFormulaStatus()
		{
			IDataErrorInfo iDataError = null;
			
			iDataError = this.PlatformTrigger as IDataErrorInfo;
			
			if (iDataError != null)
			{
				String sErrorMessage = iDataError["Condition"];

				if (this.textBoxTriggerFormulaStatus.Text == "" && sErrorMessage != "")
				{
					this.textBoxTriggerFormulaStatus.Text = sErrorMessage;
					Storyboard sbEnlarge = (Storyboard)this.FindResource("StoryboardTextBoxTriggerFormulaStatusResizerEnlarge");
					DoubleAnimation doubleAnimation = sbEnlarge.Children[0] as DoubleAnimation;
					doubleAnimation.From = 0.0;
					doubleAnimation.To = (5.0 + (this.textBoxTriggerFormulaStatus.FontSize)) * this.textBoxTriggerFormulaStatus.LineCount;

					sbEnlarge.Begin(this);
				}

				if (this.textBoxTriggerFormulaStatus.Text != "" && sErrorMessage == "")
				{
					Storyboard sbMinimize = (Storyboard)this.FindResource("StoryboardTextBoxTriggerFormulaStatusResizerMinimize");
					DoubleAnimation doubleAnimation = sbMinimize.Children[0] as DoubleAnimation;
					doubleAnimation.From = (5.0 + (this.textBoxTriggerFormulaStatus.FontSize)) * this.textBoxTriggerFormulaStatus.LineCount;
					doubleAnimation.To = 0.0;

					sbMinimize.Begin(this);

					this.textBoxTriggerFormulaStatus.Text = sErrorMessage;
				}
			}

			UpdateVariableMappingsPlatformColumn();
		}

		/// <summary>
		/// Callers check IsSimpleCondition first. The parts are read once before any control is
		/// set, because setting the signal or the reference value can rebuild the formula and write
		/// Condition again.
		/// </summary>
		private void FillSimpleConditionElementsFromCondition()
		{
			string[] optionSplit = SimpleConditionSymbol();

			IPlatformTriggerVariableMapping pltvm = this.PlatformTrigger.VariableMappings.FindBySymbol(optionSplit[1]);
			
			if (pltvm != null)
			{
				this.comboBoxTriggerSignal.SelectedItem = pltvm;
			}

			if (optionSplit[0] == "negedge")
			{
				this.TriggerEdgeIsPositive = false;
			}
			else
			{
				this.TriggerEdgeIsPositive = true;
			}

			// Invariant culture matches the way CalculateSimpleFormula writes the number.
			this.ReferenceValue = Convert.ToDouble(optionSplit[2], CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Delete removes every selected mapping. The loop always takes the first selected item and
		/// runs until the selection is empty.
		/// </summary>
		void OnKeyDownTriggerVariableMappings(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				ListView lv = sender as ListView;

				while (lv.SelectedItems.Count > 0)
				{
					RemovePlatformTriggerVariableMapping(lv.SelectedItems[0] as IPlatformTriggerVariableMapping);
				}
			}
		}

		/// <summary>
		/// Starts a capture only from Complete; any other state stops it, which matches the Start
		/// and Stop labels.
		/// </summary>
		void OnClickButtonCaptureState(object sender, RoutedEventArgs e)
		{
			ITriggeredRaster triggeredRaster = GetMPorSPRaster() as ITriggeredRaster;
			
			if (triggeredRaster != null)
			{
				if (triggeredRaster.CaptureState == CaptureState.Complete)
				{
					triggeredRaster.StartCapture();
				}
				else
				{
					triggeredRaster.StopCapture();
				}
			}
		}

		private void RemovePlatformTriggerVariableMapping(IPlatformTriggerVariableMapping platformTriggerVariableMapping)
		{
			if (platformTriggerVariableMapping != null)
			{
				platformTriggerVariableMapping.Remove();
				SynchronizeFormulaStatus();
			}
		}

		/// <summary>
		/// Shows the selected mapping's Windows Forms menu at the mouse position converted to
		/// screen coordinates, and only when that menu has items.
		/// </summary>
		void listViewSymbols_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			IPlatformTriggerVariableMapping selectedPlatformTriggerVariableMapping = this.listViewSymbols.SelectedItem as IPlatformTriggerVariableMapping;

			IContextMenuProvider iContextMenuProvider = selectedPlatformTriggerVariableMapping as IContextMenuProvider;

			if (iContextMenuProvider != null)
			{
				WinFormsContextMenuStrip cms = iContextMenuProvider.ContextMenu;

				if ((cms != null) && (cms.Items.Count > 0))
				{
					WinPoint point = WinInputMouse.GetPosition(this);
					WinPoint screenPoint = this.PointToScreen(point);
					cms.Show((int)screenPoint.X, (int)screenPoint.Y);
				}
			}
		}

		void listViewSymbols_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SynchronizeFormulaStatus();
		}

		/// <summary>
		/// A context that is no trigger of a known kind detaches the handlers and refreshes the
		/// reference text. Subscriptions and the capture button are then rebuilt in every case. A
		/// platform trigger without a simple condition resets the edge to positive and the value to
		/// 0; because that condition is not simple, no formula is written.
		/// </summary>
		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IPlatformTrigger platformTrigger = this.DataContext as IPlatformTrigger;
			IDurationTrigger durationTrigger = this.DataContext as IDurationTrigger;
			ISampleCountTrigger sampleCountTrigger = this.DataContext as ISampleCountTrigger;

			if (platformTrigger == null && durationTrigger == null && sampleCountTrigger == null)
			{
				//Ungueltig
				UnAdviseNotifyPropertyChanged();
				BindingExpression bindingExp = this.textBoxReferenceValue.GetBindingExpression(TextBox.TextProperty);
				bindingExp.UpdateTarget();
			}

			AdviseNotifyPropertyChanged();
			SynchronizeButtonCaptureState();

			if (platformTrigger != null)
			{
				ShowPlatformTriggerDialog();
			
				if (IsSimpleCondition())
				{
					FillSimpleConditionElementsFromCondition();
				}
				else
				{
					this.TriggerEdgeIsPositive = true;
					this.ReferenceValue = 0;
				}
			}

			if (durationTrigger != null)
			{
				ShowDurationTriggerDialog();
			}

			if (sampleCountTrigger != null)
			{
				ShowSampleCountTriggerDialog();
			}
		}

		/// <summary>
		/// Column 1 is 80 wide when shown and 0 when hidden. It is hidden when there are no
		/// mappings or when the mappings' PlatformName matches an acquisition platform. It is shown
		/// when no platform matches, including when the platform list is empty. Inside the loop the
		/// else branch keeps the flag true until a match breaks out.
		/// </summary>
		private void UpdateVariableMappingsPlatformColumn()
		{
			bool platformColumnVisible = true;
			
			if (this.PlatformTrigger != null)
			{
				if (this.PlatformTrigger.VariableMappings.Count == 0)
				{
					platformColumnVisible = false;
				}
				else
				{
					foreach (IPlatform platform in this.control.Acquisition.Platforms)
					{
						if (platform.Name == this.PlatformTrigger.VariableMappings.PlatformName)
						{
							platformColumnVisible = false;
							break;
						}
						else
						{
							platformColumnVisible = true;
						}
					}
				}
			}

			if (platformColumnVisible == true)
			{
				gridViewSymbols.Columns[1].Width = 80;
			}
			else
			{
				gridViewSymbols.Columns[1].Width = 0;
			}
		}

		/// <summary>
		/// When several trigger interfaces apply, the last match wins: sample count over duration
		/// over platform. If the raster is a group, the first member that is not remote-triggered
		/// is returned, or null if every member is remote-triggered.
		/// </summary>
		private IRaster GetMPorSPRaster()
		{
			IRaster retVal = null;	
			IRasterGroup rasterGroup = null;
			
			if (this.PlatformTrigger != null)
			{
				retVal = this.PlatformTrigger.Raster;
				rasterGroup = retVal as IRasterGroup;
			}

			if (this.DurationTrigger != null)
			{
				retVal = this.DurationTrigger.Raster;
				rasterGroup = retVal as IRasterGroup;
			}

			if (this.SampleCountTrigger != null)
			{
				retVal = this.SampleCountTrigger.Raster;
				rasterGroup = retVal as IRasterGroup;
			}

			if (rasterGroup != null)
			{
				retVal = null;

				foreach (ITriggeredRaster triggeredRaster in rasterGroup.Rasters)
				{
					if (triggeredRaster.IsRemoteTriggered == false)
					{
						retVal = triggeredRaster;
						break;
					}
				}
			}
						
			return retVal;
		}

		#endregion
	}
}
