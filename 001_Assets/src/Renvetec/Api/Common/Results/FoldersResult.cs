/*
 * Carries an ErrorCode and an array of FolderInfo entries.
 */
namespace Renvetec.Api.Common.Results
{
    public class FoldersResult
    {
        public ErrorCode ErrorCode { get; set; }

        public FolderInfo[] Folders { get; set; }
    }
}
