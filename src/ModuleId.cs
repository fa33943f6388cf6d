using System.Reflection;

namespace PELMEDEX.Interaction.Quality
{
    // Set a unique Module Id.
    // Ids can be used to retrieve the module from IApplicationService.RegisteredModules.TryGetValue(ModuleId, out RegisteredCafeModule);
	/// <summary>
	/// ModuleId class
	/// </summary>
	class ModuleId
	{
		/// <summary>
		/// The module id used to register the module with the application service.
		/// </summary>
		public static readonly string InteractionQuality  = "Interaction.Quality.Module";
    }//end of ModuleId

    // Set a unique category id for a logical grouping of RegisteredViews.
    class ModuleCategories
    {
        /// <summary>
        /// Category id under which the views are grouped in the content space.
        /// </summary>
        public static readonly string InteractionQuality = "Interaction.Quality.Categories";
    }//end of ModuleCategories

    // Set a unique content group id for a logical grouping of RegisteredViews.
    class ModuleGroups
    {
        /// <summary>
        /// Content group id for the module's views.
        /// </summary>
        public static readonly string InteractionQuality = "Interaction.Quality.Group";
    }//end of ModuleGroups

}
