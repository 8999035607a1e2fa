namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate.Factories
{
    /// <summary>
    /// Defines factory for getting <see cref="IActiveTemplateViewModel"/> instances.
    /// </summary>
    public interface IActiveTemplateViewModelsFactory
    {
        /// <summary>
        /// Gets view model of develop mode active template.
        /// </summary>
        public IActiveTemplateViewModel GetDevelopActiveTemplate();

        /// <summary>
        /// Gets view model of templates mode active template.
        /// </summary>
        public IActiveTemplateViewModel GetTemplatesActiveTemplate();
    }
}
