// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Automation.
// AutomationFlag marks the code inside its using block (per thread, nesting-safe) as running for
// automation. STAInvoker runs calls on the thread that created it: through the synchronization
// context (or WPF dispatcher) of that thread captured at creation when there is one, else directly.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;

namespace torneTec.Common.Automation
{
    public sealed class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static int depth;

        private bool counted;

        public AutomationFlag()
            : this(true)
        {
        }

        public AutomationFlag(bool automated)
        {
            if (automated)
            {
                depth++;
                counted = true;
            }
        }

        public static bool IsAutomated => depth > 0;

        public void Dispose()
        {
            if (counted)
            {
                counted = false;
                depth--;
            }
        }
    }

    public class STAInvoker
    {
        private readonly Thread thread;
        private readonly SynchronizationContext context;

        public STAInvoker()
        {
            thread = Thread.CurrentThread;
            SynchronizationContext current = SynchronizationContext.Current;

            // The base context runs Send on the calling thread, so it cannot reach the creating thread;
            // a WPF dispatcher thread has its dispatcher's context here.
            if (current != null && current.GetType() != typeof(SynchronizationContext))
            {
                context = current;
            }
        }

        public delegate TResult STACallWrapper<TResult>();
        public delegate TResult STACallWrapper<TResult, T1>(T1 arg1);
        public delegate TResult STACallWrapper<TResult, T1, T2>(T1 arg1, T2 arg2);
        public delegate TResult STACallWrapper<TResult, T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<T1>(T1 arg1);
        public delegate void STACallWrapperVoid<T1, T2>(T1 arg1, T2 arg2);

        /// <summary>True on a thread other than the creating one when that thread has a context to post to.</summary>
        public bool InvokeRequired => context != null && Thread.CurrentThread != thread;

        public TResult Call<TResult>(STACallWrapper<TResult> method)
        {
            return Run(() => method());
        }

        public TResult Call<TResult, T1>(STACallWrapper<TResult, T1> method, T1 arg1)
        {
            return Run(() => method(arg1));
        }

        public TResult Call<TResult, T1, T2>(STACallWrapper<TResult, T1, T2> method, T1 arg1, T2 arg2)
        {
            return Run(() => method(arg1, arg2));
        }

        public TResult Call<TResult, T1, T2, T3>(STACallWrapper<TResult, T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3)
        {
            return Run(() => method(arg1, arg2, arg3));
        }

        public void Call(STACallWrapperVoid method)
        {
            Run(() =>
            {
                method();
                return true;
            });
        }

        public void Call<T1>(STACallWrapperVoid<T1> method, T1 arg1)
        {
            Run(() =>
            {
                method(arg1);
                return true;
            });
        }

        public void Call<T1, T2>(STACallWrapperVoid<T1, T2> method, T1 arg1, T2 arg2)
        {
            Run(() =>
            {
                method(arg1, arg2);
                return true;
            });
        }

        private TResult Run<TResult>(Func<TResult> call)
        {
            if (!InvokeRequired)
            {
                return call();
            }

            TResult result = default(TResult);
            ExceptionDispatchInfo error = null;
            context.Send(
                state =>
                {
                    try
                    {
                        result = call();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                },
                null);
            error?.Throw();
            return result;
        }
    }
}
