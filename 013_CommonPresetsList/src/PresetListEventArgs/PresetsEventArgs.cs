/*
 * Event data for a batch of preset models tied to one group id and tagged as Update or New through
 * the nested TypeUpdate enum. The sequence is stored as given, without being enumerated or copied.
 */
using Common.PresetsList.Models;
using System;
using System.Collections.Generic;

namespace Common.PresetsList.PresetListEventArgs
{
    public class PresetsEventArgs : EventArgs
    {
        public enum TypeUpdate
        {
            Update,
            New
        }

        public TypeUpdate Type { get; private set; }
        public IEnumerable<PresetItemModel> Presets { get; private set; }
        public int IdGroup { get; private set; }

        public PresetsEventArgs(IEnumerable<PresetItemModel> presets, int idGroup, TypeUpdate type)
        {
            Presets = presets;
            IdGroup = idGroup;
            Type = type;
        }

    }
}
