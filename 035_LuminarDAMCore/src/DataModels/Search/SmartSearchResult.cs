/*
 * Search result for a smart search that keeps the matched images, the pattern and a callback. Its
 * recent-search record stores the pattern and header, and performing the result runs the callback.
 */
namespace Luminar.DAM.Core.DataModels.Search;

using System;
using System.Collections.Generic;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Models;

public class SmartSearchResult : SearchResult
{
    private readonly Action _goAction;
    private readonly string _pattern;

    public List<IDAMImageModel> Images { get; }

    /// <summary>
    /// When images is null, the count text is formatted with -1 rather than throwing.
    /// </summary>
    public SmartSearchResult(string pattern, List<IDAMImageModel> images, Action goAction)
        : base(SearchType.Smart, string.Format(SearchStrings.SmartSearchImagesFoundText, pattern), string.Format(SearchStrings.ImagesFoundCountText, images?.Count ?? -1))
    {
        _pattern = pattern;
        _goAction = goAction;
        Images = images;
    }

    public override RecentSearchDataModel GetDataModel() => new(Type, _pattern, Header);

    public override void PerformAction() => _goAction.Invoke();
}
