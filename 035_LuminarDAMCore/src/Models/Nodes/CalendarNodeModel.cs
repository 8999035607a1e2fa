using System;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Filtering;

namespace Luminar.DAM.Core.Models.Nodes
{
    /// <summary>
    /// A year, month or day of capture: the images taken then. Its id is the year, month or day
    /// number and its name the date in the node's format.
    /// </summary>
    public class CalendarNodeModel : CatalogNodeModel
    {
        public CalendarNodeModel(CalendarNodeModelType type, DateTime dateTime, CatalogNodeModel parent, INodeManager nodeManager,
            ContainerEventManager containerEventManager = null, Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null)
            : base(parent, nodeManager, containerEventManager, imagesFilter)
        {
            Type = type;
            Date = dateTime.Date;
        }

        public CalendarNodeModelType Type { get; }

        public DateTime Date { get; }

        public override long Id => Type switch
        {
            CalendarNodeModelType.Year => Date.Year,
            CalendarNodeModelType.Month => Date.Month,
            _ => Date.Day
        };

        public override string Name => Date.ToString(NameStringFormat);

        public override NodeTypeEnum NodeType => NodeTypeEnum.Calendar;

        /// <summary>
        /// The date format of the node's name.
        /// </summary>
        protected virtual string NameStringFormat => Type switch
        {
            CalendarNodeModelType.Year => "yyyy",
            CalendarNodeModelType.Month => "MMMM",
            _ => "d dddd"
        };

        /// <summary>
        /// A calendar node holds the images captured in its span.
        /// </summary>
        protected override bool CanAddImage(IDAMImageModel imageModel)
        {
            if (!base.CanAddImage(imageModel))
            {
                return false;
            }
            DateTime captured = imageModel.ImageAttributesModel.GetImageDateTime().Date;
            return Type switch
            {
                CalendarNodeModelType.Year => captured.Year == Date.Year,
                CalendarNodeModelType.Month => captured.Year == Date.Year && captured.Month == Date.Month,
                _ => captured == Date
            };
        }

        protected override System.Threading.Tasks.Task<bool> CreateRenameTask(string newName)
        {
            return System.Threading.Tasks.Task.FromResult(false);
        }
    }
}
