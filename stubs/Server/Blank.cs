// Stand-in for the game server's images and sounds: a blank 1x1 PNG and a short silent WAV.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

internal static class Blank
{
    static byte[] png;
    static byte[] wav;

    /// <summary>A valid 1x1 transparent PNG.</summary>
    public static byte[] Png
    {
        get
        {
            if (png == null)
            {
                png = MakePng();
            }
            return png;
        }
    }

    /// <summary>A valid WAV: 0.1 s of silence, 8 kHz, 16-bit mono.</summary>
    public static byte[] Wav
    {
        get
        {
            if (wav == null)
            {
                wav = MakeWav(800);
            }
            return wav;
        }
    }

    static byte[] MakePng()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteBE(ihdr, 0, 1);
            WriteBE(ihdr, 4, 1);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // RGBA
            Chunk(ms, "IHDR", ihdr);
            byte[] raw = new byte[] { 0, 0, 0, 0, 0 }; // filter 0, one transparent pixel
            byte[] z;
            using (MemoryStream zs = new MemoryStream())
            {
                using (ZLibStream zl = new ZLibStream(zs, CompressionLevel.Optimal, true))
                {
                    zl.Write(raw, 0, raw.Length);
                }
                z = zs.ToArray();
            }
            Chunk(ms, "IDAT", z);
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] len = new byte[4];
        WriteBE(len, 0, (uint)data.Length);
        s.Write(len, 0, 4);
        byte[] td = new byte[4 + data.Length];
        Encoding.ASCII.GetBytes(type).CopyTo(td, 0);
        data.CopyTo(td, 4);
        s.Write(td, 0, td.Length);
        byte[] crc = new byte[4];
        WriteBE(crc, 0, Crc32(td));
        s.Write(crc, 0, 4);
    }

    static void WriteBE(byte[] b, int at, uint v)
    {
        b[at] = (byte)(v >> 24);
        b[at + 1] = (byte)(v >> 16);
        b[at + 2] = (byte)(v >> 8);
        b[at + 3] = (byte)v;
    }

    static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
        }
        return ~crc;
    }

    static byte[] MakeWav(int samples)
    {
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            int dataLen = samples * 2;
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + dataLen);
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt "));
            w.Write(16);
            w.Write((short)1);      // PCM
            w.Write((short)1);      // mono
            w.Write(8000);          // sample rate
            w.Write(16000);         // byte rate
            w.Write((short)2);      // block align
            w.Write((short)16);     // bits
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(dataLen);
            w.Write(new byte[dataLen]);
            w.Flush();
            return ms.ToArray();
        }
    }
}
