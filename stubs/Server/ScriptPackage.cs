// Stand-in for the game server's story script packer: writes the "SPKG" container ScriptEngine's PackageReader reads.
using System;
using System.IO;
using System.Text;

/// <summary>
/// "SPKG", int32 LE version 1, then entries: int32 LE label length, label UTF-8, int32 LE content length, content UTF-8.
/// </summary>
internal static class ScriptPackage
{
    public static byte[] Build(string label, string content)
    {
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            w.Write(Encoding.ASCII.GetBytes("SPKG"));
            w.Write(1);
            byte[] l = Encoding.UTF8.GetBytes(label);
            byte[] c = Encoding.UTF8.GetBytes(content);
            w.Write(l.Length);
            w.Write(l);
            w.Write(c.Length);
            w.Write(c);
            w.Flush();
            return ms.ToArray();
        }
    }
}
