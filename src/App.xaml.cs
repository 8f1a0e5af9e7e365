/*
 * Sets up application-wide error logging at startup and records when the program starts and
 * closes. Unobserved task exceptions and app-domain exceptions both go to HandleException, which
 * logs only the exception message. UI-thread exceptions are marked handled so the dispatcher keeps
 * running, and they are logged with their source and messages. All output goes through the one
 * static Log.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace ralletia
{

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A single logger named after the App type, used by both the static handlers and the
        /// instance ones.
        /// </summary>
        public static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected override void OnStartup(StartupEventArgs e)
        {
            // The handlers are attached before base.OnStartup, which raises the Startup event, so
            // code in Startup handlers is already covered.
            RegisterEvents();//应用程序界面一旦进入操作状态后就需要注册相关的错误捕获事件
            base.OnStartup(e);
            Log.Info("程序启动");
        }

        #region 事件注册
        /// <summary>
        /// 应用程序界面一旦进入操作状态后就需要注册相关的错误捕获事件
        /// </summary>
        private void RegisterEvents()
        {
            // This fires when a faulted Task is finalized and nothing read its exception.
            TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
            // This covers only exceptions thrown on this application's dispatcher (UI) thread.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            // This covers exceptions that no other handler caught, on any thread; the handler can
            // log them but cannot stop the process from ending.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                Exception exception = e.Exception;
                if (exception != null)
                {
                    HandleException(exception);
                }
            }
            catch (Exception ex)
            {
                // If logging the first exception throws, the logging error is logged instead; a
                // second failure here is not caught.
                HandleException(ex);
            }
            finally
            {
                // SetObserved is in finally so the exception is marked observed even when logging
                // fails, and the runtime does not escalate it.
                e.SetObserved();
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed object; a thrown value that is not an Exception is
                // skipped without logging.
                Exception exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    HandleException(exception);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Only Message is written, at Info level, with no exception type or stack trace.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            Log.Info("出错了，请与开发人员联系：" + ex.Message);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Handled is set before any logging, so the dispatcher continues even if building
                // the message throws.
                e.Handled = true;
                // With no inner exception, the source and message come from the outer exception.
                // Otherwise the source and stack trace come from the inner exception, and both
                // messages are logged.
                if (e.Exception.InnerException == null)
                {
                    Log.Info("（1）发生了一个错误！请联系开发人员！" + Environment.NewLine + "（2）错误源：" + e.Exception.Source + Environment.NewLine + "（3）详细信息：" + e.Exception.Message + Environment.NewLine);
                }
                else
                {
                    Log.Info("（1）发生了一个错误！请联系开发人员！" + Environment.NewLine + "（2）错误源：" + e.Exception.InnerException.Source + Environment.NewLine + "（3）错误信息：" + e.Exception.Message + Environment.NewLine + "（4）详细信息：" + e.Exception.InnerException.Message + Environment.NewLine + "（5）报错区域：" + e.Exception.InnerException.StackTrace);
                }
            }
            catch (Exception)
            {
                // This is reached only if building or writing the log text throws; Handled is
                // already true at that point.
                Log.Info("程序发生致命错误，将终止，请联系运营商！");
            }
        }
        #endregion
        protected override void OnExit(ExitEventArgs e)
        {
            Log.Info("程序关闭");
            base.OnExit(e);
        }
    }
}
