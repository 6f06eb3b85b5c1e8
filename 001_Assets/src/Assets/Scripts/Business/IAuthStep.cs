using System.Collections;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// One step of the sign-in sequence. GetMessage is the loading text shown while DoWork runs;
    /// DoWork reports its outcome through context.CurrentConnectError.
    /// </summary>
    public interface IAuthStep
    {
        IEnumerator DoWork(AuthSequenceContext context);

        string GetMessage(AuthSequenceContext context);
    }
}
