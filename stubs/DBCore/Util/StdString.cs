// Part of the stand-in for the native catalogue store: copies and frees the narrow and wide
// strings (std.ci, std.cj) that the store keeps, in memory the store's operator delete frees.
using System.Runtime.InteropServices;

namespace DBCore.Util
{
    internal static unsafe class StdString
    {
        public static void Copy(std.ci* dest, sbyte* text, ulong length)
        {
            dest->_Ptr = (sbyte*)NativeMemory.Alloc((nuint)(length + 1));
            System.Buffer.MemoryCopy(text, dest->_Ptr, length, length);
            dest->_Ptr[length] = 0;
            dest->_Mysize = length;
            dest->_Myres = length;
        }

        public static void Copy(std.cj* dest, char* text, ulong length)
        {
            dest->_Ptr = (char*)NativeMemory.Alloc((nuint)((length + 1) * sizeof(char)));
            System.Buffer.MemoryCopy(text, dest->_Ptr, length * sizeof(char), length * sizeof(char));
            dest->_Ptr[length] = '\0';
            dest->_Mysize = length;
            dest->_Myres = length;
        }

        public static void Destroy(std.ci* str)
        {
            NativeMemory.Free(str->_Ptr);
            *str = default;
        }

        public static void Destroy(std.cj* str)
        {
            NativeMemory.Free(str->_Ptr);
            *str = default;
        }
    }
}
