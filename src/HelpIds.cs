/*
 * Declares the quality manager's help topics as static references that all share one settings
 * dictionary. Each reference gets a topic name, a distinct number from 101 to 114 and that
 * dictionary. The static constructor then adds the help file name and category entries once every
 * reference has been built.
 */
using System;
using System.Collections.Generic;
using PELMEDEX.Documentation;

namespace PELMEDEX.Interaction.Quality
{
    internal static class HelpIds
    {
        /// <summary>
        /// This is declared before the references because static field initializers run in textual
        /// order. If it were declared after them, each reference would receive null. Keys are
        /// matched without regard to case.
        /// </summary>
        private static readonly IDictionary<string, string> _GlobalValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Topic numbers rise by one in declaration order, so a new entry can take 115.
        /// </summary>
        public static readonly HelpTopicReference IqmAboutInteractionQualityManager = new HelpTopicReference("IQM_About_Interaction_Quality_Manager", 101, _GlobalValues);
        public static readonly HelpTopicReference IqmRecordingsToScoreViewAttributes = new HelpTopicReference("IQM_Recordings_to_Score_View_Attributes", 102, _GlobalValues);
        public static readonly HelpTopicReference IqmRecordingsToScoreView = new HelpTopicReference("IQM_Recordings_to_Score_View", 103, _GlobalValues);
        public static readonly HelpTopicReference IqmIntegerQuestionView = new HelpTopicReference("IQM_Integer_Question_View", 104, _GlobalValues);
        public static readonly HelpTopicReference IqmInteractionQualityManagerNavigationPane = new HelpTopicReference("IQM_Interaction_Quality_Manager_Navigation_Pane", 105, _GlobalValues);
        public static readonly HelpTopicReference IqmManageQuestionnaireRankings = new HelpTopicReference("IQM_Manage_Questionnaire_Rankings", 106, _GlobalValues);
        public static readonly HelpTopicReference IqmMultipleChoiceQuestionView = new HelpTopicReference("IQM_Multiple_Choice_Question_View", 107, _GlobalValues);
        public static readonly HelpTopicReference IqmNumericQuestionView = new HelpTopicReference("IQM_Numeric_Question_View", 108, _GlobalValues);
        public static readonly HelpTopicReference IqmQuestionnaireFolderView = new HelpTopicReference("IQM_Questionnaire_Folder_View", 109, _GlobalValues);
        public static readonly HelpTopicReference IqmQuestionnaireGroupView = new HelpTopicReference("IQM_Questionnaire_Group_View", 110, _GlobalValues);
        public static readonly HelpTopicReference IqmQuestionnaireView = new HelpTopicReference("IQM_Questionnaire_View", 111, _GlobalValues);
        public static readonly HelpTopicReference IqmTrueFalseQuestionView = new HelpTopicReference("IQM_True_False_Question_View", 112, _GlobalValues);
        public static readonly HelpTopicReference IqmYesNoQuestionView = new HelpTopicReference("IQM_Yes_No_Question_View", 113, _GlobalValues);
        public static readonly HelpTopicReference IqmQuestionView = new HelpTopicReference("IQM_Question_View", 114, _GlobalValues);


        /// <summary>
        /// This runs after every field initializer, so the shared dictionary is still empty while
        /// the references are constructed. It gains its two entries only when this body runs.
        /// </summary>
        static HelpIds()
        {
            _GlobalValues["helpProvider.chm.filename"] = "Quality_Manager_Help.chm";
            _GlobalValues["helpProvider.categoryId"] = "PELMEDEX.Interaction.Quality";
        }
    }
}
