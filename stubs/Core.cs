// Stand-in for the vendor's trace library and the small shared helpers of the PELMEDEX client
// libraries (events, guards, help topic references, generic images), plus the namespaces the
// module imports that hold nothing it uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

#region trace library (global namespace)
/// <summary>
/// Hands out topic handles; a tracer writes one line a call to stderr: time, topic, level and the
/// message with each "{}" filled by the next argument.
/// </summary>
public static class I3Trace
{
    static readonly List<string> _topics = new List<string>();

    public static int initialize_topic(string topicName)
    {
        lock (_topics)
        {
            _topics.Add(topicName);
            return _topics.Count - 1;
        }
    }//end of initialize_topic

    internal static void Write(int handle, string level, string format, object[] args)
    {
        string topic;
        lock (_topics)
        {
            topic = handle >= 0 && handle < _topics.Count ? _topics[handle] : handle.ToString();
        }
        Console.Error.WriteLine("{0:HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, topic, level, Fill(format ?? string.Empty, args ?? new object[0]));
    }//end of Write

    static string Fill(string format, object[] args)
    {
        StringBuilder text = new StringBuilder();
        int position = 0, next = 0;
        for (int found = format.IndexOf("{}"); found >= 0; found = format.IndexOf("{}", position))
        {
            text.Append(format, position, found - position);
            text.Append(next < args.Length ? Convert.ToString(args[next++]) : "{}");
            position = found + 2;
        }
        return text.Append(format, position, format.Length - position).ToString();
    }//end of Fill
}//end of class I3Trace

public abstract class TopicTracer
{
    public abstract int handle { get; }

    /// <summary>Marks a traced block; nothing is written for it.</summary>
    public IDisposable scope()
    {
        return new System.ComponentModel.Container();
    }

    public void note(string format, params object[] args) { I3Trace.Write(handle, "note", format, args); }
    public void status(string format, params object[] args) { I3Trace.Write(handle, "status", format, args); }
    public void verbose(string format, params object[] args) { I3Trace.Write(handle, "verbose", format, args); }
    public void warning(string format, params object[] args) { I3Trace.Write(handle, "warning", format, args); }
    public void error(string message) { I3Trace.Write(handle, "error", message, null); }
    public void exception(Exception exception) { I3Trace.Write(handle, "exception", exception.ToString(), null); }
    public void exception(Exception exception, string message) { I3Trace.Write(handle, "exception", message + ": " + exception, null); }
}//end of class TopicTracer
#endregion

namespace PELMEDEX
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }//end of class EventArgs<T>

    public static class EventsHelper
    {
        public static void Raise(EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
                handler(sender, e ?? EventArgs.Empty);
        }

        public static void Raise<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            if (handler != null)
                handler(sender, e);
        }
    }//end of class EventsHelper

    public static class Guard
    {
        public static void ArgumentNotNull(object argument, string message)
        {
            if (argument == null)
                throw new ArgumentNullException("argument", message);
        }
    }//end of class Guard
}

namespace PELMEDEX.Documentation
{
    public interface IHelpTopicReference
    {
        string TopicName { get; }
        int TopicId { get; }
        /// <summary>The help file, read from the shared values when asked.</summary>
        string HelpFile { get; }
    }

    public class HelpTopicReference : IHelpTopicReference
    {
        public const string HelpFileKey = "helpProvider.chm.filename";
        readonly IDictionary<string, string> _globalValues;

        public HelpTopicReference(string topicName, int topicId, IDictionary<string, string> globalValues)
        {
            TopicName = topicName;
            TopicId = topicId;
            _globalValues = globalValues;
        }

        public string TopicName { get; private set; }
        public int TopicId { get; private set; }

        public string HelpFile
        {
            get
            {
                string file;
                return _globalValues != null && _globalValues.TryGetValue(HelpFileKey, out file) ? file : null;
            }
        }
    }//end of class HelpTopicReference
}

namespace PELMEDEX.Client.Resources.Generic
{
    /// <summary>A check-mark image; a blank placeholder.</summary>
    public static class Check
    {
        static readonly Image _image16 = new Bitmap(16, 16);
        public static Image Image16 { get { return _image16; } }
    }
}

#region namespaces the module imports without using a type from them
namespace PELMEDEX.Cafe.ICSessionServiceModule { internal class NamespaceMarker { } }
namespace PELMEDEX.Cafe.Interface.Settings { internal class NamespaceMarker { } }
namespace PELMEDEX.Cafe.Library.Events { internal class NamespaceMarker { } }
namespace PELMEDEX.Cafe.Library.Grids { internal class NamespaceMarker { } }
namespace PELMEDEX.Cafe.Library.Navigation { internal class NamespaceMarker { } }
namespace PELMEDEX.Common { internal class NamespaceMarker { } }
namespace PELMEDEX.Diagnostics { internal class NamespaceMarker { } }
namespace PELMEDEX.Recorder.Cafe.Searches.DBTrannet { internal class NamespaceMarker { } }
namespace PELMEDEX.Windows.Forms.Grids { internal class NamespaceMarker { } }
#endregion
