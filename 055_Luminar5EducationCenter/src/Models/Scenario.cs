/*
 * Plain data for one tutorial scenario: its id, name and hints, its image file names, and a state
 * file with the names of its state resources.
 */
using System.Collections.Generic;

namespace Luminar5.EducationCenter.Models
{
    public class Scenario
    {
        public List<Hint> Hints { get; set; }
        public string Name { get; set; }
        public string ImageFileName { get; set; }
        public string OriginalFileName { get; set; }
        public string ImageFileState { get; set; }
        public int Id { get; set; }
        public IEnumerable<string> StateResources { get; set; }
    }
}
