using System;
using System.Web.Hosting;

namespace Common.Tests
{
    /// <summary>
    /// Runs test code inside an ASP.NET application domain rooted at the test output folder, whose
    /// web.config is the tests' App.config. Under Mono, once System.Web is loaded, configuration is
    /// read as a web site reads it, so the library's provider configuration works only there.
    /// The code must capture nothing, so that it can cross the domain boundary.
    /// </summary>
    public class WebDomain : MarshalByRefObject
    {
        private static WebDomain instance;

        /// <summary>
        /// Runs code in the ASP.NET domain; a lambda that captures nothing crosses as it is.
        /// </summary>
        public static void Run(Action code)
        {
            lock (typeof(WebDomain))
            {
                if (instance == null)
                {
                    instance = (WebDomain)ApplicationHost.CreateApplicationHost(typeof(WebDomain), "/", AppDomain.CurrentDomain.BaseDirectory);
                }
            }
            instance.Execute(code);
        }

        public void Execute(Action code)
        {
            try
            {
                code();
            }
            catch (Exception ex)
            {
                // xunit's assertion exceptions are not serializable: carry their text across.
                throw new Exception(ex.ToString());
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
