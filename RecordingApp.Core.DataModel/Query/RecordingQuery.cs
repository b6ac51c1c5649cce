/*
 * Selects the conversion jobs that are waiting or running, loads their recordings in the same
 * query, and sorts them in memory into the order in which a worker should take them.
 */
using System;
using System.Linq;
using NHibernate.Linq;
using RecordingApp.Core.DataModel.Entities;

namespace RecordingApp.Core.DataModel.Query
{
    public static class RecordingQuery
    {
        /// <summary>
        /// Orders recordings by multiple criteria, allowing processing of short over long recordings and
        /// other recordings over study-related recordings.
        /// </summary>
        public static IOrderedEnumerable<BatchConversionJob> GetConversionQueueInProcessingOrder(this IQueryable<BatchConversionJob> queryable)
        {
            // The filter runs in the database, and AsEnumerable moves the sorting into LINQ to
            // Objects. Each descending boolean key puts true first. Run time is compared before
            // HighPriority, so a queued three-minute job is placed ahead of a ten-minute
            // high-priority job.
            return queryable
                .Fetch(j => j.Recording)
                .Where(j => j.Status == BatchJobStatus.Queued || j.Status == BatchJobStatus.Processing)
                .AsEnumerable()
                .OrderByDescending(j => j.Status == BatchJobStatus.Processing) // bump the job in-progress to the top
                .ThenByDescending(j => j.RunTime < shortVideoThreshold)        // prioritize short recordings
                .ThenByDescending(j => j.HighPriority)                         // prioritize non-aid recordings
                .ThenBy(j => j.Recording.CreationTime);                        // first-come-first-serve
        }

        /// <summary>
        /// Only run times strictly under four minutes count as short; a job of exactly four minutes
        /// does not.
        /// </summary>
        private static readonly TimeSpan shortVideoThreshold = TimeSpan.FromMinutes(4);
    }
}
