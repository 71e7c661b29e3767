using System;
using System.Threading;
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using ComponentArt.Silverlight.DataVisualization.Data;
using System.Reflection;
using System.Collections.Specialized;
 
    namespace ComponentArt.Silverlight.DataVisualization.Data
{
    /// <summary>
    /// The ObjectDataProvider type supports declarative invocation of a method on an object type, the result of which becomes the <see cref="P:System.Windows.Data.DataSourceProvider.Data"></see> value.
    /// </summary>
    public class ObjectDataProvider : DataSourceProvider
    {

        protected const string ErrorMessageObjectAlreadySet =
            "ObjectType or ObjectInstance has already been set.";
        protected const string ErrorMessageObjectNotSet =
            "ObjectType or ObjectInstance has not been been set yet.";

        protected enum ObjectSource
        {
            // no ObjectType or ObjectInstance set yet
            Unset,

            // ObjectType has been set
            Type,

            // ObjectInstance has been set
            Instance
        };

        #region public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Windows.Data.ObjectDataProvider"></see> class.
        /// </summary>
        public ObjectDataProvider()
        {
            constructorParams = new ObservableCollection<object>();
            constructorParams.CollectionChanged += constructorParams_CollectionChanged;
            
            methodParams = new ObservableCollection<object>();
            methodParams.CollectionChanged += methodParams_CollectionChanged;

        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ObjectDataProvider"/> is asynchronous.
        /// </summary>
        /// <value><c>true</c> if asynchronous; otherwise, <c>false</c>.</value>
        public bool IsAsynchronous { get; set; }

        /// <summary>
        /// Gets or sets the name of the method to call on the source object. The method could be a property getter, or an ordinary method.
        /// </summary>
        /// <value></value>
        /// <returns>The name of the method to call on the source object. The default is null.If the method is not public, the method call will not succeed. Regardless of whether <see cref="P:System.Windows.Data.ObjectDataProvider.MethodName"></see> is set on non-public method, or a non-public instance of the header type is set in <see cref="P:System.Windows.Data.ObjectDataProvider.ObjectInstance"></see>, the query will result in an invocation of the get property or method.</returns>
        public string MethodName { get; set; }

        /// <summary>
        /// Gets the method parameters.
        /// </summary>
        /// <value>The method parameters.</value>
        public IList MethodParameters
        {
            get { return methodParams; }
        }

        /// <summary>
        /// Gets the constructor parameters.
        /// </summary>
        /// <value>The constructor parameters.</value>
        public IList ConstructorParameters
        {
            get { return constructorParams; }
        }

        #endregion public methods

        #region protected properties

        /// <summary>
        /// Gets a value indicating whether [ignore initial query].
        /// </summary>
        /// <value><c>true</c> if [ignore initial query]; otherwise, <c>false</c>.</value>
        protected bool IgnoreInitialQuery { get { return ignoreInitialQuery; } }

        /// <summary>
        /// Gets or sets a value indicating whether [create new instance].
        /// </summary>
        /// <value><c>true</c> if [create new instance]; otherwise, <c>false</c>.</value>
        protected bool CreateNewInstance { get; set; }

        #endregion protected properties

        #region public properties

        /// <summary>
        /// Gets or sets the object instance the method will be invoked.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An object instance the method will be invoked. The default is null.
        /// </returns>
        public object ObjectInstance
        {
            get
            {
                // A new instance is built lazily, only on the first read after the type or the
                // constructor parameters change. Any previous instance is disposed first.
                if (CreateNewInstance && objectSource == ObjectSource.Type)
                {
                    if (objectInstance != null)
                    {
                        DisposeOfInstance(objectInstance);
                    }
                    objectInstance = CreateObjectInstance();
                    CreateNewInstance = false; 
                }
                return objectInstance;
            }
            set
            {
                // Only one of ObjectInstance, ObjectType and ObjectTypeRef can be set, and only
                // once. A second assignment of any of them throws.
                if (objectSource != ObjectSource.Unset)
                {
                    throw new Exception(ErrorMessageObjectAlreadySet);
                }

                objectSource = ObjectSource.Instance;
                objectInstance = value;
                // A null value throws here, after objectSource has already been switched to
                // Instance. Because of that, a later retry of any setter throws "already set".
                objectType = value.GetType();
                CreateNewInstance = false; 

            }
        }

        /// <summary>
        /// Gets or sets a openly typed object type.
        /// </summary>
        /// <value></value>
        /// <returns>An openly typed object type. The default is null.</returns>
        public object ObjectTypeRef
        {
            get { return objectTypeRef; }
            set
            {
                if (objectSource != ObjectSource.Unset)
                {
                    throw new Exception(ErrorMessageObjectAlreadySet);
                }

                objectSource = ObjectSource.Type;
                objectTypeRef = value;
                // The stored type is the runtime type of the given object, not a type the object
                // describes. A later instance is created from that type.
                objectType = value.GetType();
                CreateNewInstance = true; 
            }
        }


        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value></value>
        /// <returns>The type of the object that provides data</returns>
        public Type ObjectType
        {
            get { return objectType; }
            set
            {
                if (objectSource != ObjectSource.Unset)
                {
                    throw new Exception(ErrorMessageObjectAlreadySet);
                }

                objectSource = ObjectSource.Type;
                objectType = value;
                CreateNewInstance = true; 
            }
        }

        /// <summary>
        /// Creates the object instance.
        /// </summary>
        /// <returns></returns>
        protected virtual object CreateObjectInstance()
        {

             object[] constructorArgs = GetConstructorParameters();
            return Activator.CreateInstance(objectType, constructorArgs); 
        }

        #endregion public properties

        #region protected methods

        /// <summary>
        /// When called with a false value, delays the initial query
        /// until BeginQuery is called.  When called with a true value,
        /// the private bool IgnoreInitialQuery gets changed to false
        /// before base.OnEndInit() is executed and BeginQuery is not
        /// ignored.
        /// </summary>
        protected override void EndInit()
        {
            // When initial load is disabled, the query that base.EndInit triggers is skipped. The
            // flag is cleared right after the call, so later refreshes run normally.
            if (!IsInitialLoadEnabled)
            {
                // If not using initial load,
                // ignore this first query.
                ignoreInitialQuery = true;
            }
            base.EndInit();

            // By this point, IsInitialLoadEnabled has been set, so we can
            // reset the local for the next go-around.
            ignoreInitialQuery = false;
        }

        /// <summary>
        /// Gets the constructor parameters.
        /// </summary>
        /// <returns></returns>
        protected object[] GetConstructorParameters()
        {
            object[] inputParams;
            inputParams = new object[ConstructorParameters.Count];
            // Each parameter is copied into a fresh array, so converting MethodParameter entries
            // never changes the stored collection.
            ConstructorParameters.CopyTo(inputParams, 0);
            for (int i = 0; i < inputParams.Length; i++)
            {
                // ObjectDataProvider encodes both 
                // parameters the user wants to use for 
                // calling the method marked as well 
                // as providing type coercion to force 
                // core types. Here if we find a 
                // typed param we need to find the 
                // right conversion method and then 
                // convert. 
                if (inputParams[i] is MethodParameter)
                {
                    inputParams[i] = ((MethodParameter)inputParams[i]).GetTypedValue();
                }
                
            }

            return inputParams;
        }        /// <summary>
        /// Gets the method parameters.
        /// </summary>
        /// <returns></returns>
        protected object[] GetMethodParameters()
        {
            object[] inputParams;
            inputParams = new object[MethodParameters.Count];
            MethodParameters.CopyTo(inputParams, 0);
            for (int i = 0; i < inputParams.Length; i++)
            {
                // ObjectDataProvider encodes both 
                // parameters the user wants to use for 
                // calling the method marked as well 
                // as providing type coercion to force 
                // core types. Here if we find a 
                // typed param we need to find the 
                // right conversion method and then 
                // convert. 
                if (inputParams[i] is MethodParameter)
                {
                    inputParams[i] = ((MethodParameter)inputParams[i]).GetTypedValue(); 
                }
            }

            return inputParams;
        }

        /// <summary>
        /// Provides the implementation for calling the method referenced by <see cref="P:System.Windows.Data.ObjectDataProvider.MethodName"></see>.
        /// </summary>
        protected override void BeginQuery()
        {
            // This returns only during the EndInit window when initial load is disabled. At any
            // other time the flag is false.
            if (IgnoreInitialQuery)
            {
                return;
            }

            try
            {
                if (objectSource == ObjectSource.Unset)
                {
                    throw new Exception(ErrorMessageObjectNotSet);
                }

                // Parameters are converted on the calling thread, before any hand-off to the
                // thread pool. A conversion exception is then reported through OnQueryFinished,
                // like a missing object source.
                object[] inputParams = GetMethodParameters();

                if (IsAsynchronous)
                {
                    // Execute method in a new background thread
                    ThreadPool.QueueUserWorkItem(
                        new WaitCallback(DoQuery), inputParams);
                }
                else
                {
                    DoQuery(inputParams);
                }
            }
            catch(Exception e)
            {
                OnQueryFinished(null, e, null, null);
            }
        }

        private void DoQuery(object state)
        {
            try
            {
                object[] methodParams = state as object[];

                // Only InvokeMethod is passed, so MethodName has to name a method. The binder
                // picks the overload that matches the argument types of the converted parameters.
                object queryResult = ObjectType.InvokeMember(this.MethodName,
                              BindingFlags.InvokeMethod, 
                              null,
                              this.ObjectInstance, 
                              methodParams);

                // A successful call reports only the result. Failures go to the four-argument
                // overload with the exception.
                OnQueryFinished(queryResult);
            }
            catch (Exception e)
            {
                OnQueryFinished(null, e, null, null);
            }
        }

        void methodParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsRefreshDeferred)
                Refresh();
        }

        void constructorParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the constructor arguments marks the current instance as out of date.
            // The instance is rebuilt and the old one disposed on the next read of ObjectInstance.
            CreateNewInstance = true;
            if (!IsRefreshDeferred)
                Refresh();
        }

        /// <summary>
        /// This is called only when an instance is replaced, and only IDisposable instances are
        /// affected. An instance given through ObjectInstance is never replaced, so it is never
        /// disposed here.
        /// </summary>
        protected virtual void DisposeOfInstance(object instance)
        {
            if (instance is IDisposable)
            {
                ((IDisposable)instance).Dispose();
            }
        }

        #endregion protected methods

        protected ObjectSource objectSource;
        private Type objectType;
        private object objectInstance;
        private object objectTypeRef;
        private ObservableCollection<object> constructorParams;
        private ObservableCollection<object> methodParams;
        private bool ignoreInitialQuery;
    }
}
