/*
 * Stand-in for the engine's AudioClip: a sound of a given length. A clip asset (`.wav`) is a RIFF
 * WAVE file; its header gives the length (data bytes / (channels * bytes per sample) / frequency).
 */
using System;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>Seconds.</summary>
        public float length { get; private set; }

        internal int dataSize { get; private set; }

        /// <summary>Called by the asset loader with the `.wav` file's bytes.</summary>
        internal void LoadAssetData(byte[] data)
        {
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE")
                throw new FormatException("not a WAVE file");
            int channels = 0, frequency = 0, bits = 0;
            for (int pos = 12; pos + 8 <= data.Length; )
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(data, pos + 10);
                    frequency = BitConverter.ToInt32(data, pos + 12);
                    bits = BitConverter.ToInt16(data, pos + 22);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min(size, data.Length - pos - 8);
                    if (channels > 0 && frequency > 0 && bits > 0)
                        length = (float)dataSize / (channels * bits / 8) / frequency;
                    return;
                }
                pos += 8 + size + (size & 1);
            }
            throw new FormatException("WAVE file without a data chunk");
        }
    }
}
