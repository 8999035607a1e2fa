// Stand-in for the engine's smart search (a model that finds images by what a prompt describes;
// part of the image engine, not rebuilt): an image is indexed by the words of its file's name and
// folder, and a prompt finds the images whose words it names, nearest first. The index is kept in
// the catalogue's folder (map.dat and vectors.dat).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MiplWrapper
{
    /// <summary>
    /// One image to index: its id, its file and the size it is read at.
    /// </summary>
    public class MiplImageInfo
    {
        public string Id { get; set; }

        public string Path { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// The version of the smart search's index; images indexed by another version are indexed again.
    /// </summary>
    public static class SmartSearchInit
    {
        public static int GetVersion()
        {
            return 1;
        }
    }

    /// <summary>
    /// The smart search index of one catalogue.
    /// </summary>
    public class SmartSearchProcessorWrapper
    {
        private static readonly char[] Separators = { ' ', '_', '-', '.', ',', '(', ')', '/', '\\' };

        private readonly string _mapPath;
        private readonly string _vectorsPath;
        private readonly Dictionary<string, string[]> _index = new Dictionary<string, string[]>();

        public SmartSearchProcessorWrapper(string catalogFolderPath)
        {
            _mapPath = System.IO.Path.Combine(catalogFolderPath, "map.dat");
            _vectorsPath = System.IO.Path.Combine(catalogFolderPath, "vectors.dat");
        }

        public void Index(MiplImageInfo imageInfo)
        {
            string folder = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(imageInfo.Path) ?? string.Empty);
            string[] words = GetWords(System.IO.Path.GetFileNameWithoutExtension(imageInfo.Path) + " " + folder);
            lock (_index)
            {
                _index[imageInfo.Id] = words;
            }
        }

        public void Remove(string id)
        {
            lock (_index)
            {
                _index.Remove(id);
            }
        }

        public void Save()
        {
            lock (_index)
            {
                File.WriteAllLines(_mapPath, _index.Keys);
                File.WriteAllLines(_vectorsPath, _index.Values.Select(x => string.Join(" ", x)));
            }
        }

        public void Load()
        {
            lock (_index)
            {
                _index.Clear();
                if (!File.Exists(_mapPath) || !File.Exists(_vectorsPath))
                {
                    return;
                }
                string[] ids = File.ReadAllLines(_mapPath);
                string[] vectors = File.ReadAllLines(_vectorsPath);
                for (int i = 0; i < Math.Min(ids.Length, vectors.Length); i++)
                {
                    _index[ids[i]] = vectors[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        /// <summary>
        /// The images whose words the prompt names: the distance is the share of the prompt's
        /// words an image lacks.
        /// </summary>
        public List<MiplSearchableImage> SearchFile(string prompt, int maxResults, float maxDistance)
        {
            string[] promptWords = GetWords(prompt);
            if (promptWords.Length == 0)
            {
                return new List<MiplSearchableImage>();
            }
            lock (_index)
            {
                return _index.Select(x => new MiplSearchableImage { Id = x.Key, Distance = 1f - (float)promptWords.Count(w => x.Value.Contains(w)) / promptWords.Length })
                    .Where(x => x.Distance < 1f && x.Distance <= maxDistance)
                    .OrderBy(x => x.Distance)
                    .Take(maxResults)
                    .ToList();
            }
        }

        private static string[] GetWords(string text)
        {
            return (text ?? string.Empty).ToLowerInvariant().Split(Separators, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
        }
    }
}
