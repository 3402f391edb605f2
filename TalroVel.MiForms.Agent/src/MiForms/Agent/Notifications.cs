/*
 * Queues tray balloon notifications and shows them one at a time from a background thread. Callers
 * add items to a locked list; the worker polls it every 500 ms, takes the oldest item, sets icon,
 * title and text on the NotifyIcon and shows the balloon. A flag shared with the balloon closed
 * and clicked handlers holds back the next item until the current one is dismissed or 30 seconds
 * pass. The NotifyIcon must be assigned and StartThread called before Stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Agent
{
    /// <summary>
    /// Summary description for Notifications.
    /// </summary>
    class Notifications
    {
        public Notifications()
        {
        }

        private System.Windows.Forms.NotifyIcon _NotifyIcon;
        public System.Windows.Forms.NotifyIcon NotifyIcon
        {
            get { return _NotifyIcon; }
            // Assigning the icon also hooks its balloon events, so a null value throws here.
            set
            {
                _NotifyIcon = value;
                _NotifyIcon.BalloonTipClosed += new EventHandler(_NotifyIcon_BalloonTipClosed);
                _NotifyIcon.BalloonTipClicked += new EventHandler(_NotifyIcon_BalloonTipClicked);
            }
        }

        /// <summary>
        /// Both events are raised with this instance as sender and null event args.
        /// </summary>
        public event EventHandler ClientUpdateNotification_Clicked;
        public event EventHandler AuthenticationNotification_Clicked;

        /// <summary>
        /// Error, AuthenticationFailure and both password types get the error balloon icon; all
        /// others get the info icon.
        /// </summary>
        public enum NotificationType
        {
            Generic = 0,
            // Data-specific notification types
            ClientUpdate = 1,
            LicenseUpdate = 2,
            NewTemplate = 3,
            RevisedTemplate = 4,
            RemovedTemplate = 5,
            SessionUploadFail = 6,
            SessionUpload = 7,
            OutboxEmpty = 8,
            SessionInMyQueue = 9,
            SessionInGroupQueue = 10,
            SessionDownloaded = 11,

            PasswordExpired = 12,
            PasswordMustChange = 13,
            AuthenticationFailure = 14,
            Error = 15
        }

        internal class Notification
        {
            private NotificationType _NotificationType;
            public NotificationType NotificationType
            {
                get { return _NotificationType; }
                set { _NotificationType = value; }
            }

            private string _Message = "";
            public string Message
            {
                get { return _Message; }
                set { _Message = value; }
            }

            private string _User = "";
            public string User
            {
                get { return _User; }
                set { _User = value; }
            }
        }

        /// <summary>
        /// True means no balloon is pending; the worker clears it when showing one, and the balloon
        /// handlers or a 30 second timeout set it again.
        /// </summary>
        private bool _NextNotification = true;
        private List<Notification> _NotificationQueue = new List<Notification>();

        /// <summary>
        /// Reopens the queue and forwards the click according to the type of the balloon last
        /// shown, read from _CurrentNotification.
        /// </summary>
        private void _NotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            _NextNotification = true;

            if( _CurrentNotification.NotificationType == NotificationType.ClientUpdate )
            {
                if( ClientUpdateNotification_Clicked != null )
                {
                    ClientUpdateNotification_Clicked( this, null );
                }
            }
            else if( _CurrentNotification.NotificationType == NotificationType.AuthenticationFailure ||
                    _CurrentNotification.NotificationType == NotificationType.PasswordExpired ||
                    _CurrentNotification.NotificationType == NotificationType.PasswordMustChange )
            {
                if( AuthenticationNotification_Clicked != null )
                {
                    AuthenticationNotification_Clicked( this, null );
                }
            }
        }

        /// <summary>
        /// Closing the balloon without clicking only lets the next queued item through.
        /// </summary>
        private void _NotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            _NextNotification = true;
        }

        
        /// <summary>
        /// The UI thread adds to this list while the worker thread reads and removes from it, both
        /// under a lock on the list.
        /// </summary>
        public void AddNotification( Notification notification )
        {
            lock( _NotificationQueue )
            {
                _NotificationQueue.Add( notification );
            }
        }

        private Notification _CurrentNotification;
        private Thread _NotificationThread;
        private bool _DoWork;
        /// <summary>
        /// _DoWork is set before Start so the new loop does not exit at once.
        /// </summary>
        public void StartThread()
        {
            AgentLogger.Log.Debug ( "Notification thread starting..." );
            ParameterizedThreadStart ts = new ParameterizedThreadStart ( DoWork );
            _NotificationThread = new Thread ( ts );
            _NotificationThread.Priority = ThreadPriority.BelowNormal;
            _DoWork = true;
            _NotificationThread.Start ();
        }

        /// <summary>
        /// Blocks the caller, checking every 100 ms, until the worker sees the cleared flag, which
        /// can take up to one 500 ms sleep; throws if StartThread was never called.
        /// </summary>
        public void Stop()
        {
            AgentLogger.Log.Debug ( "Notification thread stopping..." );
            _DoWork = false;
            while( _NotificationThread.IsAlive )
            {
                Thread.Sleep ( 100 );
            }
        }

        private void DoWork( object threadParam )
        {
            try
            {
                DateTime lastNotification = DateTime.MinValue;
                while( _DoWork )
                {
                    // An empty queue only sleeps; the item itself is taken under the lock below.
                    if( _NotificationQueue.Count == 0 )
                    {
                        Thread.Sleep ( 500 );
                    }
                    else
                    {
                        if( _NextNotification )
                        {
                            // Cleared before the balloon is shown so later passes wait until it
                            // closes, is clicked or times out.
                            _NextNotification = false;

                            lock( _NotificationQueue )
                            {
                                // Copy the first notification to a local object
                                _CurrentNotification = _NotificationQueue[0];
                                // Removes the item just read, the oldest, so notifications show in
                                // the order added.
                                _NotificationQueue.Remove ( _CurrentNotification );
                            }

                            if( _CurrentNotification.NotificationType == NotificationType.AuthenticationFailure ||
                                _CurrentNotification.NotificationType == NotificationType.PasswordExpired ||
                                _CurrentNotification.NotificationType == NotificationType.PasswordMustChange ||
                                _CurrentNotification.NotificationType == NotificationType.Error )
                            {
                                _NotifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Error;
                            }
                            else
                            {
                                _NotifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
                            }

                            // Title reads product name, agent name, then the user in parentheses;
                            // an empty user leaves "()" at the end.
                            _NotifyIcon.BalloonTipTitle = Branding.Get( "Product_Name" ) + " " + Branding.Get( "Agent_Name" ) + " (" + _CurrentNotification.User + ")";

                            _NotifyIcon.BalloonTipText = _CurrentNotification.Message;
                            AgentLogger.Log.Info ( "Showing notification: " + _CurrentNotification.Message );
                            lastNotification = DateTime.Now;
                            _NotifyIcon.ShowBalloonTip ( 10000 );
                        }
                        else
                        {
                            TimeSpan elapsed = DateTime.Now - lastNotification;
                            // Example: 31 seconds since the last balloon gives 0*60+31 = 31 > 30,
                            // so the gate reopens; exactly 30 seconds does not.
                            if( elapsed.Minutes * 60 + elapsed.Seconds > 30 )
                            {
                                _NextNotification = true;
                            }

                            Thread.Sleep ( 500 );
                        }
                    }
                }
            }
            catch( ThreadAbortException )
            { // ignore
            }
        }

    }
}
