/*
 * Wraps another enumerator and passes each element through a supplied conversion function as it
 * advances, so callers receive converted objects instead of the source elements. Current holds the
 * converted value from the last successful MoveNext and is null before the first one. Reset
 * rewinds the source but leaves Current as it was.
 */
using System;
using System.Collections;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    internal class AutomationEnumerator : IEnumerator
    {
        public AutomationEnumerator(IEnumerable source, Func<object, object> wrapperGenerator)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            m_PublicEnumerator = source.GetEnumerator();
            m_WrapperGenerator = wrapperGenerator;
        }

        public bool MoveNext()
        {
            bool result = m_PublicEnumerator.MoveNext();
            if (result)
            {
                // The conversion runs once per step, so reading Current several times returns the
                // same converted object. Stepping past the end leaves the previous value in place.
                m_Current = m_WrapperGenerator(m_PublicEnumerator.Current);
            }

            return result;
        }

        public void Reset()
        {
            m_PublicEnumerator.Reset();
        }

        public object Current
        {
            get { return m_Current; }
        }

        private IEnumerator m_PublicEnumerator;
        private Func<object, object> m_WrapperGenerator;
        private object m_Current;
    }
}
