/*
 * Supplies the file commands, such as export, printing, opening, saving and closing, as mediator
 * objects. Each one is created the first time its property is read and is then cached in a field.
 * Export, ExportToPlugin and Print are Luminar model types built with the container given to the
 * constructor. The rest are plain CommandMediator instances created without that container.
 */
using System.Resources;

using Common.Core.Containers;
using Common.Core.Extentions;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.ExportDialog;
using Common.PictureObjectModel.FileOperations.Exports;
using Common.PictureRepresenter.Implementations.OpenCL.Stamp;
using Common.PictureObjectModel.History;
using Luminar.Core.Containers;
using Luminar.Core.Models.ChannelMixer;
using Luminar.Core.Models.Files;
using Common.Core.DialogServices;
using Common.PictureModelsContainers.MiCoW;
using Common.PictureRepresenter.Implementations.OpenCL.Adapters;
using System.Windows;
using Common.Core.Commands;
using Common.Core.Exceptions;
using Common.CredentialsProviders;
using Common.Infrastructure.ExportDialog;
using Common.Infrastructure.PictureObjectModel;
using Common.Notification;


namespace Luminar.Core.Logics.Modes
{
    public class LuminarFilesCommandManager : FilesCommandManager
    {
        /// <summary>
        /// Stored once by the constructor and handed to each container-aware model when that
        /// model's property is first read, not when this manager is built.
        /// </summary>
        private LuminarContainer _container;
        private CommandMediator _export;
        private CommandMediator _exportToPlugin;
        private CommandMediator _open;
        private CommandMediator _print;
        private CommandMediator _save;
        private CommandMediator _notify;
        private CommandMediator _close;

        public LuminarFilesCommandManager(LuminarContainer container)
        {
            _container = container;
        }
        
        
        /// <summary>
        /// The getter builds the export model on first read and stores it, so later reads return
        /// the same instance. The protected setter lets a derived class swap in its own mediator,
        /// and setting it to null makes the next read build a fresh one.
        /// </summary>
        public override CommandMediator Export
        {
            get => _export ?? (_export = new LuminarFileExportModel(_container));
            protected set => _export = value;
        }
        public override CommandMediator ExportToPlugin
        {
            // Gets the same container object as Export, but builds a separate model instance of
            // its own.
            get => _exportToPlugin ?? (_exportToPlugin = new LuminarExportToPluginModel(_container));
            protected set => _exportToPlugin = value;
        }
        /// <summary>
        /// A bare CommandMediator rather than a container-aware model, so it is created without the
        /// container.
        /// </summary>
        public override CommandMediator Open
        {
            get => _open ?? (_open = new CommandMediator());
            protected set => _open = value;
        }
        public override CommandMediator Print
        {
            get => _print ?? (_print = new LuminarFilePrintModel(_container));
            protected set => _print = value;
        }
        public override CommandMediator Save
        {
            get => _notify ?? (_notify = new CommandMediator());
            protected set => _notify = value;
        }
        public override CommandMediator SaveAsync
        {
            get => _save ?? (_save = new CommandMediator());
            protected set => _save = value;
        }
        public override CommandMediator Close
        {
            get => _close ?? (_close = new CommandMediator());
            protected set => _close = value;
        }
    }
}
