/*
 * A Serilog sink that forwards events to delegates supplied by the host. The tags are rendered
 * once, when the sink is built. Each event is rendered to plain text and routed to the delegate
 * for its level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Sdk.Logging;

/// <summary>
/// Hands each Serilog event to the host's log method of its level, prefixed with the plugin's tags.
/// </summary>
public class FrontLogSink : ILogEventSink
{
    private readonly string _tags;
    private readonly Action<string, Exception> _error;
    private readonly Action<string> _warning;
    private readonly Action<string> _information;
    private readonly Action<string> _debug;
    private readonly Action<string> _verbose;
    private readonly Action<string, Exception> _fatal;

    public FrontLogSink(Dictionary<string, string> tags, Action<string, Exception> error, Action<string> warning,
        Action<string> information, Action<string> debug, Action<string> verbose, Action<string, Exception> fatal)
    {
        // For example, tags {Plugin: QR} become "[Plugin: QR] " with a trailing space; an empty
        // dictionary gives no prefix.
        _tags = string.Concat(tags.Select(tag => $"[{tag.Key}: {tag.Value}] "));
        _error = error;
        _warning = warning;
        _information = information;
        _debug = debug;
        _verbose = verbose;
        _fatal = fatal;
    }

    public void Emit(LogEvent logEvent)
    {
        // RenderMessage fills the template with the event's property values; the exception is not
        // part of this text.
        var message = _tags + logEvent.RenderMessage();
        switch (logEvent.Level)
        {
            case LogEventLevel.Fatal:
                // Exception is null for events logged without one, and it is passed on as it is.
                _fatal(message, logEvent.Exception!);
                break;
            case LogEventLevel.Error:
                _error(message, logEvent.Exception!);
                break;
            case LogEventLevel.Warning:
                _warning(message);
                break;
            case LogEventLevel.Information:
                _information(message);
                break;
            case LogEventLevel.Debug:
                _debug(message);
                break;
            // Only Verbose is left to reach this branch.
            default:
                _verbose(message);
                break;
        }
    }
}
