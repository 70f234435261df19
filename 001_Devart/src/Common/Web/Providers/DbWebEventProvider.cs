using System;
using System.Collections.Generic;
using System.Web.Management;
using System.Data;
using System.Data.Common;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Globalization;
using System.Threading;


namespace Devart.Common.Web.Providers
{
  /// <summary>
  /// Writes ASP.NET health-monitoring events into aspnet_webevent_events, either one at a time or
  /// in batches handed over by the buffering base class. Subclasses supply the connection type,
  /// parameter prefixes and the type of the Details parameter.
  /// </summary>
  public abstract class DbWebEventProvider : BufferedWebEventProvider
  {
    private const string INVALID_CONFIG_VALUE = "The attribute '{0}' is invalid in the configuration of the '{1}' provider. The attribute must be set to a non-negative integer.";
    private const int INFINITE_VALUE = -1;
    private int processingThreads = 0;


    private int commandTimeout = INFINITE_VALUE;
    private int maxDetailsLength = INFINITE_VALUE;
    private DateTime waitUntilDate = DateTime.MinValue;
    protected string connectionString;

    public override void Initialize(string name, NameValueCollection config)
    {
      if (config == null)
        throw new ArgumentNullException("config");

      connectionString = DbCorehelper.ExtractConnectionString(config);

      // "Infinite" is accepted here and stored as -1, which leaves Details untruncated. Any other
      // value must be a non-negative integer.
      GetIntegerConfigValue(config, "maxEventDetailsLength", name, true, ref maxDetailsLength);
      // An "Infinite" value of -1 never exceeds the provider's limit, so only explicit numbers are
      // checked against it.
      if (maxDetailsLength > MaxDetailsLength)
      {
        throw new ProviderException(String.Format(CultureInfo.InvariantCulture,
          "The value '{1}' specified for the maxEventDetailsLength attribute of the '{0}' provider is invalid. It should be between 0 and {2}.",
          maxDetailsLength, "WebEventProvider", MaxDetailsLength));
      }
      // commandTimeout does not accept "Infinite". When it is absent it stays -1, and the driver's
      // default timeout is used.
      GetIntegerConfigValue(config, "commandTimeout", name, false, ref commandTimeout);
      // Our own attributes are removed before base initialization so that the base class and
      // ProcessUnrecognizedAttribute see only the attributes that are left.
      base.Initialize(name, config);

      DbCorehelper.ProcessUnrecognizedAttribute(config);
    }

    protected abstract int MaxDetailsLength { get; }

    #region Public methods

    public override void ProcessEvent(WebBaseEvent eventRaised)
    {
      // Without buffering, each event is written at once as a one-item batch with no
      // discarded-events notice.
      if (UseBuffering)
        base.ProcessEvent(eventRaised);
      else
        Write(new WebBaseEventCollection(new[] { eventRaised }), 0, DateTime.MinValue);
    }

