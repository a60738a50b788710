using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace BRARERIX.Helper
{
    /// <summary>
    /// Times nested sections per thread. StartSection/EndSection pairs form a stack; each section
    /// is recorded under its path ("Outer/Inner") with its call count and total time, which Text
    /// lists for a debug overlay. Reset clears the records.
    /// </summary>
    public static class InStackProfiler
    {
        private class Entry
        {
            public int Count;
            public long Ticks;
        }

        [ThreadStatic]
        private static Stack<KeyValuePair<string, long>> _stack;

        private static readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        public static void StartSection(string name)
        {
            if (_stack == null)
                _stack = new Stack<KeyValuePair<string, long>>();
            var path = _stack.Count > 0 ? _stack.Peek().Key + "/" + name : name;
            _stack.Push(new KeyValuePair<string, long>(path, Stopwatch.GetTimestamp()));
        }

        /// <summary>Ends the section last started on this thread; an unmatched call does nothing.</summary>
        public static void EndSection()
        {
            if (_stack == null || _stack.Count == 0)
                return;
            var section = _stack.Pop();
            var elapsed = Stopwatch.GetTimestamp() - section.Value;
            lock (_entries)
            {
                Entry e;
                if (!_entries.TryGetValue(section.Key, out e))
                    _entries[section.Key] = e = new Entry();
                e.Count++;
                e.Ticks += elapsed;
            }
        }

        public static void Reset()
        {
            lock (_entries)
                _entries.Clear();
        }

        /// <summary>One line per section path: calls and mean milliseconds per call.</summary>
        public static string Text
        {
            get
            {
                var sb = new StringBuilder();
                lock (_entries)
                {
                    foreach (var item in _entries.OrderBy(i => i.Key, StringComparer.Ordinal))
                    {
                        double ms = item.Value.Ticks * 1000.0 / Stopwatch.Frequency / item.Value.Count;
                        sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1} x {2:0.00} ms", item.Key, item.Value.Count, ms));
                    }
                }
                return sb.ToString();
            }
        }
    }
}
