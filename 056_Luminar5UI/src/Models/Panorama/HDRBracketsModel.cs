/*
 * Splits bracket items into groups and judges whether they look like an HDR series. Items are
 * sorted by file extension, capture time and file name, then each is offered to the last bracket's
 * Add; when Add refuses, a new bracket from CreateBracketViewModel starts.
 * PanoramaHDRBracketsModel only changes which bracket type is created. GetAllHDRBrackets stores
 * its result in Brackets, which IsHDRBracketsWithConditions fills before testing and
 * GetDeghostReferenceImageIndex reads, so that lookup depends on an earlier grouping call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge;

namespace Luminar5.UI.Models.Panorama;

public class HDRBracketsModel
{
    public IEnumerable<IBracketViewModel> Brackets { get; private set; }

    public bool IsHDRBracketsWithConditions(IList<IBracketExtensionItem> items)
    {
        Brackets = GetAllHDRBrackets(items);
        
        int bracketCount = Brackets.Count();
        // One bracket, or as many brackets as items (for example 5 items in 5 brackets), means no
        // grouping happened.
        if (bracketCount <= 1 || bracketCount == items.Count)
        {
            // not enough brackets
            return false;
        }

        List<int> bracketImageSizes = Brackets.Select(bracket => bracket.Images.Count).ToList();
        if (bracketCount > 4)
        {
            // too many brackets with size = 1
            if (bracketImageSizes.Where(count => count == 1).Count() > 2)
            {
                return false;
            }
        }
        // Ties go to the size met first in bracket order, since OrderByDescending keeps the
        // original order of equal groups.
        int mostCommonCount = bracketImageSizes.GroupBy(c => c).OrderByDescending(g => g.Count()).First().Key;

        // most common image size must be at least half of all brackets
        if (bracketImageSizes.Count(c => c == mostCommonCount) < bracketImageSizes.Count / 2.0)
            return false;

        var averageCount = bracketImageSizes.Average();
        // and must not differ much from other sizes
        if (bracketImageSizes.Any(c => Math.Abs(c - averageCount) > 2.0))
        {
            return false;
        }

        return true;
    }

    public int GetDeghostReferenceImageIndex(string selectImage)
    {
        if (string.IsNullOrEmpty(selectImage) || Brackets == null)
        {
            return 0;
        }

        // The result is the position inside the first bracket holding a matching name, not a
        // position across all brackets, and it is 0 when nothing matches.
        return Brackets.Select(bracket => new { Bracket = bracket, Index = bracket.Images.ToList().FindIndex(image => image.Name.Contains(selectImage)) })
                   .FirstOrDefault(x => x.Index != -1)
                   ?.Index ??
               0;
    }

    public IEnumerable<IBracketViewModel> GetAllHDRBrackets(IList<IBracketExtensionItem> panoramaItems)
    {
        List<IBracketViewModel> brackets = new List<IBracketViewModel>();

        var sortByEV = panoramaItems.OrderBy(p => p.ImageModel.GetFileExtension())
            .ThenBy(p => p.ImageModel.CaptureTime)
            .ThenBy(p => p.ImageModel.GetFileName());

        var addImage = false;

        foreach (var item in sortByEV)
        {
            if (brackets.Any())
            {
                // addImage keeps the last bracket's answer; it starts false, so the first item
                // always opens a bracket.
                addImage = brackets.Last().Add(item);
            }

            if (!addImage)
            {
                var bracket = CreateBracketViewModel();
                bracket.Add(item);
                brackets.Add(bracket);
            }
        }

        foreach (var bracket in brackets.Where(bracket => bracket.Images.Any()))
        {
            // Names each bracket after its middle image: index 1 of 3, or index 2 of 4.
            bracket.BracketName = bracket.Images[bracket.Images.Count / 2].Name;
        }

        Brackets = brackets;
        return brackets;
    }

    /// <summary>
    /// Uses the same grouping as GetAllHDRBrackets, but returns as soon as a second bracket opens
    /// and leaves Brackets untouched.
    /// </summary>
    public bool IsMoreThanOneBracket(IList<IBracketExtensionItem> panoramaItems)
    {
        List<IBracketViewModel> brackets = new List<IBracketViewModel>();
        var sortByEV = panoramaItems?.OrderBy(p => p.ImageModel.GetFileExtension())
                           .ThenBy(p => p.ImageModel.CaptureTime)
                           .ThenBy(p => p.ImageModel.GetFileName());

        var addImage = false;

        foreach (var item in sortByEV.OrEmptyIfNull())
        {
            if (brackets.Any())
            {
                addImage = brackets.Last().Add(item);
            }

            if (!addImage)
            {
                var bracket = CreateBracketViewModel();
                bracket.Add(item);
                brackets.Add(bracket);

                if (brackets.Count > 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Clear()
    {
        Brackets = new List<IBracketViewModel>();
    }

    protected virtual IBracketViewModel CreateBracketViewModel() => new BracketViewModel();
}

public class PanoramaHDRBracketsModel : HDRBracketsModel
{
    protected override IBracketViewModel CreateBracketViewModel() => new PanoramaBracketViewModel();
}
