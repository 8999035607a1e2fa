/*
 * Lays out tiles in justified rows from width-to-height ratios. CalculateRowHeightsAndItems packs
 * items into rows whose height stays closest to a preferred height. GetLayout turns those rows
 * into tile widths, x offsets and row tops. ExtendWidthsByDelta then hands leftover pixels to a
 * row's tiles, applied to every row except an unfilled last row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Luminar.DAM.Gallery.DataModels;
using static System.Math;

namespace Luminar.DAM.Gallery.Helpers
{
    public class TilePanelCalculator
    {
        /// <summary>
        /// Only Left (2) and Right (5) are read; GetLayout subtracts them from the total width.
        /// </summary>
        private readonly Thickness RowMargin = new Thickness(HorizontalSpacing, 0, 5, 0);
        private const double HorizontalSpacing = 2;
        private const double VerticalSpacing = 2;


        public List<TiledSizesRow> GetLayout(double totalWidth, double[] cellSizeRatios, double preferredItemHeight = 200,
            int maxCellsInRow = -1, bool doFillLastRow = false)
        {
            var items = new List<TiledSizesRow>();

            // With no ratios, the layout is one row of infinite height holding a single tile as
            // wide as the whole panel.
            if (cellSizeRatios.Length == 0)
            {
                items.Add(new TiledSizesRow(double.PositiveInfinity, new List<TileItem>(){ new TileItem(0, 0, totalWidth) }, 0));
                return items;
            }

            double width = totalWidth - RowMargin.Left - RowMargin.Right;
            // A width of zero or less is treated as infinite, which makes every row use the
            // preferred height.
            if (width <= 0)
                width = double.PositiveInfinity;

            var tileRowRanges = CalculateRowHeightsAndItems(width, cellSizeRatios, preferredItemHeight, maxCellsInRow, doFillLastRow,
                out var isLastRowFilled);

            int startInd = 0;
            double startY = 0;

            for (int i = 0; i < tileRowRanges.Count; i++)
            {
                var row = tileRowRanges[i];
                var rowWidths = new List<TileItem>();
                double accumulatedRowWidth = 0;

                double offsetX = 0;
                for (int j = 0; j < row.ItemsNumber; j++)
                {
                    // Ratios are width per unit of height, so a ratio of 1.5 in a 200-high row
                    // gives a 300-wide tile, and never less than 1.
                    double w = cellSizeRatios[startInd + j] * row.Height;
                    w = Math.Max(w, 1);

                    rowWidths.Add(new TileItem(j, offsetX, w));
                    accumulatedRowWidth += w;
                    offsetX += w + HorizontalSpacing;
                }

                startInd += row.ItemsNumber;
                // Delta is the width left over after the tiles and the gaps between them; it is 0
                // for infinite width, so nothing is stretched.
                double delta = !double.IsInfinity(width) ? width - HorizontalSpacing * (row.ItemsNumber - 1) - accumulatedRowWidth : 0;

                // Every row is stretched except the last, which is stretched only if it was not
                // capped to the previous row's height.
                if ((i + 1 < tileRowRanges.Count) | isLastRowFilled)
                {
                    ExtendWidthsByDelta(ref rowWidths, delta);
                }

                // Each row's top is the sum of the earlier heights plus 2 for each earlier row.
                items.Add(new TiledSizesRow(row.Height, rowWidths, startY + i * VerticalSpacing));
                startY += row.Height;
            }

            return items;
        }

        private List<TileRow> CalculateRowHeightsAndItems(double availableWidth, double[] cellSizeRatios, double preferredItemHeight, double maxCellsInRow, bool doFillLastRow, out bool isLastRowFilled)
        {
            isLastRowFilled = true;

            int itemsCount = cellSizeRatios.Count();

            List<TileRow> rowHeightsAndItems = new List<TileRow>(4);
            //результирующая высота ряда
            double totalRowHeight = 0;
            //количество элементов в ряду
            int rowCellsCount = 0;

            //сумма относительных ширин элементов в текущем ряду
            double accumulatedRelativeWidth = 0;

            int i = 0;
            //цикл по элементам
            while (i < itemsCount)
            {
                //на каждой итерации увеличиваем значение ширины нового элемента
                double newAccumulatedRelativeWidth = accumulatedRelativeWidth + cellSizeRatios[i];

                // This is the height at which the row, with the new item added, exactly fills the
                // width after its gaps. With infinite width the preferred height is used, so the
                // row only breaks at maxCellsInRow.
                double newItemHeight = double.IsInfinity(availableWidth) ? preferredItemHeight : (availableWidth - rowCellsCount * HorizontalSpacing) / newAccumulatedRelativeWidth;

                // перескакиваем на следующую строку при одном из условий:
                // новая высота ряда дальше от предпочитаемой высоты, чем предыдущая
                bool isNewHeightHigher = Abs(newItemHeight - preferredItemHeight) > Abs(totalRowHeight - preferredItemHeight);

                // достижение максмального количества элементов в строке
                bool isMaxLimitCellCountRow = maxCellsInRow > 0 && rowCellsCount >= maxCellsInRow;

                if (isNewHeightHigher || isMaxLimitCellCountRow)
                {
                    // An empty row has height 0, so its first item is always accepted even if it
                    // strays far from the preferred height; every row gets at least one item, and
                    // the loop always advances.
                    if (totalRowHeight > 0)
                    {
                        // добавляем информацию о новом ряде
                        rowHeightsAndItems.Add(new TileRow(totalRowHeight, rowCellsCount));

                        totalRowHeight = 0;
                        rowCellsCount = 0;
                        accumulatedRelativeWidth = 0;
                        // Without incrementing i, the same item is retried as the first of the new
                        // row.
                        continue;
                    }
                }

                rowCellsCount++;

                totalRowHeight = newItemHeight;

                accumulatedRelativeWidth = newAccumulatedRelativeWidth;

                i++;
            }

            // Example: width 600, ratios 1.5, 1.5, 1.5 and preferred 200. The first row takes two
            // items at (600 - 2) / 3 = 199.3, since a third would drop to 132. The lone last item
            // would be 400 high, so it is capped to 199.3 and marked unfilled.
            if (rowCellsCount > 0)
            {
                if (!doFillLastRow)
                {
                    double prevRowHeight = preferredItemHeight;
                    if (rowHeightsAndItems.Any())
                    {
                        prevRowHeight = rowHeightsAndItems[rowHeightsAndItems.Count - 1].Height;
                    }

                    if (totalRowHeight > prevRowHeight)
                    {
                        totalRowHeight = prevRowHeight;
                        isLastRowFilled = false;
                    }
                }
                
                rowHeightsAndItems.Add(new TileRow(totalRowHeight, rowCellsCount));
            }

            return rowHeightsAndItems;
        }

        private void ExtendWidthsByDelta(ref List<TileItem> widths, double delta)
        {
            // A leftover of less than one pixel is ignored.
            if (delta < 1)
                return;

            widths.Sort((item1, item2) => item1.Width.CompareTo(item2.Width));

            int sign = delta >= 0 ? 1 : -1;
            double remainingDelta = Abs(delta);

            for (int i = 0; i < widths.Count - 2 && remainingDelta <= 0; i++)
            {
                TileItem item = widths[i];
                TileItem itemNext = widths[i + 1];

                double widthDelta = Min(1 * item.Width / itemNext.Width, remainingDelta);
                widths[i] = new TileItem(item.Index, item.HorizontalOffset, (int)(item.Width + widthDelta * sign));
                remainingDelta -= widthDelta;
            }

            // Whatever delta remains goes to the widest tile, the last after sorting by width,
            // truncated to a whole pixel.
            if (remainingDelta > 0)
            {
                int lastRowItemInd = widths.Count - 1;
                TileItem item = widths[lastRowItemInd];
                widths[lastRowItemInd] = new TileItem(item.Index, item.HorizontalOffset, (int)(item.Width + remainingDelta * sign));
            }


            // Sorting back by Index restores the row's left-to-right order.
            widths.Sort((item1, item2) => item1.Index.CompareTo(item2.Index));
        }
    }
}
