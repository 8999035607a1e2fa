/*
 * Shares the selected gallery image by e-mail: exports it as a JPEG into the temp folder through
 * the base class, then hands that file to a mail sender. The mail sender is obtained once, from a
 * factory, in the constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.Email;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;


namespace Luminar.DAM.Core.Models.Export;

public class EmailShareModel : BaseShareModel
{
    private readonly IMailSender _mailSender;
    protected override AnalyticsEventsEnum ShareSuccessEvent => AnalyticsEventsEnum.EmailInitializationSuccessful;

    public EmailShareModel(MainContainer mainContainer, IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IImageComposerCreator composerCreator, IImageComposerStorage composerStorage, Common.Infrastructure.Interfaces.IToolsLocker toolsLocker)
    : base(mainContainer, applicationInfo, imageWriter, composerCreator, composerStorage, toolsLocker)
    {
        _mailSender = MailSenderFactory.Instance.GetMailSender();
    }

    public async Task ShareImageAsync(IEnumerable<DAMExportInformationProvider> infoProviders, IDAMCatalogPathsProvider catalogPathsProvider, ICacheManager cacheManager)
    {
        Analytics.Send(AnalyticsEventsEnum.EmailInitializationAttempt);
        // Only the first provider is used; any further providers in the sequence are ignored.
        var provider = infoProviders.FirstOrDefault();

        var fileName = GetTempAttachmentPath(provider.ExportFileName);
        // The image exported is the container's selected model, while the file name and size come
        // from the provider.
        await ExportImageAsync(fileName, _mainContainer.SelectedModel, provider, catalogPathsProvider, cacheManager).FreeContext();

        // The mail is opened only when a temp path was available and the export actually wrote the
        // file.
        if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
        {
            _mailSender.ShareFilesEmail(new []{fileName});
        }

        // Progress is hidden and success is reported even when no mail was opened.
        HideProgress();
        RaiseExportFinished();
    }
}
