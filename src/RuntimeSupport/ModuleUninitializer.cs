/*
 * Keeps one process-wide stack of cleanup callbacks and runs them when the application domain
 * unloads or the process exits. The static constructor creates the single instance, and that
 * instance's constructor hooks both events. AddHandler pushes callbacks under a shared lock, and
 * the unload handler walks the stack under the same lock, so callbacks run newest first.
 */
namespace RuntimeSupport
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Security;
    using System.Threading;

    internal class ModuleUninitializer : Stack
    {
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;

        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler unloadHandler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += unloadHandler;
            AppDomain.CurrentDomain.ProcessExit += unloadHandler;
        }

        [PrePrepareMethod, SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // Enter sets lockTaken only once the lock is held, so finally releases it only in
                // that case, including when a handler throws and the remaining handlers are
                // skipped.
                Monitor.Enter(@lock, ref lockTaken);
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Preparing the delegate at registration compiles it ahead of the unload, where
                // the constrained region needs it ready.
                RuntimeHelpers.PrepareDelegate(handler);
                base.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
