namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// The preset chosen for the batch, by its id, and its amount in percent.
    /// </summary>
    public class PresetsSettings
    {
        public string PresetUuid { get; set; }

        public int Amount { get; set; } = 100;
    }
}
