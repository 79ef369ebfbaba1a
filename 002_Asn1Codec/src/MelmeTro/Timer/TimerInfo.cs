using System;
using System.Timers;
using System.Resources;

using MelmeTro;

namespace MelmeTro.Timer {
  internal sealed class TimerInfo {
    private String _url;
    /// <summary>
    /// Time to sleep after every request (milliseconds)
    /// </summary>
    private int _interval = 60000;
    /// <summary>
    /// Timout to wait for response in seconds
    /// </summary>
    private int _timeout = 60;

    /// <summary>
    /// Filter to ignore errors
    /// </summary>
    private String _ignoreFilter = "*";
    private System.Timers.Timer _syncRequestTimer;
    /// <summary>
    /// A negative count means unlimited calls; a positive count is decremented once per call.
    /// </summary>
    private int _counter = -1;
    private string _logFile;
    private string _data = "";
    private string _dataToMail = "";

    public string Url {
      get { return _url; }
    }

    public int Interval {
      get { return _interval; }
      // Toggling Enabled around the change restarts the running timer with the new interval.
      set {
        _interval = value;
        if (_syncRequestTimer != null) {
          _syncRequestTimer.Enabled = false;
          _syncRequestTimer.Interval = _interval;
          _syncRequestTimer.Enabled = true;
        }
      }
    }

    public string LogFile {
      get { return _logFile; }
      set { _logFile = value; }
    }

    public int Timeout {
      get { return _timeout; }
      set { _timeout = value; }
    }

    public string IgnoreFilter {
      get { return _ignoreFilter; }
      set { _ignoreFilter = value; }
    }

    public int RequestCount {
      get { return _counter; }
      set { _counter = value; }
    }

    /// <summary>
    /// The defaults are a 100 ms interval, a 60 second timeout, the "*" filter and unlimited calls.
    /// </summary>
    internal TimerInfo(string url, string dataToMail, string data) : this(url, 100, 60, "*", -1, dataToMail, data) {}

    internal TimerInfo(string url, int interval, int timeout, string ignoreFilter, int requestCount, string dataToMail, string data)
      : this(url, interval, timeout, ignoreFilter, requestCount, null, dataToMail, data) {}

    /// <summary>
    /// Make a request to url at every time interval
    /// </summary>
    /// <param name="url">Url to call at every interval</param>
    /// <param name="interval">Time interval while next call should happen</param>
    /// <param name="timeout">till how long should system wait for response</param>
    internal TimerInfo(string url, int interval, int timeout, string ignoreFilter, int requestCount, string logFile, string dataToMail, string data) {
      if (string.IsNullOrEmpty(url)) {
        throw new MIRORELException("timer", "Url should not be empty or null.");
      }
      if (interval <= 0) {
        throw new MIRORELException("timer", "Interval should be greater than zero.");
      }
      if (timeout <= 0) {
        throw new MIRORELException("timer", "Timeout should be greater than zero.");
      }

      this._url = url;
      this._interval = interval;
      this._timeout = timeout;
      // An empty filter falls back to "*".
      this._ignoreFilter = string.IsNullOrEmpty(ignoreFilter) ? "*" : ignoreFilter;
      this._counter = requestCount;
      this._logFile = logFile;
      this._dataToMail = dataToMail;
      this._data = data;
    }

    internal static void StartTimer(TimerInfo mp) {
      if (mp == null) {
        return;
      }
      // Locking on the instance keeps concurrent starts from creating a second timer; starting an
      // already running timer does nothing.
      lock (mp) {
        if (mp._syncRequestTimer != null)
          return;
        mp._syncRequestTimer = new System.Timers.Timer();
        mp._syncRequestTimer.Interval = mp._interval;
        mp._syncRequestTimer.Enabled = true;
        mp._syncRequestTimer.Elapsed += new System.Timers.ElapsedEventHandler(mp.OnTimedEvent);
      }
    }
    internal static void StopTimer(TimerInfo mp) {
      if (mp == null) {
        return;
      }
      // Stopping twice, or stopping before any start, does nothing.
      lock (mp) {
        if (mp._syncRequestTimer == null)
          return;
        mp._syncRequestTimer.Enabled = false;
        mp._syncRequestTimer.Dispose();
        mp._syncRequestTimer = null;
      }
    }

    public void OnTimedEvent(object sender, ElapsedEventArgs e) {
      // When the quota is used up, the timer keeps firing, but each tick only logs the URL and
      // makes no call.
      if (_counter == 0) {
        Logger.Log(_url);
      }
      else {
        // A negative count is never decremented, so the loop runs without end. A count of 3 gives
        // three calls, then only logging.
        if (_counter > 0) {
          _counter--;
        }

        // The timer is paused during the call so that slow calls don't overlap. The finally block
        // re-enables it even when the call throws.
        _syncRequestTimer.Enabled = false;
        string logMessage = "";
        try {
          MelmeTro.MIRORELEngine engine = new MelmeTro.MIRORELEngine(_dataToMail, _data);
          engine.Call(_url);
          logMessage = Logger.GetTimestamp() + "  " + _url + "\t\tSuccess";
        }
        catch (Exception ex) {
          logMessage = Logger.GetTimestamp() + "  " + _url + "\t\t" + ex.ToString();
        }
        finally {
          // Logging errors are swallowed so that they can't keep the timer from being re-enabled.
          try {
            if (!String.IsNullOrEmpty(_logFile)) {
              // The column header is written only when the log file doesn't exist yet.
              if (!Logger.doesFileExists(_logFile))
                Logger.Log("\t\tDatetime\t\t\t\tUrl\t\t\tStatus", _logFile);
              Logger.Log(logMessage, _logFile);
            }
          }
          catch (Exception ex) { }
          _syncRequestTimer.Enabled = true;
        }
      }
    }
  }
}
