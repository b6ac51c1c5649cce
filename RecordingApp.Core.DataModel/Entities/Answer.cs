/*
 * One numeric answer inside a Feedback. It copies the question text and both scale labels so that
 * older feedback still shows the wording it was given. Its link to the parent is mapped by code
 * through NHibernate's class mapper.
 */
using NHibernate.Mapping.ByCode;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Answer : EntityBase
    {
        /// <summary>
        /// The parent Feedback object
        /// </summary>
        public virtual Feedback Feedback { get; set; }

        public virtual int OrderNumber { get; set; }

        /// <summary>
        /// When an answer is stored in DB, we store with it the question text string.
        /// This is because the questionnaire can be updated at any time, but old feedbacks contain the old question.
        /// </summary>
        public virtual string QuestionText { get; set; }

        public virtual string QuestionMinLabel { get; set; }

        public virtual string QuestionMaxLabel { get; set; }

        /// <summary>
        /// Nullable, so an answer can exist with no number recorded.
        /// </summary>
        public virtual decimal? Value { get; set; }

        public static void NHibernateMapping(IClassMapper<Answer> map)
        {
            // Stores the parent reference in the FeedbackId column.
            map.ManyToOne(m => m.Feedback, m => m.Column("FeedbackId"));
        }
    }
}
