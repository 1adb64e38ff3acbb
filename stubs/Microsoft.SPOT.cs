// Stand-in for the .NET Micro Framework's Microsoft.SPOT core (Debug, Bitmap, Font, ResourceUtility),
// written from this project's callers; the board's runtime is not available on this machine.
using System;
using System.Resources;

namespace Microsoft.SPOT
{
    public static class Debug
    {
        /// <summary>The board's debug output: here standard output.</summary>
        public static void Print(string text)
        {
            Console.WriteLine(text);
        }
    }

    /// <summary>An image resource, kept as the bytes of its file.</summary>
    public class Bitmap
    {
        public Bitmap(byte[] imageData)
        {
            ImageData = imageData;
        }

        public byte[] ImageData { get; private set; }
    }

    /// <summary>A font resource; no code here reads one.</summary>
    public class Font
    {
    }

    public static class ResourceUtility
    {
        /// <summary>
        /// Finds the resource named as the enum member: a string is given as it is, an image's
        /// bytes as a Bitmap.
        /// </summary>
        public static object GetObject(ResourceManager resourceManager, Enum id)
        {
            object resource = resourceManager.GetObject(id.ToString());
            byte[] bytes = resource as byte[];
            return bytes != null ? new Bitmap(bytes) : resource;
        }
    }
}
