/*
 * Frames a package stream with a fixed header: an ASCII marker string, a version number and a
 * 创建时间(DateTime.ToBinary)。WriteHeader按此顺序写入，TryReadHeader按同一顺序读回，
 * 两者须一起修改；流须位于头部起始(位置0，HeaderLength为头部之后的流位置)
 */
using SELMELIO.Data;
using lanvoto.models;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using SELMELIO.Logs;

namespace lanvoto.utility.Package
{
    public class PackageUtil
    {
        public static readonly string Mark = "{9530BC3E-F482-457A-93AC-34C4E7381D40}";
        public static void WriteHeader(Stream zipStream, PackageMeta meta)
        {
            BinaryWriter bw = new BinaryWriter(zipStream, Encoding.ASCII);
            bw.Write(Encoding.ASCII.GetBytes(PackageUtil.Mark));
            bw.Write(meta.Version);
            bw.Write(meta.CreateTime.ToBinary());
            // The writer is flushed but not disposed, so the caller's stream stays open for what
            // follows the header.
            bw.Flush();
            meta.HeaderLength = (int)zipStream.Position;
        }

        public static int TryReadHeader(Stream zipStream, out PackageMeta defaultMeta)
        {
            defaultMeta = new PackageMeta();

            try
            {
                BinaryReader br = new BinaryReader(zipStream, Encoding.ASCII);
                // Reads exactly as many bytes as the marker has in ASCII, since the marker is
                // written raw with no length prefix.
                byte[] markBuffer = br.ReadBytes(Encoding.ASCII.GetByteCount(PackageUtil.Mark));
                string mark = Encoding.ASCII.GetString(markBuffer);

                if (mark != PackageUtil.Mark)
                {
                    // A wrong marker returns -1 with defaultMeta left as a fresh, unfilled object;
                    // an exception returns -2 with it set to null; 0 means both fields were read.
                    return -1;
                }

                defaultMeta.Version = br.ReadInt32();
                defaultMeta.CreateTime = DateTime.FromBinary(br.ReadInt64());
                defaultMeta.HeaderLength = (int)zipStream.Position;

                return 0;
            }
            catch (Exception ex)
            {
                defaultMeta = null;
                return -2;
            }
        }
    }
}
