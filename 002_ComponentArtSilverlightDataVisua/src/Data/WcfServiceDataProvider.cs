using System;
using System.Reflection;
using System.Reflection.Emit;

namespace ComponentArt.Silverlight.DataVisualization.Data
{
  /// <summary>
  /// A DataSourceProvider for invoking methods on WCF services
  /// </summary>
  public class WcfServiceDataProvider : ObjectDataProvider, IDisposable
  {
    /// <summary>
    /// Incremented once per query and passed as the proxy's user state, so completions can be
    /// matched to the latest request.
    /// </summary>
    private int requestId = 0;
    private string endPointConfigurationName = null;
    private string remoteAddress = null;
    private EventInfo completedEvent = null;
    private object completedEventSource = null;
    private Delegate completedHandler = null;
    /// <summary>
    /// Initializes an instance of the WcfServiceDataProvider class.
    /// </summary>
    public WcfServiceDataProvider()
    {
      IsAsynchronous = true;
    }

    /// <summary>
    /// Gets or sets the EndPointConfigurationName of the WCF proxy object to be instantiated
    /// </summary>
    public string EndPointConfigurationName
    {
      get
      {
        return endPointConfigurationName;
      }
      set
      {
        endPointConfigurationName = value;
        // A new endpoint configuration needs a new proxy, so the next instance is recreated rather
        // than reused.
        this.CreateNewInstance = true;
        if (!IsRefreshDeferred)
        {
          this.Refresh();
        }
      }
    }

    /// <summary>
    /// Gets or sets the RemoteAddress of the WCF proxy object to be instantiated
    /// </summary>
    public string RemoteAddress
    {
      get
      {
        return remoteAddress;
      }
      set
      {
        remoteAddress = value;
        // Changing the address also forces a new proxy instance.
        this.CreateNewInstance = true;
        if (!IsRefreshDeferred)
        {
          this.Refresh();
        }
      }
    }

    /// <summary>
    /// Specifies to prevent sending an obsolete request or discard an obsolete response
    /// </summary>
    public bool DiscardUnfinishedRequests { get; set; }

    /// <summary>
    /// Invoke the method on the data source
    /// </summary>
    protected override void BeginQuery()
    {
      if (IgnoreInitialQuery)
      {
        return;
      }

      try
      {
        if (this.objectSource == ObjectSource.Unset)
        {
          throw new Exception(ErrorMessageObjectNotSet);
        }

        object[] parameters = GetMethodParameters();

        // The generated WCF async methods take an extra trailing user-state argument, which here
        // carries the request id.
        object[] newParameters = new object[parameters.Length + 1];
        parameters.CopyTo(newParameters, 0);
        newParameters[newParameters.Length - 1] = ++requestId;

        // Relies on the proxy's "<Method>Completed" event and "<Method>Async" method naming
        // pattern; a missing event throws and is reported through OnQueryFinished.
        EventInfo eventInfo = ObjectType.GetEvent(string.Format("{0}Completed", MethodName));
        Type eventHandlerType = eventInfo.EventHandlerType;
        MethodInfo method = eventHandlerType.GetMethod("Invoke");

        // emit a handler that passes in "this"
        Type[] paramTypes = new Type[3];
        // instance
        paramTypes[0] = this.GetType();
        // sender
        paramTypes[1] = typeof(object);
        // args
        ParameterInfo[] paramInfo = method.GetParameters();
        // The event args type is the second parameter of the handler's Invoke.
        paramTypes[2] = paramInfo[1].ParameterType;


        // Builds a handler whose first argument is bound to this provider, so the static callback
        // knows which provider issued the request.
        DynamicMethod d = new DynamicMethod("", null, paramTypes);
        MethodInfo mi = GetType().GetMethod("AsyncMethodCompleted", BindingFlags.Static | BindingFlags.Public);
        ILGenerator il = d.GetILGenerator();
        il.Emit(OpCodes.Ldarg, 0);
        il.Emit(OpCodes.Ldarg, 1);
        il.Emit(OpCodes.Ldarg, 2);
        il.EmitCall(OpCodes.Call, mi, null);
        il.Emit(OpCodes.Ret);

        // Closing over this as the first parameter gives a delegate matching the event's (sender,
        // args) signature.
        Delegate handler = d.CreateDelegate(eventHandlerType, this);

        // The handler added by the previous query is removed first, so the proxy raises the
        // callback once per response.
        if (completedHandler != null)
        {
          completedEvent.RemoveEventHandler(completedEventSource, completedHandler);
          completedHandler = null;
        }
        eventInfo.AddEventHandler(ObjectInstance, handler);
        completedEvent = eventInfo;
        completedEventSource = ObjectInstance;
        completedHandler = handler;

        ObjectType.InvokeMember(string.Format("{0}Async", MethodName),
          BindingFlags.InvokeMethod, null, ObjectInstance, newParameters);
      }
      catch (Exception ex)
      {
        // Any setup or invocation failure is reported as a query error instead of propagating.
        this.OnQueryFinished(null, ex, null, null);
      }
    }

