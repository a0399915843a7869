/*
 * Groups a name, a Thread, a System.Timers.Timer and two status strings for one worker. It creates
 * and starts none of them, so callers assign each part.
 */
using System.Threading;
using System.Timers;

namespace MercadoLibre.Classes
{
    public class ThreadClass
    {
        private string _ThreadName;
        private Thread _Thread;
        /// <summary>
        /// Fully qualified because both imported namespaces define a Timer, which would make the
        /// bare name ambiguous.
        /// </summary>
        private System.Timers.Timer _ThreadTimer;
        private string _CurrentStatus;
        private string _CurrentURL;
        public string ThreadName
        {
            get { return _ThreadName; }
            set { _ThreadName = value; }
        }
        public Thread Thread
        {
            get { return _Thread; }
            set { _Thread = value; }
        }
        public System.Timers.Timer ThreadTimer
        {
            get { return _ThreadTimer; }
            set { _ThreadTimer = value; }
        }
        public string CurrentStatus
        {
            get { return _CurrentStatus; }
            set { _CurrentStatus = value; }
        }
        public string CurrentURL
        {
            get { return _CurrentURL; }
            set { _CurrentURL = value; }
        }
    }
}
