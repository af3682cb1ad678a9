/*
 * View model that edits a trigger's simple condition as an edge direction, a define symbol and a
 * reference value. It reaches the trigger and the formula error through delegates, so it always
 * works on the current trigger. Setting any of the three values raises a notification and rebuilds
 * the condition text in the trigger. UpdateSimpleConditionControls parses the text the other way
 * and writes the backing fields directly, so parsing does not write the condition back.
 */
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace torneTec.MeasurementConfiguration.Control
{
    public class SimpleConditionView : INotifyPropertyChanged
    {
        private readonly Func<IDomainPlatformTrigger> getDomainPlatformTrigger;
        private readonly Func<string> getFormulaError;
        private IDomainPlatformTriggerDefine define = null;
        private bool isTriggerEdgePositive = false;
        private double referenceValue = 0.0;
        private readonly DelegateCommand toggleEdgeCommand;

        public IDomainPlatformTriggerDefine Define
        {
            get { return define; }
            set
            {
                define = value;
                RaisePropertyChanged("Define");
                BuildSimpleCondition();
            }
        }

        public bool IsTriggerEdgePositive
        {
            // && binds tighter than ||, so a present trigger whose condition is empty or null
            // reports a positive edge whatever the field holds.
            get { return getDomainPlatformTrigger() != null && string.IsNullOrEmpty(getDomainPlatformTrigger().Condition) || isTriggerEdgePositive; }
            set
            {
                if (isTriggerEdgePositive != value)
                {
                    isTriggerEdgePositive = value;
                    RaisePropertyChanged("IsTriggerEdgePositive");
                    BuildSimpleCondition();
                }
            }
        }

        public double ReferenceValue
        {
            get { return referenceValue; }
            set
            {
                if (referenceValue != value)
                {
                    referenceValue = value;
                    RaisePropertyChanged("ReferenceValue");
                    BuildSimpleCondition();
                }
            }
        }

        public bool IsSimpleCondition
        {
            get
            {
                return getDomainPlatformTrigger()?.UsesSimpleCondition ?? false;
            }
        }

        public ICommand ToggleEdgeCommand
        {
            get { return toggleEdgeCommand; }
        }

        public SimpleConditionView(Func<IDomainPlatformTrigger> getDomainPlatformTrigger, Func<string> getFormulaError)
        {
            toggleEdgeCommand = new DelegateCommand(ToggleEdgeExecute, ToggleEdgeCanExecute);
            this.getDomainPlatformTrigger = getDomainPlatformTrigger;
            this.getFormulaError = getFormulaError;
            // The field starts false, so this goes through the setter, raises a notification and
            // calls BuildSimpleCondition, which does nothing while Define is null.
            IsTriggerEdgePositive = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string paramName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(paramName));
        }

        public bool ToggleEdgeCanExecute()
        {
            return true;
        }

        public void ToggleEdgeExecute()
        {
            IsTriggerEdgePositive = !IsTriggerEdgePositive;
        }

        public void UpdateSimpleConditionControls()
        {
            RaisePropertyChanged("IsSimpleCondition");
            // Parsing happens only when the formula error is exactly an empty string; a null error
            // does not count as "no error".
            if (IsSimpleCondition && getFormulaError() == string.Empty && getDomainPlatformTrigger() != null)
            {
                // For "posedge ( Speed, 10.5 )" the split and trim give ["posedge", "Speed",
                // "10.5", ""], so index 0 is the edge, 1 the symbol and 2 the value.
                var parseSimpleCondition = getDomainPlatformTrigger().Condition.Split('(', ',', ')').Select(s => { return s.Trim(); }).ToArray();
                if (parseSimpleCondition.Length > 2)
                {
                    // Any first token other than "posedge" is read as a negative edge.
                    isTriggerEdgePositive = (parseSimpleCondition[0] == "posedge");
                    define = getDomainPlatformTrigger().Defines.FindBySymbol(parseSimpleCondition[1]);
                    try
                    {
                        // InvariantCulture makes "10.5" parse with a dot whatever the user's
                        // locale, which matches the format written by BuildSimpleCondition.
                        referenceValue = Convert.ToDouble(parseSimpleCondition[2], CultureInfo.InvariantCulture);
                    }
                    catch (OverflowException)
                    {
                        var isPositiveValue = !parseSimpleCondition[2].StartsWith("-");
                        // A value too large to parse is clamped by its sign, e.g. "-1e999" becomes
                        // double.MinValue.
                        referenceValue = isPositiveValue ? double.MaxValue : double.MinValue;
                    }
                    RaisePropertyChanged("IsTriggerEdgePositive");
                    RaisePropertyChanged("Define");
                    RaisePropertyChanged("ReferenceValue");
                    return;
                }
            }
            else
            {
                // When there is no usable simple condition, only the reference value is reset; no
                // notification is raised, and edge and define keep their values.
                referenceValue = 0;
            }
        }

        public void BuildSimpleCondition()
        {
            if (getDomainPlatformTrigger() != null && Define != null)
            {
                string symbol = Define.SymbolName;
                string edge = IsTriggerEdgePositive ? "posedge" : "negedge";
                double referenceValue = ReferenceValue;
                // InvariantCulture keeps a dot decimal separator, so edge posedge, symbol Speed
                // and value 10.5 give "posedge ( Speed, 10.5 )", which
                // UpdateSimpleConditionControls can parse back.
                var conditionFormula = string.Format(CultureInfo.InvariantCulture, "{0} ( {1}, {2} )", edge, symbol, referenceValue);
                getDomainPlatformTrigger().Condition = conditionFormula;
            }
        }
    }
}
