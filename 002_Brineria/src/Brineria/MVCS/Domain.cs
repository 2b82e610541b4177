/*
 * Keeps one process-wide application context in a static field. Run creates an instance with its
 * parameterless constructor and starts it if it derives from Context. It records the instance as
 * App only while no application is set, so later Run calls still create and start instances but
 * leave App as it is. Main reuses App when present. Kill detaches App and then disposes it,
 * writing any exception to the console.
 */
using System;

namespace Brineria.MVCS {

    public static class Domain {

        #region Fields

        private static IApplicationContext _application;

        #endregion
        #region Methods

        #region Exposed
        public static IApplicationContext App { get { return _application; } }

        /// <summary>
        /// When an application already exists it is returned as is, even if it is not a T.
        /// </summary>
        public static IApplicationContext Main<T>() where T:IApplicationContext { return _application != null ? _application: Run<T>(); }
        public static             T Run<T>()        where T:IApplicationContext {
            var instance = Activator.CreateInstance<T>();
            if (instance is Context) (instance as Context).Start();
            if (_application == null) Initialzie(instance);
            return instance;
        }

        public static IApplicationContext Run(Type type) {
            var instance = (IApplicationContext)Activator.CreateInstance(type);
            if (instance is Context) (instance as Context).Start();
            if (_application == null) Initialzie(instance);
            return instance;
        }

        public static void Kill() {
            try {
                var disposable = _application;
                     // The field is cleared before disposal, so App is already null while the old
                     // context disposes, and stays null even if Dispose throws.
                     _application = null;
                BRARIMEX.Disposer.Dispose(disposable);
            }
            catch(Exception exception) {
                Console.WriteLine(exception);
            }
        }
        #endregion
        #region Private

        private    static void Initialzie(IApplicationContext applicationContext) {
            // Guards the single-application rule; a second registration throws instead of
            // replacing the first.
            if (_application != null) throw new InvalidProgramException("application already exist!");
            if (applicationContext == null) throw new ArgumentNullException("applicationContext");
            _application = applicationContext;
        }

        #endregion
        #endregion
    }
}
