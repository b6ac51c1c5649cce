/*
 * Records that one account viewed one case, with the UTC time of the view.
 */
using System;

namespace RecordingApp.Core.DataModel.Entities
{
    public class LogViewCase : EntityBase<LogViewCase>
    {
        /// <summary>
        /// The time of view in UTC
        /// </summary>
        public virtual DateTime ViewDate { get; set; }

        /// <summary>
        /// The user that viewed the case
        /// </summary>
        public virtual Account Viewer { get; set; }

        /// <summary>
        /// The case that was viewed
        /// </summary>
        public virtual Case CaseViewed { get; set; }
    }
}
