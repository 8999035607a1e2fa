/*
 * Builds a year, month or day calendar node whose Id is that date part and whose Name uses Chinese
 * date formatting, optionally with a custom image filter.
 */
using System;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Filtering;

namespace Luminar.DAM.Core.Models.Nodes
{
    public class CalendarNodeModelChinese : CalendarNodeModel
    {
        public override CatalogNodeImagesFilter ImagesFilter { get; }
        public CalendarNodeModelChinese(CalendarNodeModelType type, DateTime dateTime, CatalogNodeModel parent, INodeManager nodeManager, Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null) : base(type, dateTime, parent, nodeManager)
        {
            // The factory receives this node before Id and Name are assigned; with no factory, or
            // a null result, the inherited filter is kept.
            ImagesFilter = imagesFilter?.Invoke(this) ?? base.ImagesFilter;
            // Time of day is dropped, so only the calendar date feeds Id and Name.
            var date = dateTime.Date;
            switch (type)
            {
                case CalendarNodeModelType.Year:
                    Id = date.Year;
                    Name = date.ToString("yyyy年");
                    break;
                case CalendarNodeModelType.Month:
                    Id = date.Month;
                    // Month names come from the current culture; Id runs 1 to 12.
                    Name = date.ToString("MMMM");
                    break;
                case CalendarNodeModelType.Day:
                    Id = date.Day;
                    // Month and day appear without leading zeros, then the weekday name.
                    Name = date.ToString("M月d日 dddd");
                    break;
                default:
                    throw new NotSupportedException($"Not supported enum type: {type}");
            }
        }

        public override long Id { get; }
        public override string Name { get; }
    }
}