    /// <summary>
    /// Intercepts the results of an asynchronous method call and returns them to the WcfServiceDataProvider instance
    /// </summary>
    /// <param name="self">The provider that issued the request</param>
    /// <param name="sender"></param>
    /// <param name="args">The asynchronous method call event arguments</param>
    public static void AsyncMethodCompleted(WcfServiceDataProvider self, object sender, object args)
    {
      object testValue = null;
      Type eventArgsType = args.GetType();

      // Properties are read by name so any generated completed-args type works; missing properties
      // are skipped.
      PropertyInfo propertyInfo = eventArgsType.GetProperty("Cancelled");
      if (propertyInfo != null)
      {
        testValue = propertyInfo.GetValue(args, null);
        if (testValue != null && testValue is bool)
        {
          if ((bool)testValue == true)
          {
            return;
          }
        }
      }

      if (self.DiscardUnfinishedRequests)
      {
        propertyInfo = eventArgsType.GetProperty("UserState");
        if (propertyInfo != null)
        {
          testValue = propertyInfo.GetValue(args, null);
          if (testValue != null && testValue is int)
          {
            // When discarding is enabled, any response whose id is not the latest request is
            // dropped silently.
            if ((int)testValue != self.requestId)
            {
              return;
            }
          }
        }
      }

      propertyInfo = eventArgsType.GetProperty("Error");
      if (propertyInfo != null)
      {
        testValue = propertyInfo.GetValue(args, null);
        if (testValue != null)
        {
          // An error object that is not an Exception is passed on as null.
          self.OnQueryFinished(null, testValue as Exception, null, null);
          return;
        }
      }

      propertyInfo = eventArgsType.GetProperty("Result");
      if (propertyInfo != null)
      {
        testValue = propertyInfo.GetValue(args, null);
        self.OnQueryFinished(testValue);
      }
    }

    private static void CloseInstanceConnection(object instance, bool isAsynchronous)
    {
      try
      {
        isAsynchronous = true;
        instance.GetType().InvokeMember(isAsynchronous ? "CloseAsync" : "Close",
          BindingFlags.InvokeMethod, null, instance, null);
      }
      catch { }
    }

    /// <summary>
    /// Creates an instance of the object type represented by the ObjectType property
    /// </summary>
    /// <returns></returns>
    protected override object CreateObjectInstance()
    {
      object[] parameters = GetConstructorParameters();

      if (parameters.Length == 0)
      {
        // A remote address is passed as the second constructor argument only when an endpoint
        // configuration name is also set.
        int parameterCount = (RemoteAddress != null && RemoteAddress != "") ? 2 : 1;

        if (EndPointConfigurationName != null && EndPointConfigurationName != "")
        {
          parameters = new object[parameterCount];
          parameters[0] = EndPointConfigurationName;

          if (parameterCount == 2)
          {
            parameters[1] = ResolveRemoteAddress(RemoteAddress);
          }
        }
      }

      return Activator.CreateInstance(ObjectType, parameters);
    }

    private string ResolveRemoteAddress(string remoteAddress)
    {
      // A leading "~" makes the address relative to the application's host source, e.g.
      // "~/Svc.svc" resolves against the hosting page's location.
      if (remoteAddress.StartsWith(@"~"))
      {
        return new Uri(System.Windows.Application.Current.Host.Source, remoteAddress.Substring(1)).AbsoluteUri;
      }
      return remoteAddress;
    }

    /// <summary>
    /// Releases instance resources
    /// </summary>
    protected override void DisposeOfInstance(object instance)
    {
      // Both close calls end up invoking CloseAsync, because the flag is overwritten inside;
      // failures are swallowed.
      CloseInstanceConnection(instance, true);
      CloseInstanceConnection(instance, false);
      base.DisposeOfInstance(instance);
    }


    #region IDisposable Members

    public void Dispose()
    {
      try
      {
        if (ObjectInstance != null)
        {
          CloseInstanceConnection(ObjectInstance, this.IsAsynchronous);
        }
      }
      catch { }
    }

    #endregion
  }
}
