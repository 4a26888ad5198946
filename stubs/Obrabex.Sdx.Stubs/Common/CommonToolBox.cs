// Stand-in for the maker's common library (Obrabex.Sdx.Common): small helpers of the client.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

namespace Obrabex.Sdx.Common
{
    public static class CommonToolBox
    {
        /// <summary>
        /// A time span in words, such as "1 hour 5 minutes" or "12 seconds".
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span)
        {
            var parts = new List<string>();
            if (span.TotalHours >= 1)
                parts.Add(Plural((int)span.TotalHours, "hour"));
            if (span.Minutes > 0)
                parts.Add(Plural(span.Minutes, "minute"));
            if (span.TotalHours < 1 && (span.Seconds > 0 || parts.Count == 0))
                parts.Add(Plural(span.Seconds, "second"));
            return string.Join(" ", parts);
        }

        private static string Plural(int count, string unit)
        {
            return string.Format("{0} {1}{2}", count, unit, count == 1 ? string.Empty : "s");
        }
    }

    /// <summary>
    /// Estimates the time left from the bytes done so far against the total.
    /// </summary>
    public class CountdownTimer
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly long _total;
        private long _mark;

        private CountdownTimer(long totalBytes)
        {
            _total = totalBytes;
        }

        public static CountdownTimer StartNew(long totalBytes)
        {
            return new CountdownTimer(totalBytes);
        }

        public long Done { get; set; }

        public TimeSpan Elapsed
        {
            get { return _stopwatch.Elapsed; }
        }

        public TimeSpan Remaining
        {
            get
            {
                if (Done <= 0)
                    return TimeSpan.Zero;
                return TimeSpan.FromTicks((long)(Elapsed.Ticks * (double)Math.Max(0, _total - Done) / Done));
            }
        }

        /// <summary>Marks the start of a unit of work.</summary>
        public void Mark()
        {
            _mark = Done;
        }

        /// <summary>The unit of work since the last mark is undone.</summary>
        public void Rollback(long bytes)
        {
            Done = _mark;
        }

        public void Stop()
        {
            _stopwatch.Stop();
        }
    }

    /// <summary>
    /// Fills {KEY} tokens of a template with the values set for them.
    /// </summary>
    public class TemplateExpander
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string this[string key]
        {
            set { _values[key] = value; }
        }

        public string Expand(string template)
        {
            return Expand(template, v => v);
        }

        /// <summary>
        /// As Expand, with the values HTML-encoded.
        /// </summary>
        public string ExpandHtml(string template)
        {
            return Expand(template, WebUtility.HtmlEncode);
        }

        private string Expand(string template, Func<string, string> encode)
        {
            if (template == null)
                return null;
            return Regex.Replace(template, @"\{([A-Z0-9.]+)\}",
                m => _values.ContainsKey(m.Groups[1].Value) ? encode(_values[m.Groups[1].Value] ?? string.Empty) : m.Value);
        }
    }
}
