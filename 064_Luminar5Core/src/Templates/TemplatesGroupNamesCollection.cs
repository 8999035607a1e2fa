/*
 * Gives the preset-group base one group, CreativeLandscape, and takes each pack's folder name from
 * its enum description.
 */
using System.Collections.Generic;
using Common.Core.DataModels;
using Common.Core.Presets;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.Core.Templates;

public class TemplatesGroupNamesCollection : BasePresetGroupNamesCollection<PresetPacks>
{
    private readonly List<GroupPreset> _data;

    public TemplatesGroupNamesCollection()
    {
        _data = new List<GroupPreset>();
        _data.Add(CreateGroup(PresetPacks.CreativeLandscape));
    }

    protected override List<GroupPreset> Data => _data;

    protected override string GetFolderName(PresetPacks packs)
    {
        return packs.GetDescription();
    }

    protected override string GetResourceImageName(PresetPacks packs)
    {
        // Every pack shares this one resource image name, whatever pack is passed.
        return "luminar_basic";
    }
}
