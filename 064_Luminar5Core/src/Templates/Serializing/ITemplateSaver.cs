using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Serializing
{
    /// <summary>
    /// Сохраняет шаблоны пользователя.
    /// </summary>
    public interface ITemplateSaver
    {
        /// <summary>
        /// Проверяет может ли сохранять шаблон
        /// </summary>
        bool CheckCanSaveTemplate(
            INewTemplateModel template);

        /// <summary>
        /// Создаёт новый шаблон и сохраняет его.
        /// </summary>
        Task<INewTemplateModel> SaveNewUserTemplateAsync(string name, LazyImageControl lazyImage);

        /// <summary>
        /// Saves a user template by name only, without the image or the returned model that
        /// SaveNewUserTemplateAsync works with.
        /// </summary>
        void SaveUserTemplate(string name);
    }
}
