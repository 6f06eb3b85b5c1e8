/*
 * Carries an ErrorCode and FilesWithPath, an array of file paths.
 */
namespace Renvetec.Api.Common.Results
{
    public class FilesResult
    {
        public ErrorCode ErrorCode { get; set; }

        public string[] FilesWithPath { get; set; }
    }
}
