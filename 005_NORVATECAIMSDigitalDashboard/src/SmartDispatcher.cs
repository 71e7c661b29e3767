using System;

namespace System.Windows.Threading
{
    /// <summary>
    /// Runs work on the application's dispatcher: at once when called on its thread, queued on it
    /// from any other thread, such as a web response's.
    /// </summary>
    public static class SmartDispatcher
    {
        private static Dispatcher m_oDispatcher;

        public static void Initialize(Dispatcher oDispatcher)
        {
            m_oDispatcher = oDispatcher;
        }

        public static void BeginInvoke(Action oAction)
        {
            if (m_oDispatcher == null || m_oDispatcher.CheckAccess())
                oAction();
            else
                m_oDispatcher.BeginInvoke(oAction);
        }
    }
}
