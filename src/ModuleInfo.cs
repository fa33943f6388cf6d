using PELMEDEX.Cafe.Library.Modules;
   

namespace PELMEDEX.Interaction.Quality
{
    /// <summary>
    /// Supplies the module's title, description and icon to the host and names Module as its
    /// initializer.
    /// </summary>
    public class ModuleInfo : CafeModuleInfo<Module>
    {
        public ModuleInfo() : base( IQResources.IQModuleTitle, IQResources.IQModuleDescription, IQResources.Icon_IQ)
        {

        }//end of ModuleInfo
    }//end of class ModuleInfo
}
