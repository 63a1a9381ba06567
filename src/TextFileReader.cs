using Microsoft.Xna.Framework.Content;
using System.IO;

namespace CymeVan
{
    /// <summary>
    /// Reads an item stored as a 32-bit byte count followed by that many raw bytes.
    /// </summary>
    class TextFileReader : ContentTypeReader<MemoryStream>
    {
        protected override MemoryStream Read(ContentReader input, MemoryStream existingInstance)
        {
            // read raw bytes into memory stream, which is the contents of the text file
            int byteLength = input.ReadInt32();
            MemoryStream memStream = new MemoryStream(input.ReadBytes(byteLength));

            return memStream;
        }
    }

}
