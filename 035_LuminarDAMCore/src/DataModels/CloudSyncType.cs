/*
 * Names the three kinds of cloud-synced data, each tagged with a Description string that can be
 * read back through reflection.
 */
using System.ComponentModel;

namespace Luminar.DAM.Core.DataModels
{
    public enum CloudSyncType
    {
        [Description("images")]
        Images,

        [Description("img_history_states")]
        States,

        [Description("resources")]
        Resources
    }
}
