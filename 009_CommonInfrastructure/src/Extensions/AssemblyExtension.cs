using System.IO;
using System.Linq;
using System.Reflection;

namespace Common.Infrastructure.Extensions
{
    public static class AssemblyExtension
    {
        /// <summary>
        /// The bytes of a resource embedded in the assembly whose name ends with the file name;
        /// null when there is none.
        /// </summary>
        public static byte[] ReadFileBytesFromAssembly(this Assembly assembly, string fileName)
        {
            using var stream = OpenResource(assembly, fileName);
            if (stream == null)
            {
                return null;
            }

            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        /// <summary>
        /// The text of a resource embedded in the assembly whose name ends with the file name;
        /// null when there is none.
        /// </summary>
        public static string ReadFileFromAssembly(this Assembly assembly, string fileName)
        {
            using var stream = OpenResource(assembly, fileName);
            if (stream == null)
            {
                return null;
            }

            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        private static Stream OpenResource(Assembly assembly, string fileName)
        {
            var name = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + fileName) || x == fileName);
            return name == null ? null : assembly.GetManifestResourceStream(name);
        }
    }
}
