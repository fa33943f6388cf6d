/*
 * Holds the settings for a search of recordings to score: a result cap defaulting to
 * IRDBSearchMaxResults.DefaultMaxResults, an empty attribute list and scorecard preview switched
 * on.
 */
using System.Collections.Generic;
using PELMEDEX.Recorder.Cafe.Resources;
using PELMEDEX.Recorder.Cafe.Searches;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
	public class RecordingsToScoreSearch
	{
		#region Public Properties

		public int MaxResults { get; set; }
		public List<AttributeData> SearchAttributes { get; set; }
		public bool DisplayScorecardPreview { get; set; }

		#endregion

		#region Constructor(s)

		public RecordingsToScoreSearch()
		{
			SearchAttributes = new List<AttributeData>();
			MaxResults = IRDBSearchMaxResults.DefaultMaxResults;
			DisplayScorecardPreview = true;
		}

		#endregion
	}
}
