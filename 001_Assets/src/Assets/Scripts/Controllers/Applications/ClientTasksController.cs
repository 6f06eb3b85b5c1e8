using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// The server's task state as last read by the media center (tasks running on the server,
    /// such as scans).
    /// </summary>
    public static class ClientTasksController
    {
        public static StateResult LastState { get; set; }

        /// <summary>
        /// Forgets the state read so far, so the next read starts from the beginning.
        /// </summary>
        public static void ResetTaskController()
        {
            LastState = null;
        }
    }
}
