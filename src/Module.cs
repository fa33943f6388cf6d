using PELMEDEX.Cafe.Interface.Modules;

namespace PELMEDEX.Interaction.Quality
{
    // MainModule will be called whenever CAFE is opened.
    // Here you can register content, access categories, subscribe to connection/process state changes, etc....
	/// <summary>
	/// MainModule class
	/// </summary>
	public class Module : ICafeModuleInitializer
	{
        #region private members
        /// <summary>
        /// Created and run in Initialize; it is kept in a field so the controller stays referenced
        /// for the module's lifetime.
        /// </summary>
        private ModuleController _ModuleController;
        #endregion

        #region ICafeModuleInitializer members
        /// <summary>
		/// Initalize is called on module load time.
		/// Here you can inital your members and attach to events.
		/// 
		/// Note: 
		/// <para></para>
		/// CAFE calls the following Interfaces:
		/// 1) ICafeModule
		/// 2) ICafeModuleInitializer 
		/// 3) ICafeModuleUnInitializer (called when CAFE unloads)
		/// 
		/// </summary>
		public void Initialize()
        {
			// 1) Initalize the module controller...
            _ModuleController = new ModuleController();

            // 2) Run the module controller; start listening and handling events...
            _ModuleController.Run();
        }//end of Initialize


		/// <summary>
		/// Needs a public parameterless constructor for the host to create the module.
		/// </summary>
		public Module()
		{
        }//end of Module()

        #endregion
    }//end of MainModule class
}
