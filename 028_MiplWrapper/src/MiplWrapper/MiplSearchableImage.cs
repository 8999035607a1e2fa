namespace MiplWrapper
{
    /// <summary>
    /// One image found by the engine's smart search: the id it was indexed under and its distance
    /// from the prompt.
    /// </summary>
    public class MiplSearchableImage
    {
        public string Id { get; set; }

        public float Distance { get; set; }
    }
}
