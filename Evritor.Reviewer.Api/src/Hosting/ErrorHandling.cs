/*
 * Wraps the rest of the request pipeline and turns any exception it throws into a JSON body of the
 * form {message, code}. An HttpStatusCodeException gives status 500 and reuses that exception's
 * EventId, while any other exception gives 400 with the text "Bad request" and a fresh Guid. When
 * the response has already started, the error is logged under a new event id and rethrown, because
 * the status and body can no longer be replaced. When the status is already 304, the exception is
 * swallowed and nothing is written.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Hosting
{
  public class ErrorHandlingMiddleware
  {
    private readonly RequestDelegate _next;

    /// <summary>
    /// Log events from this middleware carry SerilogMiddleware, not this class, as their source
    /// context.
    /// </summary>
    private static readonly ILogger Log = Serilog.Log.ForContext<SerilogMiddleware>();

    public ErrorHandlingMiddleware(RequestDelegate next)
    {
      _next = next ?? throw new ArgumentNullException(nameof(next));
    }

    public async Task Invoke(HttpContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("no context");
      }

      try
      {
        await this._next(context).ConfigureAwait(false);
      }
      catch (HttpStatusCodeException ex)
      {
        // For a 304 response neither branch writes anything, so the exception ends here and the
        // client keeps the 304.
        if (context.Response.StatusCode != 304)
        {
          // Once headers are sent, setting StatusCode or ContentType would fail. The exception is
          // only logged with its own Guid and passed on to the server.
          if (context.Response.HasStarted)
          {
            Guid eventId = Guid.NewGuid();
            Log.Error(ex, string.Format("EventId:{0}", eventId));
            throw;
          }
          await HandleExceptionAsync(context, (Exception)ex).ConfigureAwait(false);
        }
      }
      catch (Exception ex)
      {
        if (context.Response.StatusCode != 304)
        {
          if (context.Response.HasStarted)
          {
            Guid eventId = Guid.NewGuid();
            Log.Error(ex, string.Format("EventId:{0}", eventId));
            throw;
          }
          await HandleExceptionAsync(context, ex).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Builds the JSON body, logs the event id, then sets the content type and status before
    /// writing, since the headers must be set before the body starts.
    /// </summary>
    private static Task HandleExceptionAsync(HttpContext context, Exception exception)
    {
      string CreateResult(Guid code, string message)
      {
        return JsonConvert.SerializeObject(new
        {
          message = message,
          code = code
        });
      }

      string result;

      if (exception is HttpStatusCodeException)
      {
        // The code sent to the client is the exception's own EventId, so a caller that created the
        // exception can match the client's report to its logs.
        result = CreateResult(((HttpStatusCodeException)exception).EventId, ((HttpStatusCodeException)exception).Message);
        Log.Information("EventId {@EventId}", ((HttpStatusCodeException)exception).EventId);
        Log.Error(((HttpStatusCodeException)exception).StackTrace, ((HttpStatusCodeException)exception).Message);
        context.Response.ContentType = "application/json";
        // Every HttpStatusCodeException ends as 500 here, whatever status the thrower had in mind.
        context.Response.StatusCode = 500;
        return context.Response.WriteAsync(result);
      }
      else
      {
        // Other exceptions carry no id, so a new Guid is made and written both to the log and to
        // the body, and the client sees only "Bad request" with that code.
        Guid eventId = Guid.NewGuid();
        result = CreateResult(eventId, "Bad request");
        Log.Information("EventId {@EventId}", eventId);
        Log.Error(exception, string.Format("{0}", eventId));
        context.Response.ContentType = "application/json";
        context.Response.StatusCode = 400;
        return context.Response.WriteAsync(result);
      }
    }
  }

  /// <summary>
  /// Message hides Exception.Message; every constructor that takes a message sets it, while the
  /// id-only constructor leaves it null and the JSON body then carries a null message.
  /// </summary>
  public class HttpStatusCodeException : Exception
  {
    public Guid EventId { get; set; }
    public new string Message { get; set; }
    public string ContentType { get; set; } = "text/plain";

    public HttpStatusCodeException(Guid eventId)
  : base()
    {
      this.EventId = eventId;
    }

    public HttpStatusCodeException(Guid eventId, string message)
      : base(message)
    {
      this.EventId = eventId;
      this.Message = message;
    }

    public HttpStatusCodeException(Guid eventId, string message, Exception ex)
      : base(message, ex)
    {
      this.EventId = eventId;
      this.Message = message;
    }

    /// <summary>
    /// Message becomes inner.ToString(), which is the type, message and stack trace. InnerException
    /// stays unset because this chains to the (Guid, string) constructor.
    /// </summary>
    public HttpStatusCodeException(Guid eventId, Exception inner)
      : this(eventId, inner?.ToString())
    {
    }

    /// <summary>
    /// Message and the JSON body sent to the client hold the JSON text, or null when errorObject is
    /// null.
    /// </summary>
    public HttpStatusCodeException(Guid eventId, JObject errorObject)
      : this(eventId, errorObject?.ToString())
    {
      ContentType = "application/json";
    }
  }
}
