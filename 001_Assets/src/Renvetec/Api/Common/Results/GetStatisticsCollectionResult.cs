/*
 * Carries an ErrorCode and the collection's counts. Each count is a plain int, so it reads 0 until
 * it is set.
 */
namespace Renvetec.Api.Common.Results
{
    public class GetStatisticsCollectionResult
    {
        public ErrorCode ErrorCode { get; set; }

        public int MovieCount { get; set; }

        public int TvShowsCount { get; set; }

        public int SeasonsCount { get; set; }

        public int EpisodesCount { get; set; }

        public int SagasCount { get; set; }

        public int MoviesInCategories4kCount { get; set; }

        public int MoviesInCategories3dCount { get; set; }
    }
}
