/*
 * Holds one encoded PNG or JPEG image as a byte array, together with its name, id and size fields.
 */
using System;

namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    public class TextureContainer
    {
        public enum Format { Png, Jpeg }

        public TextureContainer(byte[] data, int dataLen, Format format, string name = "Texture", int id = 0)
        {
            this.Id = id;
            this.StreamFormat = format;
            this.Name = name;
            this.ImageData = new byte[dataLen];
            // Copies the first dataLen bytes into a new array, so the caller's buffer can be
            // reused; Array.Copy throws if dataLen exceeds data.Length.
            Array.Copy(data, this.ImageData, dataLen);
            this.DataLength = dataLen;
        }

        public int Id { get; set; }
        public byte[] ImageData { get; set; }
        public int DataLength { get; set; }
        public string Name { get; set; }
        public int Width { get; set; }
        public int Heigth { get; set; }
        public int BytesPerPixel { get; set; }
        public Format StreamFormat { get; set; }
    }
}
