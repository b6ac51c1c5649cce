/*
 * A questionnaire response, either submitted or still pending. It copies the questionnaire title
 * and text as they were at submission, counts how often the form was shown, flags whether it was
 * answered, and holds its numeric answers and the message attachments that embed it. Answers
 * starts as an empty list, while Attachments is not initialized. It derives from the non-generic
 * EntityBase, so equality is by reference.
 */
using System.Collections.Generic;

namespace RecordingApp.Core.DataModel.Entities
{
    public class Feedback : EntityBase
    {
        /// <summary>
        /// The copy of the questionnaire title at the time when feedback was submitted.
        /// </summary>
        public virtual string QuestionnaireTitle { get; set; }

        /// <summary>
        /// The copy of the questionnaire text at the time when feedback was submitted.
        /// </summary>
        public virtual string QuestionnaireText { get; set; }

        /// <summary>
        /// If user has expanded the feedback form multiple times but not submitted it,
        /// this value is incremented each time the form is shown by user.
        /// </summary>
        public virtual int QuestionnaireShownCount { get; set; }

        /// <summary>
        /// Flag indicating whether this BaseLineQuestionnaire is answered by the user or not.
        /// </summary>
        public virtual bool Answered { get; set; }

        /// <summary>
        /// The links that this feedback object has been embedded to.
        /// Normally there is only one link for each Feedback object, but since we want single code path
        /// for each type of link, its easiest to use the same code path for singular ManyToOne and ManyToMany links.
        /// </summary>
        public virtual ICollection<MessageAttachment> Attachments { get; set; }

        #region Feedback answers
        /// <summary>
        /// Each question that user has answered with numeric answer
        /// </summary>
        public virtual ICollection<Answer> Answers { get; set; } = new List<Answer>();
        #endregion
    }
}
