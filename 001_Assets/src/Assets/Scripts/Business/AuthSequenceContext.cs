using System.Collections.Generic;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// State shared by the steps of one sign-in run.
    /// </summary>
    public class AuthSequenceContext
    {
        private ConnectErrorEnum _currentConnectError;

        public AuthSequenceContext(RenvetecConfiguration configuration)
        {
            Configuration = configuration;
            CheckDatabaseResult = new DatabaseCheckInfo();
        }

        /// <summary>
        /// The saved configuration, the same object as RenvetecBusiness.Instance.Configuration.
        /// </summary>
        public RenvetecConfiguration Configuration { get; private set; }

        public DatabaseCheckInfo CheckDatabaseResult { get; set; }

        public ConnectErrorEnum CurrentConnectError
        {
            get { return _currentConnectError; }
            set
            {
                _currentConnectError = value;
                IsConnectErrorReported = true;
            }
        }

        /// <summary>
        /// True once the running step has set CurrentConnectError.
        /// </summary>
        internal bool IsConnectErrorReported { get; private set; }

        /// <summary>
        /// Sets the error a step ends with when it stops before reporting one.
        /// </summary>
        internal void Preset(ConnectErrorEnum error)
        {
            _currentConnectError = error;
            IsConnectErrorReported = false;
        }
    }

    /// <summary>
    /// What the database check tells the sign-in: the personal soundtracks to remove from disk.
    /// </summary>
    public class DatabaseCheckInfo
    {
        public IEnumerable<string> ListSoundtrackToDelete { get; set; }
    }
}
