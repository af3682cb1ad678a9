using System;
using System.Collections;
using torneTec.Common.Automation;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Enumerator for automation objects, that wrap an internal object, 
    /// that is enumerable and create the automation objects for the wrap.
    /// </summary>
    public class AutomationEnumerator : IEnumerator
    {
        /// <summary>
        /// Enumerator of the wrapped collection; every call on this object is forwarded to it.
        /// </summary>
        private readonly IEnumerator collectionEnumerator;

        /// <summary>
        /// Called on every read of Current, so a new automation object may be produced each time;
        /// the result is not cached.
        /// </summary>
        private readonly Func<object, object> createAutomationObject;

        private readonly STAInvoker staInvoker = new STAInvoker();

        /// <summary>
        /// Constructor for automation enumerator, that wraps an enumerator and creates automation objects for it.
        /// </summary>
        /// <param name="collEnum">Collection, that should be enumerated.</param>
        /// <param name="createAutomationObj">Delegate, that allows to create automation objects for the given collection.
        /// Returns an automation object in case of success, null otherwise.</param>
        public AutomationEnumerator(IEnumerable collEnum, Func<object, object> createAutomationObj)
        {
            collectionEnumerator = collEnum.GetEnumerator();
            createAutomationObject = createAutomationObj;
        }

        /// <summary>
        /// Returns wrapped objects.
        /// </summary>
        public object Current
        {
            get
            {
                // Off the STA thread, the same getter is run again through the invoker, where
                // InvokeRequired is false.
                if (staInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> wrapper = () => Current;
                    return staInvoker.Call(wrapper);
                }

                // The flag is scoped by using, so it is released even when the getter throws.
                using (new AutomationFlag(true))
                {
                    if (collectionEnumerator == null)
                    {
                        throw new InvalidOperationException();
                    }

                    return createAutomationObject(collectionEnumerator.Current);
                }
            }
        }

        /// <summary>
        /// Checks for the next item in collection.
        /// </summary>
        /// <returns>Returns if there is any item left or not.</returns>
        public bool MoveNext()
        {
            // Same re-entry pattern as Current: the call is repeated through the invoker rather
            // than run here.
            if (staInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool> wrapper = MoveNext;
                return staInvoker.Call(wrapper);
            }

            using (new AutomationFlag(true))
            {
                bool result = false;
                // With no inner enumerator the sequence counts as empty and MoveNext returns
                // false.
                if (collectionEnumerator != null)
                {
                    result = collectionEnumerator.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        public void Reset()
        {
            if (staInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid wrapper = Reset;
                staInvoker.Call(wrapper);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (collectionEnumerator != null)
                    {
                        collectionEnumerator.Reset();
                    }
                }
            }

        }
    }
}
