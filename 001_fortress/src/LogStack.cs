/*
 * Keeps the newest 20 log messages in a static queue that the first Log call creates. Logstring
 * joins them oldest first, each followed by a blank line.
 */
using System.Collections.Generic;
using System.Text;

public static class LogStack {
    static Queue<string> _logs;
    static int logCount = 20;

    public static Queue<string> Logs {
        get {
            return _logs;
        }
    }

    public static string Logstring {
        get {
            StringBuilder sb = new StringBuilder();
            // Logs is null until the first Log call, and then the result is an empty string.
            foreach(string s in Logs ?? new Queue<string>()) {
                sb.AppendLine(s);
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }

    public static void Log(string msg) {
        if(_logs == null) {
            _logs = new Queue<string>();
        }
        _logs.Enqueue(msg);
        // Adding a 21st message drops the oldest.
        if(_logs.Count > logCount) {
            _logs.Dequeue();
        }
    }
}
