/*
 * Carries an ErrorCode and an array of FolderInfo entries.
 */
namespace Renvetec.Api.Common.Results
{
    public class SharedFoldersResult
    {
        public ErrorCode ErrorCode { get; set; }

        public FolderInfo[] Folders { get; set; }
    }
}