    public override void ProcessEventFlush(WebEventBufferFlushInfo flushInfo)
    {
      Write(flushInfo.Events, flushInfo.EventsDiscardedSinceLastNotification, flushInfo.LastNotificationUtc);
    }
    /// <summary>
    /// Flushes the buffer and then waits a bounded time for writes still in progress.
    /// </summary>
    public override void Shutdown()
    {
      try
      {
        Flush();
      }
      finally
      {
        base.Shutdown();
      }

      // wait while any event is written
      if (processingThreads > 0)
      {
        // The wait is counted in one-second sleeps. With commandTimeout 15 it waits up to 30
        // seconds; with the default -1 it waits up to 60.
        var waitTime = commandTimeout * 2;
        if (waitTime <= 0)
          waitTime = 60;
        while (processingThreads > 0 && waitTime-- > 0)
          Thread.Sleep(1000);
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Writes every event through a single prepared command. After any failure, all writes are
    /// dropped until waitUntilDate passes.
    /// </summary>
    private void Write(WebBaseEventCollection events, int eventsDiscardedByBuffer, DateTime lastNotificationUtc)
    {
      // While the back-off window is open, events are dropped silently and no exception is raised.
      if (waitUntilDate <= DateTime.UtcNow)
      {
        try
        {
          DbConnection conn = CreateConnection();
          conn.ConnectionString = connectionString;

          DbCommand cmd = conn.CreateCommand();
          cmd.Connection = conn;

          // The column order here must match the order in which parameters are added below,
          // because WriteCore fills them by index.
          cmd.CommandText = String.Format(CultureInfo.InvariantCulture,
             @"INSERT INTO aspnet_webevent_events
(
  EventId,
  EventTimeUtc,
  EventTime,
  EventType,
  EventSequence,
  EventOccurrence,
  EventCode,
  EventDetailCode,
  Message,
  ApplicationPath,
  ApplicationVirtualPath,
  MachineName,
  RequestUrl,
  ExceptionType,
  Details
)
VALUES
(
  {0}EventId,
  {0}EventTimeUtc,
  {0}EventTime,
  {0}EventType,
  {0}EventSequence,
  {0}EventOccurrence,
  {0}EventCode,
  {0}EventDetailCode,
  {0}Message,
  {0}ApplicationPath,
  {0}ApplicationVirtualPath,
  {0}MachineName,
  {0}RequestUrl,
  {0}ExceptionType,
  {0}Details
)", ParameterSqlPrefix);

          if (commandTimeout > INFINITE_VALUE)
            cmd.CommandTimeout = commandTimeout;

          DbParameter param;

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventId";
          param.DbType = DbType.StringFixedLength;
          param.Size = 32;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventTimeUtc";
          param.DbType = DbType.DateTime;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventTime";
          param.DbType = DbType.DateTime;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventType";
          param.DbType = DbType.String;
          param.Size = 256;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventSequence";
          param.DbType = DbType.Decimal;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventOccurrence";
          param.DbType = DbType.Decimal;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventCode";
          param.DbType = DbType.Int32;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "EventDetailCode";
          param.DbType = DbType.Int32;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "Message";
          param.DbType = DbType.String;
          param.Size = 1024;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "ApplicationPath";
          param.DbType = DbType.String;
          param.Size = 256;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "ApplicationVirtualPath";
          param.DbType = DbType.String;
          param.Size = 256;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "MachineName";
          param.DbType = DbType.String;
          param.Size = 256;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "RequestUrl";
          param.DbType = DbType.String;
          param.Size = 1024;
          cmd.Parameters.Add(param);

          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "ExceptionType";
          param.DbType = DbType.String;
          param.Size = 256;
          cmd.Parameters.Add(param);

          // The Details parameter gets no DbType or size here; InitializeParams in the subclass
          // sets it.
          param = cmd.CreateParameter();
          param.ParameterName = ParameterNamePrefix + "Details";
          cmd.Parameters.Add(param);

          InitializeParams(cmd);

          // The counter is raised before Open, and the finally block always lowers it.
          Interlocked.Increment(ref processingThreads);
          try
          {
            conn.Open();

            // log discarded event notification
            if (eventsDiscardedByBuffer != 0)
            {
              WriteCore(
                cmd,
                String.Format(CultureInfo.InvariantCulture, "{0} events were discarded since last notification was made at {1} because the event buffer capacity was exceeded.", eventsDiscardedByBuffer, lastNotificationUtc.ToString("r", CultureInfo.InvariantCulture)),
                WebEventCodes.WebEventProviderInformation,
                WebEventCodes.SqlProviderEventsDropped,
                null
              );

              cmd.ExecuteNonQuery();
            }

            // write events
            foreach (WebBaseEvent evt in events)
            {
              WriteCore(cmd, null, 0, 0, evt);

              cmd.ExecuteNonQuery();
            }

          }
          finally
          {
            conn.Close();
            Interlocked.Decrement(ref processingThreads);
          }
        }
        catch
        {
          // The back-off lasts commandTimeout seconds, or 30 seconds when no timeout is
          // configured. The exception is then rethrown to the caller.
          int time = 30;
          if (commandTimeout > INFINITE_VALUE)
            time = commandTimeout;

          waitUntilDate = DateTime.UtcNow.AddSeconds(time);

          throw;
        }
      }
    }

    /// <summary>
    /// If the attribute is present, its value is parsed into value; otherwise value keeps its
    /// default. The attribute is always removed from config.
    /// </summary>
    private static void GetIntegerConfigValue(NameValueCollection config, string attributeName, string name, bool allowInfinite, ref int value)
    {
      string attrValue = config.Get(attributeName);
      if (attrValue != null)
      {
        int intValue;
        if (allowInfinite && attrValue == "Infinite")
          intValue = INFINITE_VALUE;
        else
        {
          try
          {
            intValue = Convert.ToInt32(attrValue, CultureInfo.InvariantCulture);
          }
          catch (Exception ex)
          {
            // Parse failures are turned into a ProviderException. Any other exception propagates
            // unchanged.
            if (ex is ArgumentException || ex is FormatException || ex is OverflowException)
              throw new ProviderException(String.Format(CultureInfo.InvariantCulture, INVALID_CONFIG_VALUE, attributeName, name));
            else
              throw;
          }

          if (intValue < 0)
            throw new ProviderException(String.Format(CultureInfo.InvariantCulture, INVALID_CONFIG_VALUE, attributeName, name));
        }

        value = intValue;
      }

      config.Remove(attributeName);
    }
    /// <summary>
    /// Fills the parameters in the order they were created. When evt is null, the row is the
    /// buffer-drop notice built from message and the two codes.
    /// </summary>
    private void WriteCore(DbCommand cmd, string message, int eventCode, int eventDetailCode, WebBaseEvent evt)
    {
      Exception exception = null;
      WebRequestInformation reqInfo = null;
      WebApplicationInformation appInfo = WebBaseEvent.ApplicationInformation;

      int parameterIndex = 0;

      // set parameters
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.EventID.ToString("N", CultureInfo.InvariantCulture) : Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.EventTimeUtc : DateTime.UtcNow;
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.EventTime : DateTime.Now;
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.GetType().ToString() : typeof(WebBaseEvent).ToString();
      cmd.Parameters[parameterIndex++].Value = evt != null ? Convert.ToDecimal(evt.EventSequence) : 0;
      cmd.Parameters[parameterIndex++].Value = evt != null ? Convert.ToDecimal(evt.EventOccurrence) : 0;
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.EventCode : eventCode;
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.EventDetailCode : eventDetailCode;
      cmd.Parameters[parameterIndex++].Value = evt != null ? evt.Message : message;
      cmd.Parameters[parameterIndex++].Value = appInfo.ApplicationPath;
      cmd.Parameters[parameterIndex++].Value = appInfo.ApplicationVirtualPath;
      cmd.Parameters[parameterIndex++].Value = appInfo.MachineName;

      if (evt is WebRequestEvent)
        reqInfo = ((WebRequestEvent)evt).RequestInformation;
      else if (evt is WebRequestErrorEvent)
        reqInfo = ((WebRequestErrorEvent)evt).RequestInformation;
      else if (evt is WebErrorEvent)
        reqInfo = ((WebErrorEvent)evt).RequestInformation;
      else if (evt is WebAuditEvent)
        reqInfo = ((WebAuditEvent)evt).RequestInformation;

      cmd.Parameters[parameterIndex++].Value = reqInfo != null ? reqInfo.RequestUrl : Convert.DBNull;

      if (evt is WebBaseErrorEvent)
        exception = ((WebBaseErrorEvent)evt).ErrorException;

      cmd.Parameters[parameterIndex++].Value = exception != null ? exception.GetType().ToString() : Convert.DBNull;

      // Details is cut to maxDetailsLength characters. With a limit of 100, a 250-character string
      // keeps only its first 100 characters.
      string details = evt != null ? evt.ToString() : message;
      if (maxDetailsLength != INFINITE_VALUE && details.Length > maxDetailsLength)
          details  = details.Substring(0, maxDetailsLength);

      cmd.Parameters[parameterIndex++].Value = details;
      
    }

    #endregion

    #region Virtual \abstract methods

    protected abstract DbConnection CreateConnection();

    protected virtual string ParameterSqlPrefix
    {
      get { return ":"; }
    }
    protected virtual string ParameterNamePrefix
    {
      get { return ""; }
    }
    protected abstract void InitializeParams(DbCommand command);


    #endregion
  }
}
